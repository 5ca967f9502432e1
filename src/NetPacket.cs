/*
 * Builds and parses big-endian binary frames in one growable byte buffer, which a MemoryStream and
 * a big-endian reader and writer share. For sending, SkipHeader reserves a 24-byte header and the
 * Write methods append the body. MakePacket then pads the frame to a multiple of 16 bytes, fills
 * in a CRC header and passes the frame to NetCrypto.Instance.Encrypt. For receiving,
 * WriteReceiveBlock appends each chunk, passes whole 16-byte blocks to Decrypt and parses the
 * header once 32 bytes are done. After IsReceiveComplete, MakeUnPacket inflates compressed frames
 * and leaves the position at the body. The limit field marks the end of valid data in both
 * directions.
 */
using UnityEngine;
using System;
using System.IO;
using Be.IO;
using System.Text;
using Ionic.Zlib;

namespace SytaTo
{
	public class NetPacket
	{
		/// <summary>
		/// Frame ids stored in the first header word. ParseReceiveHeader rejects any other id, and
		/// COMPRESS_PACKET makes MakeUnPacket inflate the body.
		/// </summary>
		public const uint NORMAL_PACKET = 22928;
		public const uint COMPRESS_PACKET = 22929;
		/// <summary>
		/// The header holds six 4-byte big-endian fields: id, checksum, protocol, original length,
		/// padding and padded length.
		/// </summary>
		public const int PACKET_HEADER_SIZE = 24;
		/// <summary>
		/// The first buffer holds the header plus 16000 body bytes. RESIZE_BUFFER_SIZE is the usual
		/// growth step.
		/// </summary>
		private const int DEFAULT_BUFFER_SIZE = 16024;
		private const int RESIZE_BUFFER_SIZE = 16000;
		/// <summary>
		/// checkBlock pads every frame to a multiple of 16 bytes, so even an empty body gives 24 +
		/// 8 = 32 bytes. Decryption also advances in 16-byte steps, so 32 decrypted bytes are the
		/// first point at which all 24 header bytes are readable.
		/// </summary>
		private const int RECEIVE_HEADER_SIZE = 32;
		private uint id = NORMAL_PACKET;
		private uint checkSum = 0;
		private uint protocol = 0;
		/// <summary>
		/// Body length before padding. For a compressed frame, UnCompress requires the inflated
		/// data to have exactly this length.
		/// </summary>
		public int orignalLength = 0;
		private int padd = 0;
		/// <summary>
		/// Padded body length, so a whole frame spans PACKET_HEADER_SIZE + packetLength bytes.
		/// </summary>
		private int packetLength = 0;
		private byte[] buffer = null;
		
		private bool receivePacket = false;
		/// <summary>
		/// Count of leading received bytes already passed to Decrypt. It grows only in steps of 16.
		/// </summary>
		private int decryptSize = 0;
		/// <summary>
		/// Set only by a successful ParseReceiveHeader. Until then IsReceiveComplete and
		/// GetReceiveRemainSize do not trust the header fields.
		/// </summary>
		private bool receiveHeaderParse = false;
		/// <summary>
		/// Offset of the header that the fields currently describe. HasNextPacket uses it to step
		/// through frames that share one buffer.
		/// </summary>
		private int currentHeaderPosition = 0;
		/// <summary>
		/// Stops MakePacket from padding and encrypting the same frame twice. Only Clear resets it.
		/// </summary>
		private bool packing = false;
		public int sendSize = 0;
		public int retryCount = 0;
        
        /// <summary>
        /// Position saved by Mark for Rewind. A value of -1 means Mark has not been called since
        /// Clear.
        /// </summary>
        private long mark = -1;
		/// <summary>
		/// Wraps the buffer array itself. A MemoryStream built over a given array cannot grow,
		/// which is why Resize replaces the array, the stream and the reader/writer together.
		/// </summary>
		private MemoryStream mStream = null;
		private BeBinaryReader bReader = null;
		private BeBinaryWriter bWriter = null;
		
