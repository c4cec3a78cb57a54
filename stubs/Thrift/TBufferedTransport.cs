// Stand-in for the Apache Thrift runtime: a transport that buffers reads and writes of another one.
using System;
using System.IO;

namespace Thrift.Transport
{
    public class TBufferedTransport : TTransport
    {
        private readonly TTransport transport;
        private readonly byte[] readBuf;
        private int readPos;
        private int readLen;
        private readonly MemoryStream writeBuf = new MemoryStream();

        public TBufferedTransport(TTransport transport, int bufSize = 1024)
        {
            this.transport = transport;
            readBuf = new byte[bufSize];
        }

        public override bool IsOpen => transport.IsOpen;

        public override void Open()
        {
            transport.Open();
        }

        public override void Close()
        {
            transport.Close();
        }

        /// <summary>
        /// Unlike the library, which throws NotOpen when the wrapped transport is closed, this
        /// stub's Read and Write never check IsOpen and always pass the call on.
        /// </summary>
        public override int Read(byte[] buf, int off, int len)
        {
            if (readPos == readLen)
            {
                readPos = 0;
                readLen = Math.Max(0, transport.Read(readBuf, 0, readBuf.Length));
            }
            int n = Math.Min(len, readLen - readPos);
            Buffer.BlockCopy(readBuf, readPos, buf, off, n);
            readPos += n;
            return n;
        }

        public override void Write(byte[] buf, int off, int len)
        {
            writeBuf.Write(buf, off, len);
            if (writeBuf.Length >= readBuf.Length)
            {
                WriteOut();
            }
        }

        public override void Flush()
        {
            WriteOut();
            transport.Flush();
        }

        private void WriteOut()
        {
            if (writeBuf.Length > 0)
            {
                transport.Write(writeBuf.GetBuffer(), 0, (int)writeBuf.Length);
                writeBuf.SetLength(0);
            }
        }
    }
}
