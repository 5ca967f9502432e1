// Stand-in for BestHTTP's WebSocket (BestHTTP.WebSocket), as WebSocketClient.cs uses it: Open,
// Send, Close, IsOpen, PingFrequency, InternalRequest and the OnOpen/OnMessage/OnClosed/OnError
// callbacks. The connection is System.Net.WebSockets.ClientWebSocket; the callbacks run on the
// main thread at the end of a frame. (Nothing in the game starts WebSocketClient.)
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StandInServices;

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);

    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);

    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, UInt16 code, string message);

    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);

    public class WebSocket
    {
        private readonly ClientWebSocket _socket = new ClientWebSocket();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private Task _sending = Task.CompletedTask;
        private readonly object _sendLock = new object();
        private bool _closedReported;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public WebSocket(Uri uri)
        {
            // InternalRequest here only holds the Uri and a State, and it is never sent. In
            // BestHTTP the upgrade handshake goes out through this request.
            InternalRequest = new HTTPRequest(uri);
        }

        /// <summary>
        /// Milliseconds between the socket's keep-alive pings.
        /// </summary>
        public int PingFrequency { get; set; }

        public HTTPRequest InternalRequest { get; private set; }

        public bool IsOpen
        {
            get { return _socket.State == WebSocketState.Open; }
        }

        public void Open()
        {
            if (PingFrequency > 0)
            {
                _socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
            }
            InternalRequest.State = HTTPRequestStates.Processing;
            Uri uri = GameServerRedirect.Apply(InternalRequest.Uri);
            Task.Run(async () =>
            {
                try
                {
                    await _socket.ConnectAsync(uri, _cancel.Token);
                }
                catch (Exception e)
                {
                    ReportError(e);
                    return;
                }
                MainThreadQueue.Post(() =>
                {
                    if (OnOpen != null)
                    {
                        OnOpen(this);
                    }
                });
                await Receive();
            });
        }

        public void Send(string message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            lock (_sendLock)
            {
                _sending = _sending.ContinueWith(async _ =>
                {
                    try
                    {
                        await _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cancel.Token);
                    }
                    catch (Exception e)
                    {
                        ReportError(e);
                    }
                }).Unwrap();
            }
        }

        public void Close()
        {
            if (_socket.State == WebSocketState.Open)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None);
                    }
                    catch (Exception)
                    {
                        _cancel.Cancel();
                    }
                });
            }
            else
            {
                _cancel.Cancel();
                ReportClosed(1000, "Bye!");
            }
        }

        private async Task Receive()
        {
            byte[] buffer = new byte[8192];
            StringBuilder text = new StringBuilder();
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = (ushort)(result.CloseStatus.HasValue ? (int)result.CloseStatus.Value : 1005);
                        string reason = result.CloseStatusDescription ?? string.Empty;
                        if (_socket.State == WebSocketState.CloseReceived)
                        {
                            await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        }
                        ReportClosed(code, reason);
                        return;
                    }
                    // Binary frames are dropped in this stub, which declares no OnBinary callback;
                    // BestHTTP passes binary messages to its OnBinary callback.
                    if (result.MessageType != WebSocketMessageType.Text)
                    {
                        continue;
                    }
                    int count = decoder.GetChars(buffer, 0, result.Count, chars, 0, result.EndOfMessage);
                    text.Append(chars, 0, count);
                    if (result.EndOfMessage)
                    {
                        string message = text.ToString();
                        text.Clear();
                        MainThreadQueue.Post(() =>
                        {
                            if (OnMessage != null)
                            {
                                OnMessage(this, message);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                if (_cancel.IsCancellationRequested)
                {
                    ReportClosed(1000, "Bye!");
                }
                else
                {
                    ReportError(e);
                }
            }
        }

        private void ReportClosed(ushort code, string reason)
        {
            MainThreadQueue.Post(() =>
            {
                if (_closedReported)
                {
                    return;
                }
                _closedReported = true;
                InternalRequest.State = HTTPRequestStates.Finished;
                if (OnClosed != null)
                {
                    OnClosed(this, code, reason);
                }
            });
        }

        private void ReportError(Exception e)
        {
            MainThreadQueue.Post(() =>
            {
                if (_closedReported)
                {
                    return;
                }
                _closedReported = true;
                InternalRequest.State = HTTPRequestStates.Error;
                if (OnError != null)
                {
                    OnError(this, e);
                }
            });
        }
    }
}
