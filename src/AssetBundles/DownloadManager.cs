using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.Text;
using System.IO;

#if !UNITY_WSA
using System.Security.Authentication;
#endif

using UnityEngine;

using BestHTTP.Decompression.Zlib;


namespace AssetBundles
{
    public class DownloadManager
    {
        #region Constants
        const string LOG_TAG = "DownloadManager";
        #endregion

        internal const byte CR = 13;    // <US> The carriage return (CR) character     (value 13)
        internal const byte LF = 10;    // <US> The Line feed (LF) character           (value 10)

        private bool appQuit = false;



        TcpClient socket = null;
        byte[] buffer = new byte[4096];

        object socketLock = new object();


        public DownloadManager()
        {

        }

        public void SetAppQuit()
        {
            appQuit = true;
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        public void Start()
        {
            Thread downloadThread = new Thread(ThreadFunc);
            downloadThread.Start();
        }


        public void ThreadFunc()
        {
            LinkedList<AssetBundleMeta> downloadList = AssetBundleManager.GetDownList();
            object sync = AssetBundleManager.GetLock();
            while (!AssetBundleManager.IsQuit())
            {
                AssetBundleMeta item = null;
                lock (sync)
                {
                    if (appQuit == true) break;

                    if (downloadList.Count == 0)
                        Monitor.Wait(sync);

                    // 스레드 종료 조건으로 깨우는 것이므로 첫번째 조건문을 체크하면 종료시킨다
                    if (appQuit == true) break;


                    // 일감이 없는 경우 다시 처음으로
                    if (downloadList.Count > 0)
                    {
                        item = downloadList.First.Value;
                        downloadList.RemoveFirst();
                    }
                }


                if (item == null)
                    continue;

                ulong availableSize = 0;
                if (item.meta == false)
                {
                    // 스토리지가 없거나 할당량을 초과한 경우, 오류 상태로 표시하고 다음 아이템으로 넘어간다
                    if (AssetBundleManager.CheckStorage() == false)
                    {
                        item.state = DownloadState.STORAGE_ERROR;
                        availableSize = AssetBundleManager.CheckAvailableSpace();

                        SytaTo.AppLogEvent.Instance.CapacityLimitEvent(item.kind, item.name, 0, AssetBundleManager.totalSpace, availableSize, 0);

                        if (downloadList.Count == 0)
                            AssetBundleManager.SetLastUpdate(true);

                        continue;
                    }
                }


                availableSize = AssetBundleManager.CheckAvailableSpace();
                SytaTo.AppLogEvent.Instance.SlotLoadStartEvent(item.kind, item.name, 0, AssetBundleManager.totalSpace, availableSize, 0);

                // 다운로드 시작을 알린다
                AssetBundleManager.SetWorking(true);

                // 아이템의 상태를 PROCESSING 으로 변경한다
                item.state = DownloadState.PROCESSING;

                // 소켓 연결을 진행한다
                long startTime = AssetBundleManager.CurrentTimeMillis();
                bool success = false;

                TcpClient sock = SockConnect(item);
                if (sock != null)
                {
                    if (SockRequest(item, sock))
                    {
                        success = SockResponse(item, sock);
                    }

                    SockClose(sock);
                }

                item.elap = AssetBundleManager.CurrentTimeMillis() - startTime;

                if (success == true)
                {
                    if (item.meta == false)
                        item.state = DownloadState.COMPLETE;

                    availableSize = AssetBundleManager.CheckAvailableSpace();

                    SytaTo.AppLogEvent.Instance.SlotLoadEndEvent(
                        item.kind,
                        item.name,
                        item.write_bytes,
                        AssetBundleManager.totalSpace,
                        availableSize,
                        (int)item.write_bytes,
                        item.elap,
                        1
                        );

                    // 다운로드가 성공했으면 캐싱대상인지 확인하고 캐싱 리스트에 등록한다
                    AssetBundleManager.AddAsset(item);

                    if (downloadList.Count == 0)
                        AssetBundleManager.SetLastUpdate(true);
                }
                else
                {
                    if (AssetBundleManager.IsStop() == false && !(item.status_code >= 400 && item.status_code < 500))
                    {
                        availableSize = AssetBundleManager.CheckAvailableSpace();

                        SytaTo.AppLogEvent.Instance.SlotLoadEndEvent(
                            item.kind,
                            item.name,
                            item.write_bytes,
                            AssetBundleManager.totalSpace,
                            availableSize,
                            (int)item.write_bytes,
                            item.elap,
                            0
                            );

                        item.Reset();
                        Thread.Sleep(1000);

                        lock (sync)
                        {
                            downloadList.AddFirst(item);
                        }

                    }
                    else
                    {
                        availableSize = AssetBundleManager.CheckAvailableSpace();

                        SytaTo.AppLogEvent.Instance.SlotLoadEndEvent(
                            item.kind,
                            item.name,
                            item.write_bytes,
                            AssetBundleManager.totalSpace,
                            availableSize,
                            (int)item.write_bytes,
                            item.elap,
                            0
                            );

                        item.state = DownloadState.ERROR;
                    }
                }

                AssetBundleManager.SetWorking(false);
            }
        }

        // Internal Methods

        TcpClient SockConnect(AssetBundleMeta item)
        {
            TcpClient sock = null;
            try
            {
                sock = new TcpClient();
                sock.SendTimeout = 3000;    // 3sec
                sock.ReceiveTimeout = 3000; // 3sec

                lock (socketLock)
                {
                    this.socket = sock;
                }

                sock.Connect(AssetBundleManager.HOST, 80);
            }
            catch
            {
                if (sock != null)
                {
                    sock = null;
                    lock (socketLock)
                    {
                        this.socket = null;
                    }
                }
            }

            return sock;
        }

        bool SockRequest(AssetBundleMeta item, TcpClient sock)
        {
            bool success = false;
            try
            {
                // 소켓의 스트립를 가져와 페킷을 전송한다
                NetworkStream stream = sock.GetStream();

                string httpRequest = "GET " + AssetBundleManager.URL_BASE + AssetBundleManager.PLATFORM + "/" + item.fileName + " HTTP/1.1\r\n"
                    + "User-Agent: Unity/5.5\r\n"
                    + "Accept: */*\r\n"
                    + "Host: " + AssetBundleManager.HOST + "\r\n"
                    + "\r\n";

                byte[] requestPacket = Encoding.ASCII.GetBytes(httpRequest);

                stream.Write(requestPacket, 0, requestPacket.Length);
                success = true;
            }
            catch { }

            return success;
        }

        bool SockResponse(AssetBundleMeta item, TcpClient sock)
        {
            bool success = false;

            NetworkStream stream = null;
            BinaryWriter binWriter = null;
            Stream decompressor = null;

            try
            {
                string headLine = string.Empty;

                stream = sock.GetStream();

                headLine = ReadTo(stream, 32);
                if (string.IsNullOrEmpty(headLine))
                    return success;

                string[] headLineMeta = headLine.Split(new char[] { '/', '.' });

                int http_major = int.Parse(headLineMeta[1]);
                int http_minor = int.Parse(headLineMeta[2]);

                string statusCodeStr = NoTrimReadTo(stream, 32, 10);

                item.status_code = int.Parse(statusCodeStr);
                if (item.status_code != 200)
                    return success;

                string reasonPhrase = ReadTo(stream, 10);

                // 서버로 부터 응답받은 헤더데이터의 Content 길이를 가져온다
                item.content_length = ReadHeaders(stream);

                if (item.content_length <= 0) return success;

                int size;

                // 메타데이터가 아니면 GZIP 압축을 해제하면 된다
                if (item.meta == false)
                {
                    binWriter = new BinaryWriter(File.Open(item.saveName, FileMode.Create));
                    decompressor = new GZipStream(stream, CompressionMode.Decompress);
                    while ((size = decompressor.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (appQuit == true) break;

                        AssetBundleManager.SetLastUpdate(false);

                        // 강제종료 시그널을 받으면 종료처리를 하고 PROCESSING 마킹을 하지 않는다
                        if (AssetBundleManager.IsStop() == true)
                            break;

                        binWriter.Write(buffer, 0, size);

                        item.write_bytes += (ulong)size;
                        item.recv_bytes = (ulong)decompressor.Position;
                        if (item.content_length > 0)
                            item.progress = (float)(item.recv_bytes / (float)item.content_length);

                        if (item.recv_bytes >= item.content_length)
                            break;
                    }
                }
                else
                {
                    // 메타데이타인 경우
                    binWriter = new BinaryWriter(File.Open(item.saveName, FileMode.Create));
                    item.meta_stream = new MemoryStream();

                    while ((size = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (appQuit == true) break;

                        AssetBundleManager.SetLastUpdate(false);

                        // 강제종료 시그널을 받으면 종료처리를 하고 PROCESSING 마킹을 하지 않는다
                        if (AssetBundleManager.IsStop() == true)
                            break;

                        item.meta_stream.Write(buffer, 0, size);
                        binWriter.Write(buffer, 0, size);

                        item.write_bytes += (ulong)size;
                        item.recv_bytes += (ulong)size;

                        if (item.content_length > 0)
                            item.progress = (float)(item.recv_bytes / (float)item.content_length);

                        if (item.recv_bytes >= item.content_length)
                            break;
                    }
                }

                if (binWriter != null)
                    binWriter.Flush();


                success = true;
                item.progress = 1f;

                if (appQuit == true || AssetBundleManager.IsStop() == true || (item.meta == true && item.recv_bytes < item.content_length))
                {
                    success = false;
                    item.progress = 0f;
                }
            }
            catch (Exception) { }  // 실제 다운로드는 실패했으나 앱 종료가 가능하도록 예외를 심킨다
            finally
            {
                if (binWriter != null)
                {
                    try { binWriter.Close(); }
                    catch { }
                    binWriter = null;
                }

                if (decompressor != null)
                {
                    try { decompressor.Close(); }
                    catch { }
                    decompressor = null;
                }

                if (stream != null)
                {
                    try { stream.Close(); }
                    catch { }
                    stream = null;
                }
            }

            return success;
        }

        public void SockClose()
        {
            TcpClient sock = null;
            lock (socketLock)
            {
                sock = this.socket;
            }

            SockClose(sock);
        }


        void SockClose(TcpClient sock)
        {
            if (sock != null)
            {
                try { sock.Close(); }
                catch { }
                sock = null;
            }

            lock (socketLock)
            {
                this.socket = null;
            }
        }


        static string ReadTo(Stream stream, byte blocker)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                int bt = stream.ReadByte();
                while (bt != blocker && bt != -1)
                {
                    ms.WriteByte((byte)bt);
                    bt = stream.ReadByte();
                }

                return Encoding.UTF8.GetString(ms.ToArray()).Trim();
            }
        }

        static string ReadTo(Stream stream, byte blocker1, byte blocker2)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                int bt = stream.ReadByte();
                while (bt != blocker1 && bt != blocker2 && bt != -1)
                {
                    ms.WriteByte((byte)bt);
                    bt = stream.ReadByte();
                }

                return Encoding.UTF8.GetString(ms.ToArray()).Trim();
            }
        }

        static string NoTrimReadTo(Stream stream, byte blocker1, byte blocker2)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                int bt = stream.ReadByte();
                while (bt != blocker1 && bt != blocker2 && bt != -1)
                {
                    ms.WriteByte((byte)bt);
                    bt = stream.ReadByte();
                }

                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }


        static ulong ReadHeaders(Stream stream)
        {
            ulong contentLength = 0;

            // 응답 헤더의 Content 길이를 읽는다
            string key = ReadTo(stream, (byte)':', (byte)(10)).Trim();

            while (key != string.Empty)
            {
                // Load the rest of the header
                string value = ReadTo(stream, (byte)10);

                if (key.Equals("content-length", System.StringComparison.OrdinalIgnoreCase))
                {
                    contentLength = ulong.Parse(value);
                }

                // Read the next key
                key = ReadTo(stream, (byte)':', (byte)10);
            }

            return contentLength;

        }
    }
} // namespace AssetBundles
