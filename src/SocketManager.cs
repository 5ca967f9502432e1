/*
 * Owns the single TCP connection to the session server and moves packets between it and the game.
 * Connect starts an asynchronous connect; its callback switches to SEND_WAIT, starts a receive
 * loop that reassembles packets from reads of at most 2048 bytes, and raises a connect event on
 * the Unity thread. Send accepts a new packet only in SEND_WAIT and holds SENDING until the whole
 * packet is out, so one packet is in flight at a time. Received packets are unpacked on the socket
 * thread and handed to SocketProtocol on the Unity thread. A repeating scheduler requests a ping
 * after 15 seconds without incoming data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using UnityEngine;
using Timer = System.Timers.Timer;

namespace SytaTo
{
    public class SocketManager : IDisposable
    {
        private const string SCHEDULER_NAME = "SocketManager::SocketScheduler";
        private const string LOG_TAG = "SocketManager";

        private const int DEFAULT_RECEIVE_TIMEOUT = 3000;
        private const int DEFAULT_SEND_TIMEOUT = 3000;
        private const int DEFAULT_RECEIVE_BUFFER_SIZE = 32768;

        /// <summary>
        /// Static and never reset, so after Dispose the singleton stays gone: Instance returns
        /// null, and Connect and Send refuse to work.
        /// </summary>
        private static bool dispose = false;
        private static SocketManager instance = null;

        private const int BUFFER_SIZE = 2048;
        /// <summary>
        /// Milliseconds of silence since the last received packet before the scheduler asks for a
        /// ping.
        /// </summary>
        private const long PING_INTERVAL = 15000;

        // socket data
        private long lastReceiveTime;
        private long lastSendTime;

        /// <summary>
        /// sLock serialises Disconnect, and stateLock guards the state reads and writes made
        /// through GetState and SetState.
        /// </summary>
        private object sLock = new object();
        private object stateLock = new object();
        private SocketState state;
        /// <summary>
        /// One shared buffer for every read. Each callback copies its bytes into the packet before
        /// the next read is started.
        /// </summary>
        private byte[] receiveBuffer;
        private Socket socket;
        private string sessHost;
        private IPAddress ipAddress;
		/// <summary>
		/// Connect uses only the first entry.
		/// </summary>
		private int[] ports = { 443, 9899, 9339 };

        SocketManager()
        {
            state = SocketState.NONE;
            receiveBuffer = new byte[BUFFER_SIZE];

            // Registers SocketScheduler as a repeating task as soon as the singleton is created,
            // before any connection exists, which is why SocketScheduler checks for a socket
            // first.
            Scheduler.Instance.Schedule(SocketScheduler, this, 10, 10, SchedulerType.REPEAT, SCHEDULER_NAME);
		}

        public static SocketManager Instance
        {
            get
            {
                if (dispose)
                {
                    return null;
                }

                if (instance == null)
                {
                    instance = new SocketManager();
                }

                return instance;
            }
        }

        public SocketState State         
        {
            get
            {

                return state;
            }
        }

        void SetState(SocketState state)
        {

            lock (stateLock)
            {
                this.state = state;
            }

        }

        SocketState GetState()
        {
                    SocketState te;
           
                lock (stateLock)
            {
                te = state;
            }
            return te;
        }
        // Receive...
        void Receive(NetPacket packet = null)
        {
            // Continues filling the packet when one is passed; otherwise it takes a new receive
            // packet from the pool. Each read asks for at most the bytes the packet still needs,
            // capped at the buffer size, so with 5000 bytes outstanding the read is 2048.
            try
            {
                SocketItem item = new SocketItem();
                item.socket = socket;
                if (packet == null)
                {
                    item.packet = NetPacketPool.Instance.GetReceivePacket();
                    packet = item.packet;
                }
                else
                {
                    item.packet = packet;
                }

                int remaining = item.packet.GetReceiveRemainSize();
                // A packet that needs no more bytes at this point is inconsistent, so the read is
                // abandoned and the connection is dropped.
                if (remaining <= 0)
                {
                    throw new Exception(string.Format("Read Remaining Size Error {0}", remaining));
                }

                if (remaining > receiveBuffer.Length)
                    remaining = receiveBuffer.Length;

                socket.BeginReceive(receiveBuffer, 0, remaining, SocketFlags.None, new AsyncCallback(OnReceiveCallBack), item);
            }
            catch (Exception)
            {
                // The packet is returned to the pool before disconnecting, so it is not lost when
                // the loop stops.
                if (packet != null)
                {
                    NetPacketPool.Instance.ReturnNetPacket(packet);
                }

                Disconnect();

            }
        }



        /// <summary>
        /// Resolves the host through DNS and keeps the first address. If the lookup throws, the
        /// host is parsed as a literal IP address, and a parse failure propagates to the caller.
        /// </summary>
        public void SetSessHost(string sessHost)
        {
            this.sessHost = sessHost;

            try
            {
                ipAddress = Dns.GetHostAddresses(sessHost)[0];
            }
            catch
            {
                ipAddress = IPAddress.Parse(this.sessHost);
            }

        }

        public void Connect()
        {

			if (dispose)
			{
				return;
			}
			
			if (string.IsNullOrEmpty(sessHost))
            {
                return;
            }

			// Requires SetSessHost to have run first so that ipAddress is set.
			IPEndPoint remoteEndPoint = new IPEndPoint(ipAddress, ports[0]);

            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.ReceiveTimeout = DEFAULT_RECEIVE_TIMEOUT;
                socket.SendTimeout = DEFAULT_SEND_TIMEOUT;
                socket.ReceiveBufferSize = DEFAULT_RECEIVE_BUFFER_SIZE;

                // The state is set to CONNECTING before BeginConnect, so it already reflects the
                // attempt when the callback runs.
                state = SocketState.CONNECTING;
                socket.BeginConnect(remoteEndPoint, OnConnectCallback, socket);
            }
            catch (Exception)
            {
                socket.Close();
                state = SocketState.NONE;
            }

        }



        /// <summary>
        /// offset is the count of bytes already sent and is used when a partial send is continued.
        /// For a 3000-byte packet with 2048 bytes sent, the resend covers the last 952 bytes.
        /// </summary>
        public bool Send(NetPacket packet, int offset = 0)
        {
            if (packet == null)
                return false;

            if (dispose)
            {
                NetPacketPool.Instance.ReturnNetPacket(packet);
                return false;
            }

            // Packing
            packet.MakePacket();
            int size = (int)packet.Limit;
            if (offset > 0)
            {
                size -= offset;
            }

            var buf = packet.Buffer;


            try
            {
                SocketState curState = GetState();

                // A new packet is accepted only while the socket is idle in SEND_WAIT. A continued
                // packet (RetryCount above zero) is let through while the state is still SENDING.
                // Anything else is returned to the pool, and false tells the caller it was
                // dropped.
                if (curState == SocketState.SEND_WAIT || packet.RetryCount > 0)
                {
                    lastSendTime = TimeUtil.CurrentMilliSecond();
                    SetState(SocketState.SENDING);

                    SocketItem item = new SocketItem();
                    item.socket = socket;
                    item.packet = packet;

                    socket.BeginSend(buf, offset, size, SocketFlags.None, new AsyncCallback(OnSendCallBack), item);
                }
                else
                {
                    NetPacketPool.Instance.ReturnNetPacket(packet);
                    return false;
                }
            }
            catch (Exception)
            {
				NetPacketPool.Instance.ReturnNetPacket(packet);
                Disconnect();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disconnect the specified evtFired.
        /// </summary>
        /// <param name="evtFired">If set to <c>true</c> the disconnect event is fired.</param>
        public void Disconnect(bool evtFired = true)
        {
            // The disconnect event fires only when a socket was actually open, so repeated calls
            // raise it once.
            lock (sLock)
            {
                try
                {
                    SetState(SocketState.NONE);

                    if (socket != null)
                    {
                        socket.Close();

                        if (evtFired)
                            ProcessDisconnect();//socket error or socket close
                        socket = null;
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Disables the singleton for good and closes the socket without raising the disconnect
        /// event.
        /// </summary>
        public void Dispose()
        {
            if (instance != null)
            {
                instance = null;
                dispose = true;
                Disconnect(false);
            }
        }

        private void OnConnectCallback(IAsyncResult ar)
        {
            try
            {

                Socket socket = ar.AsyncState as Socket;
                socket.EndConnect(ar);

                // SEND_WAIT is set before the receive loop and the connect event, because that
                // event's listener sends the first handshake packet and Send rejects any other
                // state.
                SetState(SocketState.SEND_WAIT);
                
                Receive();

                ProcessConnect();
            }
            catch (Exception)
            {
                Disconnect();

			}
        }

        private void OnReceiveCallBack(IAsyncResult ar)
        {
            NetPacket packet = null;

            try
            {
                SocketItem item = ar.AsyncState as SocketItem;
                // A read of zero bytes means the peer closed the connection.
                int howManyBytesReceived = item.socket.EndReceive(ar);

                packet = item.packet;

                if (howManyBytesReceived > 0)
                {
                    packet.WriteReceiveBlock(receiveBuffer, 0, howManyBytesReceived);
                    // A completed packet is handed off and packet is cleared, so the next Receive
                    // starts a new pooled packet. An incomplete packet is passed back to keep
                    // filling.
                    if (packet.IsReceiveComplete())
                    {
                        ProcessReceive(packet);
                        packet = null;
                    }

                    Receive(packet);
                }
                else
                {
                    NetPacketPool.Instance.ReturnNetPacket(packet);
                    Disconnect();
                }

            }
            catch (Exception)
            {
                NetPacketPool.Instance.ReturnNetPacket(packet);
                Disconnect();
			}
        }


        private void OnSendCallBack(IAsyncResult ar)
        {
            NetPacket packet = null;

            try
            {
                SocketItem item = ar.AsyncState as SocketItem;
                int sent = item.socket.EndSend(ar);


                // A partial write counts a retry and sends again from the bytes already sent. Only
                // a complete packet restores SEND_WAIT and is returned to the pool in finally.
                if (sent > 0)
                {
                    item.packet.AddSendSize(sent);
                    if (item.packet.IsSendComplete())
                    {
                        packet = item.packet;
                        SetState(SocketState.SEND_WAIT);
                    }
                    else
                    {
                        packet = null;
                        item.packet.AddRetryCount();
                        Send(item.packet, item.packet.SendSize);
                    }
                }

            }
            catch (Exception)
            {
				NetPacketPool.Instance.ReturnNetPacket(packet);
                Disconnect();

			}
			finally
			{
				if (packet != null)
				{
					NetPacketPool.Instance.ReturnNetPacket(packet);
				}
			}
        }

        #region Event Processor
        void ProcessReceive(NetPacket packet)
        {
            if (packet == null)
                return;

            // Unpacking runs on the socket thread. Protocol handling and the receive timestamp
            // move to the Unity thread, and SocketProtocol returns the packet to the pool.
            packet.MakeUnPacket();

            EventManager.PerformUnityThread(() =>
            {
                lastReceiveTime = TimeUtil.CurrentMilliSecond();

				SocketProtocol.ProcessProtocol(packet);
            });

        }

        void ProcessConnect()
        {
			EventManager.PerformUnityThread(() =>
			{
				EventDispatcher.Instance.DispatchCustomEvent("SocketProtocol::Connect");
			});

        }

        void ProcessDisconnect()
        {
            EventManager.PerformUnityThread(() =>
            {
                // Zeroing lastReceiveTime keeps the ping scheduler quiet until the next connection
                // receives a packet.
                lastReceiveTime = 0;
                lastSendTime = 0;

                EventDispatcher.Instance.DispatchCustomEvent("SocketProtocol::Disconnect");
            });

        }

        #endregion
        private void SocketScheduler(float dt)
        {
            if (socket != null && state == SocketState.SEND_WAIT)
            {
                // Zero means nothing has been received on this connection yet, so no ping is
                // requested.
                if (lastReceiveTime == 0)
                    return;

                long currentTime = TimeUtil.CurrentMilliSecond();
                // Once the gap passes 15000 ms, a ping is requested on every tick in SEND_WAIT
                // until an incoming packet updates lastReceiveTime.
                if (currentTime - lastReceiveTime > PING_INTERVAL)
                {
                    SocketRequest.Instance.RequestPing();
                }

            }
        }
    }
}
