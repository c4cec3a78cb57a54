// Stand-in for the transport of the game's login and save servers: a TLS listener on this machine that
// answers the Thrift binary calls each connection sends, as the game's TTLSSocket clients make them.
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServers
{
    public abstract class ThriftTlsServer : LoopbackServer
    {
        readonly X509Certificate2 certificate;

        protected ThriftTlsServer(int port, X509Certificate2 certificate) : base(port)
        {
            this.certificate = certificate;
            Listen();
            // The first handshake of a process is slow while the TLS stack loads: one made here keeps
            // that out of the game's short timeouts.
            using (var first = new TTLSSocket(IPAddress.Loopback.ToString(), Port, 10000, null, (sender, cert, chain, errors) => true))
            {
                first.Open();
            }
        }

        /// <summary>Reads the call's arguments and writes its reply; false for a call the service does not have.</summary>
        protected abstract bool Answer(TMessage call, TProtocol protocol, ref string accessToken);

        protected override void Serve(TcpClient client)
        {
            using (var socket = new TTLSSocket(client, certificate, true))
            {
                // The account a connection logged into, for the calls that act on it.
                string accessToken = null;
                socket.setupTLS();
                var transport = new TBufferedTransport(socket);
                var protocol = new TBinaryProtocol(transport);
                while (Answer(protocol.ReadMessageBegin(), protocol, ref accessToken))
                {
                    transport.Flush();
                }
            }
        }

        protected static T Read<T>(TProtocol protocol) where T : TBase, new()
        {
            var args = new T();
            args.Read(protocol);
            protocol.ReadMessageEnd();
            return args;
        }

        protected static bool Reply(TProtocol protocol, TMessage call, TBase result)
        {
            protocol.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
            result.Write(protocol);
            protocol.WriteMessageEnd();
            return true;
        }
    }
}
