/*
 * Static helpers that turn strings or bytes into lowercase hex digests (SHA-1, HMAC-SHA1, MD5) and
 * convert between text and Base64. The static constructor turns KEY into bytes once, and both
 * ComputeHmac overloads fall back to those bytes when no key is passed. Text is read as ASCII
 * everywhere except in HashSha1, which hashes UTF-8.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using SytaTo;

namespace SytaTo
{
    /// <summary>
    /// Http 클라이언트가 보내는 암호화된 태그 정보
    /// </summary>
    public static class HttpCrypto
    {
        // 암호화 시리얼 키(MAC을 위해 공유함)
        private const string KEY = "HMAC_KEY_PLACEHOLDER";
        private static byte[] key;

        static HttpCrypto()
        {
            key = Encoding.ASCII.GetBytes(KEY);
        }

        /// <summary>
        /// Sha1 HASH 생성
        /// </summary>
        /// <returns>The sha1.</returns>
        /// <param name="input">Input.</param>
        public static byte[] HashSha1(string input)
        {
            byte[] hash = null;

            using (SHA1Managed sha = new SHA1Managed())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
            }

            string value = string.Empty;

            // Each byte becomes two lowercase hex digits, and PadLeft keeps leading zeros; for
            // example, 10 gives "a" and then "0a". The result is 40 characters, returned as ASCII
            // bytes rather than the raw 20-byte digest.
            for (int i = 0; i < hash.Length; i++)
            {
                value += Convert.ToString(hash[i], 16).PadLeft(2, '0');
            }

            return Encoding.ASCII.GetBytes(value);
        }

        /// <summary>
        /// hmac-sha1(weak) 암호화
        /// </summary>
        /// <returns>The hmac.</returns>
        /// <param name="input">Input.</param>
        public static string ComputeHmac(string input, byte[] hKey = null)
        {
            // Null or empty input returns null, unlike the byte overload, which returns an empty
            // string.
            if (string.IsNullOrEmpty(input))
            {
                return null;
            }

            if (hKey == null)
            {
                hKey = key;
            }

            // Characters outside ASCII are replaced with '?' before hashing, so strings that
            // differ only in such characters give the same HMAC.
            byte[] bytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = null;

            using (HMACSHA1 hmac = new HMACSHA1(hKey))
            {
                hash = hmac.ComputeHash(bytes);
            }

            // BitConverter gives pairs like "AB-CD"; dropping the dashes and lowering the case
            // yields 40 lowercase hex characters.
            string buf = BitConverter.ToString(hash);
            return buf.Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// hmac-sha1(weak) 암호화
        /// </summary>
        /// <returns>The hmac.</returns>
        /// <param name="bytes">Input.</param>
        public static string ComputeHmac(byte[] bytes, int offset = 0, int length = 0, byte[] hKey = null)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }

            // A length of 0 means the rest of the array from offset; for example, 32 bytes at
            // offset 8 gives 24. An empty range cannot be requested this way.
            if (length == 0)
            {
                length = bytes.Length - offset;
            }

            if (hKey == null)
            {
                hKey = key;
            }

            byte[] hash = null;
            using (HMACSHA1 hmac = new HMACSHA1(hKey))
            {
                hash = hmac.ComputeHash(bytes, offset, length);
            }

            string buf = BitConverter.ToString(hash);
            return buf.Replace("-", string.Empty).ToLower();
        }


        /// <summary>
        /// Base64 암호화
        /// </summary>
        /// <returns>The encode.</returns>
        /// <param name="plainText">Plain text.</param>
        public static string Base64Encode(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            // ASCII encoding turns non-ASCII characters into '?', so Base64Decode cannot restore
            // them.
            byte[] textBytes = Encoding.ASCII.GetBytes(plainText);
            return Convert.ToBase64String(textBytes);
        }

        /// <summary>
        /// Base64 복호화
        /// </summary>
        /// <returns>The decode.</returns>
        /// <param name="base64EncodedData">Base64 encoded data.</param>
        public static string Base64Decode(string base64EncodedData)
        {
            if (string.IsNullOrEmpty(base64EncodedData))
            {
                return string.Empty;
            }

            // Input that is not valid Base64 throws FormatException.
            byte[] textBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.ASCII.GetString(textBytes);
        }

        /// <summary>
        /// MD5 해시 생성
        /// </summary>
        /// <returns>The sum.</returns>
        /// <param name="input">Input.</param>
        public static string Md5Sum(string input)
        {
            // step 1, calculate MD5 hash from input
            byte[] bytes = Encoding.ASCII.GetBytes(input);
            byte[] hash = null;

            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                hash = md5.ComputeHash(bytes);
            }

            string value = string.Empty;

            // Uses the same hex conversion as HashSha1: 16 MD5 bytes become 32 lowercase hex
            // characters, returned as a string. A null input throws from GetBytes.
            for (int i = 0; i < hash.Length; i++)
            {
                value += Convert.ToString(hash[i], 16).PadLeft(2, '0');
            }

            return value.PadLeft(32, '0');
        }
    }
}