		/// <summary>
		/// End of valid data. Each write moves it to the new position, and Flip sets it before
		/// reading or sending.
		/// </summary>
		private long limit = 0;
		
		public NetPacket ()
		{
			buffer = new byte[DEFAULT_BUFFER_SIZE];
			Clear ();
		}
		
		public uint Id {
			get {
				return id;
			}
			set {
				id = value;
			}
		}
		
		public uint CheckSum {
			get {
				return checkSum;
			}
			set {
				checkSum = value;
			}
		}
		
		public uint Protocol {
			get {
				return protocol;
			}
			set {
				protocol = value;
			}
		}
		
		public int OrignalLength {
			get {
				return orignalLength;
			}
			set {
				orignalLength = value;
			}
		}
		
		public int Padd {
			get {
				return padd;
			}
			set {
				padd = value;
			}
		}
		
		public int PacketLength {
			get {
				return packetLength;
			}
			set {
				packetLength = value;
			}
		}
		
		public byte[] Buffer {
			get {
				return buffer;
			}
		}
		
		public bool ReceivePacket {
			set {
				receivePacket = value;
			}
		}
		
		public bool IsReceivePacket {
			get {
				return receivePacket;
			}
		}
		
		public int SendSize {
			get {
				return sendSize;
			}
		}
		
		public int RetryCount {
			get {
				return retryCount;
			}
		}
		
		public long Limit {
			get {
				return limit;
			}
		}
		
		/// <summary>
		/// Grows the buffer when a write will not fit. With no size, or a size up to 16000, it adds
		/// 16000 bytes; a larger size adds three times that size. Example: a 16024-byte buffer and
		/// a 20000-byte write grow to 16024 + 60000 = 76024 bytes. Existing bytes are copied over
		/// and the position is kept.
		/// </summary>
		private void Resize(int resize = 0)
		{
			if (null == buffer) {
				Clear ();
				return;
			}
			
			int resizeBuffer = 0;
			
			if (0 == resize) {
				resizeBuffer = buffer.Length + RESIZE_BUFFER_SIZE;
			}
			else if (resize > RESIZE_BUFFER_SIZE) {
				resizeBuffer = buffer.Length + resize * 3;
			}
			else {
				resizeBuffer = buffer.Length + RESIZE_BUFFER_SIZE;
			}
			
			byte[] newBuffer = new byte[resizeBuffer];
			// The position is read before the old stream is disposed, then restored on the new
			// one.
			long pos = mStream.Position;
			System.Buffer.BlockCopy (buffer, 0, newBuffer, 0, buffer.Length);
			buffer = newBuffer;
			
			// The old reader and writer wrap the disposed stream, so they are dropped here and
			// rebuilt over the new one.
			if (null != bReader) {
				bReader.Close ();
				bReader = null;
			}
			
			if (null != bWriter) {
				bWriter.Close ();
				bWriter = null;
			}
			
			if (null != mStream) {
				mStream.Dispose ();
				mStream = null;
			}
			
			mStream = new MemoryStream (buffer);
	
			if (null == bReader) {
				bReader = new BeBinaryReader (mStream, Encoding.ASCII);
			}
			
			if (null == bWriter) {
				bWriter = new BeBinaryWriter (mStream, Encoding.ASCII);
			}
			
			mStream.Position = pos;
			limit = pos;
		}
		
        public void Mark()
        {
            mark = mStream.Position;
        }
        
		/// <summary>
		/// Ends writing: limit becomes the current position and the position goes back to 0, or to
		/// 24 to read just the body.
		/// </summary>
		public void Flip (bool skipHeader = false)
		{
			limit = mStream.Position;

			if (skipHeader) {
				mStream.Position = PACKET_HEADER_SIZE;
			} else {
				mStream.Position = 0;
			}
		}
		
