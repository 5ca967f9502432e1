/*
 * Builds the request descriptors the game client sends to its server. Each static factory fills a
 * Hashtable with a "proto" name, the user id and call-specific fields, then wraps it with an
 * endpoint path in a CProtocol. Most factories finish by calling SetCommonParam, which appends
 * store, slot, guest, version and device fields; InitStub and the payment builders skip it and set
 * their own store and slot keys. Values are read from singletons such as GameUser, CGameManager,
 * Settings and SystemUtil at build time, so each request reflects their state at the moment of the
 * call. Login and Reward also change GameUser flags while building.
 */
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using BestHTTP;
using LitJson;
using UnityEngine;

namespace SytaTo
{
    /// <summary>
    /// Stateless holder of static factories. Every endpoint except the two HI_ TTL builders is a
    /// path constant declared below; those two take their URL from CGameManager instead.
    /// </summary>
    public class CWebProtocol
    {
        private const string LOG_TAG = "WebProtocol";

        /// <summary>
        /// Only InitStub uses this path. That request reads no GameUser state and carries just the
        /// version and platform fields.
        /// </summary>
        private const string API_INIT_STUB = "/initstub.php";
        /// <summary>
        /// Both RequestAPI overloads post here, so the server can tell those requests apart only by
        /// the "cmds" list they carry.
        /// </summary>
        private const string API_REQUEST_ALL = "/api.php";
        private const string API_REQUEST_EVENT_TRACKER = "/endpoint/tracker.php";
        private const string API_REQUEST_EVENT_MYSTERY = "/endpoint/mystery.php";
        private const string API_REQUEST_EVENT_LUCKYBALL = "/event/luckyballbonus.php";
        private const string API_REQUEST_EVENT_BINGO = "/event/bingo.php";
        private const string API_REQUEST_EVENT_LOGGING = "/endpoint/footprint.php";
        private const string API_REQUEST_EVENT_VAULT = "/endpoint/vault.php";

        private const string API_USER_LOGIN_INIT = "/login/init.php";
        private const string API_USER_LOGIN = "/login/login.php";
        private const string API_USER_UPDATE = "/login/update.php";
        private const string API_USER_CORE = "/user/user_core.php";
        private const string API_USER_MERGE = "/user/user_merge.php";
        private const string API_USER_INBOX = "/user/user_inbox.php";
        private const string API_LOBBY_SLOT_LIST = "/slot/list.php";
        private const string API_STORE_PAYMENT_ITEM = "/payment/payment_payout.php";
        /// <summary>
        /// This is not a path. PaymentCheck_Facebook sends it as the "storeversion" value.
        /// </summary>
        private const string API_STORE_PAYMENT_VERSION = "1";
        /// <summary>
        /// Shared by PaymentCheck_Mobile and PaymentCheck_Aibei, which differ in their keys, for
        /// example "transactionid" versus "transid".
        /// </summary>
        private const string API_STORE_PAYMENT_MOBILE_CHECK = "/payment/payment_check.php";
        private const string API_STORE_PAYMENT_FACEBOOK_CHECK = "/payment/facebook_check.php";
        private const string API_STORE_PAYMENT_PAYORDER_AIBEI = "/payment/aibei_payorder.php";
        private const string API_VIP_INFO = "/vip/vip_info.php";
        private const string API_VIP_GRADE = "/vip/vip_grade.php";
        private const string API_VIP_CLAIM = "/vip/vip_claim.php";
        private const string API_BONUS_DAILYSPIN = "/user/daily_bonus2.php";
        private const string API_BONUS_DAILYSTAMP = "/user/daily_stamp.php";
        private const string API_BONUS_TIMEBONUS = "/user/time_bonus.php";
        private const string API_PAYMENT_DAILYSPIN_WHEEL = "/user/payment_wheel.php";
        private const string API_PAYMENT_GIFT_LUCKY = "/facebook/gift_lucky.php";

        private const string API_BONUS_RATEUS = "/support/rate_us.php";
        private const string API_BONUS_GIFT_SENT = "/facebook/gift_sent.php";
        private const string API_BONUS_GIFT_RECV = "/facebook/gift_recv.php";
        private const string API_BONUS_GIFT_CLAIM = "/facebook/gift_claim.php";
        private const string API_HEART_GIFT_CLAIM = "/facebook/gift_heart.php";
        private const string API_BONUS_INVITE_LIST = "/facebook/invite_list.php";
        private const string API_BONUS_INVITE_CLAIM = "/facebook/invite_claim.php";
        private const string API_FACEBOOK_GAMEUSER_INFO = "/facebook/buddy_info.php";

