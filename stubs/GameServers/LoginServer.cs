// Stand-in for the game's login server (LoginService, Thrift binary over TLS, as JcLoginServiceManager
// calls it): reserves, releases and registers names, logs in by name and password hash, changes the name
// or password of the account the connection logged into, and answers pings.
using System;
using System.Security.Cryptography.X509Certificates;
using com.selsario.services;
using Thrift.Protocol;

namespace GameServers
{
    /// <summary>
    /// Answer dispatches on the Thrift method name, reads its arguments, calls Accounts and
    /// replies. The ref accessToken carries the connection's token from call to call. A failed
    /// Login or Registration leaves any earlier token in place. Unknown names return false.
    /// </summary>
    public class LoginServer : ThriftTlsServer
    {
        readonly Accounts accounts;

        public LoginServer(int port, X509Certificate2 certificate, Accounts accounts) : base(port, certificate)
        {
            this.accounts = accounts;
        }

        static LoginServiceResponse Response(LoginServiceResult result, string accessToken = null)
        {
            var response = new LoginServiceResponse(result, false) { ServerTimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            if (accessToken != null)
                response.AccessToken = accessToken;
            return response;
        }

        protected override bool Answer(TMessage call, TProtocol protocol, ref string accessToken)
        {
            string token;
            switch (call.Name)
            {
                case "Login":
                    var login = Read<LoginService.Login_args>(protocol);
                    LoginServiceResult logged = accounts.Login(login.UserName, login.PasswordHash, out token);
                    accessToken = token ?? accessToken;
                    return Reply(protocol, call, new LoginService.Login_result { Success = Response(logged, token) });
                case "Registration":
                    var registration = Read<LoginService.Registration_args>(protocol);
                    LoginServiceResult registered = accounts.Register(registration.UserName, registration.PasswordHash, out token);
                    accessToken = token ?? accessToken;
                    return Reply(protocol, call, new LoginService.Registration_result { Success = Response(registered, token) });
                case "ReserveUserName":
                    var reserve = Read<LoginService.ReserveUserName_args>(protocol);
                    return Reply(protocol, call, new LoginService.ReserveUserName_result { Success = Response(accounts.Reserve(reserve.UserName, reserve.PasswordHash)) });
                case "ReleaseUserName":
                    var release = Read<LoginService.ReleaseUserName_args>(protocol);
                    return Reply(protocol, call, new LoginService.ReleaseUserName_result { Success = Response(accounts.Release(release.UserName, release.PasswordHash)) });
                case "ChangeUserNameOrPassword":
                    var change = Read<LoginService.ChangeUserNameOrPassword_args>(protocol);
                    // With a null token Change refuses, and the reply repeats the token only on
                    // success.
                    LoginServiceResult changed = accounts.Change(accessToken, change.NewUserName, change.NewPasswordHash, change.LastPasswordHash);
                    return Reply(protocol, call, new LoginService.ChangeUserNameOrPassword_result { Success = Response(changed, changed == LoginServiceResult.Success ? accessToken : null) });
                case "Ping":
                    Read<LoginService.Ping_args>(protocol);
                    return Reply(protocol, call, new LoginService.Ping_result { Success = true });
                default:
                    return false;
            }
        }
    }
}
