/*
 * Pairs a Socket with a NetPacket and holds no logic of its own.
 */
using UnityEngine;
using System.Net.Sockets;

namespace SytaTo
{
    class SocketItem
    {
        public Socket socket;
        public NetPacket packet;

        public SocketItem()
        {
        }
    }
}
