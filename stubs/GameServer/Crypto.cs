// Stands in for the game server's side of the client's request cipher (src/CProtocol.cs,
// src/HttpPool2.cs, src/AES256.cs): AES-256-CBC with a zero IV and PKCS7 padding, the 256-bit key
// being SHA-256 of the key string's UTF-8 bytes, Base64 text; requests are "json|hmac" with a
// lower-case hex HMAC-SHA1; md5 and sha1 of the session id are lower-case hex.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class Crypto
    {
        public static byte[] MakeKey(string key)
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
        }

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = MakeKey(key);
                aes.IV = new byte[16];
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV, PaddingMode.PKCS7);
                return Convert.ToBase64String(cipher);
            }
        }

        /// <summary>
        /// Returns null when the text is not Base64 or the key does not fit (bad padding).
        /// </summary>
        public static string Decrypt(string base64, string key)
        {
            try
            {
                byte[] cipher = Convert.FromBase64String(base64);
                using (Aes aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.Key = MakeKey(key);
                    byte[] plain = aes.DecryptCbc(cipher, new byte[16], PaddingMode.PKCS7);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string HmacSha1Hex(string text, string key)
        {
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key ?? string.Empty)))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            }
        }

        public static string Md5Hex(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
        }

        public static string Sha1Hex(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
        }

        public static string RandomHex(Random random, int bytes)
        {
            byte[] b = new byte[bytes];
            random.NextBytes(b);
            return Convert.ToHexString(b).ToLowerInvariant();
        }
    }
}
