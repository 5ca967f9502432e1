/*
 * Runs a small HTTP request pool on a Unity component. SendRequest either starts a UnityWebRequest
 * for a CProtocol at once or queues it, and Update, called every frame, polls the requests in
 * flight, routes finished ones by status code and starts the next queued request when a slot is
 * free. In-flight requests live in _curReqs with their protocol, waiting ones in _reqQueue in send
 * order, and _startTime drives one shared timeout for all of them. A successful body is decrypted
 * and parsed as JSON, and it reaches the protocol's ok callback only when its is_valid field is
 * ok; other outcomes go to the error callback or to one of the static popup events.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using BestHTTP;
using LitJson;

namespace SytaTo
{
	public class HttpPool2 : MonoBehaviour
	{
		/// <summary>
		/// Requests waiting for a free slot; Update takes them from the front, so they go out in
		/// the order they were added.
		/// </summary>
		private static LinkedList<CProtocol> _reqQueue = new LinkedList<CProtocol>();
		/// <summary>
		/// In-flight requests mapped to their protocol; a request no longer found here counts as
		/// aborted or already handled by OnOK, OnFail and RetryRequest.
		/// </summary>
		private static Dictionary<UnityWebRequest, CProtocol> _curReqs = new Dictionary<UnityWebRequest, CProtocol>();
		/// <summary>
		/// Reused scratch list that lets Update walk a snapshot of _curReqs while OnHttpResponse
		/// removes entries, since removing from a dictionary during its enumeration throws.
		/// </summary>
		private static List<UnityWebRequest> _checkList = new List<UnityWebRequest>();
		/// <summary>
		/// GetTimeStamp(true) value from the last send or the last successful reply; zero switches
		/// the timeout checks in Update off.
		/// </summary>
		private static long _startTime = 0;
		/// <summary>
		/// True only after an OK reply leaves both the queue and _curReqs empty; SendRequest and
		/// AbortAll set it back to false.
		/// </summary>
		private static bool _allSuccess = false;
		
		public static HttpPool2 _instance;
		
		private const string LOG_TAG = "HttpPool2";
		
		private const string HEADER_CONTENT_TYPE = "Content-Type";
		private const string DEFAULT_CONTENT_TYPE = "application/x-www-form-urlencoded";
		
		private const string HEADER_ACCEPT_TYPE = "Accept";
		private const string DEFAULT_ACCEPT_TYPE = "*/*";
		
		private const string PARAM_SIGNED_REQUEST = "signed_request";
		
		
		/// <summary>
		/// Both limits are compared against the difference of two GetTimeStamp(true) values, so
		/// they share that clock's unit.
		/// </summary>
		private const int TIMEOUT_DELAY_RESP = 10;
		private const int TIMEOUT_NO_RESP = 30;
		
		public static event Action ShowConnectProblemPopup;
		public static event Action ShowConnectLostPopup;
		public static event Action ShowNotEnoughCoinPopup;
		
		public static event Action HideWaitSpinner;
		public static event Action ShowWaitSpinner;
		public static event Action HideResponseDelay;
		public static event Action ShowResponseDelay;
		
		/// <summary>
		/// With a value of 1 the pool sends strictly one request at a time, and every further
		/// request waits in _reqQueue.
		/// </summary>
		private int MaxPoolCount = 1;
		
		public HttpPool2() { }
		
		/// <summary>
		/// Returns the cached component, else one found in the scene, else a new GameObject named
		/// by LOG_TAG with the component added.
		/// </summary>
		public static HttpPool2 Instance
		{
			get
			{
				if( _instance != null ) return _instance;
				
				_instance = FindObjectOfType(typeof(HttpPool2)) as HttpPool2;
				
				if ( _instance == null )
				{
					GameObject singleton = new GameObject(LOG_TAG);
					_instance = singleton.AddComponent(typeof(HttpPool2)) as HttpPool2;
				}
				return _instance;
			}
		}

		void Awake()
		{
		}
		
		// Use this for initialization
		void Start()
		{
		}
		
		// Update is called once per frame
		void Update()
		{
			// Past the delay limit, ResponseDelay(true) is raised again on every frame; past the
			// no-response limit, AbortAll zeroes _startTime, which stops further checks. For
			// example, with a start at 100, a time of 112 shows the delay indicator and 131 calls
			// ConnectProblem(31).
			if( _startTime > 0 )
			{
				long currTime = TimeUtil.GetTimeStamp(true);
				long elap = currTime - _startTime;
				
				if( elap >= TIMEOUT_NO_RESP )
				{
					ConnectProblem(elap);
				}
				else if( elap >= TIMEOUT_DELAY_RESP )
				{
					ResponseDelay(true);
				}
			}
			
			Dictionary<UnityWebRequest, CProtocol>.Enumerator enums = _curReqs.GetEnumerator();
			_checkList.Clear();
			
			while( enums.MoveNext() )
			{
				UnityWebRequest req = enums.Current.Key;
				_checkList.Add(req);
			}
			
			if( _checkList.Count > 0 )
			{
				UnityWebRequest req = null;
				
				for( int i = 0; i < _checkList.Count; i++ )
				{
					req = _checkList[i];
					
					// The request is still running with no error, so it is checked again next
					// frame.
					if( req.isDone == false && req.isError == false )
					{
						continue;
					}
					
					// Requests stopped by Abort report this error and are not treated as failures.
					if( req.isError == true && req.error != null && req.error.Equals("User Aborted") == true )
					{
						// Ignore
						continue;
					}
					
					OnHttpResponse(req);
				}
			}
			
			// At most one queued request starts per frame, and only when a slot is free.
			if( _curReqs.Count < MaxPoolCount && _reqQueue.Count > 0 )
			{
				CProtocol proto = _reqQueue.First.Value;
				_reqQueue.RemoveFirst();
				
				InternalSendRequest(proto);
			}
		}
		
		//
		public void AbortAll()
		{
			// The error callbacks of queued or in-flight requests are not invoked; those requests
			// are simply dropped.
			ResponseDelay(false);
			
			_startTime = 0;
			_allSuccess = false;
			_reqQueue.Clear();
			
			// Each request is aborted and disposed before the map is cleared, so its response
			// never reaches OnHttpResponse.
			if( _curReqs.Count > 0 )
			{
				Dictionary<UnityWebRequest, CProtocol>.Enumerator e = _curReqs.GetEnumerator();
				
				while( e.MoveNext() == true )
				{
					UnityWebRequest req = e.Current.Key;
					try {
						req.Abort();
						DisposeRequest(req);
					} finally {
					}
				}
				
				_curReqs.Clear();
			}
		}
		
		public void onNetworkStatusChanged()
		{
			// Network Status와 연관된 처리
			AppLogEvent.Instance.NetworkChangeEvent();
			
			// 요청리스트 정리
			AbortAll();
			AssetBundles.AssetBundleManager.Instance.SwitchNetwork();
		}

		public bool IsAllCompleted()
		{
			bool res = false;

			if (_reqQueue.Count == 0 && _curReqs.Count == 0)
			{
				res = true;
			}
			
			return res;
		}
		
		public bool IsAllSuccess()
		{
			return _allSuccess;
		}
		
		//
		void DisposeRequest( UnityWebRequest req ) 
		{
			if( req == null )
			{
				return;
			}
			
			try {
				req.Dispose();
				
			}
			finally {
				// OK
			}
		}
		
		// POST로 서버에 요청 전송
		public void SendRequest(CProtocol proto, bool bSpinner = false)
		{
			// When InternalSendRequest fails, the protocol has already had its error callback, and
			// the timer and spinner are left as they were.
			if( _curReqs.Count < MaxPoolCount )
			{
				if( InternalSendRequest(proto) == false )
				{
					return;
				}
			}
			else
			{
				// 큐에 넣고...
				_reqQueue.AddLast(proto);
			}
			
			// Every call restarts the timeout clock, including one whose request was only queued.
			_startTime = TimeUtil.GetTimeStamp(true);
			_allSuccess = false;
			
			if( bSpinner == true )
			{
				WaitSpinner(true);
			}
		}

		// 실제 http 요청을 전송
		bool InternalSendRequest(CProtocol proto)
		{
			bool r = false;
			UnityWebRequest req = null;
			
			try
			{
				// GET sends only the URI, and POST sends a form holding signed_request when the
				// protocol has one. Any other method reports "Not Support Method" to the error
				// callback and returns false.
				switch( proto._method ) {
					case BestHTTP.HTTPMethods.Get: req = UnityWebRequest.Get(proto._uri); break;
					case BestHTTP.HTTPMethods.Post: {
						WWWForm form = new WWWForm();
						
						if( proto._signedRequest != null )
						{
							form.AddField(PARAM_SIGNED_REQUEST, proto._signedRequest);
						}
						
						req = UnityWebRequest.Post(proto._uri, form); break;
					}
					default: {
						proto._errCB("Not Support Method");
						return r;
					}
				}
			} catch(System.Exception ex) {
				proto._errCB(ex.Message);
				return r;
			}
			
			if( req == null )
			{
				// POST도 GET도 아닌 경우 요청 처리 불가
				proto._errCB("Request is null");
				return r;
			}
			
			req.SetRequestHeader(HEADER_CONTENT_TYPE, DEFAULT_CONTENT_TYPE);
			req.SetRequestHeader(HEADER_ACCEPT_TYPE, DEFAULT_ACCEPT_TYPE);
			
			try
			{
				// The request is registered only after Send returns; a throwing Send disposes the
				// request and passes the exception message to the error callback instead.
				AsyncOperation asyncOp = req.Send();

				proto.requestTime = TimeUtil.GetTimeStamp(true);
				
				_curReqs.Add(req, proto);
				
				r = true;
				
			} catch(System.Exception ex) {
				
				
				DisposeRequest(req);
				
				// 아... 에러네..
				proto._errCB(ex.Message);
				
			}
			
			return r;
		}
		
		
		/// <summary>
		/// Returns null when the request is no longer tracked.
		/// </summary>
		CProtocol GetProto(UnityWebRequest req)
		{
			CProtocol proto = null;
			
			_curReqs.TryGetValue(req, out proto);
			
			return proto;
		}
		
		void WaitSpinner(bool bShow)
		{
			if( bShow == true )
			{
				if( ShowWaitSpinner != null )
				{
					ShowWaitSpinner();
				}
			}
			else
			{
				if( HideWaitSpinner != null )
				{
					HideWaitSpinner();
				}
			}
		}
		
		/// <summary>
		/// The wait spinner is hidden first, so the spinner and the delay indicator are never shown
		/// together.
		/// </summary>
		void ResponseDelay(bool bShow)
		{
			// 둘 중 어느 한가지만 나타나도록 함
			WaitSpinner(false);
			
			if( bShow == true )
			{
				if( ShowResponseDelay != null )
				{
					ShowResponseDelay();
				}
			}
			else
			{
				if( HideResponseDelay != null )
				{
					HideResponseDelay();
				}
			}
		}
		
		void ConnectProblem(long elap)
		{
			AbortAll();
			
			if( ShowConnectProblemPopup != null )
			{
				ShowConnectProblemPopup();
			}
			
			AppLogEvent.Instance.ConnectProblemEvent(elap);
		}
		
		/// <summary>
		/// Handles a 401 reply: aborts everything, raises ShowConnectLostPopup and logs the elapsed
		/// time.
		/// </summary>
		void AuthProblem(long elap)
		{
			AbortAll();
			
			if( ShowConnectLostPopup != null )
			{
				ShowConnectLostPopup();
			}
			
			AppLogEvent.Instance.ConnectLostEvent(elap);
		}
		
		/// <summary>
		/// Handles a 402 reply the same way, raising ShowNotEnoughCoinPopup instead.
		/// </summary>
		void CoinProblem(long elap)
		{
			AbortAll();
			
			if( ShowNotEnoughCoinPopup != null )
			{
				ShowNotEnoughCoinPopup();
			}
			
			AppLogEvent.Instance.ConnectLostEvent(elap);
		}
		
		/// <summary>
		/// Waits TIMEOUT_DELAY_RESP-1, that is 9 seconds; if the request is still tracked, disposes
		/// it, drops it from _curReqs and sends the same protocol again.
		/// </summary>
		IEnumerator RetryRequest(UnityWebRequest req)
		{
			yield return new WaitForSeconds(TIMEOUT_DELAY_RESP-1);
			
			CProtocol proto = null;
			
			_curReqs.TryGetValue(req, out proto);
			
			if( proto == null )
			{
				// abort되어 이미 요청이 사라진 경우
				yield break;
			}
			
			DisposeRequest(req);
			_curReqs.Remove(req);
			
			InternalSendRequest(proto);
		}
		
		//
		void OnHttpResponse(UnityWebRequest req)
		{
			// elap is measured from the shared _startTime, not from this request's requestTime.
			long curTime = TimeUtil.GetTimeStamp(true);
			long elap = curTime - _startTime;
			
			long error = 0;
			string erUrl = null;
			
			// Routing: 401 goes to AuthProblem, 402 to CoinProblem, 404, 500 and 0 (no response
			// received) to OnFail and 200 to OnOK, while any other code, such as 503 or 403, is
			// retried while the timer runs.
			if (req != null) {
				error = req.responseCode;
			}
			
			erUrl = req.url;
			
			// Call ClientError(4xx)
			if (error == 401 || error == 402 || error == 404) {
				switch (error) {
				case 401: // UNAUTHORIZED, access error, authorization error, authentication error
					AuthProblem(elap);
					break;
				case 402: // PAYMENT_REQUIRED Not Enough Coin
					CoinProblem(elap);
					break;
				default:
					OnFail (req);
					break;
				}
			} else  {
				
				if (error == 500 || error == 0)
				{
					OnFail(req);
				}
				else if(error == 200){
					//ok 응답성공
					ResponseDelay(false);
					OnOK(req);
				}
				else
				{
					// 서버 API 사용이 불가한 상태
					if( _startTime > 0 ) 
					{
						// Retry...
						StartCoroutine(RetryRequest(req));
					}
				}
			}
		}
		
		//
		void RemoveProto(UnityWebRequest req)
		{
			if( req == null )
			{
				return;
			}
			
			if( _curReqs.ContainsKey(req) == true )
			{
				_curReqs.Remove(req);
			}
		}
		
		// A failed request is told to its caller, as a reply that is not valid is in OnOK.
		void OnFail(UnityWebRequest req)
		{
			// The protocol is read before RemoveProto, because GetProto looks it up in _curReqs.
			CProtocol proto = GetProto(req);
			RemoveProto(req);
			DisposeRequest(req);
			if( proto != null && proto._errCB != null )
			{
				proto._errCB("Error");
			}
		}
		
		//
		void OnOK(UnityWebRequest req) {
			
			CProtocol proto = GetProto(req);
			
			if( proto == null )
			{
				// Request not found.
				DisposeRequest(req);
				
				return;
			}
			
			try
			{
				RemoveProto(req);
				
				// 순차처리
				_startTime = TimeUtil.GetTimeStamp(true);
				
				// Restarting the clock on each success makes the timeout count from the last reply
				// rather than the first send; an empty pool stops the clock and marks the batch as
				// all successful.
				if( _curReqs.Count == 0 && _reqQueue.Count == 0 )
				{
					// 전송할 놈들이 더이상 없음.
					_startTime = 0;
					_allSuccess = true;
				}
				else
				{
					_allSuccess = false;
				}
				
				
				string output = string.Empty;
				JsonData jdata = null;
				bool resultOk = false;
				
				// An empty body, a decrypt or parse exception swallowed by the catch, or an
				// is_valid other than "ok" all end in errCB("Error").
				output = req.downloadHandler.text;
				
				if( output.Length > 0 )
				{
					try
					{
						AES256Cipher aes256 = new AES256Cipher();
						string origin;
						
						// The _initStub flag chooses which key decrypts the body.
						if (proto._initStub == true) {
							origin = aes256.AES_decrypt(output, "");
						} else {
							origin = aes256.AES_decrypt(output, proto._aeskey);
						}
						
						jdata = JsonWrapper.ToJsonData(origin);
						
						// HTTP STATUS fine
						// now, check inner data
						
						string valid = JsonWrapper.GetString(jdata, "is_valid");
						
						if( valid == "ok" ) {
							
							// HTTP 성공 + 데이터 오케이
							resultOk = true;
							
						}
					}
					catch (System.Exception ex) {
						
					}
				}
				
				if( resultOk == true ) {
					
					if( proto._okCB != null )
					{
						proto._okCB(jdata);
					}
					
				}
				
				if( resultOk == false && proto._errCB != null )
				{
					proto._errCB("Error");
				}
			}
			finally
			{
				// The request is disposed even when a callback throws.
				DisposeRequest(req);
			}
		}
	}
}
