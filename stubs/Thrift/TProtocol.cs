// Stand-in for the Apache Thrift runtime: the protocol base class the generated structs read and write through.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>
    /// Unlike Thrift's TProtocol, this stub keeps no recursion depth or limit, so nesting is
    /// bounded only inside TProtocolUtil.Skip.
    /// </summary>
    public abstract class TProtocol : IDisposable
    {
        protected readonly TTransport trans;
        private bool disposed;

        protected TProtocol(TTransport trans)
        {
            this.trans = trans;
        }

        public TTransport Transport => trans;

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                trans.Dispose();
            }
        }

        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public abstract void WriteListBegin(TList list);
        public abstract void WriteSetBegin(TSet set);
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public abstract void WriteBinary(byte[] b);

        public abstract TMessage ReadMessageBegin();
        public abstract TStruct ReadStructBegin();
        public abstract TField ReadFieldBegin();
        public abstract TMap ReadMapBegin();
        public abstract TList ReadListBegin();
        public abstract TSet ReadSetBegin();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract byte[] ReadBinary();

        // The end markers carry nothing on the wire unless a protocol keeps state across them.
        public virtual void WriteMessageEnd()
        {
        }

        public virtual void WriteStructEnd()
        {
        }

        public virtual void WriteFieldEnd()
        {
        }

        public virtual void WriteMapEnd()
        {
        }

        public virtual void WriteListEnd()
        {
        }

        public virtual void ReadMessageEnd()
        {
        }

        public virtual void ReadStructEnd()
        {
        }

        public virtual void ReadFieldEnd()
        {
        }

        public virtual void ReadMapEnd()
        {
        }

        public virtual void ReadListEnd()
        {
        }

        public virtual void ReadSetEnd()
        {
        }

        /// <summary>Strings travel as UTF-8 binary in both encodings.</summary>
        public void WriteString(string s)
        {
            WriteBinary(Encoding.UTF8.GetBytes(s));
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBinary());
        }

        /// <summary>Reads a length or count and fails on one that is negative or larger than the data left.</summary>
        protected int CheckSize(int size)
        {
            if (size < 0)
            {
                throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative length: " + size);
            }
            trans.CheckReadBytesAvailable(size);
            return size;
        }
    }
}
