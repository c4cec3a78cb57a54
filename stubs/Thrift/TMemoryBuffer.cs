// Stand-in for the Apache Thrift runtime: an in-memory transport, and byte[] (de)serialization of structs.
using System.IO;
using Thrift.Protocol;

namespace Thrift.Transport
{
    public class TMemoryBuffer : TTransport
    {
        private readonly MemoryStream stream = new MemoryStream();

        public TMemoryBuffer()
        {
        }

        /// <summary>Starts with a copy of buf, positioned at its start for reading.</summary>
        public TMemoryBuffer(byte[] buf)
        {
            stream.Write(buf, 0, buf.Length);
            stream.Position = 0;
        }

        public override bool IsOpen => true;

        public override void Open()
        {
        }

        public override void Close()
        {
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return stream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            stream.Write(buf, off, len);
        }

        public override void CheckReadBytesAvailable(long count)
        {
            if (count > stream.Length - stream.Position)
            {
                throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Length " + count + " exceeds the data left");
            }
        }

        public byte[] GetBuffer()
        {
            return stream.ToArray();
        }

        public static byte[] Serialize(TAbstractBase s)
        {
            TMemoryBuffer buffer = new TMemoryBuffer();
            s.Write(new TBinaryProtocol(buffer));
            return buffer.GetBuffer();
        }

        public static byte[] SerializeCompact<T>(T s) where T : TAbstractBase
        {
            TMemoryBuffer buffer = new TMemoryBuffer();
            s.Write(new TCompactProtocol(buffer));
            return buffer.GetBuffer();
        }

        public static T DeSerialize<T>(byte[] buf) where T : TBase, new()
        {
            T t = new T();
            t.Read(new TBinaryProtocol(new TMemoryBuffer(buf)));
            return t;
        }

        public static T DeSerializeCompact<T>(byte[] buf) where T : TBase, new()
        {
            T t = new T();
            t.Read(new TCompactProtocol(new TMemoryBuffer(buf)));
            return t;
        }
    }
}
