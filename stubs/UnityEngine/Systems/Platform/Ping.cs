// Stand-in for Unity's Ping: an ICMP echo sent on a background task; isDone turns true only when an answer comes.
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        volatile bool done;

        public Ping(string address)
        {
            Task.Run(() =>
            {
                try
                {
                    using (var sender = new System.Net.NetworkInformation.Ping())
                        done = sender.Send(address, 2000).Status == System.Net.NetworkInformation.IPStatus.Success;
                }
                catch (System.Exception)
                {
                }
            });
        }

        public bool isDone => done;
    }
}
