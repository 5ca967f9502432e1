// Stand-in for BestHTTP's HTTPRequest (the parts src/BestHTTP does not hold), as HttpPool.cs and
// WebSocketClient.cs use it. Sending is real HTTP through HttpClient; the answer reaches the
// callback on the main thread at the end of a frame. The game's own BestHTTP enums and the
// OnRequestFinishedDelegate live in the game assembly (src/BestHTTP/CommonEnums.cs), which this
// library cannot name, so the method, the form usage and the callback are taken as Enum and
// Delegate and read by name.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandInServices;

namespace BestHTTP
{
    public class HTTPRequest
    {
        private readonly Enum _methodType;
        private readonly Delegate _callback;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource _cancel;
        private int _generation;

        /// <param name="methodType">A BestHTTP.HTTPMethods value (Get, Head, Post, Put, Delete, Patch).</param>
        /// <param name="callback">An OnRequestFinishedDelegate(HTTPRequest, HTTPResponse).</param>
        public HTTPRequest(Uri uri, Enum methodType, bool isKeepAlive, Delegate callback)
        {
            Uri = uri;
            _methodType = methodType;
            _callback = callback;
            ConnectTimeout = HTTPManager.ConnectTimeout;
            Timeout = HTTPManager.RequestTimeout;
            State = HTTPRequestStates.Initial;
        }

        internal HTTPRequest(Uri uri)
        {
            Uri = uri;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }

        /// <summary>
        /// A BestHTTP.Forms.HTTPFormUsage value; Multipart sends the fields as multipart form
        /// data, anything else url-encoded.
        /// </summary>
        public Enum FormUsage { get; set; }

        public TimeSpan ConnectTimeout { get; set; }

        internal TimeSpan Timeout { get; set; }

        public HTTPRequestStates State { get; internal set; }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>
        /// Sends the request (again, if it was sent before: an earlier answer still on its way is
        /// dropped).
        /// </summary>
        public HTTPRequest Send()
        {
            Abort(false);
            int generation = ++_generation;
            CancellationTokenSource cancel = new CancellationTokenSource();
            _cancel = cancel;
            State = HTTPRequestStates.Processing;
            HTTPManager.Track(this);

            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Finish(generation, null, HTTPRequestStates.Error, e);
                return this;
            }
            if (Timeout > TimeSpan.Zero)
            {
                cancel.CancelAfter(Timeout);
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage answer = await HTTPManager.Client.SendAsync(message, cancel.Token))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync(cancel.Token);
                        Finish(generation, new HTTPResponse((int)answer.StatusCode, data), HTTPRequestStates.Finished, null);
                    }
                }
                catch (OperationCanceledException e)
                {
                    Finish(generation, null, HTTPRequestStates.TimedOut, e);
                }
                catch (Exception e)
                {
                    Finish(generation, null, HTTPRequestStates.Error, e);
                }
                finally
                {
                    message.Dispose();
                }
            });
            return this;
        }

        /// <summary>
        /// Stops the request; its callback runs with no response, as BestHTTP does.
        /// </summary>
        internal void Abort()
        {
            Abort(true);
        }

        private void Abort(bool report)
        {
            if (State != HTTPRequestStates.Processing)
            {
                return;
            }
            int generation = _generation;
            _generation++;
            if (_cancel != null)
            {
                _cancel.Cancel();
            }
            State = HTTPRequestStates.Aborted;
            HTTPManager.Untrack(this);
            if (report)
            {
                MainThreadQueue.Post(() => Invoke(null));
            }
        }

        private void Finish(int generation, HTTPResponse response, HTTPRequestStates state, Exception error)
        {
            MainThreadQueue.Post(() =>
            {
                if (generation != _generation)
                {
                    return;
                }
                _generation++;
                HTTPManager.Untrack(this);
                State = state;
                if (error != null && state == HTTPRequestStates.Error)
                {
                    UnityEngine.Debug.LogWarning("HTTPRequest " + Uri + ": " + error.Message);
                }
                Invoke(response);
            });
        }

        private void Invoke(HTTPResponse response)
        {
            if (_callback == null)
            {
                return;
            }
            try
            {
                _callback.DynamicInvoke(this, response);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogException(e.InnerException ?? e);
            }
        }

        private HttpRequestMessage BuildMessage()
        {
            string method = _methodType == null ? "Get" : _methodType.ToString();
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), GameServerRedirect.Apply(Uri));

            string contentType = null;
            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
            }
            bool multipart = FormUsage != null && FormUsage.ToString() == "Multipart";
            if (_fields.Count > 0 && multipart)
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                foreach (KeyValuePair<string, string> field in _fields)
                {
                    form.Add(new StringContent(field.Value ?? string.Empty, Encoding.UTF8), field.Key);
                }
                message.Content = form;
                contentType = null;
            }
            else if (_fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(_fields);
            }

            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (contentType != null && message.Content != null)
            {
                message.Content.Headers.Remove("Content-Type");
                message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            return message;
        }
    }
}

namespace StandInServices
{
    /// <summary>
    /// The states of a BestHTTP request (the game's own copy, BestHTTP.HTTPRequestStates, is in
    /// the game assembly).
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }
}
