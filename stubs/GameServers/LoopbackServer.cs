// Stand-in for the listening part of the game's servers: accepts connections on this machine, serves each
// on a thread of its own, and closes them all when it stops.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServers
{
    public abstract class LoopbackServer : IDisposable
    {
        readonly TcpListener listener;
        readonly List<TcpClient> open = new List<TcpClient>();

        protected LoopbackServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Starts taking connections; a server calls it once its own setup is done.</summary>
        protected void Listen()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        /// <summary>Answers one connection until the client goes away; the connection is closed after.</summary>
        protected abstract void Serve(TcpClient client);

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
                new Thread(() => ServeAndClose(client)) { IsBackground = true }.Start();
            }
        }

        void ServeAndClose(TcpClient client)
        {
            try
            {
                Serve(client);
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
                client.Close();
            }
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
