/*
 * Keeps one lazily created, shared pool of NetPacket objects. It makes five up front, creates more
 * when the queue is empty and takes returned packets back up to fifty idle. Get methods clear each
 * packet and prepare it for sending or receiving. After Dispose, Instance returns null and no
 * packets are handed out.
 */
using System;
using System.Collections.Generic;

namespace SytaTo
{
	public class NetPacketPool : IDisposable
	{
        /// <summary>
        /// The flag is static, so once the pool is disposed Instance keeps returning null.
        /// </summary>
        private static bool dispose = false; 
		private static NetPacketPool instance = null;
		private const int DEFAULT_SIZE = 5;
		private const int MAX_SIZE = 50;
		private LinkedList<NetPacket> queue = null;
		/// <summary>
		/// Packets handed out and not yet returned.
		/// </summary>
		private HashSet<NetPacket> used = null;
        private object sLock = new object();
		
		private NetPacketPool ()
		{
			queue = new LinkedList<NetPacket> ();
			for (int i = 0; i < DEFAULT_SIZE; i++) {
				queue.AddLast (new NetPacket ());
			}
			
			used = new HashSet<NetPacket> ();
		}
		
		public static NetPacketPool Instance
		{
			get {
				if (dispose)
				{
					return null;
				}
				
				if (null == instance)
				{
					instance = new NetPacketPool ();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// The queue and the used set change only while holding sLock.
		/// </summary>
		private NetPacket GetPacket()
		{
            NetPacket packet = null;

            lock (sLock)
            {
                if (dispose)
                {
                    return null;
                }

                if (queue.Count == 0)
                {
                    packet = new NetPacket();
                }
                else
                {
                    packet = queue.First.Value;
                    queue.RemoveFirst();
                }

                if (null != packet)
                {
                    used.Add(packet);
                }
            }
			
			return packet;
		}
		
		public NetPacket GetSendPacket()
		{
			NetPacket packet = GetPacket();
            if (packet == null) return null;
			packet.Clear();
			// A send packet starts at position 24, leaving room for the header that MakePacket
			// writes.
			packet.SkipHeader();
		
		    return packet;
		}
		
	    public NetPacket GetReceivePacket ()
		{
			NetPacket packet = GetPacket();
            if (packet == null) return null;
			packet.Clear();
			packet.ReceivePacket = true;
			return packet;
		}
		
		/// <summary>
		/// Returned packets are not cleared here, because the Get methods clear them on reuse. A
		/// packet returned while fifty are already idle is not queued.
		/// </summary>
		public void ReturnNetPacket (NetPacket packet)
		{
            if (packet == null)
            {
                return;
            }


            lock (sLock)
            {
                if (!dispose)
                {
                    used.Remove(packet);

                    if (queue.Count < MAX_SIZE)
                    {
                        queue.AddLast(packet);
                    }
                }
            }
		}

		public void Dispose()
		{
            lock (sLock)
            {
                queue.Clear();
                used.Clear();
                dispose = true;
            }
		}
	}
}
