/*
 * Inverts RangeEncoder. factor is one over the encoder's integer steps per unit, so a stored value
 * maps back as val * factor + offset.
 */
using UnityEngine;

using System;

public class RangeDecoder {
  public RangeDecoder(float minVal, float maxVal, int bitCount) {
    var range = (UInt32)(Mathf.RoundToInt(maxVal) - Mathf.RoundToInt(minVal));
    factor = 1.0f / ((1 << bitCount) / (long)range);
    offset = minVal;
  }

  public float Decode(UInt32 val) {
    return (float)val * factor + offset;
  }

  public float factor;
  public float offset;
}