        private const string API_SHARE_FIVE_CLICKER = "/facebook/clicker.php";

        private const string API_SUPPORT_TTL_REQUEST = "/support/ttl_request.php";
        private const string API_SUPPORT_TTL_REPLY = "/support/ttl_reply.php";

        private const string API_STUB_CHECK = "/stub.php";
        private const string API_REWARD = "/login/reward.php";
        private const string API_GIVEUP = "/slot/giveup.php";
       
        
        /// <summary>
        /// The class keeps no instance state; every request builder is static and can be called
        /// without an instance.
        /// </summary>
        public CWebProtocol()
        {
        }

        /// <summary>
        /// Appends five shared keys to a table that already holds the call-specific ones.
        /// Hashtable.Add throws ArgumentException on a duplicate key, so the table must not already
        /// contain storeid, slotid, guest, app_version or device_kind, and this must run only once
        /// per table. The slotid value is taken from CGameManager.Instance.Place.
        /// </summary>
        private static void SetCommonParam(Hashtable param)
        {
            var user = GameUser.Instance;
            param.Add("storeid", 2);
            param.Add("slotid", CGameManager.Instance.Place);
            param.Add("guest", user.IsGuest() ? 1 : 0);
            // The same version literal is repeated in InitStub, MysterySlotMission, TTLRequest and
            // HI_TTLRequest, so a version change has to touch every copy.
            param.Add("app_version", "1.3.4");
            param.Add("device_kind", (int)PlatformInfo.GetDeviceKind());
        }
        
        /// <summary>
        /// Uses the two-argument CProtocol constructor, with no explicit HTTP method. Unlike the
        /// other builders, it adds neither a user id nor the common parameters.
        /// </summary>
        public static CProtocol InitStub()
        {
            var param = new Hashtable();
            param.Add("ver", "1.3.4");
            param.Add("platform", 2);
            return new CProtocol(API_INIT_STUB, param);
        }

        /// <summary>
        /// Builds the login request from the user profile, a nested "device" table, attribution
        /// fields and the common parameters. It also updates the reward flag and the merge flag on
        /// GameUser as side effects.
        /// </summary>
        public static CProtocol Login()
        {
            var param = new Hashtable();

            param.Add("proto", "login");
            
            var user = GameUser.Instance;
            param.Add("userid", user.Id);

            // Both calls run before the SystemUtil properties read below (SystemLocale,
            // SystemCountry, SystemLang, BatteryLevel, BatteryState). Their return values are
            // discarded.
            SystemUtil.GetSystemLanguage();
            SystemUtil.GetBatteryInfo();
            
            // Guests send the device locale and the fixed name "GUEST" with an empty last name.
            // Other users send their stored locale and name. UserUpdate handles this case
            // differently and sends "en_US" for guests.
            if (user.IsGuest())
            {
                param.Add("locale", SystemUtil.SystemLocale);
                param.Add("fname", "GUEST");
                param.Add("lname", string.Empty);
            }
            else
            {
                param.Add("locale", user.Locale);
                param.Add("fname", user.FirstName);
                param.Add("lname", user.LastName);
            }
            
            param.Add("accesstoken", FacebookManager.Instance.GetAccessToken());
            
            param.Add("gender", (int)user.Gender);
            param.Add("email", user.Email);
            param.Add("adsid", NanigansManager.Instance.ADSID);

            param.Add("utm_source", user.UtmSource);
            param.Add("utm_medium", user.UtmMedium);
            param.Add("utm_content", user.UtmContent);

            Hashtable device = new Hashtable();
            device.Add("browser", string.Empty);
            device.Add("device_info", SystemInfo.operatingSystem);
            device.Add("device_model", SystemInfo.deviceModel);
            // Unity reports systemMemorySize in megabytes, and the integer division turns it into
            // whole gigabytes with truncation. For example, 3072 becomes 3 and 3900 also becomes
            // 3.
            device.Add("device_memory", SystemInfo.systemMemorySize / 1024);
            device.Add("device_cpu", SystemInfo.processorCount);
            device.Add("total_space", AssetBundleManager.CheckTotalSpace());
            // Free space is always sent as 0; only total space is measured.
            device.Add("free_space", 0);
            device.Add("platform_kind", PlatformInfo.GetPlatformName());
            device.Add("screen_width", Screen.width);
            device.Add("screen_height", Screen.height);
            device.Add("country_code", SystemUtil.SystemCountry);
            device.Add("language", SystemUtil.SystemLang);
            device.Add("battery_level", SystemUtil.BatteryLevel);
            device.Add("battery_status", SystemUtil.BatteryState);

            // Only a LAN connection is reported as "WIFI". Carrier data and every other
            // reachability value, including NotReachable, are reported as "DATA".
            switch(Application.internetReachability)
            {
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    device.Add("network_type", "WIFI");
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    device.Add("network_type", "DATA");
                    break;
                default:
                    device.Add("network_type", "DATA");
                    break;
            }

            param.Add("device", device);

            param.Add("install", 0);

            // Both reward link values are always sent, falling back to an empty string when the
            // link lacks them, whether or not the reward flag below is set.
            param.Add("reward_cat", user.GetApplLinkValue("reward_cat", string.Empty));
            param.Add("reward_key", user.GetApplLinkValue("reward_key", string.Empty));

            // The requested flag is set only when a reward is currently enabled. Reward() applies
            // the same check before it builds its own request.
            if (user.IsEnableReward())
            {
                user.SetRewadRequested();
            }
            
            // The flag is cleared while the request is built, so only this Login call carries the
            // guest id under "merged". Any later call omits it until the flag is set again.
            if (user.IsFBMerge)
            {
                user.IsFBMerge = false;
                param.Add("merged", Settings.Instance.GetGuestId());
            }

            SetCommonParam(param);
            
            // Login is the only builder that passes both HTTPMethods.Post and the extra true
            // argument.
            return new CProtocol(API_USER_LOGIN, HTTPMethods.Post, param, true);
        }

