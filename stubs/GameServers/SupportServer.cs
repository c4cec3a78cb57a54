// Stand-in for the game's support server: takes requests over TCP as the game's TcpRequest sends them
// (a 4-byte big-endian length, then a compact Thrift MessageWrap), files a support request or a status
// check under a new id in the data folder's support/ folder and answers that id, and answers a solution
// check with the solution put in for its id (support/<id>.solution, a compact Thrift Solution), encrypted
// with the session key the check carries, or with none. Other operations get an empty answer. The
// analytics sender's frames come to the same port; they are handed to the analytics server unanswered.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using com.selsario.services;
using Thrift.Transport;

namespace GameServers
{
    public class SupportServer : LoopbackServer
    {
        readonly RSA rsa = RSA.Create();
        readonly string folder;
        readonly AnalyticsServer analytics;

        public SupportServer(int port, string privateKeyPem, string dataFolder, AnalyticsServer analytics) : base(port)
        {
            this.analytics = analytics;
            rsa.ImportFromPem(privateKeyPem);
            folder = Directory.CreateDirectory(Path.Combine(dataFolder, "support")).FullName;
            Listen();
        }

        /// <summary>Where a solution for the request with this id is put in.</summary>
        public string SolutionFile(string requestId)
        {
            return Path.Combine(folder, requestId + ".solution");
        }

        protected override void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            var length = new byte[4];
            while (stream.ReadAtLeast(length, 4, false) == 4)
            {
                var request = new byte[BigEndian(length)];
                stream.ReadExactly(request);
                if (analytics.Keep(request))
                    continue;
                byte[] answer = TMemoryBuffer.SerializeCompact(Answer(request));
                stream.Write(BigEndian(answer.Length));
                stream.Write(answer);
            }
        }

        static int BigEndian(byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        // A request that cannot be read or opened gets an empty answer.
        SupportRequestAnswer Answer(byte[] data)
        {
            try
            {
                return Answer(TMemoryBuffer.DeSerializeCompact<MessageWrap>(data));
            }
            catch (Exception)
            {
                return new SupportRequestAnswer();
            }
        }

        SupportRequestAnswer Answer(MessageWrap request)
        {
            var answer = new SupportRequestAnswer();
            // The sender's online id, sealed with the support key's public half.
            byte[] onlineId = rsa.Decrypt(request.Sid, RSAEncryptionPadding.Pkcs1);
            switch (request.Opp)
            {
                case ServiceOpp.SupportRequest:
                case ServiceOpp.StatusCheck:
                    answer.Uid = Guid.NewGuid().ToString();
                    File.WriteAllBytes(Path.Combine(folder, answer.Uid + ".request"), TMemoryBuffer.SerializeCompact(request));
                    File.WriteAllBytes(Path.Combine(folder, answer.Uid + ".online"), onlineId);
                    break;
                case ServiceOpp.SolutionCheck:
                    if (!Guid.TryParse(request.RequestUid, out _))
                        break;
                    answer.Uid = request.RequestUid;
                    string solution = SolutionFile(request.RequestUid);
                    if (File.Exists(solution) && request.Session != null)
                    {
                        using (Aes aes = Aes.Create())
                        {
                            aes.Key = rsa.Decrypt(request.Session.Key, RSAEncryptionPadding.Pkcs1);
                            answer.Solution = aes.EncryptCbc(File.ReadAllBytes(solution), request.Session.Iv);
                        }
                    }
                    break;
            }
            return answer;
        }
    }
}
