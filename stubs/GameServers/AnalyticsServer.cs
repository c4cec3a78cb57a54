// Stand-in for the game's analytics server: keeps the frames JAnalytics sends (a compact Thrift
// com.selsario.analytics.MessageWrap, framed as the support requests are and taken on the support
// listener) in the data folder's analytics/<uid>/ folder, each action and profile as received in a file
// of its own (<id>.action, a compact Thrift UserAction; <id>.profile, a compact Thrift UserProfile).
// The sender waits for no answer.
using System;
using System.IO;
using com.selsario.analytics;
using Thrift.Transport;

namespace GameServers
{
    public class AnalyticsServer
    {
        readonly string folder;

        public AnalyticsServer(string dataFolder)
        {
            folder = Directory.CreateDirectory(Path.Combine(dataFolder, "analytics")).FullName;
        }

        /// <summary>Keeps what the frame holds; false when it holds no action and no profile, as a support request does.</summary>
        public bool Keep(byte[] frame)
        {
            MessageWrap message = TMemoryBuffer.DeSerializeCompact<MessageWrap>(frame);
            if (message.Action != null)
                Keep(message.Action.Uid, ".action", TMemoryBuffer.SerializeCompact(message.Action));
            if (message.Profile != null)
                Keep(message.Profile.Uid, ".profile", TMemoryBuffer.SerializeCompact(message.Profile));
            return message.Action != null || message.Profile != null;
        }

        void Keep(string uid, string kind, byte[] data)
        {
            string user = Directory.CreateDirectory(Path.Combine(folder, uid)).FullName;
            File.WriteAllBytes(Path.Combine(user, Guid.NewGuid() + kind), data);
        }
    }
}
