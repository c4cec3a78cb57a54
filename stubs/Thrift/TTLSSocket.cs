// Stand-in for the Apache Thrift runtime: a TCP socket transport secured with TLS (client or server side).
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Thrift.Transport
{
    public class TTLSSocket : TStreamTransport
    {
        private TcpClient client;
        private readonly string host;
        private readonly int port;
        private int timeout;
        private readonly X509Certificate certificate;
        private readonly RemoteCertificateValidationCallback certValidator;
        private readonly bool isServer;

        /// <summary>Wraps an accepted (or connected) client; setupTLS then runs the handshake.</summary>
        public TTLSSocket(TcpClient client, X509Certificate certificate, bool isServer)
        {
            this.client = client;
            this.certificate = certificate;
            this.isServer = isServer;
        }

        /// <summary>
        /// A client socket for host:port. The certificate is offered as client certificate (it is
        /// only used when it has a private key); certValidator judges the server's certificate.
        /// </summary>
        public TTLSSocket(string host, int port, int timeout, X509Certificate certificate, RemoteCertificateValidationCallback certValidator)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
            this.certificate = certificate;
            this.certValidator = certValidator;
        }

        public TcpClient TcpClient => client;

        /// <summary>Send and receive timeout in milliseconds; 0 waits forever. Also bounds Open's connect.</summary>
        public int Timeout
        {
            get => timeout;
            set
            {
                timeout = value;
                if (client != null)
                {
                    client.ReceiveTimeout = client.SendTimeout = value;
                }
            }
        }

        public override bool IsOpen => client != null && client.Connected;

        /// <summary>Connects and runs the TLS handshake. Socket errors come out as SocketException.</summary>
        public override void Open()
        {
            if (IsOpen)
            {
                throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Socket already connected");
            }
            if (string.IsNullOrEmpty(host))
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open null host");
            }
            if (port <= 0)
            {
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open without port");
            }
            client = new TcpClient { NoDelay = true, ReceiveTimeout = timeout, SendTimeout = timeout };
            try
            {
                Task connect = client.ConnectAsync(host, port);
                if (timeout > 0 && Task.WaitAny(new[] { connect }, timeout) < 0)
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                connect.GetAwaiter().GetResult();
                setupTLS();
            }
            catch
            {
                Close();
                throw;
            }
        }

        /// <summary>Runs the handshake; without a validator .NET's own certificate checks apply.</summary>
        public void setupTLS()
        {
            SslStream stream = new SslStream(client.GetStream(), false, certValidator);
            inputStream = outputStream = stream;
            if (isServer)
            {
                stream.AuthenticateAsServer(certificate, certValidator != null, false);
            }
            else
            {
                X509CertificateCollection certs = new X509CertificateCollection();
                if (certificate != null)
                {
                    certs.Add(certificate);
                }
                stream.AuthenticateAsClient(host, certs, false);
            }
        }

        public override void Close()
        {
            base.Close();
            client?.Close();
            client = null;
        }
    }
}
