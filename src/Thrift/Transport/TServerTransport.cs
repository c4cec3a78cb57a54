using UnityEngine;

namespace Thrift.Transport
{
  public abstract class TServerTransport
  {
    /// <summary>
    /// Wraps AcceptImpl so callers never receive null; a null result from a subclass becomes a
    /// TTransportException instead.
    /// </summary>
    public TTransport Accept()
    {
      TTransport transport = AcceptImpl();
      if (transport == null)
      {
        throw new TTransportException("accept() may not return NULL");
      }
      return transport;
    }

    // Since method names in .NET are generally
    // supposed to be Pascal cased, the name
    // AcceptImpl() may be misleading but this
    // is to keep names alike in all the implementations.
    protected abstract TTransport AcceptImpl();
    public abstract void Listen();
    public abstract void Close();
  }
}
