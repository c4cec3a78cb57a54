// Stand-in for the Apache Thrift runtime: the compact protocol (zigzag varints, field-id deltas, bools in the type nibble).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TCompactProtocol : TProtocol
    {
        private const byte ProtocolId = 0x82;
        private const byte Version = 1;
        private const byte VersionMask = 0x1f;
        private const int TypeShift = 5;

        // Compact type codes of the wire.
        private const byte CStop = 0;
        private const byte CTrue = 1;
        private const byte CFalse = 2;
        private const byte CByte = 3;
        private const byte CI16 = 4;
        private const byte CI32 = 5;
        private const byte CI64 = 6;
        private const byte CDouble = 7;
        private const byte CBinary = 8;
        private const byte CList = 9;
        private const byte CSet = 10;
        private const byte CMap = 11;
        private const byte CStruct = 12;

        private readonly Stack<short> lastFieldStack = new Stack<short>();
        private short lastFieldId;
        private TField? pendingBoolField;
        private bool? pendingBoolValue;
        private readonly byte[] buf = new byte[10];

        public TCompactProtocol(TTransport trans) : base(trans)
        {
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteRawByte(ProtocolId);
            WriteRawByte((byte)(Version | (((int)message.Type << TypeShift) & 0xe0)));
            WriteVarint((uint)message.SeqID);
            WriteString(message.Name);
        }

        public override void WriteStructBegin(TStruct struc)
        {
            lastFieldStack.Push(lastFieldId);
            lastFieldId = 0;
        }

        public override void WriteStructEnd()
        {
            lastFieldId = lastFieldStack.Pop();
        }

        /// <summary>A bool field's header waits for WriteBool, which puts the value in the type nibble.</summary>
        public override void WriteFieldBegin(TField field)
        {
            if (field.Type == TType.Bool)
            {
                pendingBoolField = field;
            }
            else
            {
                WriteFieldHeader(field, CompactType(field.Type));
            }
        }

        private void WriteFieldHeader(TField field, byte compactType)
        {
            int delta = field.ID - lastFieldId;
            if (delta > 0 && delta <= 15)
            {
                WriteRawByte((byte)(delta << 4 | compactType));
            }
            else
            {
                WriteRawByte(compactType);
                WriteI16(field.ID);
            }
            lastFieldId = field.ID;
        }

        public override void WriteFieldStop()
        {
            WriteRawByte(CStop);
        }

        public override void WriteMapBegin(TMap map)
        {
            if (map.Count == 0)
            {
                WriteRawByte(0);
            }
            else
            {
                WriteVarint((uint)map.Count);
                WriteRawByte((byte)(CompactType(map.KeyType) << 4 | CompactType(map.ValueType)));
            }
        }

        public override void WriteListBegin(TList list)
        {
            WriteCollectionBegin(list.ElementType, list.Count);
        }

        public override void WriteSetBegin(TSet set)
        {
            WriteCollectionBegin(set.ElementType, set.Count);
        }

        private void WriteCollectionBegin(TType elementType, int count)
        {
            if (count <= 14)
            {
                WriteRawByte((byte)(count << 4 | CompactType(elementType)));
            }
            else
            {
                WriteRawByte((byte)(0xf0 | CompactType(elementType)));
                WriteVarint((uint)count);
            }
        }

        public override void WriteBool(bool b)
        {
            if (pendingBoolField.HasValue)
            {
                WriteFieldHeader(pendingBoolField.Value, b ? CTrue : CFalse);
                pendingBoolField = null;
            }
            else
            {
                WriteRawByte(b ? CTrue : CFalse);
            }
        }

        public override void WriteByte(sbyte b)
        {
            WriteRawByte((byte)b);
        }

        public override void WriteI16(short i16)
        {
            WriteI32(i16);
        }

        public override void WriteI32(int i32)
        {
            WriteVarint((uint)(i32 << 1 ^ i32 >> 31));
        }

        public override void WriteI64(long i64)
        {
            WriteVarint((ulong)(i64 << 1 ^ i64 >> 63));
        }

        public override void WriteDouble(double d)
        {
            BinaryPrimitives.WriteDoubleLittleEndian(buf, d);
            trans.Write(buf, 0, 8);
        }

        public override void WriteBinary(byte[] b)
        {
            WriteVarint((uint)b.Length);
            trans.Write(b, 0, b.Length);
        }

        private void WriteRawByte(byte b)
        {
            buf[0] = b;
            trans.Write(buf, 0, 1);
        }

        private void WriteVarint(ulong n)
        {
            int i = 0;
            while (n >= 0x80)
            {
                buf[i++] = (byte)(n | 0x80);
                n >>= 7;
            }
            buf[i++] = (byte)n;
            trans.Write(buf, 0, i);
        }

        public override TMessage ReadMessageBegin()
        {
            byte protocolId = ReadRawByte();
            if (protocolId != ProtocolId)
            {
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected protocol id 0x82 but got 0x" + protocolId.ToString("x2"));
            }
            byte versionAndType = ReadRawByte();
            if ((versionAndType & VersionMask) != Version)
            {
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected version 1 but got " + (versionAndType & VersionMask));
            }
            TMessageType type = (TMessageType)((versionAndType >> TypeShift) & 0x07);
            int seqid = (int)ReadVarint32();
            return new TMessage(ReadString(), type, seqid);
        }

        public override TStruct ReadStructBegin()
        {
            lastFieldStack.Push(lastFieldId);
            lastFieldId = 0;
            return new TStruct();
        }

        public override void ReadStructEnd()
        {
            lastFieldId = lastFieldStack.Pop();
        }

        public override TField ReadFieldBegin()
        {
            byte header = ReadRawByte();
            byte compactType = (byte)(header & 0x0f);
            if (compactType == CStop)
            {
                return new TField { Type = TType.Stop };
            }
            int delta = header >> 4;
            short id = delta == 0 ? ReadI16() : (short)(lastFieldId + delta);
            TType type = ToTType(compactType);
            if (type == TType.Bool)
            {
                pendingBoolValue = compactType == CTrue;
            }
            lastFieldId = id;
            return new TField { Type = type, ID = id };
        }

        public override TMap ReadMapBegin()
        {
            int count = CheckSize((int)ReadVarint32());
            if (count == 0)
            {
                return new TMap();
            }
            byte types = ReadRawByte();
            return new TMap(ToTType((byte)(types >> 4)), ToTType((byte)(types & 0x0f)), count);
        }

        public override TList ReadListBegin()
        {
            byte header = ReadRawByte();
            int count = header >> 4;
            if (count == 15)
            {
                count = (int)ReadVarint32();
            }
            return new TList(ToTType((byte)(header & 0x0f)), CheckSize(count));
        }

        public override TSet ReadSetBegin()
        {
            TList list = ReadListBegin();
            return new TSet(list.ElementType, list.Count);
        }

        public override bool ReadBool()
        {
            if (pendingBoolValue.HasValue)
            {
                bool value = pendingBoolValue.Value;
                pendingBoolValue = null;
                return value;
            }
            return ReadRawByte() == CTrue;
        }

        public override sbyte ReadByte()
        {
            return (sbyte)ReadRawByte();
        }

        public override short ReadI16()
        {
            return (short)ZigZag(ReadVarint32());
        }

        public override int ReadI32()
        {
            return ZigZag(ReadVarint32());
        }

        public override long ReadI64()
        {
            ulong n = ReadVarint64();
            return (long)(n >> 1) ^ -(long)(n & 1);
        }

        public override double ReadDouble()
        {
            trans.ReadAll(buf, 0, 8);
            return BinaryPrimitives.ReadDoubleLittleEndian(buf);
        }

        public override byte[] ReadBinary()
        {
            int size = CheckSize((int)ReadVarint32());
            byte[] bytes = new byte[size];
            trans.ReadAll(bytes, 0, size);
            return bytes;
        }

        private byte ReadRawByte()
        {
            trans.ReadAll(buf, 0, 1);
            return buf[0];
        }

        private uint ReadVarint32()
        {
            return (uint)ReadVarint(5);
        }

        private ulong ReadVarint64()
        {
            return ReadVarint(10);
        }

        private ulong ReadVarint(int maxBytes)
        {
            ulong result = 0;
            for (int shift = 0; shift < maxBytes * 7; shift += 7)
            {
                byte b = ReadRawByte();
                result |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
            }
            throw new TProtocolException(TProtocolException.INVALID_DATA, "Varint too long");
        }

        private static int ZigZag(uint n)
        {
            return (int)(n >> 1) ^ -(int)(n & 1);
        }

        private static byte CompactType(TType type)
        {
            switch (type)
            {
                case TType.Stop: return CStop;
                case TType.Bool: return CTrue;
                case TType.Byte: return CByte;
                case TType.I16: return CI16;
                case TType.I32: return CI32;
                case TType.I64: return CI64;
                case TType.Double: return CDouble;
                case TType.String: return CBinary;
                case TType.List: return CList;
                case TType.Set: return CSet;
                case TType.Map: return CMap;
                case TType.Struct: return CStruct;
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "No compact type for " + type);
            }
        }

        private static TType ToTType(byte compactType)
        {
            switch (compactType)
            {
                case CStop: return TType.Stop;
                case CTrue:
                case CFalse: return TType.Bool;
                case CByte: return TType.Byte;
                case CI16: return TType.I16;
                case CI32: return TType.I32;
                case CI64: return TType.I64;
                case CDouble: return TType.Double;
                case CBinary: return TType.String;
                case CList: return TType.List;
                case CSet: return TType.Set;
                case CMap: return TType.Map;
                case CStruct: return TType.Struct;
                default: throw new TProtocolException(TProtocolException.INVALID_DATA, "Unknown compact type " + compactType);
            }
        }
    }
}
