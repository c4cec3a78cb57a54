/*
 * Reads little-endian values in sequence from a fixed byte array. A cursor advances by the size of
 * each read. The codecs read their headers through it, then continue from offset with direct
 * indexing.
 */
using System;

public class ByteStream {
  private byte[] _data;

  int _readIndex;

  public ByteStream(byte[] data) {
    _data = data;
  }

  /// <summary>
  /// Index of the next unread byte. Decoders hand it to their inner loops so those start right
  /// after the header.
  /// </summary>
  public int offset { get { return _readIndex; } }

  public byte ReadByte() {
    byte val = _data[_readIndex];
    _readIndex += 1;

    return val;
  }

  public UInt16 ReadUInt16() {
    UInt16 val = (UInt16)(_data[_readIndex + 0] | (_data[_readIndex + 1] << 8));
    _readIndex += 2;

    return val;
  }

  public Int32 ReadUInt16AsInt32() {
    Int32 val = _data[_readIndex + 0] | (_data[_readIndex + 1] << 8);
    _readIndex += 2;

    return val;
  }

  public UInt32 ReadUInt32() {
    UInt32 val = BitConverter.ToUInt32(_data, _readIndex);
    _readIndex += 4;

    return val;
  }

  public Int32 ReadInt32() {
    Int32 val = BitConverter.ToInt32(_data, _readIndex);
    _readIndex += 4;

    return val;
  }

  public float ReadSingle() {
    float val = BitConverter.ToSingle(_data, _readIndex);
    _readIndex += 4;

    return val;
  }
};
