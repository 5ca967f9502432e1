// Stand-in for the HTTP transport inside the Unity player (used by UnityWebRequest and WWW).
// Sends real HTTP through System.Net.Http.HttpClient on a background task. When the environment
// setting GAME_SERVER_URL is set (e.g. http://127.0.0.5:80), every http(s) request goes to that
// server with its original path and query. file:// and jar:file:// addresses read local files.
// Each finished request prints one line to standard error: "[http] METHOD URL -> STATUS".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class HttpResult
    {
        public long status;
        public byte[] body = new byte[0];
        public string error;
        public string reason;
        public bool networkError;
    }

    internal static class HttpEngine
    {
        static readonly HttpClient client = CreateClient();

        static HttpClient CreateClient()
        {
            var handler = new HttpClientHandler();
            handler.AllowAutoRedirect = true;
            // A server's cookies are neither kept nor sent back, unlike Unity's player, which
            // keeps a cookie cache between requests (UnityWebRequest.ClearCookieCache empties it).
            handler.UseCookies = false;
            handler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
            var c = new HttpClient(handler);
            c.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            return c;
        }

        // The address actually contacted: the original one, or GAME_SERVER_URL with the original
        // path and query.
        public static string Resolve(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server))
            {
                return url;
            }
            Uri original;
            if (!Uri.TryCreate(url, UriKind.Absolute, out original))
            {
                return url;
            }
            if (original.Scheme != Uri.UriSchemeHttp && original.Scheme != Uri.UriSchemeHttps)
            {
                return url;
            }
            return server.TrimEnd('/') + original.PathAndQuery;
        }

        public static Task<HttpResult> Send(string method, string url, byte[] body,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken abort)
        {
            return Task.Run(() => SendCore(method, url, body, headers, timeoutSeconds, abort));
        }

        static async Task<HttpResult> SendCore(string method, string url, byte[] body,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken abort)
        {
            var result = new HttpResult();
            string target = Resolve(url);
            try
            {
                if (IsLocalFile(target))
                {
                    ReadLocal(target, result);
                }
                else
                {
                    await SendHttp(method, target, body, headers, timeoutSeconds, abort, result);
                }
            }
            catch (OperationCanceledException)
            {
                result.networkError = true;
                result.status = 0;
                result.error = abort.IsCancellationRequested ? "User Aborted" : "Request timeout";
            }
            catch (Exception ex)
            {
                result.networkError = true;
                result.status = 0;
                Exception inner = ex;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                result.error = inner.Message;
            }
            string shown = result.networkError ? "error: " + result.error : result.status.ToString();
            if (target != url)
            {
                Console.Error.WriteLine("[http] {0} {1} (to {2}) -> {3}", method, url, target, shown);
            }
            else
            {
                Console.Error.WriteLine("[http] {0} {1} -> {2}", method, url, shown);
            }
            return result;
        }

        static async Task SendHttp(string method, string url, byte[] body,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken abort, HttpResult result)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
            {
                if (timeoutSeconds > 0)
                {
                    cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                }
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                    }
                    if (headers != null)
                    {
                        foreach (var pair in headers)
                        {
                            if (IsContentHeader(pair.Key))
                            {
                                if (request.Content == null)
                                {
                                    continue;
                                }
                                request.Content.Headers.Remove(pair.Key);
                                request.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                            }
                            else
                            {
                                request.Headers.Remove(pair.Key);
                                request.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                            }
                        }
                    }
                    using (var response = await client.SendAsync(request, cts.Token))
                    {
                        result.status = (long)response.StatusCode;
                        result.reason = response.ReasonPhrase;
                        result.body = await response.Content.ReadAsByteArrayAsync(cts.Token);
                        if (result.status >= 400)
                        {
                            result.error = "HTTP/1.1 " + result.status + " " + result.reason;
                        }
                    }
                }
            }
        }

        static bool IsContentHeader(string name)
        {
            return name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase);
        }

        static bool IsLocalFile(string url)
        {
            return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("jar:file:", StringComparison.OrdinalIgnoreCase);
        }

        // file:///path reads path; jar:file://APK!/assets/NAME (an Android package's packed
        // assets) reads NAME from the streaming assets folder.
        static void ReadLocal(string url, HttpResult result)
        {
            string path;
            int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase) && bang >= 0)
            {
                path = Path.Combine(Application.streamingAssetsPath, url.Substring(bang + "!/assets/".Length));
            }
            else
            {
                path = url.Substring(url.IndexOf(':') + 1);
                if (path.StartsWith("///"))
                {
                    path = path.Substring(2);
                }
                else if (path.StartsWith("//"))
                {
                    path = path.Substring(2);
                }
                path = Uri.UnescapeDataString(path);
            }
            if (!File.Exists(path))
            {
                result.networkError = true;
                result.error = "Cannot read file " + path;
                return;
            }
            result.body = File.ReadAllBytes(path);
            result.status = 200;
        }
    }
}
