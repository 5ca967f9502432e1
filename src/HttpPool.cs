/*
 * Sends game requests through BestHTTP and tracks each outstanding request, paired with its
 * CProtocol, in a static dictionary. One shared start stamp drives Update: after
 * TIMEOUT_DELAY_RESP a delay notice is raised, and after TIMEOUT_NO_RESP everything is aborted and
 * a connection-problem event fires. Responses are routed by status. A 200 body is AES-decrypted
 * with the protocol's key, parsed as JSON, and passed to okCB only when is_valid is "ok". 401 and
 * 402 abort everything and raise their popup events. Other statuses call errCB, and a missing
 * response is resent after a delay while the request is still tracked. The UI reacts only through
 * the static events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;            // Needed for KeyValuePairs
using System.Threading;
using System.Linq;
using BestHTTP;
using LitJson;
using AssetBundles;

namespace SytaTo
{
	public class HttpPool : MonoBehaviour
	{
		public static HttpPool _instance = null;
		
		private const string LOG_TAG 				= "HttpPool";
		private const string HEADER_CONTENT_TYPE    = "Content-Type";
		private const string DEFAULT_CONTENT_TYPE   = "application/x-www-form-urlencoded";
		private const string HEADER_ACCEPT_TYPE   	= "Accept";
		private const string DEFAULT_ACCEPT_TYPE   	= "*/*";
		
		private const string PARAM_SIGNED_REQUEST	= "signed_request";
		
		private const int TIMEOUT_DELAY_RESP		= 10; // sec.
		private const int TIMEOUT_NO_RESP			= 30; // Timeout limit = 30s.
		
		/// <summary>
		/// Allocated in Awake, so an HttpPool must have woken before SendRequest or IsAllCompleted
		/// is used.
		/// </summary>
		private static Dictionary<HTTPRequest, CProtocol>	_dicProto;
		/// <summary>
		/// Holds the stamp of the latest send or tracked response; 0 means nothing is being timed.
		/// </summary>
		private static long _startTime;
		/// <summary>
		/// Becomes true only when the last tracked request gets a 200, even if its body then fails
		/// validation. Every send resets it.
		/// </summary>
		private static bool _allSuccess;
		
		public static HttpPool Instance
		{
			get
			{
				if(_instance != null) return _instance;
				
				_instance = FindObjectOfType(typeof(HttpPool)) as HttpPool;				
				if(_instance == null)
				{
					GameObject go = new GameObject(LOG_TAG);
					_instance = go.AddComponent(typeof(HttpPool)) as HttpPool;
				}
				return _instance;
			}
		}
		
		void Start()
		{
		}

		// Network changed callback
		public void onNetworkStatusChanged()
		{
				// Aborts transfers in BestHTTP but, unlike the private AbortAll, keeps _dicProto
				// and _startTime, so tracked requests still count toward the Update timeouts.
				AppLogEvent.Instance.NetworkChangeEvent();
				HTTPManager.AbortAll();

				AssetBundleManager.Instance.SwitchNetwork();
		}

		public bool IsAllCompleted()
		{
			bool all = false;
			if(_dicProto.Count() <= 0)
			{
				all = true;
			}
			
			return all;
		}
		
		public bool IsAllSuccess()
		{
			return _allSuccess;
		}

		/// <summary>
		/// Builds a URL-encoded request for proto, adds the signed request as a form field when one
		/// is present, tracks it, and restarts the shared timer so the delay windows count from the
		/// newest send.
		/// </summary>
		public void SendRequest(CProtocol proto, bool bSpinner = false)
		{
			HTTPRequest req = new HTTPRequest(new Uri(proto._uri),
			                                  proto._method,
			                                  true, 
			                                  new OnRequestFinishedDelegate(OnHttpResponse));
			
			req.AddHeader("Access-Control-Allow-Credentials", "true");
			req.AddHeader("Access-Control-Allow-Headers", "Accept, X-Access-Token, X-Application-Name, X-Request-Sent-Time");
			req.AddHeader("Access-Control-Allow-Methods", "GET, HEAD, POST, OPTIONS");
			req.AddHeader("Access-Control-Allow-Origin", "*");
			req.AddHeader(HEADER_CONTENT_TYPE, DEFAULT_CONTENT_TYPE);
			req.AddHeader(HEADER_ACCEPT_TYPE, DEFAULT_ACCEPT_TYPE);
			req.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
			
			if(proto._signedRequest != null)
			{
				req.AddField(PARAM_SIGNED_REQUEST, proto._signedRequest);
			}
			
			req.ConnectTimeout = TimeSpan.FromSeconds(TIMEOUT_DELAY_RESP);
			HTTPManager.SendRequest(req);
			AddProto(req, proto);

			_startTime = TimeUtil.GetTimeStamp(true);
			_allSuccess = false;

			if(bSpinner)
			{
				WaitSpinner(true);
			}
		}
		
		void AddProto(HTTPRequest req, CProtocol proto)
		{
			_dicProto.Add(req, proto);
		}
		
		void RemoveProto(HTTPRequest req)
		{
			_dicProto.Remove(req);
		}
		
		CProtocol GetProto(HTTPRequest req)
		{
			CProtocol proto = null;
			
			if(_dicProto.ContainsKey(req))
			{
				proto = _dicProto[req];
			}
			
			return proto;
		}
		
		void Awake()
		{
			_dicProto = new Dictionary<HTTPRequest, CProtocol>();

			// configure HTTPManager
			HTTPManager.MaxConnectionPerServer = 2;
			HTTPManager.RequestTimeout = TimeSpan.FromSeconds(TIMEOUT_NO_RESP);	// Timeout : 30s
			HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(TIMEOUT_NO_RESP);
			HTTPManager.IsCachingDisabled = true; // Enable/Disable caching
			HTTPManager.Setup();
		}
		
		void Update()
		{
			// 10초 동안 응답이 없으면 "Response-delay_popup"을 출력한다.
			if(_startTime > 0)
			{
				long elap = TimeUtil.GetTimeStamp(true) - _startTime;

				// With a last send at stamp 100, the delay notice is raised on every frame from
				// 110, and at 130 all requests are aborted.
				if(elap >= TIMEOUT_NO_RESP)
				{
					ConnectProblem(elap);	//all abort
				}
				else if(elap >= TIMEOUT_DELAY_RESP)
				{
					ResponseDelay(true);
				}
			}
		}
		
		// all abort
		private void AbortAll()
		{
			// Setting _startTime to 0 stops the Update timer and sends any later callback into the
			// ignored branch of OnHttpResponse.
			ResponseDelay(false);
			_startTime = 0;
			_allSuccess = false;
			
			_dicProto.Clear();
			HTTPManager.AbortAll();
		}

		public static event Action ShowConnectProblemPopup;
		public static event Action ShowConnectLostPopup;
		public static event Action ShowNotEnoughCoinPopup;
		public static event Action HideWaitSpinner;
		public static event Action ShowWaitSpinner;
		public static event Action HideResponseDelay;
		public static event Action ShowResponseDelay;

		private void WaitSpinner(bool bShow)
		{
			if(bShow)
			{
				if(ShowWaitSpinner != null)
					ShowWaitSpinner();
			}
			else
			{
				if(HideWaitSpinner != null)
					HideWaitSpinner();
			}
		}
		
		private void ResponseDelay(bool bShow)
		{
			WaitSpinner(false);				// 응답지연이므로, wait spinner는 사라진다.
			
			if(bShow)
			{
				if(ShowResponseDelay != null)
					ShowResponseDelay();
			}
			else
			{
				if(HideResponseDelay != null)
					HideResponseDelay();
			}
		}
		
		private void ConnectProblem(long elap)
		{
			AbortAll();
			
			if(ShowConnectProblemPopup != null)
				ShowConnectProblemPopup();

			AppLogEvent.Instance.ConnectProblemEvent(elap);
		}
		
		private void AuthProblem(long elap)
		{
			AbortAll();
			
			if(ShowConnectLostPopup != null)
                ShowConnectLostPopup();

			AppLogEvent.Instance.ConnectLostEvent(elap);
		}

		private void CoinProblem(long elap)
		{
			AbortAll();
			
			if(ShowNotEnoughCoinPopup != null)
				ShowNotEnoughCoinPopup();
			
			AppLogEvent.Instance.ConnectLostEvent(elap);
		}

		private IEnumerator RetryRequest(HTTPRequest req)
		{
			// Resends the same request object after 9 seconds, but only if it is still tracked, so
			// an abort or completion in the meantime cancels the retry. _startTime is not reset,
			// so the Update timeouts keep running.
			yield return new WaitForSeconds(9);
			if (GetProto(req) != null)
				HTTPManager.SendRequest(req);	// No response. 재전송.
		}

		// processing received response
		private void OnHttpResponse(HTTPRequest req, HTTPResponse rep)
		{	
			long elap = TimeUtil.GetTimeStamp(true) - _startTime;

			// A null response leaves statusCode at 0 and reaches the default branch.
			int statusCode = 0;
			if(rep != null)
			{
				statusCode = rep.StatusCode;
			}

			switch(statusCode)
			{
			case 200:
				ResponseDelay(false);
				OnOK(req, rep);
				break;
			case 401:
				AuthProblem(elap);
				break;
			case 402:
				CoinProblem(elap);
				break;
			default :
				// A stamp of 0 means nothing is being timed, for example after AbortAll, so the
				// callback is dropped.
				if(_startTime <= 0)
				{
					// Aborted(full)..
				}
				else if(rep != null)
				{
					// The server answered with an unhandled status; report it instead of resending.
					ResponseDelay(false);
					OnFail(req);
				}
				else
				{
					// No response. Retry 1.
					StartCoroutine(RetryRequest(req));
				}
				break;
			}
		}

		private void OnFail(HTTPRequest req)
		{
			CProtocol proto = GetProto(req);
			if(proto == null) return;
			RemoveProto(req);
			// Restarts the timer for requests still pending, or stops it when this was the last
			// one.
			_startTime = (_dicProto.Count() == 0) ? 0 : TimeUtil.GetTimeStamp(true);
			_allSuccess = false;
			if(proto._errCB != null)
				proto._errCB("Error");
		}

		private void OnOK(HTTPRequest req, HTTPResponse rep)
		{
			CProtocol proto = GetProto(req);		
			if(proto != null)
			{
				RemoveProto(req);

				// The timer restarts on each response. If two requests are sent at 100 and the
				// first is answered at 108, the delay notice for the second comes at 118, not 110.
				_startTime = TimeUtil.GetTimeStamp(true);
				if(_dicProto.Count() == 0)
				{
					_startTime = 0;
					_allSuccess = true;
				}
				else
				{
					_allSuccess = false;
				}

				string respStr		= string.Empty;
				JsonData jsonData 	= null;
				bool bSuccess 		= false;

				if(rep != null)
				{
					respStr	= rep.DataAsText;
				}
				
				// An empty body, or any exception while decrypting or parsing, leaves bSuccess
				// false so errCB receives "Error".
				if(respStr.Length > 0)
				{
					try
					{
						AES256Cipher aes = new AES256Cipher();
						string deStr	 = aes.AES_decrypt(respStr, proto._aeskey);
						jsonData 		 = JsonWrapper.ToJsonData(deStr);

						string isValid 	 = JsonWrapper.GetString(jsonData, "is_valid");
						if(isValid == "ok")
						{
							bSuccess = true;
						}
					}
					catch(Exception e)
					{
						// invalid exception Error
					}
				}

				// At most one of okCB or errCB runs, whichever matches bSuccess and is set.
				if(bSuccess == true && proto._okCB != null)
				{
					proto._okCB(jsonData);
				} 
				
				if(bSuccess == false && proto._errCB != null)
				{
					proto._errCB("Error");
				}
			}
		}
	}
}