		/// <summary>
		/// Finishes an outgoing frame. checkBlock pads the frame and writes the header, then the
		/// first limit bytes, a multiple of 16, go to Encrypt.
		/// </summary>
		public void MakePacket ()
		{
			if (packing)
				return;
			packing = true;

			checkBlock ();
			
			NetCrypto.Instance.Encrypt (buffer, 0, (int)limit);
		}
		
		/// <summary>
		/// Pads and stamps the frame. Example: 10 body bytes leave the position at 34, so
		/// orignalLength = 10. Then 34 % 16 = 2, so padd = 14 and Skip moves to 48, giving
		/// packetLength = 24. The header is then written at offset 0.
		/// </summary>
		private void checkBlock ()
		{
			int size = (int)(mStream.Position);
			uint crc = 0;

			orignalLength = size - NetPacket.PACKET_HEADER_SIZE;
			packetLength = orignalLength;

			// Padding is worked out on the whole frame, header included, so the total length is a
			// multiple of 16.
			padd = size % 16;
			if (padd != 0) {
	            padd = 16 - padd;
	            Skip(padd);
			}

			packetLength = orignalLength + padd;
			
	        size = size + padd;

            CRC32.InitCRC32(ref crc);

            byte[] buf = BitConverter.GetBytes(protocol);
            Array.Reverse(buf);
            CRC32.UpdateCRC32(ref crc, buf, 0, 0);

            buf = BitConverter.GetBytes(orignalLength);
            Array.Reverse(buf);
            CRC32.UpdateCRC32(ref crc, buf, 0, 0);

            buf = BitConverter.GetBytes(padd);
            Array.Reverse(buf);
            CRC32.UpdateCRC32(ref crc, buf, 0, 0);

            buf = BitConverter.GetBytes(packetLength);
            Array.Reverse(buf);
            CRC32.UpdateCRC32(ref crc, buf, 0, 0);
            
			// The body and its padding, packetLength bytes from offset 24, are folded into the
			// CRC.
			CRC32.UpdateCRC32(ref crc, buffer, NetPacket.PACKET_HEADER_SIZE, packetLength);

            CRC32.FinishCRC32(ref crc);

			checkSum = crc;
			// Flip records the padded end as limit before the position is moved back to write the
			// header.
			Flip ();
			id = NORMAL_PACKET;
			mStream.Position = 0;
			bWriter.WriteUInt32BE (id);
			bWriter.WriteUInt32BE (checkSum);
			bWriter.WriteUInt32BE (protocol);
			bWriter.WriteInt32BE (orignalLength);
			bWriter.WriteInt32BE (padd);
			bWriter.WriteInt32BE (PacketLength);
		}
		
