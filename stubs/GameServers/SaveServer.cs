// Stand-in for the game's cloud save server (SaveService, Thrift binary over TLS, as JcSaveServiceManager
// calls it): keeps the latest save of the account an access token belongs to and gives it back, or its MD5.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using com.selsario.services;
using Thrift.Protocol;

namespace GameServers
{
    public class SaveServer : ThriftTlsServer
    {
        readonly Accounts accounts;

        public SaveServer(int port, X509Certificate2 certificate, Accounts accounts) : base(port, certificate)
        {
            this.accounts = accounts;
        }

        protected override bool Answer(TMessage call, TProtocol protocol, ref string accessToken)
        {
            switch (call.Name)
            {
                case "PushSaveData":
                    var push = Read<SaveService.PushSaveData_args>(protocol);
                    string file = accounts.SaveFile(push.AccessToken);
                    if (file != null)
                        File.WriteAllBytes(file, push.SaveData ?? new byte[0]);
                    return Reply(protocol, call, new SaveService.PushSaveData_result { Success = file != null ? SaveServiceResult.Success : SaveServiceResult.Fail });
                case "PullSaveData":
                    file = accounts.SaveFile(Read<SaveService.PullSaveData_args>(protocol).AccessToken);
                    var pulled = new PullSaveResponse(file != null ? SaveServiceResult.Success : SaveServiceResult.Fail);
                    if (file != null && File.Exists(file))
                        pulled.SaveData = File.ReadAllBytes(file);
                    return Reply(protocol, call, new SaveService.PullSaveData_result { Success = pulled });
                case "GetMD5LastSave":
                    file = accounts.SaveFile(Read<SaveService.GetMD5LastSave_args>(protocol).AccessToken);
                    var md5 = new GetMD5Response(file != null ? SaveServiceResult.Success : SaveServiceResult.Fail);
                    if (file != null && File.Exists(file))
                        md5.MD5 = Convert.ToBase64String(MD5.HashData(File.ReadAllBytes(file)));
                    return Reply(protocol, call, new SaveService.GetMD5LastSave_result { Success = md5 });
                default:
                    return false;
            }
        }
    }
}
