// Stand-in for the game's own servers: the login, save, support and analytics services together, on the
// ports the game's shipped settings name, sharing one data folder and one account store.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace GameServers
{
    public class Servers : IDisposable
    {
        public readonly LoginServer Login;
        public readonly SaveServer Save;
        public readonly SupportServer Support;
        public readonly AnalyticsServer Analytics;

        public Servers(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            var certificate = X509Certificate2.CreateFromPemFile(Beside("server.crt"), Beside("server.key"));
            var accounts = new Accounts(dataFolder);
            Login = new LoginServer(JcLoginServiceSettings.ProductionServerPort, certificate, accounts);
            Save = new SaveServer(JcSaveServiceSettings.ProductionServerPort, certificate, accounts);
            Analytics = new AnalyticsServer(dataFolder);
            Support = new SupportServer(SessionInfo.Instance.ServicePort, File.ReadAllText(Beside("support_rsa.pem")), dataFolder, Analytics);
        }

        static string Beside(string file)
        {
            return Path.Combine(AppContext.BaseDirectory, file);
        }

        public void Dispose()
        {
            Login.Dispose();
            Save.Dispose();
            Support.Dispose();
        }
    }
}
