/*
 * Collects the app's analytics calls behind one lazily created instance: each public method builds
 * the payload for one user or system event and hands it to the AWS, Facebook or AppsFlyer
 * managers, sometimes to more than one. Most methods fill a string-keyed dictionary, turn booleans
 * into 1 or 0 and float seconds into integer milliseconds, then send it under a fixed dashed event
 * name. AWS calls pass 0 as their numeric argument, except the free-coin and push events, which
 * pass a coin amount. Many UI actions also pass a place, room, three segment strings and an
 * optional Hashtable to the local SendLogEvent, so one tap produces both a named AWS event and a
 * segmented record. The only state kept between calls is the singleton itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo
{
	//=======================================================================
	//  Add Meta data for Analysis
	//=======================================================================
	public class AppLogEvent {
		/// <summary>
		/// The constructor is public, so instances can also be made outside Instance; only the
		/// Instance getter calls Init.
		/// </summary>
		public AppLogEvent()
		{
		}

		// static singleton
		public static AppLogEvent Instance
		{
			// Lazy creation: the first read makes the instance, stores it in the static field and
			// then runs Init on it, and every later read returns that same object.
			get	{
				if (_instance == null) {
					_instance = new AppLogEvent();
					_instance.Init();
				}

				return _instance;
			}
		}

		//=======================================================================
		//  Initial & DEBUG mode (on/off)
		//=======================================================================
		private	 const string LOG_TAG = "AppLogEvent";

		// 클래스 초기화
		private void Init() 
		{
		}


		// Debug Mode를 설정한다.
		public void SetDebugMode(bool enable)
		{
		}

		///////////////////////////////////////////////////////////////////////////
		//  SEND META EVENT
		///////////////////////////////////////////////////////////////////////////
		public void SendLogEvent(int place, int room, string sega, string segb, string segc, Hashtable addParam = null) {

		}

		/// <summary>
		/// The registration method is sent as the integer value of the device kind, and the value
		/// passed to Facebook is a fixed 1 per registration.
		/// </summary>
		public void FBCompletedRegistrationEvent(string userid) {
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams["fb_registration_method"] = (int)PlatformInfo.GetDeviceKind();
			FacebookManager.Instance.SendLogEvent("fb_mobile_complete_registration", 1, eventParams);
		}
				
		/// <summary>
		/// Goes to Facebook only, with the total price as the event value and Facebook's standard
		/// content keys in the parameters.
		/// </summary>
		public void FBInitiatedCheckoutEvent(string contentId, string contentType, int numItems, bool paymentInfoAvailable, string currency, float totalPrice, long totalCoin) {
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams["fb_content_id"] = contentId;
			eventParams["fb_content_type"] = contentType;
			eventParams["fb_num_items"] = numItems;
			// Facebook parameters carry the flag as an integer, so true is sent as 1 and false as
			// 0.
			eventParams["fb_payment_info_available"] = paymentInfoAvailable ? 1 : 0;
			eventParams["fb_currency"] = currency;
			FacebookManager.Instance.SendLogEvent("fb_mobile_initiated_checkout", totalPrice, eventParams);
		}
		
		/// <summary>
		/// One dictionary is built and the same object is passed to all three purchase calls, in
		/// the order AWS, Facebook, AppsFlyer, each with the same price and currency.
		/// </summary>
		public void PurchasedProductEvent(string contentId, string contentType, int numItems, bool paymentInfoAvailable, string currency, float totalPrice, long totalCoin, string tid) {
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams["fb_content_id"] = contentId;
			eventParams["fb_content_type"] = contentType;
			eventParams["fb_num_items"] = numItems;
			eventParams["fb_payment_info_available"] = paymentInfoAvailable ? 1 : 0;
			eventParams["fb_currency"] = currency;
			// The Facebook-style keys above are joined by store, coin, transaction and product
			// keys. The product key repeats contentId, so the same id appears under both
			// fb_content_id and productid.
			eventParams["store"] = (int)PlatformInfo.GetDeviceKind();
			eventParams["coin"] = totalCoin;
			eventParams["transactionid"] = tid;
			eventParams["productid"] = contentId;      
			AWSManager.Instance.SendLogPurchase (totalPrice, currency, eventParams);
			FacebookManager.Instance.SendLogPurchase (totalPrice, currency, eventParams);
			AppsFlyerManager.Instance.SendLogPurchase (totalPrice, currency, eventParams);
		}

		// 자주 사용하는 패턴을 별도로 구현한다.
		public void AppInitEvent()
		{
			// UTM values are read from GameUser properties here, while FreeCoinClickerEvent reads
			// the same keys through GetApplLinkValue with an empty-string default.
			GameUser user = GameUser.Instance;
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-init";

			eventParams["utm_source"] = user.UtmSource;
			eventParams["utm_medium"] = user.UtmMedium;
			eventParams["utm_content"] = user.UtmContent;

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void LoginEvent(float elap, bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-login";

			// Seconds are scaled to milliseconds before the cast: 1.7 is sent as 1700; 0.9 as 900.
			eventParams["elap"] = (int)(elap * 1000);
			// Success or failure is sent as 1 or 0 so the AWS side receives a number, not a
			// boolean.
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
	
		/// <summary>
		/// Sends an empty dictionary, not null, unlike the Action events further down that pass
		/// null for parameters.
		/// </summary>
		public void LoginGuestEvent()
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-login-guest";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		/// <summary>
		/// Same shape as the guest login: an empty parameter dictionary and only the event name
		/// differs.
		/// </summary>
		public void LoginFacebookEvent()
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-login-facebook";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
		
		public void LoadEvent(float elap, bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-load";

			// Same millisecond scaling as the login event: 2.4 seconds is sent as 2400.
			eventParams["elap"] = (int)(elap * 1000);
			// 1 when state is true, otherwise 0, as in the login event.
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void AppMetaEvent(float elap, bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-meta";

			// Seconds times 1000 before the cast, so fractions of a second are kept as milliseconds.
			eventParams["elap"] = (int)(elap * 1000);
			// State follows the same 1/0 encoding as the login and load events.
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void InfoEvent(float elap, bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "app-info";
			
			// Seconds times 1000 before the cast; a value under one second keeps its milliseconds.
			eventParams["elap"] = (int)(elap * 1000);
			// State follows the same 1/0 encoding as the login and load events.
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		/// <summary>
		/// Sends an empty dictionary; the GameUser reference adds nothing to the parameters.
		/// </summary>
		public void LobbyEvent()
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			GameUser user = GameUser.Instance;
			const string eventName = "app-lobby";

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
		
		public void ConnectLostEvent(float elap)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "conn-lost";
			
			// Seconds times 1000 before the cast, so a 0.5 second loss is sent as 500.
			eventParams["elap"] = (int)(elap * 1000);
			
			// Only the elapsed time is sent; unlike the login and load events there is no state
			// flag.
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
		
		public void ConnectProblemEvent(float elap)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "conn-problem";
			
			// Seconds times 1000 before the cast, fraction kept as milliseconds.
			eventParams["elap"] = (int)(elap * 1000);
			
			// Same payload as the connection-lost event, so the two are told apart only by their
			// event names.
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		/// <summary>
		/// Sends an empty dictionary under the network-change name.
		/// </summary>
		public void NetworkChangeEvent()
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			GameUser user = GameUser.Instance;
			const string eventName = "network-change";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void AppUpdateEvent(string oldVersion, string newVersion)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "update";
			
			// Both version strings are stored exactly as given, under ori_version and new_version.
			eventParams["ori_version"] = oldVersion;
			eventParams["new_version"] = newVersion;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
	
		public void CapacityLimitEvent(int slotid, string bundlename, ulong bytes, ulong storage, ulong avail, int slots)
		{
			// The whole build-and-send is wrapped so that any exception, whether from the
			// dictionary or from AWSManager, is discarded and never reaches the caller.
			try {
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				const string eventName = "capacity-limit";
				
				eventParams["slotid"] = slotid;
				eventParams["bundlename"] = bundlename;
				// The three size values stay ulong when boxed into the dictionary and are not
				// converted to int.
				eventParams["bytes"] = bytes;
				eventParams["storage"] = storage;
				eventParams["avail"] = avail;
				eventParams["slots"] = slots;
				
				AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
			} catch {
			}
		}
		
		public void RemoveSlotEvent(int slotid, ulong bytes, ulong storage, ulong avail, int slots, bool auto)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "remove-slot";
			
			eventParams["slotid"] = slotid;
			eventParams["bytes"] = bytes;
			eventParams["storage"] = storage;
			eventParams["avail"] = avail;
			eventParams["slots"] = slots;
			// The auto flag is sent under auto_removed as 1 or 0, next to the same size fields as
			// the capacity-limit event.
			eventParams["auto_removed"] = auto? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void ActionVipEvent()
		{
			const string eventName = "action-vip";

			// Passes null for parameters, so only the name and the 0 value are sent.
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionBuyCoinsEvent()
		{
			const string eventName = "action-buycoins";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// Hashtable.Add throws on a duplicate key, so each key is added once; the coin shop
			// "open" record is tagged with allin set to "N".
			Hashtable add_param = new Hashtable();	
			add_param.Add("allin", "N");
			SendLogEvent(0, 0, "popup", "coinshop", "open", add_param);
		}

		/// <summary>
		/// Sends no AWS event; only the segmented coin shop "close" record is sent.
		/// </summary>
		public void CloseBuyCoinsEvent()
		{
			Hashtable add_param = new Hashtable();	
			add_param.Add("allin", "N");
			SendLogEvent(0, 0, "popup", "coinshop", "close", add_param);		
		}

		public void ActionDailySpinPurchaseEvent()
		{
			// No Hashtable is passed, so addParam takes its default of null.
			SendLogEvent(0, 0, "popup", "strike_it_rich", "open");		
		}

		public void CloseDailySpinPurchaseEvent()
		{
			SendLogEvent(0, 0, "popup", "strike_it_rich", "close");		
		}

		public void ActionInboxEvent()
		{
			string eventName = "action-inbox";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// The AWS name and the segmented "gifts" popup record are sent one after the other for
			// the same tap.
			SendLogEvent(0, 0, "popup", "gifts", "open");
		}

		public void CloseGiftLayerEvent()
		{
			SendLogEvent(0, 0, "popup", "gifts", "close");
		}

		/// <summary>
		/// The same event name goes to both AWS and Facebook, each with 0 and null parameters.
		/// </summary>
		public void ActionSpinNowEvent()
		{
			string eventName = "action-spinnow";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			FacebookManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionTimebonusEvent()
		{
			string eventName = "action-timebonus";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}
		
		public void ActionToLobbyEvent()
		{
			const string eventName = "action-lobby";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		/// <summary>
		/// The share target is stored under the generic "name" key, and share becomes 1 or 0 under
		/// "state".
		/// </summary>
		public void ActionShareEvent(string target, bool share)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-share";
			
			eventParams["name"] = target;
			eventParams["state"] = share? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void ActionPushEvent(bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-push";
			
			// The name is the fixed string "push", which gives this event the same name/state
			// layout as the share event.
			eventParams["name"] = "push";
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}
		
		public void ActionFacebookEvent(string fbId, bool state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-facebook";
		
			// The Facebook id string is sent as given, with state as 1 or 0.
			eventParams["facebook_id"] = fbId;
			eventParams["state"] = state? 1:0;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		// 프리 코인 
		public void FreeCoinWelcomeEvent(long freecoin)
		{
			const string eventName = "freecoin-welcome";

			// The coin amount goes in the numeric argument that most other AWS events set to 0,
			// and no parameters are attached.
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinWelcomeBackEvent(long freecoin)
		{
			const string eventName = "freecoin-welcomeback";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinClickerEvent(long freecoin)
		{
			GameUser user = GameUser.Instance;
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "freecoin-clicker";
			
			// Each UTM value is looked up by key, with string.Empty as the fallback, so a missing
			// key is sent as an empty string rather than left out.
			eventParams["utm_source"] = user.GetApplLinkValue("utm_source", string.Empty);
			eventParams["utm_medium"] = user.GetApplLinkValue("utm_medium", string.Empty);
			eventParams["utm_content"] = user.GetApplLinkValue("utm_content", string.Empty);
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, eventParams);
		}
		
		public void FreeCoinGiftEvent(long freecoin, int count)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "freecoin-gift";
			
			// The count is stored under no_of_gifts; the invite event below uses the same key.
			eventParams["no_of_gifts"] = count;
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, eventParams);
		}
		
		public void FreeCoinInviteEvent(long freecoin, int count)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "freecoin-invite";
			
			// Same key as the gift event, so the invite count is told apart only by the event
			// name.
			eventParams["no_of_gifts"] = count;
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, eventParams);
		}
		
		public void FreeCoinLevelUpEvent(long freecoin)
		{
			const string eventName = "freecoin-levelup";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinRateUsEvent(long freecoin)
		{
			const string eventName = "freecoin-rateus";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinDailyBonusEvent(long freecoin)
		{
			const string eventName = "freecoin-dailybonus";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinTimeBonusEvent(long freecoin, int days)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "freecoin-timebonus";
			
			// The days argument is stored under the key "index".
			eventParams["index"] = days;
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, eventParams);
		}
		
		public void FreeCoinMergeEvent(long freecoin)
		{
			const string eventName = "freecoin-merge";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void FreeCoinStatusEvent(long freecoin)
		{
			const string eventName = "freecoin-statusup";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
				
		public void PushRemoteEvent(long freecoin)
		{
			const string eventName = "push-remote";
			
			// Push events use the same numeric slot as the free-coin events to carry a coin
			// amount.
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
		public void PushLocalEvent(long freecoin)
		{
			const string eventName = "push-local";
			
			AWSManager.Instance.SendLogEvent(eventName, freecoin, null);
		}
		
	 	public void PaymentInitiatedEvent(string productid, double price)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "payment-initiated";

			eventParams["productid"] = productid;
			// The price stays a double under "bucks", while the segmented record gets a formatted
			// string.
			eventParams["bucks"] = price;

			AWSManager.Instance.SendLogEvent(eventName, 0L, eventParams);

			Hashtable add_param = new Hashtable();	
			add_param.Add("allin", "N");
			add_param.Add("productid", productid);	
			// The "##.##" format rounds to at most two decimals and drops zeros it does not need:
			// 4.99 gives "4.99", 10.5 gives "10.5", 2.999 gives "3" and 0.99 gives ".99". The
			// decimal separator comes from the current culture.
			add_param.Add("price", price.ToString("##.##"));
			SendLogEvent(0, 0, "popup", "coinshop", "purchasing", add_param);
		}

		public void PaymentPurchasedEvent(string orderid, string productid, double price, long paycoin)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "payment-purchased";

			eventParams["productid"] = productid;
			eventParams["bucks"] = price;
			// The paid coin amount is stored as a long under "pay", next to the product id and
			// price.
			eventParams["pay"] = paycoin;

			AWSManager.Instance.SendLogEvent(eventName, 0L, eventParams);

			Hashtable add_param = new Hashtable();	
			add_param.Add("allin", "N");
			add_param.Add("productid", productid);	
			add_param.Add("price", price.ToString("##.##"));
			// Same coin shop tagging as the initiated event, but with the "purchased" action.
			SendLogEvent(0, 0, "popup", "coinshop", "purchased", add_param);
		}

		public void PaymentCancelledEvent(string productid, double price)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "payment-cancelled";
			
			eventParams["productid"] = productid;
			eventParams["bucks"] = price;
			
			AWSManager.Instance.SendLogEvent(eventName, 0L, eventParams);
			
			Hashtable add_param = new Hashtable();	
			add_param.Add("allin", "N");
			add_param.Add("productid", productid);	
			add_param.Add("price", price.ToString("##.##"));
			// Same coin shop tagging as the initiated event, but with the "cancelled" action.
			SendLogEvent(0, 0, "popup", "coinshop", "cancelled", add_param);
		}

		///////////////////////////////////////////////////////////////////////////	
		//  eslots - slots gameplay meta
		///////////////////////////////////////////////////////////////////////////
		public void SlotUnlockEvent(int slotKind)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-unlock";

			// The slot kind is stored under the key "slotid", as in every slot event below.
			eventParams["slotid"] = slotKind;

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void SlotLoadStartEvent(int slotKind, string bundlename, ulong bytes, ulong storage, ulong avail, int slots)
		{
			// As in the capacity-limit event, any exception while building or sending is
			// discarded.
			try {			
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				const string eventName = "slot-load-start";
				
				eventParams["slotid"] = slotKind;
				eventParams["bundlename"] = bundlename;
				eventParams["bytes"] = bytes;
				eventParams["storage"] = storage;
				eventParams["avail"] = avail;
				eventParams["slots"] = slots;
				
				AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
			} catch {
			}
		}
		
		public void SlotLoadEndEvent(int slotKind, string bundlename, ulong bytes, ulong storage, ulong avail, int slots, long elap, int status)
		{
			try {
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				const string eventName = "slot-load-end";
				
				eventParams["slotid"] = slotKind;
				eventParams["bundlename"] = bundlename;
				eventParams["bytes"] = bytes;
				eventParams["storage"] = storage;
				eventParams["avail"] = avail;
				eventParams["slots"] = slots;
				// elap is a long here and is stored as given, without the seconds-to-milliseconds
				// scaling applied to the float elap arguments elsewhere.
				eventParams["elap"] = elap;
				// The status integer is passed through unchanged.
				eventParams["status"] = status;
				
				AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
			} catch {
			}
		}
		
		public void SlotInitBetEvent(int slotKind, long initbet, float elap)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-initbet";

			eventParams["slotid"] = slotKind;
			eventParams["initbet"] = initbet;
			// Seconds times 1000 before the cast: 3.8 is sent as 3800.
			eventParams["elap"] = (int)(elap * 1000);
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
			// Facebook gets only the event name, with null parameters, so slotid, initbet and elap
			// reach AWS alone.
			FacebookManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void SlotEnterEvent(int slotKind, float elap)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-enter";

			eventParams["slotid"] = slotKind;
			// Seconds times 1000 before the cast, fraction kept as milliseconds.
			eventParams["elap"] = (int)(elap * 1000);

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
			// As with the initial bet, the slot id and elapsed time go only to AWS; Facebook
			// receives the name alone.
			FacebookManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void SlotPlayEvent(int slotKind, int chan, int lob, long bet, int line)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-play";

			// The five fields here (slot id, chan, lob, bet, line) are the same base set that the
			// miss-free, level-of-bet, spin and all-in events start with.
			eventParams["slotid"] = slotKind;
			eventParams["chan"] = chan;
			eventParams["lob"] = lob;
			eventParams["bet"] = bet;
			eventParams["line"] = line;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void SlotMissFreeGameEvent(int slotKind, int chan, int lob, long bet, int line, int freegame, int freespin, int freeindx)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-missfree";

			// Unlike the spin event, the free-game fields are always included here, even when they
			// are zero.
			eventParams["slotid"] = slotKind;
			eventParams["chan"] = chan;
			eventParams["lob"] = lob;
			eventParams["bet"] = bet;
			eventParams["line"] = line;
			eventParams["freegame"] = freegame;
			eventParams["freespin"] = freespin;
			eventParams["freeindx"] = freeindx;

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void SlotLevelOfBetEvent(int slotKind, int chan, int lob, long bet, int line, float elap)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-lob";
			
			// The base slot fields are followed by the elapsed time as milliseconds.
			eventParams["slotid"] = slotKind;
			eventParams["chan"] = chan;
			eventParams["lob"] = lob;
			eventParams["bet"] = bet;
			eventParams["line"] = line;
			// Seconds times 1000 before the cast, fraction kept as milliseconds.
			eventParams["elap"] = (int)(elap * 1000);
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void ActionSlotMaxBet()
		{
			string eventName = "action-slot-maxbet";

			// Name-only AWS event with null parameters, as for the auto-spin action below.
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionSlotAuto()
		{
			string eventName = "action-slot-auto";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void SlotSpinEvent(int slotKind, int chan, int lob, long bet, int line, bool auto, ulong pay, float elap, int freegame, int freespin, int freeindx)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-spin";

			eventParams["slotid"] = slotKind;
			eventParams["chan"] = chan;
			eventParams["lob"] = lob;
			eventParams["bet"] = bet;
			eventParams["line"] = line;
			// The auto flag is 1 for an automatic spin and 0 otherwise; pay stays a ulong.
			eventParams["auto"] = auto? 1:0;
			eventParams["pay"] = pay;
			// Seconds times 1000 before the cast, fraction kept as milliseconds.
			eventParams["elap"] = (int)(elap * 1000);
			
			// The free-game keys are added only when freegame is positive. With freegame 0, the
			// payload has no freegame, freespin or freeindx keys; with freegame 3, all three are
			// present, whatever freespin and freeindx hold.
			if (freegame > 0) {
				eventParams["freegame"] = freegame;
				eventParams["freespin"] = freespin;
				eventParams["freeindx"] = freeindx;
			}
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void SlotAllInEvent(int slotKind, int chan, int lob, long bet, int line, bool auto)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "slot-allin";

			// Same base fields and auto flag as the spin event, but without pay, elapsed time or
			// free-game data.
			eventParams["slotid"] = slotKind;
			eventParams["chan"] = chan;
			eventParams["lob"] = lob;
			eventParams["bet"] = bet;
			eventParams["line"] = line;
			eventParams["auto"] = auto? 1:0;

			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);
		}

		public void ActionLevel()
		{
			string eventName = "action-level";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionInboxInbox()
		{
			string eventName = "action-inbox-inbox";
			
			// Each inbox action pairs an AWS name with a popup record: the plain tab actions use
			// "open", the item actions below use "claim", and collect-all uses "claimall".
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "inbox", "open");
		}

		public void ActionInboxCollect()
		{
			string eventName = "action-inbox-collect";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "collect_gifts", "open");
		}

		public void ActionInboxSend()
		{
			string eventName = "action-inbox-send";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "send_gifts", "open");
		}
		
		public void ActionInboxInvite()
		{
			string eventName = "action-inbox-invite";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "invite_friends", "open");
		}
		
		public void ActionInboxInboxOpen()
		{
			string eventName = "action-inbox-inbox-open";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// Opening an inbox item is recorded under the "inbox" popup with the "claim" action.
			SendLogEvent(0, 0, "popup", "inbox", "claim");
		}
		
		public void ActionInboxCollectOpen()
		{
			string eventName = "action-inbox-collect-open";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "collect_gifts", "claim");
		}

		public void ActionInboxCollectOpenAll()
		{
			string eventName = "action-inbox-collect-openall";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// Claiming all gifts uses the "claimall" action, which sets it apart from the single
			// "claim" above.
			SendLogEvent(0, 0, "popup", "collect_gifts", "claimall");
		}

		public void ActionInboxSendSend()
		{
			string eventName = "action-inbox-send-send";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "send_gifts", "claim");
		}

		public void ActionInboxInviteInvite()
		{
			string eventName = "action-inbox-invite-invite";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "popup", "invite_friends", "claim");
		}

		public void ActionSettings()
		{
			string eventName = "action-settings";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// Settings records use "setting" as the first segment, where the popup records use
			// "popup".
			SendLogEvent(0, 0, "setting", "window", "open");
		}

		public void ActionSettingsHelp()
		{
			string eventName = "action-settings-help";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			SendLogEvent(0, 0, "setting", "need_help", "clicked");
		}

		public void ActionSettingsHelpSend()
		{
			string eventName = "action-settings-help-send";

			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// The sent help request is recorded as a popup, even though it follows the settings
			// click above.
			SendLogEvent(0, 0, "popup", "need_help", "sent");
		}

		public void ActionSettingsPush(int state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-settings-push";
			
			// The raw state integer goes to AWS as given, before the on/off mapping below.
			eventParams["state"] =  state;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);

			// Only a state of exactly 1 counts as on. 0 and any other value, such as 2 or -1, are
			// recorded as "turn_off", while AWS still receives the original number.
			if (state == 1) {
				SendLogEvent(0, 0, "setting", "push_notification", "turn_on");
			} else {
				SendLogEvent(0, 0, "setting", "push_notification", "turn_off");
			}
		}

		public void ActionSettingsEffects(int state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-settings-effect";

			eventParams["state"] =  state;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);

			// Same mapping as the push setting: 1 becomes "turn_on" and every other value becomes
			// "turn_off".
			if (state == 1) {
				SendLogEvent(0, 0, "setting", "sound_effects", "turn_on");
			} else {
				SendLogEvent(0, 0, "setting", "sound_effects", "turn_off");
			}
		}

		public void ActionSettingsBGM(int state)
		{
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			const string eventName = "action-settings-bgm";

			eventParams["state"] =  state;
			
			AWSManager.Instance.SendLogEvent(eventName, 0, eventParams);

			// Same mapping as the push setting: 1 becomes "turn_on" and every other value becomes
			// "turn_off".
			if (state == 1) {
				SendLogEvent(0, 0, "setting", "background_music", "turn_on");
			} else {
				SendLogEvent(0, 0, "setting", "background_music", "turn_off");
			}
		}

		public void ActionSettingAppPage()
		{
			const string eventName = "action-settings-apppage";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);

			// App page clicks send both the AWS name and a "clicked" setting record.
			SendLogEvent(0, 0, "setting", "app_page", "clicked");
		}

		public void ActionSettingsTerms()
		{
			const string eventName = "action-settings-terms";
			
			// The terms and privacy actions send only the AWS name, with no segmented record.
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionSettingsPrivacy()
		{
			const string eventName = "action-settings-privacy";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		public void ActionStrikeItRich()
		{
			const string eventName = "action-strike-it-rice";
			
			AWSManager.Instance.SendLogEvent(eventName, 0, null);
		}

		// log event singleton
		private static AppLogEvent _instance = null;
	}
}
