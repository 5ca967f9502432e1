// Stand-in for BestHTTP's GZipStream (BestHTTP.Decompression.Zlib), as DownloadManager.cs reads
// a gzip body off a socket and Utility.cs compresses a file. The work is done by
// System.IO.Compression. The game's CompressionMode enum is in the game assembly
// (src/BestHTTP/Decompression/Zlib/ZlibConstants.cs), so the mode is taken as Enum and read by
// name. Reading parses the gzip header itself and inflates the single member with DeflateStream,
// which stops at the member's end without asking the socket for more. Position is the number of
// compressed bytes taken in, counted only at points where all their output has been handed out
// (the download loop ends when Position reaches the body's length).
using System;
using System.IO;
using System.IO.Compression;

namespace BestHTTP.Decompression.Zlib
{
    public class GZipStream : Stream
    {
        private readonly CountingStream _input;
        private readonly Stream _output;
        private DeflateStream _inflater;
        private long _position;

        /// <param name="mode">A BestHTTP.Decompression.Zlib.CompressionMode value.</param>
        public GZipStream(Stream stream, Enum mode)
        {
            if (mode != null && mode.ToString() == "Compress")
            {
                _output = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress);
            }
            else
            {
                _input = new CountingStream(stream);
            }
        }

        /// <summary>
        /// The gzip form of the bytes.
        /// </summary>
        public static byte[] CompressBuffer(byte[] b)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(memory, System.IO.Compression.CompressionMode.Compress, true))
                {
                    gzip.Write(b, 0, b.Length);
                }
                return memory.ToArray();
            }
        }

        public override bool CanRead
        {
            get { return _input != null; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return _output != null; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { return _input != null ? _position : 0; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_input == null)
            {
                throw new NotSupportedException("This GZipStream compresses");
            }
            if (_inflater == null)
            {
                ReadHeader();
                _inflater = new DeflateStream(_input, System.IO.Compression.CompressionMode.Decompress, true);
            }
            int read = _inflater.Read(buffer, offset, count);
            if (read < count)
            {
                // The inflater ran out of input (or reached the end): every byte taken in so far
                // has given all its output.
                _position = _input.Count;
            }
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_output == null)
            {
                throw new NotSupportedException("This GZipStream decompresses");
            }
            _output.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (_output != null)
            {
                _output.Flush();
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_inflater != null)
                {
                    _inflater.Dispose();
                }
                if (_input != null)
                {
                    _input.Dispose();
                }
                if (_output != null)
                {
                    _output.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the gzip header (RFC 1952) byte by byte, so nothing past it is taken.
        /// </summary>
        private void ReadHeader()
        {
            byte[] fixedPart = ReadExactly(10);
            if (fixedPart[0] != 0x1f || fixedPart[1] != 0x8b || fixedPart[2] != 8)
            {
                throw new InvalidDataException("Not gzip data");
            }
            int flags = fixedPart[3];
            if ((flags & 4) != 0)
            {
                byte[] length = ReadExactly(2);
                ReadExactly(length[0] | (length[1] << 8));
            }
            if ((flags & 8) != 0)
            {
                SkipZeroTerminated();
            }
            if ((flags & 16) != 0)
            {
                SkipZeroTerminated();
            }
            if ((flags & 2) != 0)
            {
                ReadExactly(2);
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] bytes = new byte[count];
            int done = 0;
            while (done < count)
            {
                int read = _input.Read(bytes, done, count - done);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                done += read;
            }
            return bytes;
        }

        private void SkipZeroTerminated()
        {
            while (ReadExactly(1)[0] != 0)
            {
            }
        }

        private sealed class CountingStream : Stream
        {
            private readonly Stream _inner;

            public CountingStream(Stream inner)
            {
                _inner = inner;
            }

            public long Count { get; private set; }

            public override bool CanRead
            {
                get { return true; }
            }

            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override long Length
            {
                get { throw new NotSupportedException(); }
            }

            public override long Position
            {
                get { return Count; }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = _inner.Read(buffer, offset, count);
                if (read > 0)
                {
                    Count += read;
                }
                return read;
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _inner.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
