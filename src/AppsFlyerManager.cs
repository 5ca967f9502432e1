/*
 * Bridges the game to the AppsFlyer SDK. Start initialises the SDK and requests conversion data,
 * SendInstall and SendLogPurchase report events, and the public callbacks take in conversion and
 * app-open attribution results. Conversion data lives in a static string, so it outlives any one
 * instance. An app-open attribution stores the link's URL parameters on GameUser and, once the
 * user is logged in and eligible, requests a reward whose success or error handler updates
 * GameUser.
 */
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace SytaTo
{
    public class AppsFlyerManager : MonoBehaviour
    {
        private const string LOG_TAG = "AppsFlyerManager";

        public const string APPS_FLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
        public const string APPS_ANDROID_API_KEY = "YOUR_ANDROID_API_KEY";
        public const string APPS_ANDROID_GCM_NUMBER = "YOUR_GCM_PROJECT_NUMBER";
        public const string APPS_IOS_APP_ID = "YOUR_IOS_APP_ID";
        /// <summary>
        /// 서버에 전송 했는지 판단하기 위한 변수
        /// </summary>
        bool _sentToken;

        /// <summary>
        /// Static, so ConversionData and both conversion callbacks read and write one shared value;
        /// it stays empty until a callback stores data.
        /// </summary>
        private static string _convData = string.Empty;
        
        public string AppsFlyerUID
        {
            get { return AppsFlyer.getAppsFlyerId(); }
        }

        public string ConversionData
        {
            get { return _convData; }
            set { _convData = value; }
        }

        public void SetCustomerUserID(string userid)
        {
            AppsFlyer.setCustomerUserID(userid);
        }

        #region instance

        private static AppsFlyerManager _instance;

        /// <summary>
        /// Returns the cached instance; otherwise it searches the scene, creates a GameObject named
        /// after LOG_TAG if none exists, and calls Init once on whichever was found or created. A
        /// component already in the scene but never reached through this getter is not marked
        /// DontDestroyOnLoad.
        /// </summary>
        public static AppsFlyerManager Instance
        {
            get
            {
                if( _instance != null )
                    return _instance;

                _instance = FindObjectOfType( typeof(AppsFlyerManager) ) as AppsFlyerManager;

                if (_instance == null)
                {
                    var go = new GameObject(LOG_TAG);
                    _instance = go.AddComponent(typeof(AppsFlyerManager)) as AppsFlyerManager;
                }
                _instance.Init();

                return _instance;
            }
        }
        #endregion


        #region Unity Method
        private void Start()
        {
            AppsFlyer.init(APPS_FLYER_DEV_KEY);
            AppsFlyer.setAppID("com.lantavex.sytatoslots");
            AppsFlyer.loadConversionData("_SharedData_");
            AppsFlyer.setGCMProjectNumber(APPS_ANDROID_GCM_NUMBER);
        }
        
        private void Update()
        {
        }
        #endregion

        #region Custom Method
        private void Init()
        {
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// SytaTo_InstallOnce 에 대한 SendLog
        /// 해당 클라이언트에 대해서 한번만 보낸다.
        /// </summary>
        public void SendInstall()
        {
            // The customer user ID is set on every call, even when the install event was already
            // sent, so GameUser.Instance.Id should be set first.
            AppsFlyer.setCustomerUserID(GameUser.Instance.Id);

            int login_result = Settings.Instance.GetInstallOnce();
            
            // Zero means the event has not been sent yet; the flag is set before tracking, so a
            // later call never sends af_registration again, even if tracking throws.
            if (login_result == 0)
            {
                Settings.Instance.SetInstallOnce();

                var dic = new Dictionary<string, string>();
                AppsFlyer.trackRichEvent("af_registration", dic);
            }

            
        }
        
        /// <summary>
        /// 구매 완료 보고
        /// </summary>
        /// <param name="value">구매 완료금액</param>
        /// <param name="currency">회폐종류</param>
        /// <param name="param"></param>
        public void SendLogPurchase(float value, string currency, Dictionary<string, object> param =null)
        {
            // Quantity is always sent as 1; for example value 4.5f with currency USD sends
            // af_revenue 4.5, and 3f sends 3.
            var dic = new Dictionary<string, string>();
            dic.Add("af_currency", currency);
            // The "0.##" format keeps the leading zero, and the invariant culture always uses a
            // dot as the decimal separator.
            dic.Add("af_revenue", value.ToString("0.##", CultureInfo.InvariantCulture));
            dic.Add("af_quantity", "1");
            AppsFlyer.trackRichEvent("af_purchase", dic);
        }

        public void didReceiveConversionData( string conversionData )
        {
            _convData = conversionData;
        }
        
        // Mark - ios
        public void didReceiveConversionData_iOS( string conversionData )
        {
            _convData = conversionData;
        }

        public void didReceiveConversionDataWithError( string error )
        {
        }

        private string _deepLink = string.Empty;
        private string prevDeeplink = string.Empty;
        private const string SYTATO_URL_SCHEME = "sytatoslots";
        private const string HTTP_URL_SCHEME = "http";
        private const string FACEBOOK_URL_SCHEME = "fb";
        private const string TARGET_URL = "target_url";
		public void onAppOpenAttribution(string validateResult)
        {
            // A null parse result or a null parameter dictionary ends processing with no change to
            // GameUser.
            JsonData data = JsonWrapper.ToJsonData(validateResult);
            if (data == null) return;
            
            string link = JsonWrapper.GetString(data, "link");
            Dictionary<string, string> res = StringUtil.ParseURLParameter(link);

            if (res == null) return;
            GameUser user = GameUser.Instance;
            // The parameters are stored before the login checks, so GameUser keeps them even when
            // the reward request is skipped.
            user.SetAppLink(res);

            CLoginManager lobby = CLoginManager.Instance;
            // A reward is requested only when login succeeded, the user has an Id and
            // IsEnableReward is true.
            if (lobby.State != CLoginManager.LoginState.login_success
                || string.IsNullOrEmpty(user.Id)
                || !user.IsEnableReward())
            {
                return;
            }

            
            var protocol = CWebProtocol.Reward();
            if (protocol != null)
            {
                protocol.Call(OnSuccessReward, OnErrorReward, false);
            }
        }

        public void OnSuccessReward(JsonData json)
        {
            // A null or non-object response is logged and ignored, leaving the reward fields
            // unchanged.
            if (json == null || json.IsObject == false)
            {
                Logger.Log(LOG_TAG,"OnSuccessReward Json is empty");
                return;
            }

            string state = JsonWrapper.GetString(json, "state");

            long bonus = JsonWrapper.GetLong(json, "reward_bonus");

            // Clears the stored app-link reward and records the bonus for the popup, then requests
            // game info for the user inbox.
            GameUser.Instance.ClearAppLinkReward();
            GameUser.Instance.RewardBonus = bonus;
            GameUser.Instance.RewardPopupEnable = true;

            CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserInbox);
        }

        public void OnErrorReward(string error)
        {
            // On error only the reward-requested state is cleared; the bonus and the popup flag
            // keep their previous values.
            GameUser.Instance.ClearRewardRequested();
        }

        public void onAppOpenAttributionFailure(string error)
        {
        }
        #endregion
    }
}
