/*
 * Holds one process-wide pair of AES128 objects that encrypt and decrypt network byte buffers,
 * plus a settable public key. The constructor assembles a 16-byte key and IV from four 64-bit
 * constants and installs them. SetKeyAndIV swaps in other values and Reset restores the built-in
 * pair. Encrypt and Decrypt hand a slice of the caller's array to the cipher objects and return
 * that same array, not a copy.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using SytaTo;

namespace SytaTo
{
    public class NetPacketException : Exception
    {
        public NetPacketException(string msg) : base(msg)
        {

        }
    }

    /// <summary>
    /// 네트워크에서 사용하는 콘솔 암호화 클래스
    /// </summary>
    public class NetCrypto
    {
        private static NetCrypto instance = null;

        public const int AES_CRYPTO_KEY_SIZE = 16;

        private const ulong GAMESOCK_AESKEY128_1 = 3635690389862688136UL;
        private const ulong GAMESOCK_AESKEY128_2 = 10958545735435896977UL;

        private const ulong GAMESOCK_AESIV128_1   = 167026369052967571UL;
        private const ulong GAMESOCK_AESIV128_2   = 1330552167491590544UL;

        private byte[] initKey = null;
        private byte[] initIv = null;
        private AES128 encrypt = null;
        private AES128 decrypt = null;

        // UDP 통신 시 공개 키
        private byte[] publicKey = null;
        public byte[] PublickKey
        {
            get { return publicKey; }
            set {
                // The setter stores a copy, so later changes to the caller's array do not reach
                // publicKey; a null value throws on value.Length.
                publicKey = new byte[value.Length];
                Buffer.BlockCopy(value, 0, publicKey, 0, value.Length);
            }
        }

        private NetCrypto()
        {
            using (MemoryStream keystream = new MemoryStream())
            {
                byte[] key1 = BitConverter.GetBytes(GAMESOCK_AESKEY128_1);
                byte[] key2 = BitConverter.GetBytes(GAMESOCK_AESKEY128_2);

                // BitConverter yields the host's byte order. Reversing puts each value
                // most-significant byte first on a little-endian host, and the two 8-byte halves
                // concatenate into the 16-byte key.
                Array.Reverse(key1);
                Array.Reverse(key2);

                keystream.Write(key1, 0, key1.Length);
                keystream.Write(key2, 0, key2.Length);
                initKey = keystream.ToArray();
            }

            using (MemoryStream ivstream = new MemoryStream())
            {
                byte[] iv1 = BitConverter.GetBytes(GAMESOCK_AESIV128_1);
                byte[] iv2 = BitConverter.GetBytes(GAMESOCK_AESIV128_2);

                Array.Reverse(iv1);
                Array.Reverse(iv2);

                ivstream.Write(iv1, 0, iv1.Length); ;
                ivstream.Write(iv2, 0, iv2.Length);
                initIv = ivstream.ToArray();
            }

            SetKeyAndIV(initKey, initIv);
        }

        public static NetCrypto Instance
        {
            get {
                if(instance == null) {
                    instance = new NetCrypto();
                }

                return instance;
            }
        }

        /// <summary>
        /// 암호화 초기화
        /// </summary>
        public void Reset()
        {
            SetKeyAndIV(initKey, initIv);
        }

        /// <summary>
        /// Sets the key and IV.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="iv">Iv.</param>
        public void SetKeyAndIV(byte[] key, byte[] iv)
        {
            // Separate objects are built from the same key and IV, one for each direction, and
            // calling this replaces both.
            encrypt = new AES128(key, iv);
            decrypt = new AES128(key, iv);
        }

        /// <summary>
        /// Generates the random key.
        /// </summary>
        /// <returns>The random key.</returns>
        public byte[] GenerateRandomKey()
        {
            // Each call returns a fresh 16-byte value from RNGCryptoServiceProvider. The value is
            // not installed here; it takes effect only if passed to SetKeyAndIV.
            byte[] key = new byte[AES_CRYPTO_KEY_SIZE];

            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(key);
            }
            
            return key;
        }

        /// <summary>
        /// 암호화
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="offset">Offset.</param>
        public byte[] Encrypt(byte[] input, int offset = 0, int len = 0)
        {
            if (input == null)
            {
                return null;
            }

            // A len of 0 means everything from offset to the end; for example, 48 bytes at offset
            // 16 gives 32. A null input returns null before this point.
            if (len == 0)
            {
                len = input.Length - offset;
            }

            encrypt.CBCEncrypt(input, offset, len);

            // The input array itself is returned, so the caller's buffer and the result are the
            // same object.
            return input;
        }

        /// <summary>
        /// 복호화
        /// </summary>
        /// <param name="input">Input.</param>
        /// <param name="offset">Offset.</param>
        public byte[] Decrypt(byte[] input, int offset = 0, int len = 0)
        {
            if (input == null)
            {
                return null;
            }

            if (len == 0)
            {
                // Uses the same len rule as Encrypt: 0 covers everything from offset to the end of
                // the array.
                len = input.Length - offset;
            }

            decrypt.CBCDecrypt(input, offset, len);

            return input;
        }
    }
}
