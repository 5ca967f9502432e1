// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and Sprite. A texture keeps its size
// only, not its pixels: LoadImage reads the width and height of a PNG (IHDR) or JPEG (SOF) image,
// EncodeToPNG writes a blank (transparent) PNG of the texture's size, pixel reads give clear.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored, and no pixel storage is made, only the size and
        /// format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        // A blank texture for placeholders.
        public Texture2D()
            : this(2, 2)
        {
        }

        public TextureFormat format { get; private set; }

        // Reads the image's size; false (size unchanged) when the data is not a PNG or JPEG.
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>
        /// The markNonReadable argument is ignored; unlike Unity, which decodes the pixels into the
        /// texture, this only reads the image's width and height.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            if (!ImageSize.Read(data, out w, out h))
            {
                return false;
            }
            width = w;
            height = h;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return ImageSize.BlankPng(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            return new Color(0f, 0f, 0f, 0f);
        }

        public Color[] GetPixels()
        {
            return new Color[Math.Max(0, width * height)];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return new Color[Math.Max(0, blockWidth * blockHeight)];
        }

        /// <summary>
        /// The colour is dropped, so a later GetPixel or GetPixels still gives clear, unlike Unity,
        /// where the written pixels can be read back.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
        }

        public void SetPixels(Color[] colors)
        {
        }

        /// <summary>
        /// Nothing happens here, while Unity uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }
    }

    public class Sprite : Object
    {
        // A blank sprite for placeholders.
        public Sprite()
        {
            texture = new Texture2D();
            rect = new Rect(0f, 0f, texture.width, texture.height);
            pivot = new Vector2(texture.width * 0.5f, texture.height * 0.5f);
            pixelsPerUnit = 100f;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels from the rect's bottom left, as Unity reports it.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                throw new ArgumentNullException("texture");
            }
            var sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }

    // The size of PNG and JPEG images, and a blank PNG of a given size.
    internal static class ImageSize
    {
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool Read(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null)
            {
                return false;
            }
            if (IsPng(data))
            {
                // The IHDR chunk comes first: length(4) "IHDR"(4) width(4) height(4).
                if (data.Length < 24 || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                {
                    return false;
                }
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return width > 0 && height > 0;
            }
            if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                return ReadJpeg(data, out width, out height);
            }
            return false;
        }

        static bool IsPng(byte[] data)
        {
            if (data.Length < PngSignature.Length)
            {
                return false;
            }
            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (data[i] != PngSignature[i])
                {
                    return false;
                }
            }
            return true;
        }

        // Walks the JPEG segments up to the first start-of-frame marker, which holds the size.
        static bool ReadJpeg(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            int i = 2;
            while (i + 4 <= data.Length)
            {
                if (data[i] != 0xFF)
                {
                    return false;
                }
                byte marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                int length = (data[i + 2] << 8) | data[i + 3];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF
                    && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                {
                    if (i + 9 > data.Length)
                    {
                        return false;
                    }
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + length;
            }
            return false;
        }

        static int BigEndian(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }

        public static byte[] BlankPng(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            var png = new MemoryStream();
            png.Write(PngSignature, 0, PngSignature.Length);

            var header = new byte[13];
            PutBigEndian(header, 0, width);
            PutBigEndian(header, 4, height);
            header[8] = 8;   // bit depth
            header[9] = 6;   // colour type: RGBA
            WriteChunk(png, "IHDR", header);

            // Each row: filter byte 0 then width * 4 zero bytes (transparent black).
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = 0; y < height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            var length = new byte[4];
            PutBigEndian(length, 0, body.Length);
            s.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = Crc(0xFFFFFFFFu, typeBytes);
            crc = Crc(crc, body) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            PutBigEndian(crcBytes, 0, (int)crc);
            s.Write(crcBytes, 0, 4);
        }

        static uint Crc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }

        static void PutBigEndian(byte[] d, int at, int v)
        {
            d[at] = (byte)(v >> 24);
            d[at + 1] = (byte)(v >> 16);
            d[at + 2] = (byte)(v >> 8);
            d[at + 3] = (byte)v;
        }
    }
}
