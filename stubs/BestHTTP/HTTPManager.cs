// Stand-in for BestHTTP's HTTPManager, as HttpPool.cs configures and uses it: the settings, and
// SendRequest and AbortAll over the requests in flight, sent with one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly object _lock = new object();
        private static readonly List<HTTPRequest> _active = new List<HTTPRequest>();
        private static HttpClient _client;

        static HTTPManager()
        {
            MaxConnectionPerServer = 4;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            RequestTimeout = TimeSpan.FromSeconds(60);
        }

        public static byte MaxConnectionPerServer { get; set; }

        public static TimeSpan ConnectTimeout { get; set; }

        public static TimeSpan RequestTimeout { get; set; }

        public static bool IsCachingDisabled { get; set; }

        internal static HttpClient Client
        {
            get
            {
                lock (_lock)
                {
                    if (_client == null)
                    {
                        SocketsHttpHandler handler = new SocketsHttpHandler();
                        handler.ConnectTimeout = ConnectTimeout;
                        handler.MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer);
                        _client = new HttpClient(handler);
                        _client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                    }
                    return _client;
                }
            }
        }

        /// <summary>
        /// Takes the settings made so far: the client is made anew on the next request.
        /// </summary>
        public static void Setup()
        {
            lock (_lock)
            {
                _client = null;
            }
        }

        public static HTTPRequest SendRequest(HTTPRequest request)
        {
            return request.Send();
        }

        /// <summary>
        /// Aborts every request in flight; each callback runs with no response.
        /// </summary>
        public static void AbortAll()
        {
            List<HTTPRequest> requests;
            lock (_lock)
            {
                requests = new List<HTTPRequest>(_active);
            }
            foreach (HTTPRequest request in requests)
            {
                request.Abort();
            }
        }

        internal static void Track(HTTPRequest request)
        {
            lock (_lock)
            {
                if (!_active.Contains(request))
                {
                    _active.Add(request);
                }
            }
        }

        internal static void Untrack(HTTPRequest request)
        {
            lock (_lock)
            {
                _active.Remove(request);
            }
        }
    }
}
