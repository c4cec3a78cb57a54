/*
 * Hashes a byte array with MD5 and returns the 16-byte digest as a Base64 string.
 */
using System;
using System.Security.Cryptography;

public class MD5Util
{
    public static string GetMD5InBase64(byte[] bytes)
    {
        var md5Provider = new MD5CryptoServiceProvider();
        var md5Hash = md5Provider.ComputeHash(bytes);
        return Convert.ToBase64String(md5Hash);
    }
}
