/*
 * Produces a salted MD5 digest as Base64. The plain text and the salt are encoded as big-endian
 * UTF-16, concatenated text first, then hashed. The salt bytes are appended after the 16-byte
 * digest before encoding, so the result carries its own salt.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class JcSaveServiceHashWithSalt
{
    public static String ComputeHash(String plainText, String salt)
    {
        var plainTextBytes = Encoding.BigEndianUnicode.GetBytes(plainText);
        var saltBytes = Encoding.BigEndianUnicode.GetBytes(salt);
        var plainTextWithSaltBytes = new byte[plainTextBytes.Length + saltBytes.Length];

        for (int i = 0; i < plainTextBytes.Length; i++)
        {
            plainTextWithSaltBytes[i] = plainTextBytes[i];
        }
        for (int i = 0; i < saltBytes.Length; i++)
        {
            plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];
        }

        HashAlgorithm hash = new MD5CryptoServiceProvider();
        byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);
        
        // For a two-character salt, the buffer is 16 + 4 = 20 bytes, which Base64 renders as 28
        // characters.
        byte[] hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashWithSaltBytes[i] = hashBytes[i];
        }
        for (int i = 0; i < saltBytes.Length; i++)
        {
            hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];
        }

        string hashValue = Convert.ToBase64String(hashWithSaltBytes);

        return hashValue;
    }
}
