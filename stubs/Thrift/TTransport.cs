// Stand-in for the Apache Thrift runtime: the transport base class and its exception.
using System;

namespace Thrift.Transport
{
    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush()
        {
        }

        /// <summary>Reads exactly len bytes, or throws EndOfFile when the other side has no more.</summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int ret = Read(buf, off + got, len - got);
                if (ret <= 0)
                {
                    throw new TTransportException(TTransportException.ExceptionType.EndOfFile, "Cannot read, remote side has closed");
                }
                got += ret;
            }
            return got;
        }

        /// <summary>
        /// Lets a protocol refuse a length read from the wire before allocating for it; only a
        /// transport that knows how much data it holds can check.
        /// </summary>
        public virtual void CheckReadBytesAvailable(long count)
        {
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class TTransportException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            NotOpen,
            AlreadyOpen,
            TimedOut,
            EndOfFile
        }

        public TTransportException(string message) : this(ExceptionType.Unknown, message)
        {
        }

        public TTransportException(ExceptionType type, string message, Exception inner = null) : base(message, inner)
        {
            Type = type;
        }

        public ExceptionType Type { get; }
    }
}
