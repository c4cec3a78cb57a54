namespace Thrift.Transport
{
  /// <summary>
  /// Factory to create TTransport instances
  /// </summary>
  public class TTransportFactory
  {
    /// <summary>
    /// Default implementation does nothing, just returns the transport given.
    /// </summary>
    public virtual TTransport GetTransport(TTransport trans)
    {
      // Subclasses override this to wrap the transport, for example in a TBufferedTransport.
      return trans;
    }
  }
}
