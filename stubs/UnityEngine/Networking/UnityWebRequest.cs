// Stand-in for UnityEngine.Networking.UnityWebRequest and its download and upload handlers.
// The request is sent for real on a background task (see HttpEngine); its outcome is taken over
// the first time the game looks (isDone, the async operation, a coroutine waiting on it).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task<HttpResult> task;
        CancellationTokenSource cancel;
        HttpResult outcome;
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public UnityWebRequest()
        {
            method = "GET";
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                var upload = new UploadHandlerRaw(formData.data);
                upload.contentType = formData.ContentType;
                request.uploadHandler = upload;
            }
            return request;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                // Sends postData's UTF-8 bytes as they are, unlike Unity, which escapes postData
                // before encoding it as UTF-8.
                var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData));
                upload.contentType = "application/x-www-form-urlencoded";
                request.uploadHandler = upload;
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Cannot set a request header with a null or empty name");
            }
            requestHeaders[name] = value ?? string.Empty;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null || outcome != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be called again");
            }
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            byte[] body = null;
            if (uploadHandler != null)
            {
                body = uploadHandler.data;
                if (!string.IsNullOrEmpty(uploadHandler.contentType))
                {
                    headers["Content-Type"] = uploadHandler.contentType;
                }
            }
            foreach (var pair in requestHeaders)
            {
                headers[pair.Key] = pair.Value;
            }
            cancel = new CancellationTokenSource();
            task = HttpEngine.Send(method ?? "GET", url, body, headers, timeout, cancel.Token);
            operation = new UnityWebRequestAsyncOperation(this);
            return operation;
        }

        // The older name of SendWebRequest.
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        // Takes over the background task's outcome once it has finished.
        internal bool Poll()
        {
            if (outcome == null && task != null && task.IsCompleted)
            {
                HttpResult r;
                try
                {
                    r = task.Result;
                }
                catch (Exception ex)
                {
                    r = new HttpResult { networkError = true, error = ex.Message };
                }
                Finish(r);
            }
            return outcome != null;
        }

        /// <summary>
        /// The download handler gets the body only here, when a property such as isDone is first
        /// read after the task has ended; until then its data is null, whereas Unity fills the
        /// handler as the response arrives without being asked.
        /// </summary>
        void Finish(HttpResult r)
        {
            outcome = r;
            if (downloadHandler != null)
            {
                downloadHandler.ReceiveData(r.networkError ? new byte[0] : r.body);
            }
        }

        public bool isDone
        {
            get { return Poll(); }
        }

        public bool isNetworkError
        {
            get { return Poll() && outcome.networkError; }
        }

        public bool isHttpError
        {
            get { return Poll() && !outcome.networkError && outcome.status >= 400; }
        }

        // The older name of isNetworkError.
        public bool isError
        {
            get { return isNetworkError; }
        }

        /// <summary>
        /// Never yields DataProcessingError, which Unity reports when the download handler fails to
        /// process the received data.
        /// </summary>
        public Result result
        {
            get
            {
                if (!Poll())
                {
                    return Result.InProgress;
                }
                if (outcome.networkError)
                {
                    return Result.ConnectionError;
                }
                return outcome.status >= 400 ? Result.ProtocolError : Result.Success;
            }
        }

        public string error
        {
            get { return Poll() ? outcome.error : null; }
        }

        public long responseCode
        {
            get { return Poll() ? outcome.status : 0; }
        }

        public void Abort()
        {
            if (task == null || Poll())
            {
                return;
            }
            cancel.Cancel();
            Finish(new HttpResult { networkError = true, error = "User Aborted" });
        }

        /// <summary>
        /// The download and upload handlers are left undisposed, whereas Unity disposes both by
        /// default (disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose).
        /// </summary>
        public void Dispose()
        {
            // A request still under way is cancelled; its outcome is no longer wanted.
            if (task != null && !Poll())
            {
                cancel.Cancel();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        // Done once the request's outcome has been taken over.
        public override bool isDone
        {
            get
            {
                if (webRequest.isDone)
                {
                    SetDone();
                }
                return base.isDone;
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] received;

        internal virtual void ReceiveData(byte[] bytes)
        {
            received = bytes ?? new byte[0];
        }

        public byte[] data
        {
            get { return GetData(); }
        }

        public string text
        {
            get { return GetText(); }
        }

        protected virtual byte[] GetData()
        {
            return received;
        }

        /// <summary>
        /// Always decodes as UTF-8, whereas Unity uses the charset named in the response's
        /// Content-Type header when there is one.
        /// </summary>
        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }
}
