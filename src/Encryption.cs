using System;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
    /// <summary>
    /// The salt is prepended to the input, so changing it changes every stored hash.
    /// </summary>
    public static string hash = "YOUR_HASH_SALT";

    public static string sha256_hash(string value)
    {
        // Hash of salt + value, UTF-8 encoded; a null value is treated as empty by concatenation.
        string newValue = hash + value;

        // Create a new instance of the SHA256Managed class
        SHA256Managed sha256Hash = new SHA256Managed();

        // Create a byte array from source data
        byte[] dataBytes = Encoding.UTF8.GetBytes(newValue); ;

        // ComputeHash - returns byte array  
        byte[] result = sha256Hash.ComputeHash(dataBytes);

        // Result is always 44 Base64 characters (32 bytes).
        return Convert.ToBase64String(result);
    }
}
