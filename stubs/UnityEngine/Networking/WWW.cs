// Stand-in for UnityEngine.WWW: a real HTTP request (see HttpEngine) that a coroutine can wait
// on (keepWaiting is !isDone), plus the URL escaping helpers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<HttpResult> task;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        HttpResult outcome;
        Texture2D loadedTexture;

        public WWW(string url)
        {
            this.url = url;
            task = HttpEngine.Send("GET", url, null, null, 0, cancel.Token);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var headers = new Dictionary<string, string>();
            headers["Content-Type"] = form.ContentType;
            task = HttpEngine.Send("POST", url, form.data, headers, 0, cancel.Token);
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var sent = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sent["Content-Type"] = "application/x-www-form-urlencoded";
            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    sent[pair.Key] = pair.Value;
                }
            }
            task = HttpEngine.Send(postData == null ? "GET" : "POST", url, postData, sent, 0, cancel.Token);
        }

        public string url { get; private set; }

        // Takes over the background task's outcome once it has finished.
        bool Poll()
        {
            if (outcome == null && task.IsCompleted)
            {
                try
                {
                    outcome = task.Result;
                }
                catch (Exception ex)
                {
                    outcome = new HttpResult { networkError = true, error = ex.Message };
                }
            }
            return outcome != null;
        }

        public bool isDone
        {
            get { return Poll(); }
        }

        public override bool keepWaiting
        {
            get { return !Poll(); }
        }

        /// <summary>
        /// Jumps from 0 to 1 once the outcome is taken over, whereas Unity reports the fraction
        /// downloaded so far.
        /// </summary>
        public float progress
        {
            get { return Poll() ? 1f : 0f; }
        }

        public string error
        {
            get
            {
                if (!Poll())
                {
                    return null;
                }
                if (outcome.networkError)
                {
                    return outcome.error;
                }
                if (outcome.status >= 400)
                {
                    return outcome.status + " " + outcome.reason;
                }
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (!Poll() || outcome.networkError)
                {
                    return new byte[0];
                }
                return outcome.body;
            }
        }

        /// <summary>
        /// Always decodes as UTF-8, whereas Unity honours a charset named in the response's
        /// Content-Type header.
        /// </summary>
        public string text
        {
            get { return Poll() ? Encoding.UTF8.GetString(bytes) : string.Empty; }
        }

        // The downloaded image as a texture; data that is not an image gives Unity's small
        // 8x8 "?" texture.
        public Texture2D texture
        {
            get
            {
                if (!Poll())
                {
                    return null;
                }
                if (loadedTexture == null)
                {
                    loadedTexture = new Texture2D(2, 2);
                    if (!loadedTexture.LoadImage(bytes))
                    {
                        loadedTexture = new Texture2D(8, 8);
                    }
                }
                return loadedTexture;
            }
        }

        public void Dispose()
        {
            if (!Poll())
            {
                cancel.Cancel();
            }
        }

        public static string EscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : WebUtility.UrlDecode(s);
        }
    }
}
