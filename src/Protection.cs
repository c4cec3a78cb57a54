/*
 * Holds the game's RSA public key and a shared AES provider for session encryption. The
 * singleton's Awake loads the key from an XML resource; Encrypt and GenerateSessionAes then
 * encrypt with it, the latter producing a fresh AES key and IV plus an RSA-wrapped copy of the
 * key. Decrypt uses the static AES provider, so GenerateSessionAes must have run first. Compare
 * and ToKey are standalone byte helpers.
 */
using System.Security.Cryptography;
using UnityEngine;
using global::System.IO;
using global::System.Xml.Serialization;

public class Protection : MonoBehaviour
{
	/// <summary>
	/// aes_key and IV are the plain session values; aes_sec_key is the same key RSA-encrypted.
	/// </summary>
	public class ProtectionInfo
	{
		public byte[] aes_key;

		public byte[] aes_sec_key;

		public byte[] IV;
	}

	private static RSACryptoServiceProvider csp;

	private static AesCryptoServiceProvider aes;

	private static Protection _instance;

	public static Protection Instance
	{
		get
		{
			if (_instance == null)
			{
				// AddComponent runs Awake immediately, so the RSA key is loaded before Instance
				// returns.
				_instance = new GameObject("Protection").AddComponent<Protection>();
				UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private void Awake()
	{
		// A second component leaves the first instance and its key in place.
		if (_instance != null && _instance != this)
		{
			return;
		}
		_instance = this;
		RSAParameters parameters = LoadRsa();
		csp = new RSACryptoServiceProvider();
		csp.ImportParameters(parameters);
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private static RSAParameters LoadRsa()
	{
		// Expects a TextAsset named public_rsa holding XML-serialized RSAParameters; without it
		// textAsset is null and loading throws.
		TextAsset textAsset = Resources.Load("public_rsa") as TextAsset;
		MemoryStream input = new MemoryStream(textAsset.bytes);
		XmlSerializer xmlSerializer = new XmlSerializer(typeof(RSAParameters));
		return (RSAParameters)xmlSerializer.Deserialize(input);
	}

	public ProtectionInfo GenerateSessionAes()
	{
		// Key size is chosen once, from the first legal range: a random step between minimum and
		// maximum, capped at 128 bits. Example: min 128, max 256, skip 64 gives num 2, a pick of
		// 128, 192 or 256, then 128 after the cap. With a zero step the maximum is used uncapped.
		if (aes == null)
		{
			aes = new AesCryptoServiceProvider();
			KeySizes[] legalKeySizes = aes.LegalKeySizes;
			int keySize = 0;
			if (legalKeySizes.Length == 0)
			{
				return null;
			}
			KeySizes keySizes = legalKeySizes[0];
			if (keySizes.SkipSize != 0)
			{
				int num = (keySizes.MaxSize - keySizes.MinSize) / keySizes.SkipSize;
				keySize = keySizes.MinSize + Random.Range(0, num + 1) * keySizes.SkipSize;
				keySize = Mathf.Min(keySize, 128);
			}
			else
			{
				keySize = keySizes.MaxSize;
			}
			aes.KeySize = keySize;
		}
		ProtectionInfo protectionInfo = new ProtectionInfo();
		// Each call makes a new key on the shared provider; the IV is read from it as it stands.
		aes.GenerateKey();
		protectionInfo.aes_key = aes.Key;
		protectionInfo.IV = aes.IV;
		// false selects PKCS#1 v1.5 padding instead of OAEP.
		protectionInfo.aes_sec_key = csp.Encrypt(protectionInfo.aes_key, false);
		return protectionInfo;
	}

	public static byte[] Decrypt(ProtectionInfo pInfo, byte[] EncryptedValue)
	{
		// Decrypts with the key and IV stored in pInfo, not with the provider's current ones.
		ICryptoTransform transform = aes.CreateDecryptor(pInfo.aes_key, pInfo.IV);
		MemoryStream memoryStream = new MemoryStream();
		CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
		cryptoStream.Write(EncryptedValue, 0, EncryptedValue.Length);
		cryptoStream.FlushFinalBlock();
		memoryStream.Position = 0L;
		byte[] array = new byte[memoryStream.Length];
		memoryStream.Read(array, 0, array.Length);
		memoryStream.Close();
		return array;
	}

	public byte[] Encrypt(byte[] data)
	{
		return csp.Encrypt(data, false);
	}

	/// <summary>
	/// Counts differing bytes plus the length difference: [1,2,3] and [1,5] give 1 + 1 = 2, and
	/// identical arrays give 0.
	/// </summary>
	public static int Compare(byte[] b1, byte[] b2)
	{
		int num = 0;
		num += Mathf.Abs(b1.Length - b2.Length);
		for (int i = 0; i < Mathf.Min(b1.Length, b2.Length); i++)
		{
			if (b1[i] != b2[i])
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Maps each of up to 16 characters to its code minus 96, so 'a' becomes 1 and 'c' becomes 3;
	/// remaining bytes stay 0 and longer strings are cut at 16.
	/// </summary>
	public static byte[] ToKey(string str)
	{
		byte[] array = new byte[16];
		char[] array2 = str.ToCharArray();
		int num = Mathf.Min(array2.Length, 16);
		for (int i = 0; i < num; i++)
		{
			array[i] = (byte)(array2[i] - 97 + 1);
		}
		if (num < 16)
		{
			array[num] = 0;
		}
		return array;
	}
}
