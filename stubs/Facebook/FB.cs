// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB and its delegates and enums), as
// FacebookManager.cs, UnityDeeplinks.cs and CStoreManager.cs call it. The user is the local
// account of LocalAccount.cs; answers reach the callbacks on the next frame, as the SDK's do.
// Payments are never made: FB.Canvas.Pay answers cancelled.
using System;
using System.Collections.Generic;
using StandInServices;

namespace Facebook.Unity
{
    /// <summary>
    /// Keeps one session in static state: logging in loads the local account, keeps granted
    /// permissions across logins to the same account id (a different id resets them), and the
    /// Graph, request and share calls then answer from that account, or with an error JSON while
    /// logged out.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    public static class FB
    {
        private static LocalAccount _account;
        private static readonly List<string> _permissions = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// The SDK calls onHideUnity when the game is hidden behind a Facebook dialog on web
        /// builds; this stub never calls it and ignores authResponse.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            MainThreadQueue.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>
        /// Does nothing here; the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// Logs the local account in, granting the asked permissions on top of those granted
        /// before; fails when the account file is missing.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> asked = permissions == null ? new List<string>() : new List<string>(permissions);
            MainThreadQueue.Post(() =>
            {
                StandInResult result = new StandInResult();
                string error;
                LocalAccount account = LocalAccount.Load(out error);
                if (account == null)
                {
                    result.Error = error;
                    result.RawResult = ErrorJson(error);
                }
                else
                {
                    if (_account == null || _account.Id != account.Id)
                    {
                        _permissions.Clear();
                        _permissions.AddRange(account.Granted);
                    }
                    _account = account;
                    foreach (string permission in asked)
                    {
                        if (!_permissions.Contains(permission))
                        {
                            _permissions.Add(permission);
                        }
                    }
                    AccessToken token = new AccessToken(account.TokenString, account.Id, _permissions);
                    AccessToken.CurrentAccessToken = token;
                    Dictionary<string, object> raw = new Dictionary<string, object>();
                    raw["user_id"] = token.UserId;
                    raw["access_token"] = token.TokenString;
                    raw["permissions"] = string.Join(",", _permissions);
                    result.RawResult = MiniJSON.Json.Serialize(raw);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            _account = null;
            _permissions.Clear();
        }

        /// <summary>
        /// A Graph call with a multipart form (a photo upload): answered as the same call
        /// without it.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, UnityEngine.WWWForm formData)
        {
            API(query, method, callback, (IDictionary<string, string>)null);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            MainThreadQueue.Post(() =>
            {
                StandInResult result = new StandInResult();
                if (!IsLoggedIn)
                {
                    result.Error = "An active access token must be used to query the Graph API";
                    result.RawResult = ErrorJson(result.Error);
                }
                else
                {
                    string error;
                    string answer = _account.Graph(query, method, _permissions, out error);
                    if (answer == null)
                    {
                        result.Error = error;
                        result.RawResult = ErrorJson(error);
                    }
                    else
                    {
                        result.RawResult = answer;
                    }
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Sends a request to the given friends: answers with a new request id and the ids, as
        /// {"request": id, "to": "id1,id2"}.
        /// </summary>
        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> ids = to == null ? new List<string>() : new List<string>(to);
            MainThreadQueue.Post(() =>
            {
                StandInResult result = new StandInResult();
                if (!IsLoggedIn)
                {
                    result.Error = "Not logged in";
                    result.RawResult = ErrorJson(result.Error);
                }
                else
                {
                    Dictionary<string, object> raw = new Dictionary<string, object>();
                    raw["request"] = LocalAccount.NewId();
                    raw["to"] = string.Join(",", ids);
                    result.RawResult = MiniJSON.Json.Serialize(raw);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        /// <summary>
        /// Both share calls ignore their content and open no dialog, unlike the SDK, which shows a
        /// share dialog; a logged-in user gets a made-up post id at once.
        /// </summary>
        private static void Share(FacebookDelegate<IShareResult> callback)
        {
            MainThreadQueue.Post(() =>
            {
                StandInResult result = new StandInResult();
                if (!IsLoggedIn)
                {
                    result.Error = "Not logged in";
                    result.RawResult = ErrorJson(result.Error);
                }
                else
                {
                    result.PostId = _account.Id + "_" + LocalAccount.NewId();
                    Dictionary<string, object> raw = new Dictionary<string, object>();
                    raw["id"] = result.PostId;
                    raw["postId"] = result.PostId;
                    result.RawResult = MiniJSON.Json.Serialize(raw);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            // Always gives an empty result, whereas the SDK reports the deep link the app was
            // opened with.
            MainThreadQueue.Post(() =>
            {
                StandInResult result = new StandInResult();
                result.RawResult = "{}";
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// This call and LogPurchase drop their data here; the SDK sends them to Facebook's app
        /// analytics.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
        }

        private static string ErrorJson(string message)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["message"] = message;
            Dictionary<string, object> raw = new Dictionary<string, object>();
            raw["error"] = error;
            return MiniJSON.Json.Serialize(raw);
        }

        public static class Canvas
        {
            /// <summary>
            /// There is no payment service here: every payment answers cancelled.
            /// </summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                MainThreadQueue.Post(() =>
                {
                    StandInResult result = new StandInResult();
                    result.Cancelled = true;
                    result.ErrorCode = 1;
                    result.Error = "Payment cancelled: there is no payment service here";
                    result.RawResult = "{\"cancelled\":true}";
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
            }
        }
    }
}
