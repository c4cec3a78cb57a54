// Stand-in for the Apache Thrift runtime: the binary protocol (big-endian, strict message header on write).
using System;
using System.Buffers.Binary;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private const uint VersionMask = 0xffff0000;

        private readonly byte[] buf = new byte[8];

        /// <summary>
        /// Unlike the library's TBinaryProtocol, this stub takes no strictRead or strictWrite
        /// flags. It behaves as the library does with its defaults: it writes the versioned header
        /// and reads either header form.
        /// </summary>
        public TBinaryProtocol(TTransport trans) : base(trans)
        {
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32((int)(Version1 | (uint)message.Type));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteStructBegin(TStruct struc)
        {
        }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((sbyte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldStop()
        {
            WriteByte((sbyte)TType.Stop);
        }

        public override void WriteMapBegin(TMap map)
        {
            WriteByte((sbyte)map.KeyType);
            WriteByte((sbyte)map.ValueType);
            WriteI32(map.Count);
        }

        public override void WriteListBegin(TList list)
        {
            WriteByte((sbyte)list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteSetBegin(TSet set)
        {
            WriteByte((sbyte)set.ElementType);
            WriteI32(set.Count);
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (sbyte)1 : (sbyte)0);
        }

        public override void WriteByte(sbyte b)
        {
            buf[0] = (byte)b;
            trans.Write(buf, 0, 1);
        }

        public override void WriteI16(short i16)
        {
            BinaryPrimitives.WriteInt16BigEndian(buf, i16);
            trans.Write(buf, 0, 2);
        }

        public override void WriteI32(int i32)
        {
            BinaryPrimitives.WriteInt32BigEndian(buf, i32);
            trans.Write(buf, 0, 4);
        }

        public override void WriteI64(long i64)
        {
            BinaryPrimitives.WriteInt64BigEndian(buf, i64);
            trans.Write(buf, 0, 8);
        }

        public override void WriteDouble(double d)
        {
            WriteI64(BitConverter.DoubleToInt64Bits(d));
        }

        public override void WriteBinary(byte[] b)
        {
            WriteI32(b.Length);
            trans.Write(b, 0, b.Length);
        }

        /// <summary>Takes the strict header (version word first) or the old one (name length first).</summary>
        public override TMessage ReadMessageBegin()
        {
            int size = ReadI32();
            if (size < 0)
            {
                if (((uint)size & VersionMask) != Version1)
                {
                    throw new TProtocolException(TProtocolException.BAD_VERSION, "Bad version in ReadMessageBegin: " + size);
                }
                string name = ReadString();
                return new TMessage(name, (TMessageType)(size & 0xff), ReadI32());
            }
            string oldName = Encoding.UTF8.GetString(ReadBytes(size));
            TMessageType type = (TMessageType)ReadByte();
            return new TMessage(oldName, type, ReadI32());
        }

        public override TStruct ReadStructBegin()
        {
            return new TStruct();
        }

        public override TField ReadFieldBegin()
        {
            TType type = (TType)ReadByte();
            return new TField { Type = type, ID = type == TType.Stop ? (short)0 : ReadI16() };
        }

        public override TMap ReadMapBegin()
        {
            TType keyType = (TType)ReadByte();
            TType valueType = (TType)ReadByte();
            return new TMap(keyType, valueType, CheckSize(ReadI32()));
        }

        public override TList ReadListBegin()
        {
            TType elementType = (TType)ReadByte();
            return new TList(elementType, CheckSize(ReadI32()));
        }

        public override TSet ReadSetBegin()
        {
            TType elementType = (TType)ReadByte();
            return new TSet(elementType, CheckSize(ReadI32()));
        }

        public override bool ReadBool()
        {
            return ReadByte() == 1;
        }

        public override sbyte ReadByte()
        {
            trans.ReadAll(buf, 0, 1);
            return (sbyte)buf[0];
        }

        public override short ReadI16()
        {
            trans.ReadAll(buf, 0, 2);
            return BinaryPrimitives.ReadInt16BigEndian(buf);
        }

        public override int ReadI32()
        {
            trans.ReadAll(buf, 0, 4);
            return BinaryPrimitives.ReadInt32BigEndian(buf);
        }

        public override long ReadI64()
        {
            trans.ReadAll(buf, 0, 8);
            return BinaryPrimitives.ReadInt64BigEndian(buf);
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override byte[] ReadBinary()
        {
            return ReadBytes(ReadI32());
        }

        private byte[] ReadBytes(int size)
        {
            byte[] bytes = new byte[CheckSize(size)];
            trans.ReadAll(bytes, 0, size);
            return bytes;
        }
    }
}
