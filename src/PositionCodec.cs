/*
 * Encodes mesh vertex positions to bytes and decodes them back, either as raw floats or quantised
 * against a bounding box. ComputeBoundingVolume produces that box by snapping each axis to an
 * integer start and a power-of-two length. Encode and Decode must receive the same box, because
 * the step size and offset come from it. The first byte names the format, and the vertex count is
 * inferred from the remaining length.
 */
using UnityEngine;
using System;
using System.IO;

public static class PositionCodec {
  /// <summary>
  /// Stored as the first byte of the encoded data. The name gives the number of bits per vertex.
  /// </summary>
  public enum Format : byte {
    Uncompressed_96bit = 0,
    Compressed_64bit = 1,
    Compressed_48bit = 2
  }

  public static Bounds ComputeBoundingVolume(GameObject root) {
    var bb = new Bounds();
    bb.min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
    bb.max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

    // Merges the bounds of each MeshFilter found on root or its children; filters without a mesh
    // are skipped.
    var meshFilters = root.GetComponentsInChildren<MeshFilter>();
    foreach (var mf in meshFilters) {
      if (mf.sharedMesh != null) {
        bb.Encapsulate(mf.sharedMesh.bounds);
      }
    }

    var min = bb.min;
    var max = bb.max;

    PatchToPotRange(ref min.x, ref max.x);
    PatchToPotRange(ref min.y, ref max.y);
    PatchToPotRange(ref min.z, ref max.z);

    bb.min = min;
    bb.max = max;

    return bb;
  }

  public static Bounds ComputeBoundingVolume(Mesh mesh) {
    var bb = mesh.bounds;
    var min = bb.min;
    var max = bb.max;

    PatchToPotRange(ref min.x, ref max.x);
    PatchToPotRange(ref min.y, ref max.y);
    PatchToPotRange(ref min.z, ref max.z);

    bb.min = min;
    bb.max = max;

    return bb;
  }

  /// <summary>
  /// Floors min to an integer and sets max to min plus the next power of two above the integer
  /// span. This leaves headroom so the top value still fits the bit count. Example: min -1.3 and
  /// max 2.6 give a span of 3 - (-2) = 5, NextPowerOfTwo(6) = 8, so the range becomes -2 to 6.
  /// </summary>
  static void PatchToPotRange(ref float minVal, ref float maxVal) {
    var range = Mathf.CeilToInt(maxVal) - Mathf.FloorToInt(minVal);

    minVal = Mathf.Floor(minVal);
    maxVal = minVal + Mathf.Max(Mathf.NextPowerOfTwo(range + 1), 1);
  }

  public static byte[] Encode(Mesh mesh, Bounds bounds, Format format) {
    byte[] resultData = null;

    using (var stream = new MemoryStream()) {
      using (var writer = new BinaryWriter(stream)) {
        var vertices = mesh.vertices;

        // Decode reads this byte back and subtracts it before dividing the length by the
        // per-vertex size.
        writer.Write((byte)format);

        if (format == Format.Uncompressed_96bit) {
          for (int i = 0; i < vertices.Length; i++) {
            writer.Write(vertices[i].x);
            writer.Write(vertices[i].y);
            writer.Write(vertices[i].z);
          }
        } else if (format == Format.Compressed_64bit) {
          var encX = new RangeEncoder(bounds.min.x, bounds.max.x, 23);
          var encY = new RangeEncoder(bounds.min.y, bounds.max.y, 18);
          var encZ = new RangeEncoder(bounds.min.z, bounds.max.z, 23);

          for (int i = 0; i < vertices.Length; i++) {
            // The 0.5 round offset turns the encoder's truncation into rounding to the nearest
            // step.
            uint x = encX.Encode(vertices[i].x, .5f);
            uint y = encY.Encode(vertices[i].y, .5f);
            uint z = encZ.Encode(vertices[i].z, .5f);

            // Packs 23 + 18 + 23 bits into two words. i0 holds x in its top 23 bits and the top 9
            // bits of y below that. i1 holds the low 9 bits of y in its top bits (the shift drops
            // y's higher bits) and z in its low 23 bits.
            uint i0 = (x << 9) | (y >> 9);
            uint i1 = (y << 23) | z;

            writer.Write(i0);
            writer.Write(i1);
          }

        } else if (format == Format.Compressed_48bit) {
          var encX = new RangeEncoder(bounds.min.x, bounds.max.x, 16);
          var encY = new RangeEncoder(bounds.min.y, bounds.max.y, 16);
          var encZ = new RangeEncoder(bounds.min.z, bounds.max.z, 16);

          for (int i = 0; i < vertices.Length; i++) {
            UInt16 x = (UInt16)encX.Encode(vertices[i].x, .5f);
            UInt16 y = (UInt16)encY.Encode(vertices[i].y, .5f);
            UInt16 z = (UInt16)encZ.Encode(vertices[i].z, .5f);
            writer.Write(x);
            writer.Write(y);
            writer.Write(z);
          }
        }

        resultData = stream.ToArray();
      }
    }

    return resultData;
  }

