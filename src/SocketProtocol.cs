/*
 * Dispatches received socket packets by protocol id and runs the login handshake. The public-key
 * reply stores the server key and triggers the crypt-key request, and the crypt-key reply triggers
 * the login request. Login and user-info replies only report their result. Each step raises a
 * Socket::Proto::Login event carrying the step and its return code, and a failing step throws to
 * abandon the rest of the packet.
 */
using System;
using Be.IO;
using System.Security.Cryptography;
using UObject = UnityEngine.Object;

namespace SytaTo
{
    public static class SocketProtocol
    {
        private const string LOG_TAG = "ProtocolProcessor";

        // Protocol ID
        public const int PROTO_RETCODE_OK = 1;
        public const int PROTO_RETCODE_CHANGE_LOGIN_KEY = 2;
        public const int PROTO_REQ_PUBLIC_KEY = 1002;
        public const int PROTO_REP_PUBLIC_KEY = 1003;
        public const int PROTO_REQ_CRYPT_KEY = 1004;
        public const int PROTO_REP_CRYPT_KEY = 1005;
        public const int PROTO_REQ_CRYPT_KEY2 = 1008;
        public const int PROTO_REP_CRYPT_KEY2 = 1009;
        public const int PROTO_REQ_PING_KEY = 1006;
        public const int PROTO_REP_PING_KEY = 1007;
        public const int PROTO_REQ_USER_LOGIN = 1100;
        public const int PROTO_REP_USER_LOGIN = 1101;
        public const int PROTO_REQ_USER_FAST = 1102;
        public const int PROTO_REP_USER_FAST = 1103;
        public const int PROTO_REP_USER_DUP = 1109;
        public const int PROTO_REQ_USER_INFO = 1104;
        public const int PROTO_REP_USER_INFO = 1105;
        public const int PROTO_REQ_SLOT_JSON = 60006;
        public const int PROTO_REP_SLOT_JSON = 60007;
        public const int PROTO_REQ_MAIN_JSON = 60002;
        public const int PROTO_REP_MAIN_JSON = 60003;

        public enum ProtoLoginState
        {
            PUBLIC_KEY,
            CRYPT_KEY,
            USER_LOGIN,
            USER_INFO,
        }

        public class ProtoLoginProgress
        {
            public ProtoLoginState state;
            public int rc;
        }

        /// <summary>
        /// Handles each protocol id carried by the packet, looping while HasNextPacket reports
        /// more. Any exception stops the loop and is swallowed. The packet is returned to the pool
        /// in finally, so callers must not use it afterwards.
        /// </summary>
        public static void ProcessProtocol(NetPacket packet)
        {
            try
            {
                do
                {
                    switch (packet.Protocol)
                    {
                        case PROTO_REP_PUBLIC_KEY:
                            ProcessPublicKey(packet);
                            break;
                        case PROTO_REP_CRYPT_KEY:
                            ProcessCryptKey(packet);
                            break;
                        case PROTO_REP_USER_LOGIN:
                            ProcessUserLogin(packet);
                            break;
                        case PROTO_REP_USER_INFO:
                            ProcessUserInfo(packet);
                            break;
                        case PROTO_REP_SLOT_JSON:
                            // Slot JSON and ping replies need no handling here, because receiving
                            // them has already refreshed the receive time in SocketManager.
                            break;
                        case PROTO_REP_PING_KEY:
                            break;
                        default:
                            
                            break;
                    }
                } while (packet.HasNextPacket());
            }
            catch (Exception)
            {
				return;
            }
			finally
			{
                NetPacketPool.Instance.ReturnNetPacket(packet);
            }
        }

        public static void ProcessPublicKey(NetPacket packet)
        {
            // The leading int is the key length; for example, rc 32 reads a 32-byte key. Zero or
            // below reports failure with rc 0 and stops the handshake.
            int rc = packet.ReadInt();
            byte[] pubKey = null;
            if (rc <= 0)
            {
                DispatchEvent(ProtoLoginState.PUBLIC_KEY, 0);
                return;
            }

            pubKey = packet.ReadBytes(rc);

            NetCrypto crypto = NetCrypto.Instance;
            // RequestCrytoKey2 copies 32 bytes out of this key, so the key must be at least that
            // long.
            crypto.PublickKey = pubKey;

            DispatchEvent(ProtoLoginState.PUBLIC_KEY, (int)1);

            SocketRequest.Instance.RequestCrytoKey2();
        }

        public static void ProcessCryptKey(NetPacket packet)
        {
            int rc = packet.ReadInt();

            // The event is raised before the check, so listeners also see a failing rc. The
            // exception then ends processing of this packet.
            DispatchEvent(ProtoLoginState.CRYPT_KEY, rc);
            
            
            if (rc != (int)PROTO_RETCODE_OK)
            {
                throw new Exception(string.Format("Socket Protocol[ProcessCryptKey] RetCode Invalid : {0}", rc));
            }
            else
            {
                SocketRequest.Instance.RequestLogin();
            }
        }

        public static void ProcessUserLogin(NetPacket packet)
        {
            int rc = packet.ReadInt();

            if (rc != (int)PROTO_RETCODE_OK)
            {
                // As in the other steps, the failure event goes out before the throw.
                DispatchEvent(ProtoLoginState.USER_LOGIN, rc);
                throw new Exception(string.Format("Socket Protocol[ProcessUserLogin] RetCode Invalid : {0}", rc));
            }
            else
            {
                GameUser user = GameUser.Instance;
                
                
                DispatchEvent(ProtoLoginState.USER_LOGIN, rc);
            }
        }

        public static void ProcessUserInfo(NetPacket packet)
        {
            int rc = packet.ReadInt();

            DispatchEvent(ProtoLoginState.USER_INFO, rc);
            if (rc != (int)PROTO_RETCODE_OK)
                throw new Exception(string.Format("Socket Protocol[ProcessUserInfo] RetCode Invalid : {0}", rc));
        }

        

        /// <summary>
        /// Each call builds a new progress object, so listeners can keep it without it being
        /// changed by a later step.
        /// </summary>
        static void DispatchEvent(ProtoLoginState state, int rc)
        {
            ProtoLoginProgress progress = new ProtoLoginProgress();
            progress.state = state;
            progress.rc = rc;

            CustomEvent evt = new CustomEvent("Socket::Proto::Login");
            evt.UserData = progress;
            EventDispatcher.Instance.DispatchCustomEvent(evt);
        }
    }
}
