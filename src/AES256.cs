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

                encrypted = ms.ToArray();
            }

            string Output = Convert.ToBase64String(encrypted);
            return Output;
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
                    byte[] xXml = Convert.FromBase64String(Input);
                    cs.Write(xXml, 0, xXml.Length);
                }

                decrypted = ms.ToArray();
            }

            string Output = Encoding.UTF8.GetString(decrypted);
            return Output;
        }
    }
}