  public static void Decode(Mesh mesh, byte[] srcData, Bounds bounds) {
    ByteStream byteStream = new ByteStream(srcData);

    Vector3[] vertices = null;

    Format format = (Format)byteStream.ReadByte();

    if (format == Format.Uncompressed_96bit) {
      // Example: 1201 bytes minus the format byte leaves 1200, which is 100 vertices of 12 bytes
      // each.
      var vertexCount = (srcData.Length - 1) / 12;
      vertices = new Vector3[vertexCount];

      for (int i = 0; i < vertexCount; i++) {
        vertices[i].x = byteStream.ReadSingle();
        vertices[i].y = byteStream.ReadSingle();
        vertices[i].z = byteStream.ReadSingle();
      }
    } else if (format == Format.Compressed_64bit) {
      var vertexCount = (srcData.Length - 1) / 8;
      vertices = new Vector3[vertexCount];

      var decX = new RangeDecoder(bounds.min.x, bounds.max.x, 23);
      var decY = new RangeDecoder(bounds.min.y, bounds.max.y, 18);
      var decZ = new RangeDecoder(bounds.min.z, bounds.max.z, 23);

      float decFactorX, decOffsetX;
      decFactorX = decX.factor;
      decOffsetX = decX.offset;

      float decFactorY, decOffsetY;
      decFactorY = decY.factor;
      decOffsetY = decY.offset;

      float decFactorZ, decOffsetZ;
      decFactorZ = decZ.factor;
      decOffsetZ = decZ.offset;

      // From here the loop indexes srcData directly, assembling each word low byte first to match
      // BinaryWriter's little-endian order.
      var byteOffset = byteStream.offset;

      for (uint i = 0; i < vertexCount; i++) {
        var i0 = (uint)(srcData[byteOffset + 0] | (srcData[byteOffset + 1] << 8) | (srcData[byteOffset + 2] << 16) | (srcData[byteOffset + 3] << 24));
        var i1 = (uint)(srcData[byteOffset + 4] | (srcData[byteOffset + 5] << 8) | (srcData[byteOffset + 6] << 16) | (srcData[byteOffset + 7] << 24));

        byteOffset += 8;

        vertices[i].x = decFactorX * (i0 >> 9) + decOffsetX;
        // Rebuilds y with the low 9 bits of i0 as its high half and the top 9 bits of i1 as its
        // low half.
        vertices[i].y = decFactorY * (((i0 & 0x1FF) << 9) | (i1 >> 23)) + decOffsetY;
        vertices[i].z = decFactorZ * (i1 & 0x7FFFFF) + decOffsetZ;
      }

    } else if (format == Format.Compressed_48bit) {
      var vertexCount = (srcData.Length - 1) / 6;
      vertices = new Vector3[vertexCount];

      var decX = new RangeDecoder(bounds.min.x, bounds.max.x, 16);
      var decY = new RangeDecoder(bounds.min.y, bounds.max.y, 16);
      var decZ = new RangeDecoder(bounds.min.z, bounds.max.z, 16);

      float decFactorX, decOffsetX;
      decFactorX = decX.factor;
      decOffsetX = decX.offset;

      float decFactorY, decOffsetY;
      decFactorY = decY.factor;
      decOffsetY = decY.offset;

      float decFactorZ, decOffsetZ;
      decFactorZ = decZ.factor;
      decOffsetZ = decZ.offset;

      var byteOffset = byteStream.offset;

      for (uint i = 0; i < vertexCount; i++) {
        vertices[i].x = decFactorX * (srcData[byteOffset + 0] | (srcData[byteOffset + 1] << 8)) + decOffsetX;
        vertices[i].y = decFactorY * (srcData[byteOffset + 2] | (srcData[byteOffset + 3] << 8)) + decOffsetY;
        vertices[i].z = decFactorZ * (srcData[byteOffset + 4] | (srcData[byteOffset + 5] << 8)) + decOffsetZ;
        byteOffset += 6;
      }
    }

    mesh.vertices = vertices;
  }
};
