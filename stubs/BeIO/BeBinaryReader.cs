// Stand-in for Be.IO's BeBinaryReader: a BinaryReader with big-endian reads (ReadInt16BE,
// ReadInt32BE, ...), as NetPacket.cs uses it on the socket packets.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Be.IO
{
    public class BeBinaryReader : BinaryReader
    {
        public BeBinaryReader(Stream input, Encoding encoding)
            : base(input, encoding)
        {
        }

        private byte[] ReadExactly(int count)
        {
            byte[] bytes = ReadBytes(count);
            if (bytes.Length < count)
            {
                throw new EndOfStreamException();
            }
            return bytes;
        }

        public short ReadInt16BE()
        {
            return BinaryPrimitives.ReadInt16BigEndian(ReadExactly(2));
        }

        public int ReadInt32BE()
        {
            return BinaryPrimitives.ReadInt32BigEndian(ReadExactly(4));
        }

        public uint ReadUInt32BE()
        {
            return BinaryPrimitives.ReadUInt32BigEndian(ReadExactly(4));
        }

        public long ReadInt64BE()
        {
            return BinaryPrimitives.ReadInt64BigEndian(ReadExactly(8));
        }

        public ulong ReadUInt64BE()
        {
            return BinaryPrimitives.ReadUInt64BigEndian(ReadExactly(8));
        }
    }
}
