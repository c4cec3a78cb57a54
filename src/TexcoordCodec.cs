/*
 * Encodes one texcoord set (uv or uv2) as a header of four snapped min and max floats followed by
 * two 16-bit values per coordinate. Decode writes the result back into the chosen set. A set with
 * no coordinates encodes to an empty array, which Decode skips.
 */
using UnityEngine;
using System;
using System.IO;

public static class TexcoordCodec {
  static void PatchToPotRange(ref float minVal, ref float maxVal) {
    var range = Mathf.CeilToInt(maxVal) - Mathf.FloorToInt(minVal);

    minVal = Mathf.Floor(minVal);
    maxVal = minVal + Mathf.Max(Mathf.NextPowerOfTwo(range + 1), 1);
  }

  public static byte[] Encode(Mesh mesh, int streamIndex) {
    byte[] resultData = null;

    using (var stream = new MemoryStream()) {
      using (var writer = new BinaryWriter(stream)) {
        var texcoords = (streamIndex == 0) ? mesh.uv : mesh.uv2;

        if (texcoords.Length == 0) {
          return new byte[] { };
        }

        var minVal = new Vector2(float.MaxValue, float.MaxValue);
        var maxVal = new Vector2(float.MinValue, float.MinValue);

        for (int i = 0; i < texcoords.Length; i++) {
          minVal.x = Mathf.Min(minVal.x, texcoords[i].x);
          minVal.y = Mathf.Min(minVal.y, texcoords[i].y);
          maxVal.x = Mathf.Max(maxVal.x, texcoords[i].x);
          maxVal.y = Mathf.Max(maxVal.y, texcoords[i].y);
        }

        // Snapping makes the integer steps per unit exact. Example: u in 0 to 1 gives span 1,
        // NextPowerOfTwo(2) = 2, so the range is 0 to 2 with 32768 steps per unit.
        PatchToPotRange(ref minVal.x, ref maxVal.x);
        PatchToPotRange(ref minVal.y, ref maxVal.y);

        writer.Write(minVal.x);
        writer.Write(minVal.y);
        writer.Write(maxVal.x);
        writer.Write(maxVal.y);

        var encX = new RangeEncoder(minVal.x, maxVal.x, 16);
        var encY = new RangeEncoder(minVal.y, maxVal.y, 16);

        for (int i = 0; i < texcoords.Length; i++) {
          // No round offset is passed, so each value is truncated down to the step below it.
          UInt16 x = (UInt16)encX.Encode(texcoords[i].x);
          UInt16 y = (UInt16)encY.Encode(texcoords[i].y);

          writer.Write(x);
          writer.Write(y);
        }

        resultData = stream.ToArray();
      }
    }

    return resultData;
  }

  public static void Decode(Mesh mesh, int streamIndex, byte[] srcData) {
    if (srcData.Length == 0) {
      return;
    }

    var byteStream = new ByteStream(srcData);

    float minX = byteStream.ReadSingle();
    float minY = byteStream.ReadSingle();
    float maxX = byteStream.ReadSingle();
    float maxY = byteStream.ReadSingle();

    var decoderX = new RangeDecoder(minX, maxX, 16);
    var decoderY = new RangeDecoder(minY, maxY, 16);

    float decFactorX = decoderX.factor;
    float decOffsetX = decoderX.offset;

    float decFactorY = decoderY.factor;
    float decOffsetY = decoderY.offset;

    // The count comes from the mesh rather than the data length, so positions must already be set
    // and must match the encoded count. Each coordinate takes 4 bytes after the 16-byte header.
    int vertexCount = mesh.vertexCount;
    int byteOffset = byteStream.offset;
    Vector2[] coords = new Vector2[vertexCount];

    for (int i = 0; i < vertexCount; ++i) {
      coords[i].x = decFactorX * (srcData[byteOffset] | (srcData[byteOffset + 1] << 8)) + decOffsetX;
      coords[i].y = decFactorY * (srcData[byteOffset + 2] | (srcData[byteOffset + 3] << 8)) + decOffsetY;
      byteOffset += 4;
    }

    if (streamIndex == 0) {
      mesh.uv = coords;
    } else {
      mesh.uv2 = coords;
    }
  }
};