        /// <summary>
        /// Builds the bulk request that asks the API endpoint for a fixed set of sections in one
        /// call. The preloader value is passed through unchanged and defaults to 0.
        /// </summary>
        public static CProtocol RequestAPI(int preloader = 0)
        {
            var param = new Hashtable();
            
            param.Add("proto", "api");
            param.Add("userid", GameUser.Instance.Id);

            // All 13 section names go out on every call of this overload. Requesting another
            // section means adding its name here or using the list overload.
            List<string> cmds = new List<string>()
            {
                "user_core",
                "lobby_stage",
                "time_bonus",
                "daily_bonus2",
                "daily_stamp",
                "spin_data",
                "user_inbox",
                "gift_recv",
                "invite_list",
                "payment_payout",
                "ttl_reply",
                "popups", 
                "slot_runtime"
            };

            param.Add("cmds", cmds);
            param.Add("preloader", preloader);
            
            // The "lastplayed" block is added only when a slot is active. For example, with Place
            // 3 it carries slotid 3 and the current bet and pay line. With Place 0 it is omitted,
            // although the common slotid is still sent as 0.
            if(CGameManager.Instance.Place > 0)
            {
                Hashtable subParam = new Hashtable();
                subParam.Add("slotid", CGameManager.Instance.Place);
                subParam.Add("bet", CGameManager.Instance.SlotBet);
                subParam.Add("line", CGameManager.Instance.SlotPayLine);
                
                param.Add("lastplayed", subParam);
            }

            SetCommonParam(param);
            
            return new CProtocol(API_REQUEST_ALL, HTTPMethods.Post, param);
        }
        
        /// <summary>
        /// Sends exactly the caller's command list with no "preloader" or "lastplayed" keys. The
        /// list is stored as given.
        /// </summary>
        public static CProtocol RequestAPI(List<string> cmds)
        {
            var param = new Hashtable();

            param.Add("proto", "api");
            param.Add("userid", GameUser.Instance.Id);

            param.Add("cmds", cmds);

            SetCommonParam(param);

            return new CProtocol(API_REQUEST_ALL, HTTPMethods.Post, param);
        }

        /// <summary>
        /// All four arguments are stored as given. Note that the adsid argument goes out under the
        /// key "adid".
        /// </summary>
        public static CProtocol EventTracker(string vnm, string vid, string adsid, string convData)
        {
            var param = new Hashtable();
            
            param.Add("proto", "tracker");
            param.Add("userid", GameUser.Instance.Id);
            
            param.Add("vnm", vnm);
            param.Add("vid", vid);
            param.Add("adid", adsid);
            param.Add("conversion", convData);
            
            SetCommonParam(param);
            
            return new CProtocol(API_REQUEST_EVENT_TRACKER, HTTPMethods.Post, param);
        }
        
