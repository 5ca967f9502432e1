using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SytaTo
{
	/// <summary>
	/// Singleton component that reports install, launch and purchase events to the attribution
	/// endpoint. The base URL is built in Init.
	/// </summary>
	public class NanigansManager : MonoBehaviour
	{
		private const string LOG_TAG = "NanigansManager";

		private const string NANIGANS_API_MOBILE = "http://api.nanigans.com/mobile.php?app_id={0}&fb_app_id={1}";
		private const string NANIGANS_API_WEBGL = "http://api.nanigans.com/event.php?app_id={0}&fb_app_id={1}";
		private const string NANIGANS_APP_ID = "YOUR_NANIGANS_APP_ID";
		private const string NANIGANS_PID = "YOUR_NANIGANS_PID";
		private const string NANIGANS_TEST = "";


		private const string APPINSTALL_IOS = "&s2s=1&type=install&name=main_iOS&advertising_id={0}";
		private const string APPINSTALL_AOS = "&s2s=1&type=install&name=main_Android&nan_advert={0}";
		private const string APPINSTALL_WEB = "&s2s=1&type=install&name=main_Canvas&user_id={0}&e_ts={1}&nan_pid={2}";

		private const string APPLAUNCH_IOS = "&s2s=1&type=user&name=App_Launch_iOS&advertising_id={0}";
		private const string APPLAUNCH_AOS = "&s2s=1&type=user&name=App_Launch_Android&nan_advert={0}";
		private const string APPLAUNCH_WEB = "&s2s=1&type=user&name=app_launch_Canvas&user_id={0}&e_ts={1}";

		private const string PURCHASE_IOS = "&s2s=1&type=purchase&name=main_iOS&user_id={0}&advertising_id={1}&value={2}&currency=USD&SKU={3}&unique={4}";
		private const string PURCHASE_AOS = "&s2s=1&type=purchase&name=main_Android&user_id={0}&nan_advert={1}&value={2}&currency=USD&SKU={3}&unique={4}";
		private const string PURCHASE_WEB = "&s2s=1&type=purchase&name=main_Canvas&user_id={0}&value={1}&currency=USD&unique={2}&sku={3}&qty=1&e_ts={4}";


		private static NanigansManager _instance = null;

		private string _baseUrl;
		private string _adsid = string.Empty;
		private bool _installPending = false;

		public static NanigansManager Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}

				// Reuses an instance already in the scene, or creates its own GameObject. Init
				// runs whenever the cache is empty, so once per cached instance.
				_instance = FindObjectOfType(typeof(NanigansManager)) as NanigansManager;
				if (_instance == null)
				{
					GameObject go = new GameObject(LOG_TAG);
					_instance = go.AddComponent(typeof(NanigansManager)) as NanigansManager;
				}

				_instance.Init();

				return _instance;
			}
		}

		public string ADSID
		{
			get { return _adsid; }
		}

		void Init()
		{
			GetAdvertID();

			// Every event query string is appended to this base, so Init must run before any
			// report. The Instance getter makes sure of that.
			_baseUrl = string.Format(NANIGANS_API_MOBILE, NANIGANS_APP_ID, Constants.FACEBOOK_APPID);
		}


		//애플 광고 정책 수행을 위한 advertisingIdentifier 사용
		void GetAdvertID()
		{
			// A request is made only while no ID is held. The request is asynchronous, so _adsid
			// can still be empty when an event is sent right after startup.
			if (_adsid == null || (_adsid != null && _adsid.Length <= 0))
			{
				Application.RequestAdvertisingIdentifierAsync(
					delegate (string advertisingId, bool trackingEnabled, string error)
					{
						// The ID is stored as given, even when error is set or tracking is
						// disabled.
						_adsid = advertisingId;
					}
				);
			}
			else
			{

			}
		}


       
        void Start()
		{
            GetAdvertID();
           
        }

		void Awake()
		{
			GetAdvertID();
		}

		/// <summary>
		/// 구매 통계 API : (앱/Aos/Ios) 구매시 Nanigans 서버로 전송되는 API
		/// </summary>
		/// <param name="orderid"></param>
		/// <param name="productid"></param>
		/// <param name="value"></param>
		public void Purchase(string orderid, string productid, double value)
		{
			//Nanigans eCommerce API is also taking into account the products which were purchased. 
			//When tracking the purchase event, transaction amont and details items ID's will be sent along with the request.
			//They must be sent as GET parameters inside of the HTTP GET request.
			//Transaction amount is named "value" and details item ID's are named "SKU".
			//Make sure all item ID's are delimited by a comma.
			//Example: SKU=id_one,id_two,id_three_4_24,id_five_a&value=4.44

			GameUser user = GameUser.Instance;
			// Converts dollars to cents, e.g. 2.50 becomes 250. The template still sends
			// currency=USD.
			double woneValue = value * 100; //달러기준으로 설정함.. 100을 곱하면 센트기준변환,,1달러가 100센트
			string appCategoryApi = string.Empty;
			// Always uses the Android template. The format order is user id, ad ID, cents, product
			// id, then order id as the unique key.
			appCategoryApi = string.Format(PURCHASE_AOS, user.Id, _adsid, woneValue, productid, orderid);

			string url = _baseUrl + appCategoryApi + NANIGANS_TEST;



			StartCoroutine(SendLog(url));
		}

		/// <summary>
		/// 앱 설치 API : (앱/Aos/Ios) 앱을 최초 설치할 경우 Nanigans 서버로 전송 되는 API
		/// </summary>
		/// <param name="userid"></param>
		public void AppInstall_Canvas(string userid)
		{
			// The stored flag is set only when the page-side call is made, so a call made after it
			// is never retried by this method.
			int installonce = Settings.Instance.GetInstallOnce_Nani ();
			if (installonce == 0) {
				long time = TimeUtil.GetTimeStamp(true);
				string nanPid = GameUser.Instance.NaniNanPid;
				if (!string.IsNullOrEmpty(nanPid)) {
					Settings.Instance.SetInstallOnce_Nani();
					string appCategoryApi = string.Format(APPINSTALL_WEB, userid, time, nanPid);
					string url = _baseUrl + appCategoryApi + NANIGANS_TEST;
					// The page-side function receives the raw fields rather than the built URL.
					Application.ExternalCall ("NaniInstall", userid, time, nanPid);
				}
			}
		}

		/// <summary>
		/// 앱 설치 API : (앱/Aos/Ios) 앱을 최초 설치할 경우 Nanigans 서버로 전송 되는 API
		/// </summary>
		public void AppInstall_Mobile()
		{
			var installOnce = Settings.Instance.GetInstallOnce_Nani ();
			// Without the advertising ID nothing is sent and the flag stays clear, so a later call
			// sends it.
			if (installOnce == 0 && !_installPending && !string.IsNullOrEmpty(_adsid)) {
				_installPending = true;

				GameUser user = GameUser.Instance;
				string appCategoryApi = string.Empty;
				appCategoryApi = string.Format(APPINSTALL_AOS, _adsid);

				string url = _baseUrl + appCategoryApi + NANIGANS_TEST;

                StartCoroutine(SendInstallLog(url));
			}
		}

		IEnumerator SendInstallLog(string url)
		{
			UnityWebRequest www = UnityWebRequest.Get (url);
			yield return www.Send ();

			if (string.IsNullOrEmpty(www.error) && www.responseCode >= 200 && www.responseCode < 300)
			{
				Settings.Instance.SetInstallOnce_Nani();
			}
			_installPending = false;
		}


		/// <summary>
		/// 앱 실행 횟수 : (앱/Aos/Ios) 접속 수를 측정하기 위해 전송되는 데이터 
		/// </summary>
		public void AppLaunch_Canvas()
		{
			GameUser user = GameUser.Instance;
			long time = TimeUtil.GetTimeStamp (true);
			string appCategoryApi = string.Format (APPLAUNCH_WEB, user.Id, time);
			string url = _baseUrl + appCategoryApi + NANIGANS_TEST;
            Application.ExternalCall ("NaniLaunch", user.Id, time);
		}

		/// <summary>
		/// 앱 실행 횟수 : (앱/Aos/Ios) 접속 수를 측정하기 위해 전송되는 데이터 
		/// </summary>
		public void AppLaunch_Mobile()
		{
			GameUser user = GameUser.Instance;
			string appCategoryApi = string.Empty;
			appCategoryApi = string.Format(APPLAUNCH_AOS, _adsid);

			string url = _baseUrl + appCategoryApi + NANIGANS_TEST;

            StartCoroutine(SendLog(url));
		}

		/// <summary>
		/// The response and any error are not checked.
		/// </summary>
		IEnumerator SendLog(string url)
		{
			UnityWebRequest www = UnityWebRequest.Get (url);

			yield return www.Send ();
		}
	}
}
