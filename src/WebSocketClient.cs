/*
 * Base MonoBehaviour for a JSON request and response client over a BestHTTP WebSocket. Open starts
 * InternalOpen, which reruns the subclass's DoOpen with randomized exponential backoff until
 * SetConnected moves readyState to OPEN. After that, PingLoop keeps a server clock offset in
 * TimeSync. Send numbers each request and queues its handler in requests. OnResponse matches
 * handlers by id, Update expires them, and ReleaseWebSocket fails them with code 401. Two states
 * are kept: readyState for the client and readyStateWebSocket for the socket.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;

public abstract class WebSocketClient<TMessage> : MonoBehaviour
	where TMessage : BaseWebSocketMessage, new()
{
    /// <summary>
    /// Client Connect ReadyState
    /// </summary>
    public const ushort CONNECTING = 0;
    public const ushort OPEN       = 1;
    public const ushort CLOSED     = 2;

    private class WebSocketRequest
    {
        public string method;
        public long   id;
        public long   time;
        public Hashtable param;
    }

    private class TimeSync
    {
        /// <summary>
        /// Milliseconds added to the local clock to estimate the server clock.
        /// </summary>
        private double delta = 0;
        /// <summary>
        /// Starts at the maximum so the first sample is always accepted.
        /// </summary>
        private double minRtt = float.MaxValue;

        private static double LocalPosixTime()
        {
            DateTime now = DateTime.UtcNow;
            DateTime starttime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (now - starttime).TotalMilliseconds;
        }

        internal void Update(long serverPosixTime, double rtt)
        {
            // Only a sample with a lower round trip than any before replaces delta, because a
            // shorter trip bounds the error more tightly.
            if (minRtt > rtt)
            {
                // rtt is in seconds, so 500 * rtt is half the round trip in milliseconds. For
                // example, rtt 0.2 gives server time plus 100 ms.
                double serverPosixTimeAtSend = serverPosixTime + 500 * rtt;
                delta = serverPosixTimeAtSend - LocalPosixTime();
                minRtt = rtt;
            }
        }

        internal void Adjust(long serverPosixTime)
        {
            // Can only push the estimate forward. If the estimate is 1000 and the server stamp is
            // 1200, diff is -200 and delta grows by 200.
            long diff = PosixTime - serverPosixTime;
            if (diff < 0)
                delta -= diff;
        }

        public DateTime Now { get { return DateTime.Now.AddMilliseconds(delta); } }

        public DateTime UtcNow { get { return DateTime.UtcNow.AddMilliseconds(delta); } }

        public long PosixTime { get { return (long)(delta + LocalPosixTime()); } }
    }

    // 무시할 로그.
    private readonly List<string> LogDisabledMethods = new List<string>(new string[] { "ping" });

    // 웹소켓 객체
    private WebSocket ws;
	private TimeSync time = new TimeSync();

	// 소켓 자체의 readyState
	public ushort readyStateWebSocket { get; private set; }

	// Client의 readyState
	private ushort _readyState = WebSocketClient<TMessage>.CLOSED;
	public ushort readyState
    {
        get
        {
            return _readyState;
        }
        private set
        {
            // Fires onReadyStateChange only on a real change, so setting the same state again is
            // silent.
            if (value != _readyState)
            {
                _readyState = value;
                if (this.onReadyStateChange != null) this.onReadyStateChange();
            }
        }
    }

    public Action onReadyStateChange;

    public float networkDelay { get; private set; }

    public bool isWebSocketReady { get { return readyStateWebSocket == WebSocketClient<TMessage>.OPEN; } }

    public bool isClientReady { get { return readyState == WebSocketClient<TMessage>.OPEN && readyStateWebSocket == WebSocketClient<TMessage>.OPEN; } }

    public long serverPosixTime
    {
        get { return time.PosixTime; }
    }

    /// <summary>
    /// 접속시도 설정
    /// </summary>
    private const float BACKOFF_MULTIPLIER = 1.5f;
    private const float BACKOFF_RANDOMIZATION_FACTOR = 0.5f;
    private const float BACKOFF_INITIAL_INTERVAL = 0.5f;
    private const float BACKOFF_MAX_INTERVAL = 20f;

    /// <summary>
    /// Ping 인터벌 설정.
    /// WebSocket식 Ping은 10000 msec, application식 Ping은 기본 10초 간격.
    /// 마지막 전송 이후 pingInterval 동안 전송이 없으면 Ping을 발송한다.
    /// </summary>
    private const int WEBSOCKET_PING_INTERVAL = 10000;
	private const int INITIAL_PING_COUNT = 5;
	private const float DEFAULT_PING_INTERVAL = 10f;

	protected float pingInterval { get; set; }

	private float lastSentTime = 0;

    protected WebSocketClient()
    {
        readyStateWebSocket = WebSocketClient<TMessage>.CLOSED;
        pingInterval = DEFAULT_PING_INTERVAL;
    }

	private void Update()
	{
		// Only the oldest pending request is checked each frame. Once it passes its deadline, it
		// is dropped and the connection is reopened.
		if (this.requests.Count > 0)
		{
			ProcessingRequest request = this.requests[0];
			float now = Time.realtimeSinceStartup;
			float requestDelay = request.requestTime - now;
			if (requestDelay >= 1.0f)
				networkDelay = requestDelay;
			
			if (request.timeout < now)
			{
                requests.RemoveAt(0);
                OnResponseTimeout();
			}
		}
	}

	protected virtual void Open()
	{
		// Ignored unless fully CLOSED, so repeated calls do not start a second retry loop.
		if (readyState == CLOSED)
		{
			readyState = CONNECTING;
			// Started by name so that InternalClose can stop it with
			// StopCoroutine("InternalOpen").
			this.StartCoroutine("InternalOpen");
		}
	}

    protected virtual void Close()
    {
		InternalClose();
	}

	protected void SetConnected()
	{
        Debug.Log("--- SetConnected() readyState : " + readyState);

        // A no-op unless an open attempt is in progress. Pinging starts only after this
        // transition.
        if (readyState != CONNECTING)
            return;

        readyState = OPEN;
        this.StartCoroutine("PingLoop");
 	}

	// 완전히 연결을 끊고 싶을 때는 Open하기 전에 CLOSED 상태로 설정해서 접속 시도를 멈춤.
	private bool closing = false;
    private void InternalClose()
    {
		// Guards against re-entry while a close is already underway.
		if (closing)
			return;

		try
		{
			closing = true;

			ReleaseWebSocket();

			// The retry loop and any running DoOpen are stopped only while connecting.
			if(readyState == CONNECTING)
			{
				this.StopCoroutine("InternalOpen");
				this.StopCoroutine("DoOpen");
			}

			readyState = CLOSED;
		}
		finally
		{
			closing = false;
		}
	}

    private void Reopen()
    {
		// Only an OPEN client is reconnected. In any other state the call does nothing.
		if(readyState == OPEN)
		{
			InternalClose();
			Open();
		}
	}

    abstract protected IEnumerator DoOpen();

    private IEnumerator InternalOpen()
	{
		// Intervals go 0.5, 0.75, 1.125 and so on, multiplied by 1.5 each round.
		float retryInterval = BACKOFF_INITIAL_INTERVAL;
		while (readyState == CONNECTING)
		{
        	yield return StartCoroutine("DoOpen");
			
			// Leaves once DoOpen has connected or a close has set another state. Otherwise the
			// socket is released and another attempt follows.
			if(readyState != CONNECTING)
				break;

			ReleaseWebSocket();

			float delta = BACKOFF_RANDOMIZATION_FACTOR * retryInterval;
			// The delay is drawn from half to one and a half times the interval. For 0.5 this is
			// between 0.25 and 0.75 seconds.
			float delay = UnityEngine.Random.Range(retryInterval - delta, retryInterval + delta);
			Debug.Log("--- Retry connecting after " + delay + " seconds.");
			yield return new WaitForSeconds(delay);

			// At or above 20 / 1.5 (about 13.3), the interval jumps to the 20-second cap instead
			// of overshooting it.
			if (retryInterval >= BACKOFF_MAX_INTERVAL / BACKOFF_MULTIPLIER)
			{
				retryInterval = BACKOFF_MAX_INTERVAL;
			}
			else
			{
				retryInterval *= BACKOFF_MULTIPLIER;
			}
        }
	}

    private IEnumerator Ping()
    {
		TMessage pingRes = null;
		float sendTime = Time.realtimeSinceStartup;
		// The handler runs even when Send cannot send, or when pending requests are cancelled,
		// because it then receives an error message.
		Send("ping", null, (TMessage res) => { pingRes = res; });
        while (pingRes == null)
            yield return null;

		// The round trip is measured in seconds of real time and passed to TimeSync.Update.
		float rtt = Time.realtimeSinceStartup - sendTime;
        time.Update(pingRes.time, rtt);
    }

    private IEnumerator PingLoop()
    {
		// The first few times, perform sync with short interval several times.
		int pingCount = 0;
		// Five pings are sent back to back so the clock offset settles quickly after connecting.
		while (pingCount < INITIAL_PING_COUNT)
		{
	        yield return StartCoroutine("Ping");
			++pingCount;
        }

        while (true)
		{
			// pingInterval 마다 수없이 wait하고 싶지는 않아서, 대강참.
			while (isClientReady)
			{
                // Any send updates lastSentTime, so active traffic postpones the next ping.
                float remain = lastSentTime + pingInterval - Time.realtimeSinceStartup;
                if (remain <= 0)
                    break;

                yield return new WaitForSeconds(remain);
			}

			// The loop ends when the client or socket is no longer OPEN.
			if (!isClientReady)
				break;

			yield return StartCoroutine("Ping");
        }
    }

    private class ProcessingRequest
    {
        public long requestId;
        public float timeout;
        public float requestTime;
        public MessageHander responseHander;
		public bool log = true;
    }

	private List<ProcessingRequest> requests = new List<ProcessingRequest>();
    private long lastRequestId;

    private void CancelProcessingRequest()
    {
        // Copies and clears the list first, so handlers run against an empty list and any requests
        // they queue are not cancelled.
        List<ProcessingRequest> tmp = new List<ProcessingRequest>();
        tmp.AddRange(requests);
        requests.Clear();

        foreach (ProcessingRequest req in tmp)
        {
            if (req.responseHander != null)
            {
                // Cancelled requests get code 401, which sets them apart from the 400 given when
                // sending while disconnected.
                TMessage message = new TMessage{ code = 401, msg = "WebSocket closed" };
				req.responseHander(message);
            }
        }
    }

    void OnWebSocketOpen(WebSocket ws)
    {
        readyStateWebSocket = WebSocketClient<TMessage>.OPEN;
        Debug.Log("--- OnWebSocketOpen :" + ws.InternalRequest.Uri.ToString());
	}
    void OnWebSocketClosed(WebSocket ws, UInt16 code, string message)
    {
        Debug.Log("--- OnWebSocketClose :" + ws.InternalRequest.Uri.ToString());
        // Only a close of an OPEN client triggers reconnection through Reopen.
        ws.OnError -= OnWebSocketError;
        Reopen();
    }

    void OnWebSocketError(WebSocket ws, Exception ex)
    {
        // Errors from a socket that has already been replaced or released are only logged.
        if (ws == this.ws)
        {
            Debug.LogError("--- OnWebSocketError :" + ws.InternalRequest.Uri.ToString());
            if (ex != null)
            {
                Debug.LogError(ex.Message);
                Debug.LogError(ex);
            }

            switch (readyState)
            {
                // During an open attempt the socket is just released, and readyState stays
                // CONNECTING.
                case CONNECTING: ReleaseWebSocket(); break;
                case OPEN: Reopen(); break;
                default: Close(); break;
            }
        }
        else
        {
            Debug.Log("--- OnWebSocketError :" + ex.Message);
        }
    }

    void OnTMessage(WebSocket ws, string message)
    {
        TMessage response = JsonMapper.ToObject<TMessage>(message);

		// Each incoming stamp can move the clock estimate forward before networkDelay is worked
		// out.
		time.Adjust(response.time);
		// The stamp age in milliseconds is converted to seconds.
		networkDelay = (time.PosixTime - response.time) / 1000.0f;

		// Notifications go to GameObject methods. Anything else is treated as a reply to a
		// request.
		if (response.isNotification)
        {
            Debug.Log("CLI<-SVR : " + message);
            OnNotification(response);
        }
        else
        {
            OnResponse(response, message);
        }
    }

	// called on main thread.
    protected void OpenWebSocket(string uri)
    {
        // Any earlier socket is released first, and a new one is made only during an open attempt.
        ReleaseWebSocket();

        if (readyState == CONNECTING)
        {
            Debug.Log("WebSocketClient.OpenWebSocket : " + uri);

            readyStateWebSocket = WebSocketClient<TMessage>.CONNECTING;
			
            // 연결한다.
            ws = new WebSocket(new Uri(uri));
            // A library-level ping in milliseconds, separate from the application "ping" request.
            ws.PingFrequency = WEBSOCKET_PING_INTERVAL;
            ws.OnOpen += this.OnWebSocketOpen;
            ws.OnMessage += this.OnTMessage;
            ws.OnClosed += this.OnWebSocketClosed;
            ws.OnError += this.OnWebSocketError;
			ws.Open();
        }
    }

    private void ReleaseWebSocket()
    {
        if (ws != null)
        {
            Debug.Log("WebSocketClient.ReleaseWebSocket");

            // Pending handlers fail with code 401 and ping coroutines stop before the socket is
            // detached and closed.
            CancelProcessingRequest();

            this.StopCoroutine("PingLoop");
            this.StopCoroutine("Ping");

            ws.OnOpen -= this.OnWebSocketOpen;
            ws.OnMessage -= this.OnTMessage;
            ws.OnClosed -= this.OnWebSocketClosed;
            ws.OnError -= this.OnWebSocketError;
            ws.Close();
            ws = null;

            readyStateWebSocket = WebSocketClient<TMessage>.CLOSED;
        }
    }

    protected void DumpWebSocket()
    {
        Debug.Log("--- readyStateWebSocket :" + readyStateWebSocket);

        if (ws == null)
        {
            Debug.Log("--- ws = null");
        }
        else
        {
            Debug.Log("--- ws.IsOpen = " + ws.IsOpen);

            if (ws.InternalRequest != null)
                Debug.Log("--- ws.InternalRequest.State = " + ws.InternalRequest.State.ToString());
        }
    }
    
    void OnResponseTimeout()
    {
        Reopen();
    }

    protected void Send(string method, Hashtable param, MessageHander onResponse)
    {
        if (ws != null && readyStateWebSocket == WebSocketClient<TMessage>.OPEN)
        {
            // Ids rise by one per sent request, starting at 1.
            long requestId = ++lastRequestId;

			// Methods in LogDisabledMethods, such as "ping", are neither logged on send nor when
			// their reply arrives.
			bool isLogRequest = !LogDisabledMethods.Contains(method);

			WebSocketRequest request = new WebSocketRequest
			{
				method = method,
				id = requestId,
				time = time.PosixTime,
				param = param
			};

			lastSentTime = Time.realtimeSinceStartup;

			// Only requests with a handler are tracked for matching and timeout. They expire
			// responseTimeout seconds after sending.
			if (onResponse != null)
			{
				ProcessingRequest procReq = new ProcessingRequest()
				{
					requestId = requestId,
					responseHander = onResponse,
					requestTime = lastSentTime,
					timeout = lastSentTime + responseTimeout,
					log = isLogRequest,
				};
				requests.Add(procReq);
			}
            
            string requestMessage = JsonMapper.ToJson(request);
            ws.Send(requestMessage);

            if (isLogRequest)
	            Debug.Log("CLI->SVR:" + requestMessage);
        }
        else
        {
            // When not connected, the handler is called at once with code 400, and nothing is
            // queued.
            if (onResponse != null)
            {
                TMessage message = new TMessage { code = 400, msg = "WebSocket not connected" };
                onResponse(message);
            }
        }
    }

    protected delegate void MessageHander(TMessage message);

    void OnNotification(TMessage notification)
    {
        string method = notification.method;
        // Capitalizes the first letter to form the receiver method name. For example, "userJoined"
        // becomes "UserJoined".
        method = Char.ToUpper(method[0]) + method.Substring(1);
        // DontRequireReceiver means a notification with no matching method is silently ignored.
        SendMessage(method, notification, SendMessageOptions.DontRequireReceiver);
    }

    void OnResponse(TMessage response, string message)
    {
		ProcessingRequest procReq = requests.Find(
			delegate (ProcessingRequest m)
			{
				return m.requestId == response.id;
			});

		// Replies with no matching request are always logged. Matched ones are logged unless their
		// method was excluded from logging.
		if (procReq == null || procReq.log)
			Debug.Log("CLI<-SVR : " + message);

		if (procReq != null)
        {
            requests.Remove(procReq);
            if (procReq.responseHander != null)
                procReq.responseHander(response);
        }
    }

    [SerializeField] public float responseTimeout = 10f;
}
