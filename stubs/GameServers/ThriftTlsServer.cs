// Stand-in for the transport of the game's login and save servers: a TLS listener on this machine that
// answers the Thrift binary calls each connection sends, as the game's TTLSSocket clients make them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServers
{
    public abstract class ThriftTlsServer : IDisposable
    {
        readonly TcpListener listener;
        readonly X509Certificate2 certificate;
        readonly List<TcpClient> open = new List<TcpClient>();

        protected ThriftTlsServer(int port, X509Certificate2 certificate)
        {
            this.certificate = certificate;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            // The first handshake of a process is slow while the TLS stack loads: one made here keeps
            // that out of the game's short timeouts.
            using (var first = new TTLSSocket(IPAddress.Loopback.ToString(), Port, 10000, null, (sender, cert, chain, errors) => true))
            {
                first.Open();
            }
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Reads the call's arguments and writes its reply; false for a call the service does not have.</summary>
        protected abstract bool Answer(TMessage call, TProtocol protocol, ref string accessToken);

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (open)
                {
                    open.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            var socket = new TTLSSocket(client, certificate, true);
            // The account a connection logged into, for the calls that act on it.
            string accessToken = null;
            try
            {
                socket.setupTLS();
                var transport = new TBufferedTransport(socket);
                var protocol = new TBinaryProtocol(transport);
                while (Answer(protocol.ReadMessageBegin(), protocol, ref accessToken))
                {
                    transport.Flush();
                }
            }
            catch (Exception)
            {
                // the client went away, or sent what is not the service's protocol
            }
            finally
            {
                lock (open)
                {
                    open.Remove(client);
                }
                socket.Close();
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

        public void Dispose()
        {
            listener.Stop();
            lock (open)
            {
                foreach (TcpClient client in open)
                {
                    client.Close();
                }
            }
        }
    }
}
