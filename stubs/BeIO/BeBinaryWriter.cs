// Stand-in for Be.IO's BeBinaryWriter: a BinaryWriter with big-endian writes (WriteInt16BE,
// WriteInt32BE, ...), as NetPacket.cs and SocketRequest.cs use it on the socket packets.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Be.IO
{
    public class BeBinaryWriter : BinaryWriter
    {
        public BeBinaryWriter(Stream output)
            : base(output)
        {
        }

        public BeBinaryWriter(Stream output, Encoding encoding)
            : base(output, encoding)
        {
        }

        public void WriteInt16BE(short value)
        {
            byte[] bytes = new byte[2];
            BinaryPrimitives.WriteInt16BigEndian(bytes, value);
            Write(bytes);
        }

        public void WriteInt32BE(int value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, value);
            Write(bytes);
        }

        public void WriteUInt32BE(uint value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, value);
            Write(bytes);
        }

        public void WriteInt64BE(long value)
        {
            byte[] bytes = new byte[8];
            BinaryPrimitives.WriteInt64BigEndian(bytes, value);
            Write(bytes);
        }

        public void WriteUInt64BE(ulong value)
        {
            byte[] bytes = new byte[8];
            BinaryPrimitives.WriteUInt64BigEndian(bytes, value);
            Write(bytes);
        }
    }
}