        /// <summary>
        /// The "j" key carries the action. The function chooses between two field sets based on
        /// slotid.
        /// </summary>
        public static CProtocol MysterySlotMission(int action = 16, int slotid = 0, int fn = 0, string reward_key = "", string issue_target = "INBOX")
        {
            var param = new Hashtable();

            param.Add("proto", "mystery");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("j", action);

            // SetCommonParam is not used on this branch because it would add a second "slotid"
            // key, which Hashtable.Add rejects. Its other four fields are copied by hand instead,
            // so slotid carries the argument rather than CGameManager.Instance.Place.
            if(slotid > 0)
            {
                // Reward key and target are sent only when action is 4099 and slotid is positive.
                // With slotid 0 they are ignored even for 4099.
                if(action == 4099)
                {
                    param.Add("rewardkey", reward_key);
                    param.Add("target", issue_target);
                }

                param.Add("slotid", slotid);
                
                param.Add("storeid", 2);
                param.Add("guest", GameUser.Instance.IsGuest() ? 1 : 0);
                param.Add("app_version", "1.3.4");
                param.Add("device_kind", (int)PlatformInfo.GetDeviceKind());
            }

            else {
                // "fn" is sent only on the no-slot branch and only when positive. On the slot
                // branch, a passed fn is dropped.
                if(fn > 0)
                    param.Add("fn", fn);

                SetCommonParam(param);    
            }
            
            return new CProtocol(API_REQUEST_EVENT_MYSTERY, HTTPMethods.Post, param);
        }

        /// <summary>
        /// LuckyBallBonus, BingoGame and Vault share one shape: proto, user id, the action under
        /// "j" (default 16) and the common parameters. They differ only in proto name and path.
        /// </summary>
        public static CProtocol LuckyBallBonus(int action = 16)
        {
            var param = new Hashtable();
            
            param.Add("proto", "luckyballbonus");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("j", action);

            SetCommonParam(param);

            return new CProtocol(API_REQUEST_EVENT_LUCKYBALL, HTTPMethods.Post, param);
        }
        
        public static CProtocol BingoGame(int action = 16)
        {
            var param = new Hashtable();
            
            param.Add("proto", "bingo");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("j", action);
            
            SetCommonParam(param);
            
            return new CProtocol(API_REQUEST_EVENT_BINGO, HTTPMethods.Post, param);
        }
        
