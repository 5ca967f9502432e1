/*
 * Sends AES-128-CBC encrypted JSON requests over a WebSocket from a Unity singleton, matches
 * replies to requests by id, and handles login and reconnecting. A WebSocketRequest collects keys
 * in a Hashtable and adds the session id and a unique millisecond id. It serializes the table to
 * ASCII JSON, zero-pads it to 16 bytes and encrypts it with the static key and IV shared through
 * WebSocketManager. Update drives the states: CONNECTING turns to CONNECTED once the socket is
 * open, and an error leads to CLOSE, which retries after five seconds. Until a login reply carries
 * auth 1, Send passes only login requests, and that reply switches the key to one derived from the
 * session id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using System.Security.Cryptography;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace WS
{
/// <summary>
/// One outgoing message. MakePack caches its encrypted bytes, so keys added after the first pack
/// are ignored and a re-send reuses the same _reqid.
/// </summary>
public class WebSocketRequest
{
    #region Const define
    public const string SESSID_KEY = "sessid";
    public const string PROTO_KEY = "proto";
    public const string REQID_KEY = "_reqid";
    public const string RET_KEY = "ret";
    public const string AUTH_KEY = "auth";
    public const string PROTO_LOGIN = "login";
    public const int RET_OK = 1;
    public const int AUTH_VALID = 1;
    #endregion
    protected long reqId;
    /// <summary>
    /// Shared by all requests so ids strictly increase: two requests packed in millisecond 1000 get
    /// 1000 and 1001.
    /// </summary>
    static long lastReqId = 0;
    public long ReqId { get { return reqId; } }
    /// <summary>
    /// A missing proto entry comes back from the Hashtable as null, which gives false.
    /// </summary>
    public bool IsLogin
    {
        get
        {
            bool ret = false;
            string proto = (string)req[PROTO_KEY];
            if (string.IsNullOrEmpty(proto))
            {
                return ret;
            }
            if (proto == PROTO_LOGIN)
            {
                ret = true;
            }
            return ret;
        }
    }
    /// <summary>
    /// Set by WebSocketManager.Send and compared against RECV_TIME in RecvPack to time out
    /// unanswered requests.
    /// </summary>
    public long sendTime = 0;
    protected Hashtable req = new Hashtable();
    System.Action<WebSocketRequest, JsonData> callback;
    public Action<WebSocketRequest, JsonData> Callback { get { return callback; } set { callback = value; } }
    /// <summary>
    /// Holds the packed cipher text after the first MakePack call.
    /// </summary>
    byte[] encBuf;
    public WebSocketRequest() { }
    public WebSocketRequest(Action<WebSocketRequest, JsonData> callback)
    {
        this.callback = callback;
    }
    public void Add(string key, object val)
    {
        req.Add(key, val);
    }
    /// <summary>
    /// Keeps a reference to the caller's table, so AddCommon and MakePack later add sessid and
    /// _reqid into that same table.
    /// </summary>
    public void SetHashtable(Hashtable table)
    {
        req = table;
    }
    /// <summary>
    /// Adds the session id only when absent, so a caller-supplied sessid takes precedence.
    /// </summary>
    public virtual void AddCommon()
    {
        if (!req.ContainsKey(SESSID_KEY))
        {
            req.Add(SESSID_KEY, WebSocketManager.m_Sessid);
        }
    }
    /// <summary>
    /// The steps run in a fixed order: return the cached packet, add common keys, assign an id,
    /// serialize, pad, then encrypt. Returns null when there is nothing to send, which Send treats
    /// as failure.
    /// </summary>
    public byte[] MakePack()
    {
        string jsonStr = null;
        int remain = 0;
        int i;
        byte[] outbuf = null;
        if (encBuf != null) return encBuf;
        // The key is read once here, so a packet uses whichever key is current at pack time.
        byte[] expKey = WebSocketManager.m_AesExpKey;
        AddCommon();
        if (req.Count == 0) { return outbuf; }
        if (!req.ContainsKey(REQID_KEY))
        {
            // Millisecond Unix time serves as the id unless the caller already set _reqid.
            reqId = WebSocketManager.GetTimeStamp();
            if (reqId <= lastReqId)
            {
                reqId = lastReqId + 1;
            }
            lastReqId = reqId;
            req.Add(REQID_KEY, reqId);
        }
        jsonStr = JsonMapper.ToJson(req);
        byte[] plainText = Encoding.ASCII.GetBytes(jsonStr);
        // Zero padding to the 16-byte block size: a 37-byte JSON string gives remain 5, then 11
        // zero bytes, for 48 bytes. Unpack strips these trailing zeros again. A length already a
        // multiple of 16 is used as it is.
        remain = plainText.Length % 16;
        // check padding & add padding
        if (remain > 0)
        {
            remain = 16 - remain;
            int size = plainText.Length + remain;
            outbuf = new byte[size];
            Buffer.BlockCopy(plainText, 0, outbuf, 0, plainText.Length);
            for (i = plainText.Length; i < size; i++)
            {
                outbuf[i] = 0;
            }
            plainText = null;
        }
        else
        {
            outbuf = plainText;
        }
        byte[] iv = WebSocketManager.IV;
        AES128.CBCEncrypt(outbuf, expKey, iv, 0, 0);
        encBuf = outbuf;
        return outbuf;
    }
}
/// <summary>
/// WebSocketSharp와 encryption을 관리한다.
/// </summary>
public class WebSocketManager : MonoBehaviour
{
    /// <summary>
    /// INIT and DISPOSE make Update return at once, so no receiving or reconnecting happens in
    /// those states.
    /// </summary>
    public enum State
    {
        INIT,
        CONNECTING,
        CONNECTED,
        CLOSE,
        DISPOSE
    }

    #region
    /// <summary>
    /// Filled lazily by Instance, which reuses a component already in the scene or creates a new
    /// GameObject.
    /// </summary>
    static WebSocketManager instance = null;
    private WebSocket ws = new WebSocket();
    const string AES128_KEY_INIT = "AES128_KEY_PLACEHOLDER";
    const string AES128_IV_INIT = "IV_PLACEHOLDER16";
    /// <summary>
    /// Built once from the 16 ASCII characters of AES128_IV_INIT.
    /// </summary>
    static readonly byte[] iv = Encoding.ASCII.GetBytes(AES128_IV_INIT);
    /// <summary>
    /// Five seconds in milliseconds, matching GetTimeStamp's unit.
    /// </summary>
    const long RECV_TIME = (5 * 1000);

    #endregion
    #region property
    public static WebSocketManager Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }
            instance = FindObjectOfType(typeof(WebSocketManager)) as WebSocketManager;
            if (instance == null)
            {
                var go = new GameObject("_WebSocketManager_");
                instance = go.AddComponent(typeof(WebSocketManager)) as WebSocketManager;
            }
            return instance;
        }
    }
    /// <summary>
    /// Returns a fresh 16-byte copy on each call, so changes a caller makes to it never reach the
    /// shared iv.
    /// </summary>
    public static byte[] IV
    {
        get
        {
            byte[] vect = null;
            vect = new byte[16];
            if (iv != null)
            {
                Buffer.BlockCopy(iv, 0, vect, 0, 16);
            }
            return vect;
        }
    }
    #endregion
    #region Variables
    /// <summary>
    /// Static so WebSocketRequest.AddCommon can read it; after a successful login it also becomes
    /// the key source.
    /// </summary>
    public static string m_Sessid = null;
    /// <summary>
    /// Expanded key schedule shared by MakePack and Unpack; swapped by SetAesKey.
    /// </summary>
    public static byte[] m_AesExpKey = null;
    static bool m_Auth = false;
    public bool Auth { get { return m_Auth; } }
    private float reconnectTimer = 0;
    private int authFailCount = 0;
    /// <summary>
    /// Pending requests keyed by ReqId. Dictionary.Add throws on a duplicate id, so a request must
    /// not be sent again while its reply is still pending.
    /// </summary>
    Dictionary<long, WebSocketRequest> sendDic = new Dictionary<long, WebSocketRequest>();
    State state = State.INIT;
    public State SocketState { get { return state; } }

    private Action<bool> connectCallback;
    private Action<JsonData> messageCallback;
    public Action<bool> ConnectCallback { set { connectCallback = value; } }
    public Action<JsonData> MessageCallback { set { messageCallback = value; } }
    public void SetSessId(string sessid)
    {
        m_Sessid = sessid;
    }
    /// <summary>
    /// Hashes the ASCII bytes of key with SHA-1, giving 20 bytes, keeps the first 16 as the AES-128
    /// key and expands it into the 256-byte buffer. An empty key returns early and keeps the
    /// previous key.
    /// </summary>
    public void SetAesKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        UnityEngine.Debug.Log("SetAesKey");
        byte[] shaHash = null;
        using (SHA1Managed sha1 = new SHA1Managed())
        {
            shaHash = sha1.ComputeHash(Encoding.ASCII.GetBytes(key));
        }
        if (shaHash == null || shaHash.Length == 0)
        {
            return;
        }
        byte[] actKey = new byte[16];
        Buffer.BlockCopy(shaHash, 0, actKey, 0, 16);
        m_AesExpKey = new byte[256];
        AES128.ExpandKey(m_AesExpKey, actKey);
    }
    #endregion
    #region init &load
    public void Connect(string url, string sessid)
    {
        Connect(new System.Uri(url), sessid);
    }
    public void Connect(System.Uri url, string sessid)
    {
        SetSessId(sessid);
        ws.SetUrl(url);
        ConnectInternal();
    }
    /// <summary>
    /// Clears auth so only a login request can be sent, and restores the initial key. If no connect
    /// callback is set, it returns early and the state stays as it was.
    /// </summary>
    public void ConnectInternal()
    {
        m_Auth = false;
        reconnectTimer = 0;
        if (connectCallback == null)
        {
            UnityEngine.Debug.Log("Connect Callback is null");
            return;
        }
        SetAesKey(AES128_KEY_INIT);
        state = State.CONNECTING;
        try
        {
            // The catch covers only failures while starting the coroutine; later failures show up
            // through ws.IsError in Update.
            StartCoroutine(ws.Connect(5L));
        }
        catch
        {
            state = State.CLOSE;
        }
    }
    #region destroy
    /// <summary>
    /// Setting DISPOSE first stops Update from reconnecting after the socket closes.
    /// </summary>
    public void Dispose()
    {
        state = State.DISPOSE;
        if (ws.IsOpen)
        {
            ws.Close();
        }
    }
    #endregion
    #endregion
    #region Recv & Send
    /// <summary>
    /// Requires the CONNECTED state, an open socket, and either completed auth or a login request.
    /// The request is registered in sendDic before sending so its reply can be matched in RecvPack.
    /// </summary>
    public bool Send(WebSocketRequest req)
    {
        bool ret = false;
        if (state != State.CONNECTED)
        {
            return ret;
        }
        if (!m_Auth && !req.IsLogin)
        {
            return ret;
        }
        if (ws.IsOpen)
        {
            byte[] b = req.MakePack();
            if (b != null && b.Length > 0)
            {
                sendDic.Add(req.ReqId, req);
                req.sendTime = GetTimeStamp();
                ws.Send(b);
                ret = true;
            }
        }
        return ret;
    }
    /// <summary>
    /// Decrypts buf with the current key, then strips the zero padding by scanning the last 16
    /// bytes back to the final non-zero byte. A 48-byte buffer ending in 11 zeros keeps 37 bytes.
    /// If all of the last 16 bytes are zero, the full length is kept.
    /// </summary>
    public JsonData Unpack(byte[] buf)
    {
        JsonData reqjd = null;
        if (buf == null) { return reqjd; }
        // A length that is not a whole number of 16-byte blocks cannot be decrypted, so null is
        // returned.
        if (buf.Length % 16 != 0) { return reqjd; }
        byte[] iv = WebSocketManager.IV;
        AES128.CBCDecrypt(buf, WebSocketManager.m_AesExpKey, iv, 0, 0);
        int unencryptedTextIndex = buf.Length;
        for (int i = unencryptedTextIndex; i > unencryptedTextIndex - 16; i--)
        {
            if (buf[i - 1] != 0)
            {
                unencryptedTextIndex = i;
                break;
            }
        }
        var resBaseJson = Encoding.ASCII.GetString(buf, 0, unencryptedTextIndex);
        try
        {
            reqjd = JsonMapper.ToObject<JsonData>(resBaseJson);
            string proto = JsonUtil.GetString(reqjd, WebSocketRequest.PROTO_KEY, string.Empty);
            // A login reply with auth 1 switches the key to one derived from the session id. Other
            // values count as failures: the fourth consecutive failure disposes the manager, and
            // earlier ones close the socket.
            if (!string.IsNullOrEmpty(proto) && proto == WebSocketRequest.PROTO_LOGIN)
            {
                int auth = JsonUtil.GetInt(reqjd, WebSocketRequest.AUTH_KEY);
                if (auth == 1)
                {
                    SetAesKey(m_Sessid);
                    m_Auth = true;
                    authFailCount = 0;
                }
                else
                {
                    authFailCount++;
                    if (authFailCount > 3)
                    {
                        Dispose();
                    }
                    else
                    {
                        ws.Close();
                    }
                }
            }
        }
        catch
        {
        }
        UnityEngine.Debug.Log(resBaseJson);
        return reqjd;
    }
    void Start()
    {
    }
    /// <summary>
    /// Drains the received frames and routes each one, then fails any pending requests that timed
    /// out or were cut off by a close.
    /// </summary>
    void RecvPack()
    {
        JsonData json = null;
        WebSocketRequest req = null;
        bool allowFlow = true;
        List<byte[]> recvBuf = new List<byte[]>();
        ws.Recv(ref recvBuf);
        foreach (byte[] b in recvBuf)
        {
            allowFlow = true;
            json = Unpack(b);
            // The default -1 sends frames without an id, and null results from Unpack, to
            // messageCallback.
            long reqid = JsonUtil.GetLong(json, WebSocketRequest.REQID_KEY, -1);
            if (reqid > 0)
            {
                if (sendDic.TryGetValue(reqid, out req))
                {
                    sendDic.Remove(reqid);
                    if (req.Callback != null)
                    {
                        // Only a matching request that has a callback consumes the frame. A reply
                        // to a request without a callback still reaches messageCallback.
                        allowFlow = false;
                        req.Callback(req, json);
                    }
                }
            }
            if (allowFlow)
            {
                if (messageCallback != null)
                {
                    messageCallback(json);
                }
            }
        }

        long now = GetTimeStamp();
        bool reply = false;
        List<long> removeList = new List<long>();
        // In CLOSE every pending request gets a null reply and the table is cleared. Otherwise
        // only requests older than 5000 ms get one, and their removal waits until after the loop
        // because the dictionary cannot change while it is enumerated.
        foreach (KeyValuePair<long, WebSocketRequest> pair in sendDic)
        {
            reply = false;
            if (state == State.CLOSE)
            {
                reply = true;
            }
            else
            {
                if (now - pair.Value.sendTime > RECV_TIME)
                {
                    reply = true;
                    removeList.Add(pair.Key);
                }
            }
            if (reply)
            {
                if (pair.Value.Callback != null)
                {
                    pair.Value.Callback(pair.Value, null);
                }
            }
        }
        if (state == State.CLOSE)
        {
            sendDic.Clear();
        }
        else
        {
            if (removeList.Count > 0)
            {
                foreach (long k in removeList)
                {
                    sendDic.Remove(k);
                }
            }
        }
    }
    /// <summary>
    /// The error flag is read before RecvPack, so frames that arrived before the failure are still
    /// delivered this frame.
    /// </summary>
    void Update()
    {
        switch (state)
        {
            case State.INIT:
            case State.DISPOSE:
                return;
        }
        bool error = ws.IsError;
        RecvPack();
        switch (state)
        {
            case State.CONNECTING:
                if (ws.IsOpen)
                {
                    state = State.CONNECTED;
                    connectCallback(true);
                }
                else if (error)
                {
                    state = State.CLOSE;
                    connectCallback(false);
                }
                // Keeps the reconnect countdown at zero while an attempt is in flight.
                reconnectTimer = 0;
                break;
            case State.CLOSE:
                reconnectTimer += Time.deltaTime;
                // After five seconds in CLOSE it reconnects. ConnectInternal also resets the
                // timer, so without a connect callback the retry repeats every five seconds.
                if (reconnectTimer > 5f)
                {
                    ConnectInternal();
                }
                break;
        }
        // An error in any other state moves to CLOSE and clears auth, which starts the reconnect
        // countdown on the next frame.
        if (error)
        {
            if (state != State.CLOSE)
            {
                state = State.CLOSE;
                m_Auth = false;
                reconnectTimer = 0;
            }
        }
    }
    void OnDestroy()
    {
        Dispose();
    }
    #endregion
    #region util
    public static long GetTimeStamp()
    {
        // Milliseconds since the Unix epoch in UTC; 1.5 seconds after the epoch gives 1500.
        return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
    }
    #endregion
}
}
