/*
 * Builds the outgoing requests of the socket login handshake and the ping. The constructor
 * subscribes to the connect event, so Instance must be touched before a connection opens for the
 * public-key request to go out automatically. Each request takes a pooled send packet and hands it
 * to SocketManager.Send without checking the result. A request made while another packet is still
 * sending is therefore dropped there.
 */
using System;
using UObject = UnityEngine.Object;
using System.IO;
using Be.IO;
using System.Security.Cryptography;

namespace SytaTo
{
    public class SocketRequest : IDisposable
    {
        public const string SESS_ID = "sessid";

        static SocketRequest instance;

        GameUser gameUser;

        SocketRequest()
        {
            gameUser = GameUser.Instance;

			EventDispatcher.Instance.AddEventListener("SocketProtocol::Connect", this, OnSocketConnectCallback);
        }

        public static SocketRequest Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SocketRequest();
                }

                return instance;
            }
        }

        void OnSocketConnectCallback(CustomEvent evt)
        {

            NetPacket packet = NetPacketPool.Instance.GetSendPacket();
            if (packet == null)
                return;

			#region login

            // accid stays 0 when the user id is not a number.
            ulong accid = 0;
			ulong.TryParse(gameUser.Id, out accid);

			packet.Protocol = SocketProtocol.PROTO_REQ_PUBLIC_KEY;
			packet.WriteULong(accid);
			packet.WriteLong(TimeUtil.GetTimeStamp(true));
			SocketManager.Instance.Send(packet, 0);
			#endregion

        }

        /// <summary>
        /// Wraps a new session key and IV for the server. Both are written with big-endian length
        /// prefixes and then followed by the two lengths again, so with 16-byte keys the plaintext
        /// is 4+16+4+16+4+4 = 48 bytes.
        /// </summary>
        public void RequestCrytoKey2()
        {
            NetPacket packet = NetPacketPool.Instance.GetSendPacket();
            if (packet == null)
                return;

            NetCrypto crypto = NetCrypto.Instance;
            byte[] newKey = crypto.GenerateRandomKey();
            byte[] newIV = crypto.GenerateRandomKey();
            byte[] pubKey = crypto.PublickKey;
            byte[] subKey = new byte[16];
            byte[] iv = new byte[16];

            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            BeBinaryWriter writer = new BeBinaryWriter(ms);
            writer.WriteInt32BE(newKey.Length);
            writer.Write(newKey);
            writer.WriteInt32BE(newIV.Length);
            writer.Write(newIV);

            writer.WriteInt32BE(newKey.Length);
            writer.WriteInt32BE(newIV.Length);

            byte[] cryptData = ms.ToArray();

            // For this one message, the first 16 bytes of the server's public key serve as the IV
            // and the next 16 as the AES key.
            Buffer.BlockCopy(pubKey, 0, iv, 0, 16);
            Buffer.BlockCopy(pubKey, 16, subKey, 0, 16);

            AES128 aes = new AES128(subKey, iv);
            aes.CBCEncrypt(cryptData);

            packet.Protocol = SocketProtocol.PROTO_REQ_CRYPT_KEY2;
            packet.WriteInt(cryptData.Length);
            packet.WriteBytes(cryptData);

            SocketManager.Instance.Send(packet, 0);

            // The new key and IV are installed only after the packet has been passed to Send.
            crypto.SetKeyAndIV(newKey, newIV);
        }

		public void RequestLogin()
		{
			NetPacket packet = NetPacketPool.Instance.GetSendPacket();
			if (packet == null)
				return;

			GameUser gameUser = GameUser.Instance;


			// Field order is id, login timestamp, friend count, three fixed ints and then the
			// session id, and the reading side depends on that order.
			packet.Protocol = SocketProtocol.PROTO_REQ_USER_LOGIN;

			packet.WriteString(gameUser.Id);
			packet.WriteLong(TimeUtil.LoginTimeStamp());
            packet.WriteUInt((uint)gameUser.FriendCount);
            packet.WriteInt(1024);
            packet.WriteInt(768);

            packet.WriteInt(1);
            packet.WriteString(CProtocol.GetSessId());

			SocketManager.Instance.Send(packet, 0);
		}

        public void RequestUserInfo()
        {
            NetPacket packet = NetPacketPool.Instance.GetSendPacket();
            if (packet == null)
                return;

            GameUser gameUser = GameUser.Instance;

            ulong accid = 0;
            ulong.TryParse(gameUser.Id, out accid);

            packet.Protocol = SocketProtocol.PROTO_REQ_USER_INFO;
            packet.WriteString(CProtocol.GetSessId());
            packet.WriteULong(accid);

            SocketManager.Instance.Send(packet, 0);
        }


        public void RequestPing()
        {

            NetPacket packet = NetPacketPool.Instance.GetSendPacket();
            if (packet == null)
                return;

            packet.Protocol = SocketProtocol.PROTO_REQ_PING_KEY;
			packet.WriteInt(1234);
			SocketManager.Instance.Send(packet, 0);

        }


        public void Dispose()
        {
			EventDispatcher.Instance.RemoveEventListener(this);
        }
    }
}
