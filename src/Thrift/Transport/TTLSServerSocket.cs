/*
 * Accepts TLS-wrapped TCP connections for the Thrift transport layer. The constructor requires a
 * certificate with a private key and creates a TcpListener on all interfaces. Listen starts that
 * listener. Each Accept, through the AcceptImpl hook, blocks for one client, applies the timeout,
 * runs the TLS setup and can wrap the result in a buffered transport. Close stops the listener and
 * clears it, after which AcceptImpl throws NotOpen.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace Thrift.Transport
{
  public class TTLSServerSocket : TServerTransport
  {
    /**
     * Underlying server with socket
     */
    private TcpListener server = null;

    /**
     * Port to listen on
     */
    private int port = 0;

    /**
     * Timeout for client sockets
     */
    private int clientTimeout = 0;

    /**
     * Use TBufferedTransport for sockets
     */
    private bool useBufferedSockets = false;

    /**
     * Server certificate
     */
    private X509Certificate serverCertificate = null;

    /**
     * Creates a TLS server socket on the given port
     */
    public TTLSServerSocket(int port, X509Certificate2 certificate) : this(port, 0, certificate)
    {
    }

    public TTLSServerSocket(int port, int clientTimeout, X509Certificate2 certificate) : this(port, clientTimeout, false, certificate)
    {
    }

    public TTLSServerSocket(int port, int clientTimeout, bool useBufferedSockets, X509Certificate2 certificate)
    {
      // Checked before any socket is created, so a certificate without a private key fails before
      // a port is touched.
      if (!certificate.HasPrivateKey)
        throw new TTransportException(TTransportException.ExceptionType.Unknown, "Your server-certificate needs to have a private key");

      this.port = port;
      this.clientTimeout = clientTimeout;
      this.serverCertificate = certificate;
      this.useBufferedSockets = useBufferedSockets;

      try {
        // construct server socket
        this.server = new TcpListener(System.Net.IPAddress.Any, this.port);
        // NoDelay turns off Nagle batching, so small Thrift frames are sent at once instead of
        // being held back.
        this.server.Server.NoDelay = true;
      } catch(Exception) {
        // Any failure while building the listener is reported as a TTransportException naming the
        // port.
        server = null;
        throw new TTransportException("Could not create ServerSocket on port " + port + ".");
      }
    }

    public override void Listen()
    {
      // Make sure not to block on accept
      if (this.server != null) {
        // When server is null, Listen does nothing and throws nothing.
        try {
          this.server.Start();
        } catch (SocketException sx) {
          throw new TTransportException("Could not accept on listening socket: " + sx.Message);
        }
      }
    }

    protected override TTransport AcceptImpl()
    {
      if (this.server == null) {
        throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No underlying server socket.");
      }

      try {

        TcpClient tcpClient = this.server.AcceptTcpClient();
        // The same timeout in milliseconds governs reads and writes; the default 0 means TcpClient
        // waits without limit.
        tcpClient.ReceiveTimeout = tcpClient.SendTimeout = this.clientTimeout;
        var socket = new TTLSSocket(tcpClient, this.serverCertificate, true);
        
        try {
          socket.setupTLS();
        } catch (Exception) {
          socket.Close();
          tcpClient.Close();
          throw;
        }
        if (this.useBufferedSockets) {
          TBufferedTransport 
            trans = new TBufferedTransport(socket);
          return trans;
        }
        return socket;
      } catch (Exception ex)
      {
        // Every failure here, including handshake errors and TTransportExceptions, is rewrapped
        // with the full exception text as its message.
        throw new TTransportException(ex.ToString());
      }
    }

    /**
     * Closes the socket.
     */
    public override void Close()
    {
      // Close the underlying server socket if it is open.
      if (this.server != null) {
        try {
          server.Stop();
        } catch (Exception e) {
          throw new TTransportException("WARNING: Could not close server socket: " + e);
        }
      }
      // Reached only if Stop succeeded or server was already null; after this, Listen does nothing
      // and AcceptImpl throws NotOpen.
      this.server = null;
    }
  }
}
