// Stands in for the game's CDN: the asset catalog the login downloads
// (/AssetBundles/Android/Android_1.3.4.json, read by src/AssetBundles/Utility.cs
// ParseAssetBundleMeta), one small gzip file per pack it lists (DownloadManager gunzips the body of
// a raw HTTP GET on port 80), and blank PNG images for the image URLs the code builds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Cdn
    {
        public const string MetaVersion = "1.3.4";

        readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        readonly string _catalog;
        public readonly byte[] Png;

        public Cdn(MachineTable table)
        {
            JsonArray list = new JsonArray();
            foreach (Pack pack in table.Packs)
            {
                JsonArray prefabs = new JsonArray();
                foreach (string p in pack.Prefabs)
                {
                    prefabs.Add(p);
                }
                // A pack's file is gzip of a short text: a header line, then its prefab names, one
                // per line. It is not a real asset bundle. The catalog's orgSize is that text's
                // length before gzip, because MakeBundle returns the raw bytes.
                byte[] body = MakeBundle(pack.Name, pack.Version, string.Join("\n", pack.Prefabs));
                list.Add(Entry(pack.Name, pack.Version, true, 0, string.Empty, string.Empty, string.Empty,
                    body.Length, new JsonArray(), prefabs));
            }
            foreach (Machine m in table.Machines)
            {
                byte[] body = MakeBundle(m.Bundle, m.Version, m.Scene);
                // The catalog's image is what the lobby passes as the scene name when it opens
                // the machine (CSceneManager.LoadDownloadUnlockSlotScene).
                list.Add(Entry(m.Bundle, m.Version, false, m.Kind, m.Alias, m.Badge, m.Scene,
                    body.Length, new JsonArray(m.Scene), new JsonArray()));
            }
            _catalog = list.ToJsonString();
            // Every image URL gets this one 4 by 4 transparent PNG, whatever picture it names.
            Png = MakePng(4, 4);
        }

        JsonObject Entry(string name, double version, bool permanent, int kind, string alias, string badge,
            string image, long orgSize, JsonArray sceneNames, JsonArray prefabs)
        {
            JsonObject o = new JsonObject();
            o["name"] = name;
            o["version"] = version;
            o["code"] = Crypto.Md5Hex(string.Format(CultureInfo.InvariantCulture, "SYTATO_HASH_{0}_{1:#0.0}", name, version));
            o["permanent"] = permanent;
            o["orgSize"] = orgSize;
            o["kind"] = kind;
            o["alias"] = alias;
            o["badge"] = badge;
            o["image"] = image;
            o["sceneNames"] = sceneNames;
            o["prefabs"] = prefabs;
            return o;
        }

        byte[] MakeBundle(string name, double version, string contents)
        {
            string fileName = string.Format(CultureInfo.InvariantCulture, "{0}_{1:#0.0}", name, version);
            string text = "StandIn asset bundle " + name + " " + version.ToString("0.0", CultureInfo.InvariantCulture) + "\n" + contents + "\n";
            byte[] raw = Encoding.UTF8.GetBytes(text);
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true))
                {
                    gz.Write(raw, 0, raw.Length);
                }
                _files[fileName] = ms.ToArray();
            }
            return raw;
        }

        /// <summary>
        /// The file under /AssetBundles/{platform}/: the catalog (plain JSON, ASCII) or a pack
        /// (gzip). Null when there is no such file.
        /// </summary>
        public byte[] GetFile(string platform, string file, out string contentType)
        {
            contentType = "application/octet-stream";
            // Only the catalog of MetaVersion is served, under any platform name. A catalog file
            // of another version is looked up among the packs and gives null.
            if (file == platform + "_" + MetaVersion + ".json")
            {
                contentType = "application/json";
                return Encoding.ASCII.GetBytes(_catalog);
            }
            byte[] data;
            if (_files.TryGetValue(file, out data))
            {
                return data;
            }
            return null;
        }

        public static bool IsImagePath(string path)
        {
            string p = path.ToLowerInvariant();
            return p.EndsWith(".png") || p.EndsWith(".jpg") || p.EndsWith(".jpeg") || p.EndsWith(".gif")
                || p.StartsWith("/images/") || p.EndsWith("/picture");
        }

        /// <summary>
        /// A blank (transparent) RGBA PNG of the given size.
        /// </summary>
        static byte[] MakePng(int width, int height)
        {
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);

                byte[] ihdr = new byte[13];
                WriteBE(ihdr, 0, (uint)width);
                WriteBE(ihdr, 4, (uint)height);
                ihdr[8] = 8;    // bit depth
                ihdr[9] = 6;    // RGBA
                WriteChunk(png, "IHDR", ihdr);

                byte[] rows = new byte[height * (1 + width * 4)];   // filter byte 0, pixels 0
                using (MemoryStream z = new MemoryStream())
                {
                    using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
                    {
                        zs.Write(rows, 0, rows.Length);
                    }
                    WriteChunk(png, "IDAT", z.ToArray());
                }
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            WriteBE(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
            data.CopyTo(typeAndData, 4);
            s.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteBE(crc, 0, Crc32(typeAndData));
            s.Write(crc, 0, 4);
        }

        static void WriteBE(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
