using UnityEngine;
using System;

using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Singleton that derives the TripleDES key for encrypted PlayerPrefs values and offers RSA and MD5
/// helpers.
/// </summary>
public class CustomManager : MonoBehaviour 
{
	private static CustomManager _instance;
	private string projKey = "PROJECT_KEY_PLACEHOLDER";

	public static byte[] secret;

	// static functions
	public static CustomManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
						
			MD5 md5 = new MD5CryptoServiceProvider();
			// secret is the 16-byte MD5 of projKey. SetString and GetString use it as their key,
			// so an Awake must run before either is called. Changing projKey leaves earlier saved
			// values undecodable.
			secret = md5.ComputeHash(Encoding.UTF8.GetBytes(projKey));
		}
		else
		{
			Destroy(this);
			Destroy(gameObject);
		}
    }
	
	public static void SetString(string _key, string _value)
	{
		MD5 md5 = MD5.Create();
    	byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
		// The stored key is the MD5 of _key read back as UTF-8 text. GetString builds it the same
		// way, and the two must stay identical.
		string md5Key = Encoding.UTF8.GetString(hash);
		byte[] valueBytes = Encoding.UTF8.GetBytes(_value);
		
		// Create a new TripleDESCryptoServiceProvider object
        TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
		
		// Set the secret key for the tripleDES algorithm
        tdsp.Key = secret;

        // Mode of operation. there are other 4 modes. 
        // We choose ECB (Electronic code Book)
        tdsp.Mode = CipherMode.ECB;
		
		// Create a new ITransform 
        ICryptoTransform cTransform = tdsp.CreateEncryptor();
		
		// Transform the specified region of the specified array of bytes.
        byte[] resultArray = cTransform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
		// Saved as Base64 because PlayerPrefs holds strings, not bytes.
		PlayerPrefs.SetString(md5Key, System.Convert.ToBase64String(resultArray, 0, resultArray.Length));
	}
	
	public static string GetString(string _key)
	{
		MD5 md5 = MD5.Create();
    	byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
		string md5Key = Encoding.UTF8.GetString(hash);
		
		if(false == PlayerPrefs.HasKey(md5Key))
		{
			// A missing key reads as "0", not null or empty.
			return "0";
		}
        string loadStr = PlayerPrefs.GetString(md5Key);
		// FromBase64String throws on malformed text, and TransformFinalBlock throws if the padding
		// does not decrypt.
		byte[] valueBytes = System.Convert.FromBase64String(loadStr);
		
		// Create a new TripleDESCryptoServiceProvider object
        TripleDESCryptoServiceProvider tdsp = new TripleDESCryptoServiceProvider();
		
		// Set the secret key for the tripleDES algorithm
        tdsp.Key = secret;

        // Mode of operation. there are other 4 modes. 
        // We choose ECB (Electronic code Book)
        tdsp.Mode = CipherMode.ECB;
		
		// Create a new ITransform 
        ICryptoTransform cTransform = tdsp.CreateDecryptor();
		
		// Transform the specified region of the specified array of bytes.
        byte[] resultArray = cTransform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
        return Encoding.UTF8.GetString(resultArray);
	}
	
	public static RSACryptoServiceProvider GetRSACrypto(string sExponent, string sModulus)
	{
        RSACryptoServiceProvider crypto = new RSACryptoServiceProvider();
        RSAParameters key = new RSAParameters();
        // Both parts arrive Base64-encoded. Only the public key is imported, so this provider can
        // encrypt but not decrypt.
        key.Exponent = Convert.FromBase64String(sExponent);
        key.Modulus = Convert.FromBase64String(sModulus);
        crypto.ImportParameters(key);

        return crypto;
    }
	
    public static string RSAEncryptToBase64(RSACryptoServiceProvider crypto, string data)
	{
            byte[] plain = Encoding.UTF8.GetBytes(data);
            // false selects PKCS#1 v1.5 padding, so the receiver must decrypt with that padding.
            // The UTF-8 bytes must fit in the modulus size minus 11.
            byte[] cipher = crypto.Encrypt(plain, false);

            return Convert.ToBase64String(cipher);
    }
	
	public static string CreateMd5Hash(string input) 
	{
        // Use input string to calculate MD5 hash
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        // This hashes the Encoding.Default bytes, not UTF-8 as the methods above do. The two give
        // the same bytes for ASCII input.
        byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        // Convert the byte array to hexadecimal string
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // "x2" gives two lowercase hex digits per byte, so 16 bytes become 32 characters.
            sb.Append(hashBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
