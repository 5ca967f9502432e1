namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// The explicit values start above zero, so default(ZlibStreamFlavor) matches none of the
    /// members.
    /// </summary>
    internal enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }

    /// <summary>
    /// NeedMore is set to 0. The rest follow as 1, 2 and 3.
    /// </summary>
    internal enum BlockState { NeedMore = 0, BlockDone, FinishStarted, FinishDone }
    /// <summary>
    /// Store, Fast and Slow take the values 0, 1 and 2 in declaration order.
    /// </summary>
    internal enum DeflateFlavor { Store, Fast, Slow }

    /// <summary>
    ///   An enum to specify the direction of transcoding - whether to compress or decompress.
    /// </summary>
    public enum CompressionMode
    {
        /// <summary>
        ///   Used to specify that the stream should compress the data.
        /// </summary>
        Compress,

        /// <summary>
        /// Used to specify that the stream should decompress the data.
        /// </summary>
        Decompress
    }

    /// <summary>
    ///   An enum to specify the level of compression to use.
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        ///   None means no compression at all.  It basically instructs the
        ///   library to do a "stored" deflate.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each alias shares a value with a named level; for example, None and Level0 are both 0.
        /// Converting such a value to a string may give either name, so compare values, not names.
        /// </summary>
        Level0 = 0,


        /// <summary>
        ///  Same as BestSpeed.
        /// </summary>
        BestSpeed = 1,
        Level1 = 1,

        Level2 = 2,

        Level3 = 3,

        Level4 = 4,

        Level5 = 5,

        /// <summary>
        ///   The default compression level, with a value of 6.
        /// </summary>
        Default = 6,
        Level6 = 6,

        Level7 = 7,

        Level8 = 8,

        /// <summary>
        ///  Same as BestCompression.
        /// </summary>
        BestCompression = 9,
        Level9 = 9,
    }


    /// <summary>
    /// The values are explicit (0, 1, 2), so reordering the members keeps their numbers.
    /// </summary>
    public enum CompressionStrategy
    {
        Default = 0,

        Filtered = 1,

        HuffmanOnly = 2,
    }


    /// <summary>
    /// An enum to specify the flush behavior for the compressor.
    /// </summary>
    ///
    /// <example>
    /// See the FlushType documentation for examples.
    /// </example>
    public enum FlushType
    {
        /// <summary>
        /// No flush at all.
        /// </summary>
        None,
        /// <summary>
        /// Closes the current block, but doesn't flush it to the output. 
        /// </summary>
        Partial,
        /// <summary>
        /// Use this during compression to specify that all pending output should be
        /// flushed to the output buffer and the output should be aligned on a byte
        /// boundary.  You might use this in a streaming communication scenario, so that
        /// the decompressor can get all input data available so far.
        /// </summary>
        Sync,
        /// <summary>
        /// Use this during compression to specify that all output should be flushed, as
        /// with <c>FlushType.Sync</c>, but also, the compression state should be reset so
        /// that decompression can restart from this point if previous compressed data has
        /// been damaged or if random access is desired.
        /// </summary>
        Full,
        /// <summary>
        /// Use this to tell the compressor that there is no more data left to compress.
        /// </summary>
        Finish
    }

    /// <summary>
    /// The return codes follow the zlib convention: zero and positive codes are not errors,
    /// negative codes are errors. WindowBitsMax of 15 gives a 2^15 = 32768-byte window.
    /// WorkingBufferSizeDefault (16384) is 16 times WorkingBufferSizeMin (1024).
    /// </summary>
    public static class ZlibConstants
    {
        /// <summary>
        /// The maximum number of window bits for the Deflate algorithm.
        /// </summary>
        public const int WindowBitsMax = 15; // 32K LZ77 window

        /// <summary>
        /// The default number of window bits for the Deflate algorithm.
        /// </summary>
        public const int WindowBitsDefault = 15;

        /// <summary>
        /// indicates everything is A-OK
        /// </summary>
        public const int Z_OK = 0;

        /// <summary>
        /// Indicates that the last operation reached the end of the stream.
        /// </summary>
        public const int Z_STREAM_END = 1;

        /// <summary>
        /// The operation ended in need of a dictionary.
        /// </summary>
        public const int Z_NEED_DICT = 2;

        /// <summary>
        /// There was an error with the stream - not enough data, not open and readable, etc.
        /// </summary>
        public const int Z_STREAM_ERROR = -2;

        /// <summary>
        /// There was an error with the data - not enough data, bad data, etc.
        /// </summary>
        public const int Z_DATA_ERROR = -3;

        /// <summary>
        /// There was an error with the working buffer.
        /// </summary>
        public const int Z_BUF_ERROR = -5;

        /// <summary>
        /// The size of the working buffer used in the ZlibCodec object.
        /// </summary>
        public const int WorkingBufferSizeDefault = 16384;

        /// <summary>
        /// The minimum size of the working buffer used in the ZlibCodec class.
        /// </summary>
        public const int WorkingBufferSizeMin = 1024;
    }
}