		/// <summary>
		/// Steps to the next frame in the buffer, at currentHeaderPosition + packetLength + 24.
		/// Example: a first frame at 0 with packetLength 40 puts the next header at 64. With limit
		/// 128 and a next packetLength of 40, 64 + 24 + 40 = 128 fits, so the method returns true
		/// and the fields now describe that frame.
		/// </summary>
		public bool HasNextPacket()
		{
			int offset = currentHeaderPosition + packetLength + PACKET_HEADER_SIZE;
			
			long remaingcapacity =  limit - offset;
			
			if (remaingcapacity < PACKET_HEADER_SIZE) {
				return false;
			}
			

			if (ParseReceiveHeader(offset)) {
				// The next frame's whole padded body must already be in the buffer, not just its
				// header.
				if (limit < (long)offset + PACKET_HEADER_SIZE + packetLength)
					return false;
				currentHeaderPosition = offset;
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Prepares a fully received frame for reading. It returns false until IsReceiveComplete is
		/// true, or when inflation or the length check fails. On success the position is at the
		/// body.
		/// </summary>
		public bool MakeUnPacket ()
		{
			if (!IsReceivePacket) {
				return false;
			}
			
			if (!IsReceiveComplete()) {
				return false;
			}
			
			if (this.id == COMPRESS_PACKET) {
				// 读取id， checksum, protocol 长度, padding
				if (!UnCompress()) {
					return false;
				}
			} else {
	            // The buffer must hold at least the header plus the unpadded body.
	            if (limit < orignalLength + PACKET_HEADER_SIZE) {
	                return false;
	            }
	            mStream.Position = PACKET_HEADER_SIZE;
			}
			
			// Resets the offset so HasNextPacket starts stepping from the first frame.
			currentHeaderPosition = 0;
			return true;
		}
		
		/// <summary>
		/// Inflates the body from offset 24 up to limit, capped at orignalLength bytes. The result
		/// is written back over the buffer from offset 0. It must start with its own header, which
		/// replaces the fields, and Flip(true) then places reading at its body.
		/// </summary>
		private bool UnCompress ()
		{
			byte[] unCompressBuffer = null;
			
	        unCompressBuffer = UncompressLimited(buffer, PACKET_HEADER_SIZE, (int)limit - PACKET_HEADER_SIZE, orignalLength);

	        if (unCompressBuffer == null || unCompressBuffer.Length != orignalLength) {
	            return false;
	        }
            // The inflated bytes are in a separate array, so overwriting the buffer from 0 cannot
            // corrupt them. Setting limit to 0 lets WriteBytes set it to the inflated length.
            mStream.Position = 0;
            limit = 0;
            WriteBytes(unCompressBuffer, 0, unCompressBuffer.Length);
            if (!ParseReceiveHeader(0)) {
                return false;
            }
            Flip(true);
			return true;
		}

		/// <summary>
		/// Inflates in 4 KB chunks and returns null as soon as the output passes maxLength. Memory
		/// use therefore stays under maxLength plus one chunk.
		/// </summary>
		private static byte[] UncompressLimited (byte[] source, int offset, int count, int maxLength)
		{
			using (MemoryStream input = new MemoryStream (source, offset, count))
			using (ZlibStream zlib = new ZlibStream (input, CompressionMode.Decompress))
			using (MemoryStream output = new MemoryStream ()) {
				byte[] chunk = new byte[4096];
				int read;
				while ((read = zlib.Read (chunk, 0, chunk.Length)) > 0) {
					output.Write (chunk, 0, read);
					if (output.Length > maxLength) {
						return null;
					}
				}
				return output.ToArray ();
			}
		}

        /// <summary>
        /// Returns to the position saved by Mark, for example to read a field again.
        /// </summary>
        public void Rewind()
        {
            if (mark < 0) return;  // it's not initializing
            mStream.Position = mark;
            mark = 0;
        }

        /// <summary>
        /// Resets the packet for reuse. The buffer keeps any size it grew to and is zeroed, and the
        /// existing stream, reader and writer are kept. Only missing ones, such as after Close, are
        /// created again.
        /// </summary>
        public void Clear()
		{

            id = NORMAL_PACKET;
            checkSum = 0;
            protocol = 0;
            orignalLength = 0;
            padd = 0;
            packetLength = 0;
			mark = -1;

            if (null != buffer)
            {
                Array.Clear(buffer, 0, buffer.Length);
            }
            else
            {
                buffer = new byte[NetPacket.DEFAULT_BUFFER_SIZE];
                Array.Clear(buffer, 0, buffer.Length);
            }

            if (null == mStream)
            {
                mStream = new MemoryStream(buffer);
            }
			
			if (null == bReader) {
				bReader = new BeBinaryReader (mStream, Encoding.ASCII);
			}
			
			if (null == bWriter) {
				bWriter = new BeBinaryWriter (mStream, Encoding.ASCII);
			}
            
            mStream.Position = 0;
            limit = mStream.Position;
			
			receivePacket = false;
			decryptSize = 0;
			receiveHeaderParse = false;
			currentHeaderPosition = 0;
			sendSize = 0;
			retryCount = 0;
			
			packing = false;
		}
		
		/// <summary>
		/// Places the write position after the 24 header bytes, which MakePacket fills in later. It
		/// raises limit to 24 if it was lower.
		/// </summary>
		public void SkipHeader()
		{
            mStream.Position = NetPacket.PACKET_HEADER_SIZE;
            if (limit < NetPacket.PACKET_HEADER_SIZE)
            {
                limit = mStream.Position;
            }
		}
		
		public void Close ()
		{
			if (null != bReader) {
				bReader.Close();
				bReader = null;
			}
			if (null != bWriter) {
				bWriter.Close();
				bWriter = null;
			}
			if (null != mStream) {
				mStream.Dispose();
				mStream = null;
			}
		}
		
		public void AddRetryCount ()
		{
			retryCount ++;
		}
		
		public void AddSendSize (int sendSize)
		{
			this.sendSize += sendSize;
		}

		/// <summary>
		/// Compares the bytes reported through AddSendSize against limit. Partial sends must add up
		/// to exactly the frame size.
		/// </summary>
		public bool IsSendComplete()
		{
			if (limit == sendSize)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Complete only when limit equals the header plus packetLength exactly. Example:
		/// packetLength 40 is complete at limit 64, and 70 bytes gives false.
		/// </summary>
		public bool IsReceiveComplete()
		{
			if (!receivePacket) {
				return false;
			}
			
			// Until the header is parsed the header fields are not valid.
			if (!receiveHeaderParse) {
				return false;
			}
			
			if (packetLength + PACKET_HEADER_SIZE == limit) {
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Reads the six header fields at the offset and accepts them only for a known id and
		/// non-negative lengths that still fit in an int after adding 24.
		/// </summary>
		public bool ParseReceiveHeader(int offset = 0) 
		{
            mStream.Position = offset;
			id = bReader.ReadUInt32BE ();
			checkSum = bReader.ReadUInt32BE ();
			protocol = bReader.ReadUInt32BE ();
			orignalLength = bReader.ReadInt32BE ();
			padd = bReader.ReadInt32BE ();
			packetLength = bReader.ReadInt32BE ();

			if (id != NetPacket.NORMAL_PACKET && id != NetPacket.COMPRESS_PACKET) {
				return false;
			}

			if (orignalLength < 0 || padd < 0 || packetLength < 0 ||
			    packetLength > int.MaxValue - PACKET_HEADER_SIZE ||
			    orignalLength > int.MaxValue - PACKET_HEADER_SIZE) {
				return false;
			}
			
			// For the first frame the position goes to limit, so further received chunks append.
			// For a later frame it goes to that frame's body for reading.
			if (offset == 0) {
				mStream.Position = limit;
			} else {
				mStream.Position = offset + PACKET_HEADER_SIZE;
			}
			
			receiveHeaderParse = true;
			return true;
		}
		
		/// <summary>
		/// Room left in the fixed-size stream, whose length equals the buffer length.
		/// </summary>
		private long RemaingCapacity ()
		{
			return mStream.Length - mStream.Position;
		}
		
		/// <summary>
		/// Each Write method follows one pattern. It grows the buffer if the value will not fit,
		/// writes big-endian, then moves limit to the new position.
		/// </summary>
		public void WriteByte (byte b)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(byte)) {
				Resize (); 
			}
			
			bWriter.Write (b);
			limit = mStream.Position;
		}
		
		public void WriteShort (Int16 s)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(short)) {
				Resize ();
			}
			
			bWriter.WriteInt16BE (s);
			limit = mStream.Position;
		}
		
		public void WriteInt (int i)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(int)) {
				Resize ();
			}
			
