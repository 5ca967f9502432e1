using System;
using System.Security.Cryptography;

/// <summary>
/// AES-128 in CBC mode, in place, on whole 16-byte blocks (no padding: the socket code pads its
/// buffers itself). The instance form keeps a key and IV (NetCrypto, SocketRequest); the static
/// form takes an "expanded" key made by ExpandKey (WebSocketManager), which here holds the 16-byte
/// key in its first bytes, .NET's Aes making the round keys. A length of 0 means "to the end of
/// the buffer", as NetCrypto passes it.
/// </summary>
public class AES128
{
    private readonly byte[] _key;
    private readonly byte[] _iv;

    public AES128(byte[] key, byte[] iv)
    {
        _key = (byte[])key.Clone();
        _iv = (byte[])iv.Clone();
    }

    public void CBCEncrypt(byte[] buf, int offset = 0, int len = 0)
    {
        Run(buf, _key, _iv, offset, len, true);
    }

    public void CBCDecrypt(byte[] buf, int offset = 0, int len = 0)
    {
        Run(buf, _key, _iv, offset, len, false);
    }

    public static void ExpandKey(byte[] expKey, byte[] key)
    {
        Array.Clear(expKey, 0, expKey.Length);
        Buffer.BlockCopy(key, 0, expKey, 0, 16);
    }

    public static void CBCEncrypt(byte[] buf, byte[] expKey, byte[] iv, int offset, int len)
    {
        Run(buf, KeyOf(expKey), iv, offset, len, true);
    }

    public static void CBCDecrypt(byte[] buf, byte[] expKey, byte[] iv, int offset, int len)
    {
        Run(buf, KeyOf(expKey), iv, offset, len, false);
    }

    private static byte[] KeyOf(byte[] expKey)
    {
        byte[] key = new byte[16];
        Buffer.BlockCopy(expKey, 0, key, 0, 16);
        return key;
    }

    private static void Run(byte[] buf, byte[] key, byte[] iv, int offset, int len, bool encrypt)
    {
        if (len <= 0)
        {
            len = buf.Length - offset;
        }
        len -= len % 16;
        if (len <= 0)
        {
            return;
        }
        byte[] part = new byte[len];
        Buffer.BlockCopy(buf, offset, part, 0, len);
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] result = encrypt
                ? aes.EncryptCbc(part, iv, PaddingMode.None)
                : aes.DecryptCbc(part, iv, PaddingMode.None);
            Buffer.BlockCopy(result, 0, buf, offset, len);
        }
    }
}
