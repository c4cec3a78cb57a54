/*
 * Maps a float in a min-to-max range onto an unsigned integer of bitCount bits. Example: 16 bits
 * over range 8 gives 65536 / 8 = 8192 steps per unit. The result is truncated unless a roundOffset
 * is added.
 */
using UnityEngine;

using System;

public class RangeEncoder {
  float factor;
  float offset;

  public RangeEncoder(float minVal, float maxVal, int bitCount) {
    var range = (UInt32)(Mathf.RoundToInt(maxVal) - Mathf.RoundToInt(minVal));
    factor = (1 << bitCount) / (long)range;
    offset = minVal;
  }

  public UInt32 Encode(float val, float roundOffset = 0.0f) {
    return (UInt32)((val - offset) * factor + roundOffset);
  }
};
