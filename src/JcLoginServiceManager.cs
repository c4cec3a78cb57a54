/*
 * Synchronous client for the login service, sending calls over a Thrift binary protocol on a TLS
 * socket. One socket, protocol and client are created lazily and shared by every call; Login,
 * Registration, ReserveUserName and ReleaseUserName open them on demand, while
 * ChangeUserNameOrPassword and Ping use the existing client. Passwords are hashed with a salt
 * before sending, and any failure disconnects all three objects so the next opening call
 * reconnects. Init must run first to set the server address, port and client version.
 */
using System;
using com.selsario.services;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;


public class JcLoginServiceManager
{
    #region NestedClasses
    #endregion

    #region Constants
    /// <summary>
    /// A new object on each access, so callers may overwrite LoginResult without affecting later
    /// calls.
    /// </summary>
    public static LoginServiceResponse FailResponse { get { return new LoginServiceResponse { LoginResult = LoginServiceResult.Fail }; } }
    private const string MD5Salt = "<MD5_SALT>";
    #endregion

    #region Fields
    private static TTLSSocket _socket;
    private static TProtocol _protocol;
    private static LoginService.Client _client;
    private static X509Certificate2 _X509Certificate;
    /// <summary>
    /// Passed both to the socket constructor and to its Timeout property.
    /// </summary>
    private static int timeOut = 100;
    #endregion

    #region Properties
    private static string serverAddress;
    private static int serverPort;
    private static long clientVersion;

    #endregion

    #region Methods
    #region Init

    /// <summary>
    /// Fills in the production settings only when no address is set, so repeated calls keep the
    /// first values.
    /// </summary>
    public static void Init()
    {
        if(_X509Certificate == null)
        {
            _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        }

        if (string.IsNullOrEmpty(serverAddress))
        {
            serverAddress = JcLoginServiceSettings.ProductionServerUrl;
            serverPort = JcLoginServiceSettings.ProductionServerPort;
            clientVersion = JcLoginServiceSettings.ProductionClientVersion;
        }

    }

    /// <summary>
    /// Builds the certificate from the base64 key in the save-service settings if Init has not
    /// already done so.
    /// </summary>
    private static X509Certificate2 X509Certificate
    {
        get
        {
            if (_X509Certificate == null)
            {
                _X509Certificate = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
            }
            return _X509Certificate;
        }
    }
    #endregion


    /// <summary>
    /// Unlike the other calls, Login invokes the client without locking it.
    /// </summary>
    public static LoginServiceResponse Login(string username, string password)
    {
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
            response = client.Login(username, JcSaveServiceHashWithSalt.ComputeHash(password, MD5Salt), clientVersion);
        }
        catch (System.Net.Sockets.SocketException soketEx)
        {
            // Connection-type socket errors become ConnectionError; any other failure keeps the
            // Fail result.
            response.LoginResult = soketEx.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(soketEx);
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return response;
    }

    /// <summary>
    /// Needs a connection from an earlier opening call; with none, _client is null, the lock
    /// throws, and the general catch returns Fail after disconnecting.
    /// </summary>
    public static LoginServiceResponse ChangeUserNameOrPassword(string newLogin, string newPassword, string lastPasswod)
    {
        var newHashPassword = JcSaveServiceHashWithSalt.ComputeHash(newPassword, MD5Salt);
        var lastPasswordHash = JcSaveServiceHashWithSalt.ComputeHash(lastPasswod, MD5Salt);
        var response = FailResponse;
        try
        {
            lock (_client)
            {
                response = _client.ChangeUserNameOrPassword(newLogin, newHashPassword, lastPasswordHash);
            }
        }
        catch (System.Net.Sockets.SocketException socketEx)
        {
            response.LoginResult = socketEx.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(socketEx);
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return response;
    }


    public static LoginServiceResponse Registration(string userName, string password)
    {
        var hashPassword = JcSaveServiceHashWithSalt.ComputeHash(password, MD5Salt);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
            lock (client)
            {
                response = client.Registration(userName, hashPassword, clientVersion);
            }
        }
        catch (System.Net.Sockets.SocketException soketEx)
        {
            response.LoginResult = soketEx.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(soketEx);
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return response;
    }

    public static LoginServiceResponse ReserveUserName(string userName, string password)
    {
        var hashPassword = JcSaveServiceHashWithSalt.ComputeHash(password, MD5Salt);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
            lock (client)
            {
                response = client.ReserveUserName(userName, hashPassword);
            }
        }
        catch (System.Net.Sockets.SocketException soketEx)
        {
            response.LoginResult = soketEx.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(soketEx);
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return response;
    }

    public static LoginServiceResponse ReleaseUserName(string userName, string password)
    {
        var hashPassword = JcSaveServiceHashWithSalt.ComputeHash(password, MD5Salt);
        var response = FailResponse;
        try
        {
            var socket = InitSocket();
            var protocol = InitProtocol(socket);
            var client = InitClient(protocol);
            lock (client)
            {
                response = client.ReleaseUserName(userName, hashPassword);
            }
        }
        catch (System.Net.Sockets.SocketException soketEx)
        {
            response.LoginResult = soketEx.SocketErrorCode.ToLoginServiceResult();
            Disconnect();
            Debug.LogError(soketEx);
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return response;
    }


    /// <summary>
    /// Returns false on any failure, including having no client yet, and drops the connection.
    /// </summary>
    public static bool Ping()
    {
        bool isPingSuccess = false;
        try
        {
            lock (_client)
            {
                isPingSuccess = _client.Ping();
            }
        }
        catch (Exception ex)
        {
            Disconnect();
            Debug.LogError(ex);
        }
        return isPingSuccess;
    }

    /// <summary>
    /// Reuses the current socket; a new one is built only on first use or after Disconnect.
    /// </summary>
    public static TTLSSocket InitSocket()
    {
        if (_socket == null)
        {
            _socket = new TTLSSocket(serverAddress, serverPort, timeOut, X509Certificate, AcceptSert);
            _socket.Timeout = timeOut;
        }
        return _socket;
    }

    /// <summary>
    /// The socket is opened only when the protocol is first created, so Disconnect must clear both
    /// together for a reconnect to open a fresh socket.
    /// </summary>
    private static TProtocol InitProtocol(TTransport transport)
    {
        if (_protocol == null)
        {
            _protocol = new TBinaryProtocol(transport);
            _socket.Open();
        }
        return _protocol;
    }

    private static LoginService.Client InitClient(TProtocol protocol)
    {
        if (_client == null)
        {
            _client = new LoginService.Client(protocol);
        }
        return _client;
    }

    /// <summary>
    /// Releases socket, protocol and client in that order and nulls them, so the Init methods
    /// rebuild everything on the next opening call.
    /// </summary>
    public static void Disconnect()
    {
        if (_socket != null)
        {
            _socket.Close();
            _socket.Dispose();
            _socket = null;
        }
        if (_protocol != null)
        {
            _protocol.Dispose();
            _protocol = null;
        }
        if (_client != null)
        {
            _client.Dispose();
            _client = null;
        }

    }

    /// <summary>
    /// Certificates that pass standard validation are accepted; otherwise the server certificate is
    /// accepted only if it equals the bundled one, which for X509Certificate means the same issuer
    /// and serial number.
    /// </summary>
    private static bool AcceptSert(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }
        var certWave = new X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        bool cmpResult = certWave.Equals(certificate);
        return cmpResult;
    }
    #endregion
}
