/*
 * Receives install referrers and deep links from native Android callbacks and from the Facebook
 * SDK's app-link lookup, parses their query parameters and stores them on GameUser. A link that
 * arrives while Facebook is initialized is held in _deepLink and resolved through FB.GetAppLink;
 * otherwise it goes straight to onDeeplink. onDeeplink drops a repeat of the last link and chooses
 * how to parse by the scheme prefix. The reward handlers consume a server reply: success clears
 * the pending link reward, records the bonus and requests inbox game info, while failure only
 * clears the requested flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Facebook.Unity;

namespace SytaTo
{
    public class UnityDeeplinks : MonoBehaviour
    {
        private const string LOG_TAG = "DEEPLINK";  
        private const string SYTATO_URL_SCHEME = "sytatoslots";
        private const string HTTP_URL_SCHEME = "http";
        private const string FACEBOOK_URL_SCHEME = "fb";
		private const string TARGET_URL = "target_url";

		private static UnityDeeplinks _instance;

		private string _deepLink = string.Empty;
		private string prevDeeplink = string.Empty;

		/// <summary>
		/// Lazily finds an existing component in the scene, or else creates a GameObject named
		/// after the class that carries one, so callers never get null.
		/// </summary>
		public static UnityDeeplinks Instance
		{
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<UnityDeeplinks> ();
					if (_instance == null) {
						_instance = new GameObject (typeof(UnityDeeplinks).Name).AddComponent<UnityDeeplinks> ();
					}
				}
				return _instance;
			}
		}

        // Use this for initialization
        void Start()
        {

        }

        public void onInstallApp(string referrer)
        {
            if (referrer == null || string.IsNullOrEmpty(referrer)) return;
            UnityEngine.Debug.Log("onInstallApp -> " + referrer);

            // by AppFlyer
            if (referrer == "AppFlyer_TEST")
            {
                // A fixed test token is swapped for a full store URL with UTM parameters so the
                // normal parsing path runs on it.
                referrer = "https://play.google.com/store/apps/details?id=com.lantavex.com&referrer=utm_source=google&utm_medium=cpc&utm_term=test&utm_content=displaytest&utm_campaign=test1";
                UnityEngine.Debug.Log("onInstallApp TEST -> " + referrer);
            }

            referrer = referrer.Trim();
            Dictionary<string, string> referrer_params = StringUtil.ParseURLParameter(referrer);
            // A null parse result leaves the stored app link untouched.
            if (referrer_params != null)
            {
                // store
                GameUser gameUser = GameUser.Instance;
                gameUser.SetAppLink(referrer_params);
            }
        }


        public void onAndroidDeeplink(string deeplink)
        {
            // Kept so OnAppLinkCallback can fall back to it when Facebook returns neither a URL
            // nor a target URL.
            _deepLink = deeplink;

            if (FB.IsInitialized)
			{
				FB.GetAppLink(OnAppLinkCallback);
			}
			else
			{
				// Without an initialized SDK, the FacebookManager flag is set and the raw link is
				// handled at once.
				FacebookManager.Instance.DeepLink = true;
				onDeeplink (deeplink);
			}
        }

		/// <summary>
		/// Handles a launch link exactly as onAndroidDeeplink does.
		/// </summary>
		public void onAndroidDeeplinkLaunch(string deeplink)
		{
			_deepLink = deeplink;
			if (FB.IsInitialized)
			{
				FB.GetAppLink(OnAppLinkCallback);
			}
			else
			{
				FacebookManager.Instance.DeepLink = true;
				onDeeplink (deeplink);
			}
		}

        private void OnFBInitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
                FB.GetAppLink(OnAppLinkCallback);
            }
        }

        /// <summary>
        /// Freezes game time while the Facebook UI hides the game and restores normal speed once it
        /// is shown again.
        /// </summary>
        void OnFBHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        public void OnAppLinkCallback(IAppLinkResult result)
        {
            Logger.Log(LOG_TAG, "OnAppLinkCallback started");

            if (result == null) return;
            // Preference order is the Facebook URL, then the target URL, then the link held from
            // the native callback.
            if (result.Url != null)
            {
                onDeeplink(result.Url.ToString());
            }
            else if (result.TargetUrl != null) {
                onDeeplink(result.TargetUrl.ToString());
            }
            else if (_deepLink != null && _deepLink.Length > 0) {
                onDeeplink(_deepLink);
            }
        }

        public void onDeeplink(string deeplink)
		{
            if (string.IsNullOrEmpty(deeplink)) return;

            // An identical consecutive link is ignored; prevDeeplink is saved before trimming, so
            // a copy differing only in surrounding whitespace counts as new.
            if (prevDeeplink != null && prevDeeplink.Equals(deeplink)) return;
            prevDeeplink = deeplink;
            deeplink = deeplink.Trim();

            Dictionary<string, string> deeplink_params = null;
			if (deeplink.StartsWith(FACEBOOK_URL_SCHEME))
			{
				// from facebook
				int argumentIndex = deeplink.IndexOf(TARGET_URL);
				if (argumentIndex >= 0)
				{
					string temp = deeplink.Substring(argumentIndex);
					if (!string.IsNullOrEmpty(temp))
					{
                        deeplink_params = StringUtil.ParseURLParameter(temp);
					}
				}
			}
			else if (deeplink.StartsWith(SYTATO_URL_SCHEME))
			{
				// by QA
				deeplink_params = StringUtil.ParseURLParameter(deeplink);
			}
			else if (deeplink.StartsWith(HTTP_URL_SCHEME))
			{
				// from browser
				deeplink_params = StringUtil.ParseURLParameter(deeplink);
			}

			// store
			GameUser gameUser = GameUser.Instance;
			// An unrecognized scheme leaves deeplink_params null, and that null is still passed
			// on.
			gameUser.SetAppLink(deeplink_params);
		}


		public void OnSuccessReward(LitJson.JsonData json)
		{
			// Replies that are missing or not JSON objects are logged and dropped without touching
			// the user state.
			if (json == null || json.IsObject == false)
			{
				Logger.Log (LOG_TAG, "OnSuccessReward Json is empty");
				return;
			}

			string state = JsonWrapper.GetString(json, "state");
			long reward_bonus = JsonWrapper.GetLong(json, "reward_bonus");

			GameUser gameUser = GameUser.Instance;
			// The pending link reward is cleared before the new bonus is recorded and the popup is
			// enabled.
			gameUser.ClearAppLinkReward();

			gameUser.RewardBonus = reward_bonus;
			gameUser.RewardPopupEnable = true;

			CProtocolManager.Instance.RequestGameInfo (CProtocolManager.LoadingGameState.UserInbox, null, null);
		}

		public void OnErrorReward(string error)
		{
			GameUser.Instance.ClearRewardRequested ();
		}
	}
}