        public static CProtocol Vault(int action = 16)
        {
            var param = new Hashtable();
            
            param.Add("proto", "vault");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("j", action);
            
            SetCommonParam(param);
            
            return new CProtocol(API_REQUEST_EVENT_VAULT, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Posts place, room and three segment strings, then merges any extra caller fields before
        /// adding the common ones.
        /// </summary>
        public static CProtocol EventLogging(int place, int room, string sega, string segb, string segc, Hashtable addParam = null)
        {
            var param = new Hashtable();
            
            param.Add("proto", "footprint");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("place", place);
            param.Add("room", room);
            param.Add("seg_a", sega);
            param.Add("seg_b", segb);
            param.Add("seg_c", segc);
            
            if (addParam != null)
            {
                // Every extra entry is added with Hashtable.Add. A key that matches a fixed key
                // here, or one of the five common keys, throws ArgumentException. A null addParam
                // simply adds nothing.
                foreach(DictionaryEntry e in addParam)
                {
                    param.Add(e.Key, e.Value);
                }    
            }
            
            SetCommonParam(param);
            
            return new CProtocol(API_REQUEST_EVENT_LOGGING, HTTPMethods.Post, param);
        }

        public static CProtocol UserCore()
        {
            var param = new Hashtable();

            param.Add("proto", "user_core");
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_USER_CORE, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Re-sends the editable profile, friend count, access token, push setting and ad id for
        /// the current user.
        /// </summary>
        public static CProtocol UserUpdate()
        {
            GameUser user = GameUser.Instance;
            
            var param = new Hashtable();

            param.Add("proto", "update");
            param.Add("userid", GameUser.Instance.Id);
            
            param.Add("fname", user.FirstName);
            param.Add("lname", user.LastName);
            param.Add("gender", (int)user.Gender);

            if (GameUser.Instance.IsGuest())
            {
                param.Add("locale", "en_US");
            }
            else
            {
                param.Add("locale", user.Locale);
            }
            
            param.Add("email", user.Email);
            param.Add("buddy", user.FriendCount);
            param.Add("accesstoken", FacebookManager.Instance.GetAccessToken());
            // The push setting is stored as whatever Settings.Instance.GetPushEnable returns, with
            // no conversion.
            param.Add("push_onoff", Settings.Instance.GetPushEnable());
            param.Add("adsid", NanigansManager.Instance.ADSID);
            
            SetCommonParam(param);

            return new CProtocol(API_USER_UPDATE, HTTPMethods.Post, param);
        }

        /// <summary>
        /// The "userid" value here is the guest id passed in, not GameUser.Instance.Id. The common
        /// parameters still read the current GameUser guest state.
        /// </summary>
        public static CProtocol UserMerge(string guestId, string facebookId)
        {
            var param = new Hashtable();

            param.Add("proto", "user_merge");
            param.Add("userid", guestId);
            param.Add("facebook_id", facebookId);

            SetCommonParam(param);

            return new CProtocol(API_USER_MERGE, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Defaults to a "query" with inbox id 0. Callers pass another type along with an inbox id
        /// to act on a single entry.
        /// </summary>
        public static CProtocol UserInbox(string type = "query", long inboxId = 0)
        {
            var param = new Hashtable();

            param.Add("proto", "user_inbox");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("type", type);
            param.Add("inboxid", inboxId);

            SetCommonParam(param);

            return new CProtocol(API_USER_INBOX, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Requests the lobby slot list using only proto, user id and the common parameters.
        /// </summary>
        public static CProtocol SlotList()
        {
            var param = new Hashtable();

            param.Add("proto", "list");
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_LOBBY_SLOT_LIST, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Requests store items using only proto, user id and the common parameters.
        /// </summary>
        public static CProtocol StoreItem()
        {
            var param = new Hashtable();
            
            param.Add("proto", "payment_payout");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(API_STORE_PAYMENT_ITEM, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Reads Store, TransactionID and Payload from the purchase JSON and posts them for
        /// checking. Common parameters are not added here; storeid and slotid are set directly.
        /// </summary>
        public static CProtocol PaymentCheck_Mobile(string productid, JsonData json, string coupon = "none")
        {
            var store = json["Store"].ToString();
            var transid = json["TransactionID"].ToString();
            var receipt = json["Payload"].ToString();
            
            // The C# literal is two backslash characters, and every such pair is removed from the
            // payload. For example, a\\b becomes ab.
            receipt = receipt.Replace("\\\\", string.Empty);

            // Maps the store name to a StoreType. AppleAppStore gives appstore, GooglePlay gives
            // playstore and AmazonApps gives amazon. Any other name stays none and is still sent.
            StoreType storeType = StoreType.none;
            if (store == "AppleAppStore")
            {
                storeType = StoreType.appstore;
            }
            else if (store == "GooglePlay")
            {
                storeType = StoreType.playstore;
            }
            else if (store == "AmazonApps")
            {
                storeType = StoreType.amazon;
            }
            
            var param = new Hashtable();

            param.Add("proto", "payment_check");
            param.Add("userid", GameUser.Instance.Id);
            // The StoreType enum value itself is stored, not a cast int like the fixed 2 in
            // SetCommonParam.
            param.Add("storeid", storeType);
            param.Add("productid", productid);
            param.Add("receipt", receipt);
            param.Add("coupon", coupon);
            param.Add("transactionid", transid);
            param.Add("currency", "USD");
            param.Add("country", GameUser.Instance.Locale);
            param.Add("usercoin", GameUser.Instance.Coin);
            // Both "place" and "slotid" carry CGameManager.Instance.GameKind here, not the Place
            // value that SetCommonParam uses.
            param.Add("place", CGameManager.Instance.GameKind);

            // "test" is present only for GooglePlay purchases and is always 0.
            if(store == "GooglePlay")
                param.Add("test", 0);

            param.Add("slotid", CGameManager.Instance.GameKind);

            return new CProtocol(API_STORE_PAYMENT_MOBILE_CHECK, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Posts an order for the iapppay store type with fixed "RMB" currency and "ZH_cn" country.
        /// The caller supplies the price and order id, which is sent as "cporderid".
        /// </summary>
        public static CProtocol PayOrder_Aibei(string productid, double price, string orderid)
        {
            var param = new Hashtable();
            
            param.Add("proto", "aibei_payorder");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("storeid", StoreType.iapppay);
            param.Add("productid", productid);
            param.Add("price", price);
            param.Add("cporderid", orderid);
            param.Add("currency", "RMB");
            param.Add("country", "ZH_cn");
            param.Add("usercoin", GameUser.Instance.Coin);
            param.Add("place", CGameManager.Instance.GameKind);

            param.Add("slotid", CGameManager.Instance.GameKind);
            
            return new CProtocol(API_STORE_PAYMENT_PAYORDER_AIBEI, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Sends the check to the same path as PaymentCheck_Mobile but with an iapppay store type,
        /// explicit price, and "transid"/"cporderid" keys. Currency and country are fixed, as in
        /// PayOrder_Aibei.
        /// </summary>
        public static CProtocol PaymentCheck_Aibei(string receipt, string productid, double price, string transid, string appid, string orderid)
        {
            var param = new Hashtable();
            
            param.Add("proto", "payment_check");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("storeid", StoreType.iapppay);
            param.Add("productid", productid);
            param.Add("price", price);
            param.Add("receipt", receipt);
            param.Add("transid", transid);
            param.Add("cporderid", orderid);
            param.Add("currency", "RMB");
            param.Add("country", "ZH_cn");
            param.Add("usercoin", GameUser.Instance.Coin);
            param.Add("place", CGameManager.Instance.GameKind);

            param.Add("slotid", CGameManager.Instance.GameKind);
            
            return new CProtocol(API_STORE_PAYMENT_MOBILE_CHECK, HTTPMethods.Post, param);
        }
        
        /// <summary>
        /// Checks a Facebook payment using the payment id and currency read from the response JSON.
        /// The request id and coupon are passed through as given.
        /// </summary>
        public static CProtocol PaymentCheck_Facebook(string productid, string reqid, JsonData json, string coupon = "none")
        {
            // The JsonData is serialized back to text so LitJson can map it onto the typed
            // FBPaySuccess object.
            var fbPaySuccess = LitJson.JsonMapper.ToObject<FBPaySuccess>(json.ToJson());
            
            long payid = 0;
            string currency = "USD";
            // If the mapping yields no object or no response, payid stays 0 and currency stays
            // "USD", and the request is still built.
            if (fbPaySuccess != null && fbPaySuccess.response != null)
            {
                payid = fbPaySuccess.response.payment_id;
                currency = fbPaySuccess.response.currency;
            }

            var param = new Hashtable();
            
            param.Add("proto", "facebook_check");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("storeid", StoreType.facebook);
            param.Add("storeversion", API_STORE_PAYMENT_VERSION);
            param.Add("productid", productid);
            param.Add("payid", payid);
            param.Add("reqid", reqid);
            param.Add("coupon", coupon);
            param.Add("currency", currency);
            param.Add("country", GameUser.Instance.Locale);
            param.Add("usercoin", GameUser.Instance.Coin);
            param.Add("place", CGameManager.Instance.GameKind);

            param.Add("slotid", CGameManager.Instance.GameKind);
            
            return new CProtocol(API_STORE_PAYMENT_FACEBOOK_CHECK, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Sends a string payment id for the payment wheel, with no kind field.
        /// </summary>
        public static CProtocol Payment_DailySpin(string payid)
        {
            var param = new Hashtable();

            param.Add("proto", "payment_wheel");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("payid", payid);

            SetCommonParam(param);

            return new CProtocol(API_PAYMENT_DAILYSPIN_WHEEL, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Same shape as Payment_DailySpin, but for the lucky gift path.
        /// </summary>
        public static CProtocol Payment_GiftLucky(string payid)
        {
            var param = new Hashtable();
            
            param.Add("proto", "gift_lucky");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("payid", payid);
            
            SetCommonParam(param);
            
            return new CProtocol(API_PAYMENT_GIFT_LUCKY, HTTPMethods.Post, param);
        }

        /// <summary>
        /// VipInfo, VipGrade and VipClaim each send only proto, user id and the common parameters;
        /// they differ in endpoint path.
        /// </summary>
        public static CProtocol VipInfo()
        {
            var param = new Hashtable();

            param.Add("proto", "vip_info");
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_VIP_INFO, HTTPMethods.Post, param);
        }

        public static CProtocol VipGrade()
        {
            var param = new Hashtable();
            
            param.Add("proto", "vip_grade");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(API_VIP_GRADE, HTTPMethods.Post, param);
        }

        public static CProtocol VipClaim()
        {
            var param = new Hashtable();
            
            param.Add("proto", "vip_info");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(API_VIP_CLAIM, HTTPMethods.Post, param);   
        }

        /// <summary>
        /// With the defaults this is a "query" with payid "0" and buddy 0. Other kinds must supply
        /// their own values.
        /// </summary>
        public static CProtocol DailySpin(string kind = "query", string payid = "0", int buddy = 0)
        {
            var param = new Hashtable();

            param.Add("proto", "daily_bonus2");
            param.Add("kind", kind);
            param.Add("userid", GameUser.Instance.Id);
            param.Add("buddy", buddy);
            param.Add("payid", payid);

            SetCommonParam(param);

            return new CProtocol(API_BONUS_DAILYSPIN, HTTPMethods.Post, param);
        }

        /// <summary>
        /// DailyStamp and TimeBonus default to kind "query" and otherwise match in shape.
        /// </summary>
        public static CProtocol DailyStamp(string kind = "query")
        {
            var param = new Hashtable();

            param.Add("proto", "daily_stamp");
            param.Add("kind", kind);
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_BONUS_DAILYSTAMP, HTTPMethods.Post, param);
        }

        public static CProtocol TimeBonus(string kind = "query")
        {
            var param = new Hashtable();

            param.Add("proto", "time_bonus");
            param.Add("kind", kind);
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_BONUS_TIMEBONUS, HTTPMethods.Post, param);
        }

        /// <summary>
        /// The default kind here is "check", not "query" as in the other bonus builders.
        /// </summary>
        public static CProtocol RateUsBonus(string kind = "check")
        {
            var param = new Hashtable();

            param.Add("proto", "rate_us");
            param.Add("kind", kind);
            param.Add("userid", GameUser.Instance.Id);

            SetCommonParam(param);

            return new CProtocol(API_BONUS_RATEUS, HTTPMethods.Post, param);
        }

        /// <summary>
        /// The proto argument chooses both the "proto" field and the path. The users list is added
        /// only when it is not null.
        /// </summary>
        public static CProtocol GiftBonus(string proto, List<string> users = null)
        {
            var param = new Hashtable();

            param.Add("proto", proto);
            param.Add("userid", GameUser.Instance.Id);
            if(users != null)
                param.Add("users", users);

            string apiText = string.Empty;
            // Only gift_sent, gift_recv, gift_claim and gift_heart select a path. Any other proto
            // leaves apiText as string.Empty, and that is what reaches CProtocol.
            if (proto == "gift_sent")
            {
                apiText = API_BONUS_GIFT_SENT;
            }
            else if (proto == "gift_recv")
            {
                apiText = API_BONUS_GIFT_RECV;
            }
            else if (proto == "gift_claim")
            {
                apiText = API_BONUS_GIFT_CLAIM;
            }
            else if (proto == "gift_heart")
            {
                apiText = API_HEART_GIFT_CLAIM;
            }
            
            SetCommonParam(param);

            return new CProtocol(apiText, HTTPMethods.Post, param);
        }
        
        /// <summary>
        /// Works like GiftBonus, but only invite_list and invite_claim select a path. A null users
        /// list is accepted even though the parameter has no default.
        /// </summary>
        public static CProtocol InviteBonus(string proto, List<string> users)
        {
            var param = new Hashtable();
            
            param.Add("proto", proto);
            param.Add("userid", GameUser.Instance.Id);

            if(users != null)
                param.Add("users", users);
            
            string apiText = string.Empty;
            if (proto == "invite_list")
            {
                apiText = API_BONUS_INVITE_LIST;
            }
            else if (proto == "invite_claim")
            {
                apiText = API_BONUS_INVITE_CLAIM;
            }
            
            SetCommonParam(param);
            
            return new CProtocol(apiText, HTTPMethods.Post, param);
        }

        public static CProtocol FBGameUserInfo()
        {
            var param = new Hashtable();
            
            param.Add("proto", "buddy_info");
            param.Add("userid", GameUser.Instance.Id);

            // Collects the Id of each non-null Facebook friend. With no friends, an empty list is
            // still sent under "users".
            List<string> friends = new List<string>();

            var fbFriends = FacebookManager.Instance.Friends;
            for (int i = 0; i < fbFriends.Count; i++)
            {
                var friend = fbFriends[i];
                if (friend != null)
                {
                    friends.Add(friend.Id);
                }
            }
            
            param.Add("users", friends);
            
            SetCommonParam(param);
            
            return new CProtocol(API_FACEBOOK_GAMEUSER_INFO, HTTPMethods.Post, param);
        }
        
        public static CProtocol FiveClicker(string kind, string key, string bonus)
        {
            var param = new Hashtable();
            
            param.Add("proto", "clicker");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("reward_kind", kind);
            param.Add("reward_key", key);

            // bonus must not be null, because Length is read directly. An empty string leaves the
            // "bonus" key out.
            if (bonus.Length > 0)
            {
                param.Add("bonus", bonus);    
            }
            
            SetCommonParam(param);
            
            return new CProtocol(API_SHARE_FIVE_CLICKER, HTTPMethods.Post, param);
        }
        
        /// <summary>
        /// Posts a support message with the user name, game kind, OS string and fixed "unknown"
        /// browser. The date and body are stored as given.
        /// </summary>
        public static CProtocol TTLRequest(string talkdate, string talkbody)
        {
            var param = new Hashtable();
        
            param.Add("proto", "ttl_request");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("username", GameUser.Instance.Name);
            param.Add("location", CGameManager.Instance.GameKind);
            param.Add("talkdate", talkdate);
            param.Add("talkbody", talkbody);
            param.Add("browser", "unknown");
            param.Add("bversion", "1.3.4");
            param.Add("osversion", SystemInfo.operatingSystem);

            SetCommonParam(param);

            return new CProtocol(API_SUPPORT_TTL_REQUEST, HTTPMethods.Post, param);
        }
        
        public static CProtocol TTLReply()
        {
            var param = new Hashtable();
            
            param.Add("proto", "ttl_reply");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(API_SUPPORT_TTL_REPLY, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Carries the same content as TTLRequest under different keys ("help_date", "help_text",
        /// "agent"). It is posted to CGameManager.Instance.TTL_SUBMIT_URL through the
        /// three-argument constructor, with no explicit method.
        /// </summary>
        public static CProtocol HI_TTLRequest(string talkdate, string talkbody)
        {
            var param = new Hashtable();
            
            param.Add("proto", "ttl_request");
            param.Add("userid", GameUser.Instance.Id);

            // An empty name is replaced with "GUEST". GameUser.Instance.Name must not be null,
            // because Length is read directly.
            if (GameUser.Instance.Name.Length > 0)
            {
                param.Add("username", GameUser.Instance.Name);    
            }
            else
            {
                param.Add("username", "GUEST");
            }
            
            param.Add("location", CGameManager.Instance.GameKind);
            param.Add("help_date", talkdate);
            param.Add("help_text", talkbody);
            param.Add("agent", "unknown");
            param.Add("bversion", "1.3.4");
            param.Add("osversion", SystemInfo.operatingSystem);
            
            SetCommonParam(param);

            return new CProtocol(CGameManager.Instance.TTL_SUBMIT_URL, param, true);
        }
        
        /// <summary>
        /// The reply counterpart of HI_TTLRequest, sent to CGameManager.Instance.TTL_REPLY_URL in
        /// the same way.
        /// </summary>
        public static CProtocol HI_TTLReply()
        {
            var param = new Hashtable();
            
            param.Add("proto", "ttl_reply");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(CGameManager.Instance.TTL_REPLY_URL, param, true);
        }

        /// <summary>
        /// Sends proto "stub" with user id and the common parameters.
        /// </summary>
        public static CProtocol StubCheck()
        {
            var param = new Hashtable();
            
            param.Add("proto", "stub");
            param.Add("userid", GameUser.Instance.Id);
            
            SetCommonParam(param);
            
            return new CProtocol(API_STUB_CHECK, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Sends the current GameKind under "kind"; the common slotid still comes from Place.
        /// </summary>
        public static CProtocol GiveUP()
        {
            var param = new Hashtable();
            
            param.Add("proto", "giveup");
            param.Add("userid", GameUser.Instance.Id);
            param.Add("kind", CGameManager.Instance.GameKind);

            SetCommonParam(param);
            
            return new CProtocol(API_GIVEUP, HTTPMethods.Post, param);
        }

        /// <summary>
        /// Builds a reward claim only while GameUser reports a reward as enabled. In that case it
        /// marks the reward as requested first and then sends the link values and attribution
        /// fields.
        /// </summary>
        public static CProtocol Reward()
        {
            var param = new Hashtable();
            
            var user = GameUser.Instance;
            if (user.IsEnableReward())
            {
                // reward request 플래그 지정 
                user.SetRewadRequested();
            }
            else
            {
                // When no reward is enabled, null is returned, no flag changes and no request is
                // built, so callers must check for null before sending.
                return null;
            }
            
            // Missing link values fall back to empty strings, as in Login.
            string reward_cat = user.GetApplLinkValue("reward_cat", string.Empty);
            string reward_key = user.GetApplLinkValue("reward_key", string.Empty);

            param.Add("proto", "reward");
            param.Add("userid", GameUser.Instance.Id);
            
            param.Add("reward_cat", reward_cat);
            param.Add("reward_key", reward_key);
            
            param.Add("utm_source", user.UtmSource);
            param.Add("utm_medium", user.UtmMedium);
            param.Add("utm_content", user.UtmContent);

            SetCommonParam(param);

            return new CProtocol(API_REWARD, HTTPMethods.Post, param);
        }
    }
}
