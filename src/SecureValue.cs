/*
 * Holds one string value encrypted with TripleDES in ECB mode, using a key taken from a SHA-256
 * hash of projKey, and tagged with an MD5 hash of a caller-chosen key. Each SetValue replaces the
 * previous entry. GetValue decrypts and parses the value as an int only when the caller's key
 * hashes to the stored tag, and returns 0 otherwise.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class SecureValue
{
    byte[]  secret;
    string  value;
    string  key;
    bool isInit = false;

    private string projKey = "<project-secret>";
    

    public SecureValue()
    {
        Init();
    }

    public SecureValue(string _key, string _value)
        : this()
    {
        SetValue(_key, _value);
    }

    public SecureValue(string _key, int _value)
        :this()
    {
        SetValue(_key, _value.ToString());
    }
    
    void Init()
    {
        if (isInit)
            return;

        isInit = true;
        SHA256 sha = SHA256.Create();
        byte[] hash = sha.ComputeHash(UTF8Encoding.UTF8.GetBytes(projKey));
        // The first 24 bytes of the 32-byte SHA-256 hash become the 192-bit TripleDES key.
        secret = new byte[24];
        System.Array.Copy(hash, secret, secret.Length);
    }

    public void SetValue( string _key, int _value)
    {
        SetValue(_key, _value.ToString());
    }

    public void SetValue( string _key, string _value)
    {
        if (isInit == false)
            Init();

        MD5 md5 = MD5.Create();
        byte[] md5key = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(_key));
        // The MD5 bytes are turned into a string only to compare keys.
        string encryKey = UTF8Encoding.UTF8.GetString(md5key);

        byte[]	data = UTF8Encoding.UTF8.GetBytes(_value);
        TripleDES des = new TripleDESCryptoServiceProvider ();
        des.Key = secret;
        des.Mode = CipherMode.ECB;
        ICryptoTransform desdecrypt = des.CreateEncryptor();
        
        byte[] outdata = desdecrypt.TransformFinalBlock(data, 0, data.Length);

        // Overwrites the earlier key and value, so an instance holds one entry.
        key = encryKey;
        value = System.Convert.ToBase64String( outdata);						//Base64 인코딩				
    }        
    
    public int GetValue(string _key)
    {
        if (isInit == false)
            return 0;

        MD5 md5 = MD5.Create();
        byte[] md5key = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(_key));
        string encryKey = UTF8Encoding.UTF8.GetString(md5key);

        // A different key, or a key never set (still null), gives 0.
        if( string.Compare(encryKey, key ) != 0 )
            return 0;
        
        byte[]	data = System.Convert.FromBase64String(value);					//Base64 인코딩 해지

        TripleDES des = new TripleDESCryptoServiceProvider();        
        des.Key = secret;
        des.Mode = CipherMode.ECB;        
        ICryptoTransform desdecrypt = des.CreateDecryptor();

        byte[] outdata = desdecrypt.TransformFinalBlock(data, 0, data.Length);
        // A value stored as non-numeric text through the string overload makes int.Parse throw.
        return int.Parse(UTF8Encoding.UTF8.GetString(outdata));
    }
}
