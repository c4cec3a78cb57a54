// Stand-in for the game's own servers (login, cloud save, support, analytics): starts them on this machine
// until Ctrl+C. The first argument names the data folder.
using System;
using System.IO;
using System.Threading;

namespace GameServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-servers");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using (var servers = new Servers(data))
            {
                Console.WriteLine("login on 127.0.0.1:{0}, save on 127.0.0.1:{1}, support and analytics on 127.0.0.1:{2}; data in {3}; Ctrl+C stops",
                    servers.Login.Port, servers.Save.Port, servers.Support.Port, Path.GetFullPath(data));
                stop.WaitOne();
            }
        }
    }
}
