/*
 * Symmetric file and byte encryption with RijndaelManaged. Encryption and every decryption path
 * derive their key from the same constant, so data written by EncryptFile is read back by the
 * decrypt methods here. EncryptFile streams a file into a CryptoStream. The three decrypt methods
 * wrap file or memory input and share ExecuteDecrypting, which copies the plaintext into the given
 * output stream.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public static class Encryptor
{

    private const string password = "CHANGEME";

    //Encryption
    public static void EncryptFile(string inputFile, string outputFile)
    {

        try
        {

            UnicodeEncoding UE = new UnicodeEncoding();
            // The UTF-16 bytes of the constant are the key material; ExecuteDecrypting derives the
            // same bytes the same way, which a round trip requires.
            byte[] key = UE.GetBytes(password);

            string cryptFile = outputFile;
            FileStream fsCrypt = new FileStream(cryptFile, FileMode.Create);

            RijndaelManaged RMCrypto = new RijndaelManaged();

            CryptoStream cs = new CryptoStream(fsCrypt, RMCrypto.CreateEncryptor(key, key), CryptoStreamMode.Write);

            FileStream fsIn = new FileStream(inputFile, FileMode.Open);

            // Copies the input one byte at a time through the encrypting stream.
            int data;
            while ((data = fsIn.ReadByte()) != -1)  cs.WriteByte((byte)data);



            fsIn.Close();
            // Closing the CryptoStream writes the final padded block, so the output is incomplete
            // until this call.
            cs.Close();
            fsCrypt.Close();

            Debug.LogWarning("Encrypted successfull!!!");


        }
        catch (Exception ex)
        {
            // Errors are only logged; the caller receives no exception.
            Debug.LogError("Encryption failed! " + ex.Message);
        }

    }

    //Decryption
    public static void DecryptFile(string inputFile, string outputFile)
    {

        FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);
        FileStream fsOut = new FileStream(outputFile, FileMode.Create);

        // ExecuteDecrypting logs its own errors, but opening either file can still throw here.
        ExecuteDecrypting(fsCrypt, fsOut);

        fsCrypt.Close();
        fsOut.Close();
        
    }

    public static byte[] DecryptFileToMemory(string inputFile)
    {
        FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);
        MemoryStream outStream = new MemoryStream();

        ExecuteDecrypting(fsCrypt, outStream);

        // The whole plaintext is buffered in memory before being returned.
        byte[] res = outStream.ToArray();

        fsCrypt.Close();
        outStream.Close();

        return res;
    }

    public static byte[] DecryptBytes(byte[] arr)
    {
        MemoryStream inStream = new MemoryStream(arr);
        MemoryStream outStream = new MemoryStream();

        ExecuteDecrypting(inStream, outStream);

        byte[] res = outStream.ToArray();

        inStream.Close();
        outStream.Close();

        return res;
    }

    private static void ExecuteDecrypting(Stream inStream, Stream outStream)
    {
        try
        {
            UnicodeEncoding UE = new UnicodeEncoding();

            byte[] key = UE.GetBytes(password);

            RijndaelManaged RMCrypto = new RijndaelManaged();

            CryptoStream cs = new CryptoStream(inStream, RMCrypto.CreateDecryptor(key, key), CryptoStreamMode.Read);

            // Reading through the CryptoStream decrypts and strips the padding; -1 marks the end.
            int data;
            while ((data = cs.ReadByte()) != -1)  outStream.WriteByte((byte)data);

            cs.Close();

            Debug.LogWarning("Decrypted successfull! ");

        }
        catch (Exception ex)
        {
			Debug.LogError(ex.Message);
        }
    }


}
