/*
 * Converts strings to Base64 AES ciphertext and back. AES256 fixes the cipher settings and takes a
 * raw key, while AES256Cipher hashes a text key into one. Each call builds its own
 * RijndaelManaged, so a string round-trips only when both directions receive the same key bytes.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System;
using System.Linq;
using System.IO;
namespace SytaTo {
	public class AES256
	{
		public AES256 ()
		{
		}

        /// <summary>
        /// UTF-8 bytes are PKCS7-padded to whole 16-byte blocks before Base64. For example, 5 bytes
        /// become one block (24 Base64 characters), and 16 bytes grow to 32 because PKCS7 always
        /// adds padding.
        /// </summary>
        public static string AES_encrypt(String Input, byte[] key)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            aes.Key = key;
            aes.IV = new byte[16];

            var encrypt = aes.CreateEncryptor(aes.Key, aes.IV);
            byte[] encrypted = null;

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encrypt, CryptoStreamMode.Write))
                {
                    byte[] xXml = Encoding.UTF8.GetBytes(Input);
                    cs.Write(xXml, 0, xXml.Length);
                }

                // The array is read only after the CryptoStream is disposed, since disposal writes
                // the final padded block.
                encrypted = ms.ToArray();
            }

            return Convert.ToBase64String(encrypted);
        }

        public static string AES_decrypt(String Input, byte[] key)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;

            aes.Key = key;
            aes.IV = new byte[16];

            var decrypt = aes.CreateDecryptor();
            byte[] decrypted = null;

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
                {
                    // Invalid Base64 throws FormatException. A wrong key or damaged data usually
                    // fails the padding check and throws CryptographicException when the
                    // CryptoStream closes.
                    byte[] xXml = Convert.FromBase64String(Input);
                    cs.Write(xXml, 0, xXml.Length);
                }

                decrypted = ms.ToArray();
            }

            return Encoding.UTF8.GetString(decrypted);
        }
    }

    /// <summary>
    /// AES256 with a string key, as CProtocol and HttpPool2 call it: Base64 text in and out.
    /// The 256-bit key is SHA-256 of the key string's UTF-8 bytes (an empty string too); the
    /// cipher is AES256's (CBC, PKCS7, zero IV). The server stand-in derives the key the same way.
    /// </summary>
    public class AES256Cipher
    {
        public string AES_encrypt(string text, string key)
        {
            return AES256.AES_encrypt(text, MakeKey(key));
        }

        public string AES_decrypt(string text, string key)
        {
            return AES256.AES_decrypt(text, MakeKey(key));
        }

        public static byte[] MakeKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Null counts as an empty string, and the 32-byte digest matches the 256-bit key
                // size AES256 sets.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }
    }
}
