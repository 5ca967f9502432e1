/// <summary>
/// CRC-32 (the IEEE polynomial, reflected, as zip uses) built up step by step: InitCRC32, any
/// number of UpdateCRC32 over len bytes from offset (0 bytes adds nothing), FinishCRC32.
/// </summary>
public static class CRC32
{
    private static readonly uint[] Table = MakeTable();

    private static uint[] MakeTable()
    {
        uint[] table = new uint[256];
        for (uint n = 0; n < 256; n++)
        {
            uint c = n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            table[n] = c;
        }
        return table;
    }

    public static void InitCRC32(ref uint crc)
    {
        crc = 0xFFFFFFFFu;
    }

    public static void UpdateCRC32(ref uint crc, byte[] buf, int offset, int len)
    {
        for (int i = offset; i < offset + len; i++)
        {
            crc = Table[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
        }
    }

    public static void FinishCRC32(ref uint crc)
    {
        crc ^= 0xFFFFFFFFu;
    }
}