			bWriter.WriteInt32BE (i);
			limit = mStream.Position;
		}
		
		public void WriteUInt (uint i)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(uint)) {
				Resize ();
			}
			
			bWriter.WriteUInt32BE (i);
			limit = mStream.Position;
		}
		
		public void WriteLong (long l)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(long)) {
				Resize ();
			}
			
			bWriter.WriteInt64BE (l);
			limit = mStream.Position;
		}
		
		public void WriteULong (ulong l)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(ulong)) {
				Resize ();
			}
			
			bWriter.WriteUInt64BE (l);
			limit = mStream.Position;
		}
		
		public void WriteFloat (float f)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(float)) {
				Resize ();
			}
			
			// BitConverter uses the machine's byte order. Reversing gives big-endian bytes on a
			// little-endian host, matching the other writers.
			byte[] value = BitConverter.GetBytes(f);
			Array.Reverse(value);
			
			bWriter.Write (value);
			limit = mStream.Position;
		}
		
		public void WriteDouble (double d)
		{
			long remaingcapacity =  RemaingCapacity();
			
			if (remaingcapacity < sizeof(double)) {
				Resize ();
			}
			
			byte[] value = BitConverter.GetBytes(d);
			Array.Reverse(value);
			bWriter.Write(value);
			limit = mStream.Position;
		}
		
		/// <summary>
		/// Writes an Int32 length followed by ASCII bytes. A null or empty string is written as
		/// just length 0, and characters outside ASCII are encoded as '?'.
		/// </summary>
		public void WriteString (string s)
		{
			if (string.IsNullOrEmpty (s)) {
				WriteInt(0);
				return;
			}
			
			byte[] byteString = Encoding.ASCII.GetBytes (s);
			WriteInt(byteString.Length);
			
			long remaingcapacity = RemaingCapacity();
			
			if (remaingcapacity < byteString.Length) {
				Resize (byteString.Length);
			}
			
			bWriter.Write (byteString);
			limit = mStream.Position;
		}
		
		/// <summary>
		/// A len of 0 means the rest of the array from offset. Example: a 10-byte array with offset
		/// 4 writes 6 bytes.
		/// </summary>
		public void WriteBytes (byte[] bytes, int offset = 0, int len = 0)
		{
            if (bytes == null) return;
            
            if (len == 0)
            {
                len = bytes.Length - offset;
            }
            
            if (len <= 0) return;

			long remaingcapacity = RemaingCapacity();
			
			if (remaingcapacity < len){
				Resize (len);
			}
			
			bWriter.Write (bytes, offset, len);
			limit = mStream.Position;
		}
		
		/// <summary>
		/// Moves forward without writing bytes. checkBlock uses it for padding.
		/// </summary>
		public void Skip (long size)
		{
			long rc = RemaingCapacity();
			if (rc < (long)size) {
				Resize ();
			}

			mStream.Position += (long)size;
			limit = mStream.Position;
		}

		/// <summary>
		/// Returns how many more bytes to receive. Before the header is parsed it aims for 32, so
		/// limit 20 gives 12. After that it aims for the whole frame, so packetLength 40 and limit
		/// 32 give 64 - 32 = 32.
		/// </summary>
		public int GetReceiveRemainSize ()
		{
			int remainSize = 0;

			if (receiveHeaderParse && limit >= RECEIVE_HEADER_SIZE) {
				int totalSize = PACKET_HEADER_SIZE + packetLength;
				return (int)(totalSize - limit);
			} else {
				remainSize = (int)(RECEIVE_HEADER_SIZE - limit);
				return remainSize;
			}
		}

		/// <summary>
		/// Appends a received chunk and decrypts only whole 16-byte blocks. Example: 20 bytes
		/// decrypt bytes 0-16. Then 20 more make limit 40, so 24 → 16 more bytes decrypt, up to 32,
		/// and the header is parsed. It returns 0 if the header is rejected, even though the bytes
		/// were appended.
		/// </summary>
		public int WriteReceiveBlock (byte[] bytes, int offset = 0, int len = 0)
		{
            if (bytes == null)
            {
                return 0;
            }

            if (len == 0)
            {
                len = bytes.Length - offset;
            }

            if (len <= 0) return 0;
			
			long rc = RemaingCapacity();
			
			if (rc < (long)len) {
				Resize (len);
			}

			bWriter.Write (bytes, offset, len);
			limit = mStream.Position;

			int decryptableSize = (int)limit - decryptSize;
			int remainder = decryptableSize % 16;
			
			if (remainder != 0)
			{
				decryptableSize -= remainder;
			}
			
			if (decryptableSize >= 16)
            {
				NetCrypto.Instance.Decrypt (buffer, decryptSize, decryptableSize);
				decryptSize += decryptableSize;
			}

			// Only packets marked for receiving parse a header here, and only once.
			if (receivePacket && !receiveHeaderParse && decryptSize >= RECEIVE_HEADER_SIZE) {
				if (!ParseReceiveHeader(0)) {
					return 0;
				}
			}
			
			return len;
		}

		/// <summary>
		/// Bytes left to read before limit, never below 0.
		/// </summary>
		public long Remaing()
		{
			long rm= limit - mStream.Position;
            if (rm <= 0)
            {
                return 0;
            }
            else
            {
                return rm;
            }
		}
		
		/// <summary>
		/// Each Read method throws NetPacketException before reading past limit, so a short frame
		/// cannot be read into stale buffer bytes.
		/// </summary>
		public byte ReadByte ()
		{
			long rm = Remaing();
			if (rm < 1) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 1));
			}

			return bReader.ReadByte ();
		}
		
		public Int16 ReadShort ()
		{
			long rm = Remaing();
			if (rm < 2) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 2));
			}
			
			return bReader.ReadInt16BE ();
		}
		
		public int ReadInt ()
		{
			long rm = Remaing();
			if (rm < 4) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 4));
			}
			
			return bReader.ReadInt32BE ();
		}
		
		public uint ReadUInt ()
		{
			long rm = Remaing();
			if (rm < 4) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 4));
			}
			
			return bReader.ReadUInt32BE ();
		}
		
		public long ReadLong ()
		{
			long rm = Remaing();
			if (rm < 8) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 8));
			}
			
			return bReader.ReadInt64BE ();
		}
		
		public ulong ReadULong ()
		{
			long rm = Remaing();
			if (rm < 8) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 8));
			}
			
			return bReader.ReadUInt64BE ();
		}
		
		public float ReadFloat ()
		{
			long rm = Remaing();
			if (rm < 4) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 4));
			}

			// The bytes are big-endian, so they are reversed before BitConverter reads them on a
			// little-endian host.
			byte[] value = bReader.ReadBytes (4);
			Array.Reverse(value);
			
			return BitConverter.ToSingle(value, 0);
		}
		
		public double ReadDouble ()
		{
			long rm = Remaing();
			if (rm < 8) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, 8));
			}
			
			byte[] value = bReader.ReadBytes (8);
			Array.Reverse(value);
			
			return BitConverter.ToDouble(value, 0);
		}
		
		public byte[] ReadBytes (int count)
		{
			long rm = Remaing();
			if (rm < count) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, count));
			}

			return bReader.ReadBytes (count);
		}
		
		/// <summary>
		/// Reads an Int32 length and then that many ASCII bytes. A requireLen marks a fixed-width
		/// field. Example: requireLen 16 with "abc" reads 3 bytes and skips 13, and a length of 0
		/// or below skips all 16.
		/// </summary>
		public string ReadString (int requireLen = 0)
		{
			int readLen = ReadInt ();

			if (readLen <= 0) {
				if (requireLen > 0) {
					mStream.Position += requireLen;
				}
				return string.Empty;
			}
			
			long rm = Remaing();
			if (rm < readLen) {
				throw new NetPacketException (string.Format ("ReadByte remain : {0}, Required : {1}",rm, readLen));
			}

			byte[] stringBytes = bReader.ReadBytes (readLen);
			string str = Encoding.ASCII.GetString (stringBytes);
			
			if (readLen < requireLen) {
				int remainSkipSize = requireLen - readLen;
				mStream.Position += remainSkipSize;
			}
			
			return str;
		}
	}
}
