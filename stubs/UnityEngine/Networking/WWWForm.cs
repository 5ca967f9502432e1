// Stand-in for UnityEngine.WWWForm: form fields encoded as application/x-www-form-urlencoded, or
// as multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        class Field
        {
            public string name;
            public byte[] value;
            public string fileName;
            public string mimeType;
            public bool isText;
        }

        readonly List<Field> fields = new List<Field>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value)
        {
            fields.Add(new Field { name = fieldName, value = Encoding.UTF8.GetBytes(value ?? string.Empty), isText = true });
        }

        public void AddField(string fieldName, string value, Encoding e)
        {
            fields.Add(new Field { name = fieldName, value = (e ?? Encoding.UTF8).GetBytes(value ?? string.Empty), isText = true });
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add(new Field
            {
                name = fieldName,
                value = contents ?? new byte[0],
                fileName = fileName ?? fieldName + ".dat",
                mimeType = mimeType ?? "application/octet-stream"
            });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = ContentType;
                return h;
            }
        }

        internal string ContentType
        {
            get
            {
                return multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
            }
        }

        public byte[] data
        {
            get
            {
                return multipart ? Multipart() : UrlEncoded();
            }
        }

        byte[] UrlEncoded()
        {
            var sb = new StringBuilder();
            foreach (Field f in fields)
            {
                if (sb.Length > 0)
                {
                    sb.Append('&');
                }
                sb.Append(WWW.EscapeURL(f.name));
                sb.Append('=');
                sb.Append(WWW.EscapeURL(Encoding.UTF8.GetString(f.value)));
            }
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        byte[] Multipart()
        {
            var ms = new MemoryStream();
            foreach (Field f in fields)
            {
                var head = new StringBuilder();
                head.Append("--").Append(boundary).Append("\r\n");
                if (f.isText)
                {
                    // The part always names utf-8 as its charset, even for a field added with
                    // another Encoding, whereas Unity names that encoding's charset.
                    head.Append("Content-Type: text/plain; charset=\"utf-8\"\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append("\"\r\n\r\n");
                }
                else
                {
                    head.Append("Content-Type: ").Append(f.mimeType).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(f.name)
                        .Append("\"; filename=\"").Append(f.fileName).Append("\"\r\n\r\n");
                }
                byte[] h = Encoding.UTF8.GetBytes(head.ToString());
                ms.Write(h, 0, h.Length);
                ms.Write(f.value, 0, f.value.Length);
                ms.Write(new byte[] { 13, 10 }, 0, 2);
            }
            byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
            ms.Write(end, 0, end.Length);
            return ms.ToArray();
        }
    }
}
