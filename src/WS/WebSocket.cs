/*
 * Connect replaces any earlier socket, polls the connect task once per frame, and then starts a
 * background loop bound to that specific socket. The loop reassembles fragmented frames into whole
 * messages and puts them on a concurrent queue. Recv drains that queue on the caller's thread.
 * Failures anywhere only raise IsError, which callers must poll.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace WS
{
    /// <summary>
    /// The binary WebSocket that WebSocketManager drives, on .NET's ClientWebSocket. Connect is a
    /// coroutine; messages arrive on a background task and Recv hands them over on the main thread.
    /// </summary>
    public class WebSocket
    {
        private Uri _url;
        private ClientWebSocket _socket;
        /// <summary>
        /// Written by the background receive task and read by Recv, so it has to be safe across
        /// threads.
        /// </summary>
        private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Volatile because it is set from the background task and read from the main thread.
        /// </summary>
        private volatile bool _error;

        public bool IsOpen
        {
            get { return _socket != null && _socket.State == WebSocketState.Open; }
        }

        public bool IsError
        {
            get { return _error; }
        }

        public void SetUrl(Uri url)
        {
            _url = url;
        }

        /// <summary>
        /// Opens the connection, waiting at most timeoutSeconds; a failure sets IsError.
        /// </summary>
        public IEnumerator Connect(long timeoutSeconds)
        {
            // Close nulls _socket first, so when the old receive loop ends, the check at its end
            // no longer matches and it does not flag this new connection.
            Close();
            _error = false;
            ClientWebSocket socket = new ClientWebSocket();
            _socket = socket;
            // The timeout token is passed only to ConnectAsync; receiving and sending use no
            // timeout.
            CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
            Task connect = socket.ConnectAsync(_url, timeout.Token);
            while (!connect.IsCompleted)
            {
                yield return null;
            }
            // A connect that was cancelled by the timeout, faulted, or finished in any state other
            // than Open counts as a failure.
            if (connect.IsFaulted || connect.IsCanceled || socket.State != WebSocketState.Open)
            {
                _error = true;
                yield break;
            }
            Task.Run(() => ReceiveLoop(socket));
        }

        public void Send(byte[] data)
        {
            if (!IsOpen)
            {
                return;
            }
            try
            {
                // Each call sends the data as one complete binary message and blocks until the
                // send finishes. Any exception, wrapped by Wait, sets IsError instead of reaching
                // the caller.
                _socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
            }
            catch (Exception)
            {
                _error = true;
            }
        }

        /// <summary>
        /// Moves the messages received so far into list.
        /// </summary>
        public void Recv(ref List<byte[]> list)
        {
            // Messages are appended to the list, not replacing its contents, so the caller must
            // pass a non-null list.
            byte[] message;
            while (_received.TryDequeue(out message))
            {
                list.Add(message);
            }
        }

        public void Close()
        {
            ClientWebSocket socket = _socket;
            _socket = null;
            if (socket == null)
            {
                return;
            }
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    // The close handshake gets at most one second. The socket is disposed whether
                    // or not that handshake finished or threw.
                    socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(1000);
                }
            }
            catch (Exception)
            {
            }
            socket.Dispose();
        }

        private async Task ReceiveLoop(ClientWebSocket socket)
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    // Fragments build up in the stream until EndOfMessage arrives. Example: a
                    // 20000-byte message arriving as 8192, 8192 and 3616 bytes is queued as a
                    // single 20000-byte array.
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        _received.Enqueue(message.ToArray());
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Whether the loop ended by a server close or an exception, IsError is raised only
            // while this socket is still the current one.
            if (_socket == socket)
            {
                _error = true;
            }
        }
    }
}
