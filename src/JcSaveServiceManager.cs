/*
 * Performs save-service calls as blocking Thrift RPCs over TLS. Each call opens a fresh TLS socket
 * to the configured server, wraps it in a binary protocol, makes one request and closes the
 * socket. Init fills the server address and port from the production settings and builds the
 * certificate from the Base64 key in JcSaveServiceSettings. Errors are not rethrown: socket errors
 * are mapped through ToSaveServiceResult, other exceptions leave the preset Fail result, and both
 * are logged.
 */
using Thrift.Protocol;
using Thrift.Transport;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System;
using UnityEngine;
using com.selsario.services;

public static class JcSaveServiceManager
{
    private static System.Security.Cryptography.X509Certificates.X509Certificate2 _X509Certificate;

    private static string serverAddress;
    private static int serverPort;
    /// <summary>
    /// Timeout of 3 * 1000 milliseconds, passed as the timeout argument to every TTLSSocket.
    /// </summary>
    private static int timeOut = 3 * 1000;

    public static void Init()
    {
        if (_X509Certificate == null)
        {
            _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        }
        // Address and port are set only while the address is still empty; the develop settings are
        // never chosen here.
        if (string.IsNullOrEmpty(serverAddress))
        {
            serverAddress = JcSaveServiceSettings.ProductionServerUrl;
            serverPort = JcSaveServiceSettings.ProductionServerPort;
        }
    }

    private static System.Security.Cryptography.X509Certificates.X509Certificate2 X509Certificate
    {
        get
        {
            // Lazily builds the same certificate as Init, so calls made without Init still get a
            // certificate.
            if (_X509Certificate == null)
            {
                _X509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
            }
            return JcSaveServiceManager._X509Certificate;
        }
    }

    public static SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
    {
        SaveServiceResult result = SaveServiceResult.Fail;
        try
        {
            TTLSSocket transport = null;
            transport = new TTLSSocket(serverAddress, serverPort, timeOut, X509Certificate, AcceptSert);
            // The using block disposes the protocol even when the call throws; transport.Close
            // runs only when the call returns normally.
            using (TBinaryProtocol protocol = new TBinaryProtocol(transport))
            {
                SaveService.Client client = new SaveService.Client(protocol);
                transport.Open();


                int test = transport.TcpClient.Client.Handle.GetHashCode();
                result = client.PushSaveData(saveData, accessToken);

                transport.Close();
            }
        }
        catch (System.Net.Sockets.SocketException socket)
        {
            // A socket error replaces Fail with a result specific to the error code; any other
            // exception keeps Fail.
            result = socket.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(socket);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex);
        }
        return result;
    }

    public static PullSaveResponse PullSaveData(string accessToken)
    {
        PullSaveResponse result = new PullSaveResponse();
        // Preset so that a failure before the service call returns still yields a response object
        // whose Result is Fail.
        result.Result = SaveServiceResult.Fail;
        try
        {
            TTLSSocket transport = null;
            transport = new TTLSSocket(serverAddress, serverPort, timeOut, X509Certificate, AcceptSert);
            using (TBinaryProtocol protocol = new TBinaryProtocol(transport))
            {
                SaveService.Client client = new SaveService.Client(protocol);
                transport.Open();


                int test = transport.TcpClient.Client.Handle.GetHashCode();
                // On success, the service's response replaces the preset object, so its Result
                // comes from the server.
                result = client.PullSaveData(accessToken);

                transport.Close();
            }
        }
        catch (System.Net.Sockets.SocketException socket)
        {
            result.Result = socket.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(socket);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex);
        }
        return result;
    }

    public static GetMD5Response GetMD5lastSave(string accessToken)
    {
        GetMD5Response result = new GetMD5Response();
        result.Result = SaveServiceResult.Fail;
        
        try
        {
            TTLSSocket transport = null;
            transport = new TTLSSocket(serverAddress, serverPort, timeOut, X509Certificate, AcceptSert);
            using (TBinaryProtocol protocol = new TBinaryProtocol(transport))
            {
                SaveService.Client client = new SaveService.Client(protocol);
                transport.Open();


                int test = transport.TcpClient.Client.Handle.GetHashCode();
                result = client.GetMD5LastSave(accessToken);

                transport.Close();
            }
        }
        catch (System.Net.Sockets.SocketException socket)
        {
            result.Result = socket.SocketErrorCode.ToSaveServiceResult();
            UnityEngine.Debug.LogError(socket);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex);
        }

        return result;
    }
    
    private static bool AcceptSert(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {

        // Certificates that pass normal validation are accepted as they are; otherwise the
        // presented certificate is accepted only if it equals one rebuilt from the configured
        // Base64 key.
        if (sslPolicyErrors == SslPolicyErrors.None)
        {
            return true;
        }

        System.Security.Cryptography.X509Certificates.X509Certificate2 reference = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(JcSaveServiceSettings.GetRSAB64PublicKey()));
        return reference.Equals(certificate);
    }
}
