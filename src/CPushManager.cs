/*
 * Wraps OneSignal push notifications as a singleton that persists across scene loads. Creating the
 * instance registers the device, stores the player id and push token once OneSignal reports them,
 * and clears displayed notifications. Received and opened notifications that carry extra data both
 * copy reward_cat and reward_key into the user's app link. If the player is logged in with an id
 * and a reward is allowed, they also request the reward from the server. A successful request
 * stores the bonus, enables the reward popup and reloads the inbox. A one-off notification to this
 * device can also be scheduled after a delay in seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using OneSignalPush.MiniJSON;

namespace SytaTo
{
	public class CPushManager : MonoBehaviour
	{
		public static CPushManager _instance;

		public const string GOOGLEPLAY_SERVICE_ID = "YOUR_GOOGLEPLAY_SENDER_ID";
		public const string GOOGLEPLAY_SERVICE_KEY = "YOUR_GOOGLEPLAY_SERVICE_KEY";

		public const string ONESIGNAL_KEY = "YOUR_ONESIGNAL_APP_ID";

		private string _userId;
		private string _pushId;

		private bool _enabled;

		/// <summary>
		/// Returns an instance found in the scene without calling init. Only when none exists does
		/// it create one, keep it across scene loads and register the device.
		/// </summary>
		public static CPushManager Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}

				_instance = FindObjectOfType(typeof(CPushManager)) as CPushManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("CPushManager");
					_instance = go.AddComponent(typeof(CPushManager)) as CPushManager;
					_instance.init();
				}
				return _instance;
			}
		}

		public string PushId
		{
			get{ return _pushId; }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		void init()
		{
			DontDestroyOnLoad(this);

			RegisterPushDevice();
		}

		/// <summary>
		/// nextTime is a delay in seconds: 3600 sends the notification one hour after the call. It
		/// targets the player id held in _userId at that moment, which stays null until
		/// IdsAvailable has reported.
		/// </summary>
		public void CreateScheduledNotifications(string msg, long nextTime)
		{ 

			var notification = new Dictionary<string, object>();

			notification["contents"] = new Dictionary<string, string>() { 
				{ "en", msg }
			};
			

			notification["limit"] = 1;

			// You can add another userId or pushId to this list 
			notification["include_player_ids"] = new List<string>() { _userId };

			// The send time is converted to UTC and written with the .NET "U" full date/time
			// pattern.
			notification["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(nextTime).ToString("U");

			OneSignal.PostNotification(notification,
				delegate(Dictionary<string, object> responseSuccess) {
					Debug.Log("Notification posted successful! \n" + Json.Serialize(responseSuccess));
				},
				delegate(Dictionary<string, object> responseFailure) {
					Debug.Log("Notification failed to post:\n" + Json.Serialize(responseFailure));
				});
		}


		public void RegisterPushDevice()
		{		
			var should_prompt_for_notifications = false;
			// The received and opened handlers are attached before EndInit. While the app is in
			// focus, incoming notifications are still displayed as notifications.
			OneSignal.StartInit(ONESIGNAL_KEY, null).HandleNotificationReceived(HandleNotificationReceived).HandleNotificationOpened(HandleNotificationOpened).InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification).Settings(new Dictionary<string, bool>() {{"notifications_when_active", should_prompt_for_notifications}}).EndInit();

			// This callback runs later, so _userId and _pushId stay null until OneSignal reports
			// them.
			OneSignal.IdsAvailable((userId, pushToken) => {
				_userId = userId;
				_pushId = pushToken;
			});
			
			// The clear ALL notification method
			OneSignal.ClearOneSignalNotifications();
		}
		
		static void HandleNotificationReceived(OSNotification notification)
		{
			OSNotificationPayload payload = notification.payload;

			string message = payload.body;
			Dictionary<string, object> data = payload.additionalData;

			// Notifications without additional data are ignored completely.
			if(data == null)
			{
				return;
			}


			// The data is serialized and reparsed with LitJson so JsonWrapper can read the two
			// reward fields.
			string jsonString = Json.Serialize(data);

			Dictionary<string, string> applink = new Dictionary<string, string>();

			LitJson.JsonData json = JsonWrapper.ToJsonData(jsonString);
			applink.Add("reward_cat", JsonWrapper.GetString(json, "reward_cat"));
			applink.Add("reward_key", JsonWrapper.GetString(json, "reward_key"));

			GameUser user = GameUser.Instance;
			user.SetAppLink(applink);

			CLoginManager login = CLoginManager.Instance;
			// The app link is stored whatever the login state. The reward request is made only
			// after a successful login, with a non-empty user id and IsEnableReward allowing it.
			if(login.State == CLoginManager.LoginState.login_success)
			{
				if(!string.IsNullOrEmpty(user.Id))
				{
					if( user.IsEnableReward() )
					{
						CProtocol prot = CWebProtocol.Reward();
						if(prot != null)
						{
							prot.Call(OnSuccessReward, OnErrorReward, false);
						}
					}
				}
			}
		}


		/// <summary>
		/// A null or non-object response is logged and dropped. Otherwise the app link reward is
		/// cleared, the bonus stored and the popup flagged before the inbox game info is requested.
		/// </summary>
		public static void OnSuccessReward(LitJson.JsonData json)
		{
			if(json == null || !json.IsObject)
			{
				Logger.Log("Push::OnSuccessReward", "Json is empty");
				return;
			}

			string state = JsonWrapper.GetString(json, "state");
			long bonus = JsonWrapper.GetLong(json, "reward_bonus");

			GameUser user = GameUser.Instance;
			user.ClearAppLinkReward();

			user.RewardBonus = bonus;
			user.RewardPopupEnable = true;

			CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserInbox);			
		}

		/// <summary>
		/// On failure only the requested flag is cleared. Unlike the success path, this does not
		/// clear the app link reward.
		/// </summary>
		public static void OnErrorReward(string error)
		{
			GameUser user = GameUser.Instance;
			user.ClearRewardRequested();
		}

		/// <summary>
		/// Same reward flow as HandleNotificationReceived, triggered when the player opens a
		/// notification.
		/// </summary>
		public static void HandleNotificationOpened(OSNotificationOpenedResult result)
		{
			OSNotificationPayload payload = result.notification.payload;
			
			string message = payload.body;
			string actionID = result.action.actionID;
			Dictionary<string, object> data = payload.additionalData;

			if(data == null)
			{
				return;
			}


			string jsonString = Json.Serialize(data);

			Dictionary<string, string> applink = new Dictionary<string, string>();

			LitJson.JsonData json = JsonWrapper.ToJsonData(jsonString);
			applink.Add("reward_cat", JsonWrapper.GetString(json, "reward_cat"));
			applink.Add("reward_key", JsonWrapper.GetString(json, "reward_key"));

			GameUser user = GameUser.Instance;
			user.SetAppLink(applink);

			CLoginManager login = CLoginManager.Instance;
			if(login.State == CLoginManager.LoginState.login_success)
			{
				if(!string.IsNullOrEmpty(user.Id))
				{
					if( user.IsEnableReward() )
					{
						CProtocol prot = CWebProtocol.Reward();
						if(prot != null)
						{
							prot.Call(OnSuccessReward, OnErrorReward, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Always records the id in _pushId. It is saved to Settings, with push enabled, only when
		/// no push id was saved before, so an existing saved id is never overwritten here.
		/// </summary>
		protected void SendRegistrationId(string providerName, string registrationId)
		{
			_pushId = registrationId;

			
			string savePushId = Settings.Instance.GetPushId();
			if (savePushId == null || savePushId == string.Empty)
			{
				Settings.Instance.SetPushId(registrationId);
				Settings.Instance.SetPushEnable(1);
			}
		}
	}
}
