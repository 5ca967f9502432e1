/*
 * Runs the client login sequence and stores its outcome in shared singletons. Login first fetches
 * configuration through the init stub; OnConfigureCallback copies the URLs and app id into
 * CGameManager, then picks the guest path or the Facebook path (init, login if needed, read the
 * user id). Both paths end in LoginGameServer, whose reply is parsed into LoginAuth by
 * SuccessServerCallback, which sets session keys, saved ids, sale and update flags. Progress is
 * tracked in _state, and the one pending OnAuthorized callback is fired once through
 * CallLoginCallback and then cleared.
 */
using System;
using LitJson;
using SYTATO.Protocol;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SytaTo
{
	public class LoginAuth
	{
		public string sesskey;
		public string datakey;
		public string proto;

		public string userid;
		public string is_valid;
		public int ts;
		public int lastlogin;
		public int nru;

		public ulong xp;
		public int level;
		public int loginxp;
		public ulong needxp;
		public ulong nextxp;

		public ulong coin;

		public long nextreward;
		public long welcomebackbonus;
		public int welcomebackdays;
		public int welcomebackhours;

		public string appversion;
		public string updateforce;
		public int updatestoreid;

		public string opentoall;
		public string state;

		public int keepslots;

		public long rewardbonus;

		public int paymentstart;

		public string salecategory;
		public long salefrom;
		public long saleto;
		public string saletitle;
		public string saleimgurl;

		public int vcache;

		/// <summary>
		/// Copies the server login reply into the fields. level_info is optional; when it is
		/// missing, the xp and level fields keep their earlier values. next_xp and next_reward
		/// arrive as strings and go through Parse, so a non-numeric value throws and stops the copy
		/// partway through.
		/// </summary>
		public void SetJsonData(JsonData json)
		{
			this.sesskey = JsonWrapper.GetString(json, "sesskey");
			this.datakey = JsonWrapper.GetString(json, "datakey");
			this.proto = (string)JsonWrapper.GetString(json, "proto");
			this.userid = JsonWrapper.GetString(json, "userid");
			this.is_valid = JsonWrapper.GetString(json, "is_valid");
			this.ts = JsonWrapper.GetInt(json, "ts");
			JsonData obj = JsonWrapper.GetObject(json, "level_info");
			if (obj != null)
			{
				this.xp = JsonWrapper.GetULong(obj, "xp");
				this.level = JsonWrapper.GetInt(obj, "level");
				this.loginxp = JsonWrapper.GetInt(obj, "loginxp");
				this.nextxp = ulong.Parse(JsonWrapper.GetString(obj, "next_xp"));
				this.nextreward = long.Parse(JsonWrapper.GetString(obj, "next_reward"));
			}
			this.coin = JsonWrapper.GetULong(json, "coin");
			this.welcomebackbonus = JsonWrapper.GetLong(json, "welcomeback_bonus");
			this.welcomebackdays = JsonWrapper.GetInt(json, "welcomeback_days");
			this.welcomebackhours = JsonWrapper.GetInt(json, "welcomeback_hours");
			this.updateforce = JsonWrapper.GetString(json, "updateforce");
			this.updatestoreid = JsonWrapper.GetInt(json, "updatestoreid");
			this.appversion = JsonWrapper.GetString(json, "appversion");
			this.opentoall = JsonWrapper.GetString(json, "opentoall");
			this.state = JsonWrapper.GetString(json, "state");
			this.keepslots = JsonWrapper.GetInt(json, "keepslots");
			this.lastlogin = JsonWrapper.GetInt(json, "last_login");
			this.nru = JsonWrapper.GetInt(json, "nru");
			this.rewardbonus = JsonWrapper.GetLong(json, "reward_bonus");
			this.paymentstart = JsonWrapper.GetInt(json, "payment_start");
			this.salecategory = JsonWrapper.GetString(json, "sale_category");
			this.salefrom = JsonWrapper.GetLong(json, "sale_from");
			this.saleto = JsonWrapper.GetLong(json, "sale_to");
			this.saletitle = JsonWrapper.GetString(json, "sale_title");
			this.saleimgurl = JsonWrapper.GetString(json, "sale_img_url");
			this.vcache = JsonWrapper.GetInt(json, "vcache");
		}
	}

	public class CLoginManager
	{
		private const string LOG_TAG = "LoginManager";

		/// <summary>
		/// Values follow from the explicit ones: maintenance is -2, logout -1, disconnect 0,
		/// req_game_server_auth 2, req_game_server_usercore 3, login_failed 8, login_duplicate_user
		/// 9 and login_facebook_error 10. SuccessServerCallback stores the int form in
		/// GameUser.State.
		/// </summary>
		public enum LoginState
		{
			appupdate = -3,
			maintenance,
			logout,
			disconnect,
			req_game_server_init = 1,
			req_game_server_auth,
			req_game_server_usercore,
			req_game_server_logined = 4,
			login_success = 7,
			login_failed,
			login_duplicate_user,
			login_facebook_error
		}

		public delegate void LoadingCallback(bool rv);

		public delegate void OnAuthorized(bool authoirized);

		private static CLoginManager _instance = null;

		/// <summary>
		/// Called with true by the default authorization handler once a login succeeds; it is kept
		/// across Logout because Init does not reset it.
		/// </summary>
		private CLoginManager.LoadingCallback _fbLoginCallback = null;

		private CLoginManager.LoginState _state;

		private bool _isLogin;

		private LoginAuth _auth = new LoginAuth();

		// Authorized Callback
		private CLoginManager.OnAuthorized _loginCallback = null;

		bool _isFacebook = false;

		/// <summary>
		/// Stops LoginFBUser from starting a second server login when Facebook reports success more
		/// than once in one attempt.
		/// </summary>
		bool _hasFBUserId;

		float _startTime;
		float _endTime;

		private CLoginManager()
		{
			this.Init();
		}

		/// <summary>
		/// The first access creates the instance, and the constructor runs Init, so it also clears
		/// GameUser and initializes FacebookManager.
		/// </summary>
		public static CLoginManager Instance
		{
			get
			{
				if (CLoginManager._instance == null)
				{
					CLoginManager._instance = new CLoginManager();
				}
				return CLoginManager._instance;
			}
		}

		public void SetFBLoginCallback(CLoginManager.LoadingCallback callback)
		{
			this._fbLoginCallback = callback;
		}

		public LoginAuth UserAuth
		{
			get
			{
				return this._auth;
			}
		}

		public bool IsLogin
		{
			get
			{
				return this._isLogin;
			}
		}

		public CLoginManager.LoginState State
		{
			get
			{
				return this._state;
			}
		}

		/// <summary>
		/// Brings the manager back to the state before any login. Logout depends on this for the
		/// reset of _state and _isLogin.
		/// </summary>
		public void Init()
		{
			this._state = CLoginManager.LoginState.req_game_server_init;
			this._isLogin = false;
			GameUser.Instance.Clear();
			FacebookManager.Instance.Init(null);
		}

		/// <summary>
		/// Default handler used when Login gets no callback. A failed login calls Logout, which
		/// sends the player back to the login scene.
		/// </summary>
		private void onFBAuthorizedComplete(bool authorized)
		{
			CTopScene.Instance.ShowWaitSpinner(false);
			if (authorized)
			{
				if (this._fbLoginCallback != null)
				{
					this._fbLoginCallback(true);
				}
			}
			else
			{
				Instance.Logout();
			}
		}

		/// <summary>
		/// Returns true at once. The real result arrives later through the callback once the config
		/// request and login requests finish.
		/// </summary>
		public bool Login(bool facebook, CLoginManager.OnAuthorized callback = null)
		{
			this._loginCallback = callback;
			if (this._loginCallback == null)
			{
				this._loginCallback = new CLoginManager.OnAuthorized(this.onFBAuthorizedComplete);
			}
			_isFacebook = facebook;
			// Configuration must be loaded before either login path, because the game URLs are set
			// from its reply.
			CWebProtocol.InitStub().Call(this.OnConfigureCallback, this.ErrorServerCallback, false);
			return true;
		}

        void OnConfigureCallback(JsonData json)
        {
            CGameManager game = CGameManager.Instance;
			game.Configure.SetJsonData(json);
			game.APP_URL = game.Configure.appbase;
			game.CDN_URL = game.Configure.cdnbase;
			game.APP_ID = game.Configure.appid;
			game.TTL_SUBMIT_URL = game.Configure.submit;
			game.TTL_REPLY_URL = game.Configure.reply;

			if (_isFacebook)
				LoginFacebook();
			else
				LoginGuest();
		}

        void CallLoginCallback(bool success)
        {
            // Firing then nulling makes each attempt report exactly one result even if several
            // failure paths run.
            if (this._loginCallback != null)
            {
                this._loginCallback(success);
                this._loginCallback = null;
            }
        }

        void LoginFacebook()
        {
            Settings.Instance.SetFacebookUser(1);
            GameUser.Instance.Guest = false;
            _hasFBUserId = false;
            // The rest of the Facebook path continues in OnFBInitCallback.
            FacebookManager.Instance.Init(new FacebookCallback(OnFBInitCallback));
        }

		void LoginGuest()
        {
            Settings.Instance.SetFacebookUser(0);
            GameUser.Instance.Guest = true;
            // Guests skip Facebook completely and go straight to the game server.
            LoginGameServer();
		}

		/// <summary>
		/// Tears down the Facebook session, all cached game and user state and the saved session,
		/// then reloads the login scene. The saved user id is reset to "0" and the last-login time
		/// to 0.
		/// </summary>
		public void Logout()
		{
			if (FacebookManager.Instance.IsLoggedIn())
			{
				FacebookManager.Instance.Logout();
			}
			this.Init();
			CGameManager.Instance.ClearAll();
			FacebookManager.Instance.ClearAll();
			CProtocol.ClearSessId();
			Settings.Instance.SetUserId("0");
			Settings.Instance.SetLastLogin(0);
			CSceneManager.Instance.ReplaceLoginScene();
		}

        void LoginFBUser()
        {
            if (_hasFBUserId)
                return;

            GameUser user = GameUser.Instance;
            string userId = FacebookManager.Instance.GetUserId();
            // An empty id starts no server login here, and _hasFBUserId stays false so a later
            // call can try again.
            if (userId.Length > 0)
            {
                user.Id = userId;
                _hasFBUserId = true;

				LoginGameServer();
            }
        }

        void OnFBInitCallback(bool rv, string json)
        {
            if (rv)
            {
                // An already logged-in session skips the login dialog and goes through the same
                // success handling.
                if (FacebookManager.Instance.IsLoggedIn())
                {
                    OnFBLoginCallback(true, json);
                }
                else
                {
                    FacebookManager.Instance.Login(new FacebookCallback(OnFBLoginCallback));
                }
            }
            else
            {
                CallLoginCallback(false);
            }
        }

        void OnFBLoginCallback(bool rv, string json)
        {
            if (rv)
            {
                LoginFBUser();

                // The profile request only reports failure; the login result itself comes from the
                // server login started in LoginFBUser.
                FacebookManager.Instance.MeInfo(new FacebookCallback(OnFBMeCallback));

                //AppEvent
                AppLogEvent.Instance.FBCompletedRegistrationEvent(FacebookManager.Instance.GetUserId());
            }
            else
            {
                this._state = CLoginManager.LoginState.login_facebook_error;
                CallLoginCallback(false);
            }
        }

        void OnFBMeCallback(bool rv, string json)
        {
            if (!rv)
            {
                CallLoginCallback(false);
            }
        }

		public void LoginGameServer()
		{
			// A session already in the logined state reports success without sending a new
			// request.
			if (this._state == CLoginManager.LoginState.req_game_server_logined)
			{
				CallLoginCallback(true);
				return;
			}
			// Start time for the login duration that is sent with the login event.
			_startTime = Time.realtimeSinceStartup;
			this._state = CLoginManager.LoginState.req_game_server_auth;
			CWebProtocol.Login().Call(SuccessServerCallback, ErrorServerCallback, false);
		}

		void SuccessServerCallback(JsonData data)
		{
			_auth.SetJsonData(data);
			// Maintenance is checked first, so a maintenance reply fails even when is_valid is
			// "ok".
			if (_auth.state == "maintenance")
			{
				_state = LoginState.maintenance;
				_isLogin = false;
				CallLoginCallback(false);
				return;
			}

			if (_auth.is_valid == "ok")
			{
				_state = LoginState.login_success;
				GameUser user = GameUser.Instance;
				//必ずログインした本人になる
				if (user.IsGuest())
				{
					string userId = _auth.userid;
					if (user.Id != userId)
					{
						user.Id = userId;
					}
				}
				else
				{
					if (user.Id.Length <= 0)
						user.Id = _auth.userid;
				}
				user.State = (int)_state;

				CGameManager.Instance.SessionKey = _auth.sesskey;
				CGameManager.Instance.DataKey = _auth.datakey;
				CGameManager.Instance.KeepSlotsCount = _auth.keepslots;
				CGameManager.Instance.AssetBundleVersion = _auth.vcache;

				// Guest and Facebook ids are saved under separate settings, so switching modes
				// does not overwrite the other id.
				if (user.IsGuest())
				{
					Settings.Instance.SetGuestId(_auth.userid);
				}
				else
				{
					Settings.Instance.SetUserId(_auth.userid);
				}
				Settings.Instance.SetLastLogin((int)TimeUtil.GetTimeStamp());

				user.ClearAppLinkReward();

				GameUser.Instance.SupportVersion = _auth.appversion;
				GameUser.Instance.UpdateStoreId = _auth.updatestoreid;


				GameUser.Instance.RewardBonus = _auth.rewardbonus;
				// Only a positive bonus turns the popup on. A zero value leaves RewardPopupEnable
				// as it was.
				if (_auth.rewardbonus > 0)
				{
					GameUser.Instance.RewardPopupEnable = true;
				}

				GameUser.Instance.IsNRU = _auth.nru;
				GameUser.Instance.IsFirstPurchase = false;
				if (_auth.paymentstart == 1)
				{
					GameUser.Instance.IsFirstPurchase = true;
				}

				GameUser.Instance.IsSale = false;
				// Sale data is applied only for the "2x" category. The image URL is unescaped and,
				// when not empty, loaded ahead of time.
				if (_auth.salecategory == "2x")
				{
					GameUser.Instance.IsSale = true;
					GameUser.Instance.SaleStart = _auth.salefrom;
					GameUser.Instance.SaleEnd = _auth.saleto;
					GameUser.Instance.SaleTitle = _auth.saletitle;
					GameUser.Instance.SaleImgUrl = WWW.UnEscapeURL(_auth.saleimgurl);
					if (GameUser.Instance.SaleImgUrl.Length > 0)
					{
						CImageManager.Instance.LoadNormalImage(GameUser.Instance.SaleImgUrl, null, null);
					}
				}

				//バージョンチェック
				int platform = (int)PlatformInfo.GetDeviceKind();
				// A forced update applies only to the matching store. For example, updateforce
				// "yes" with updatestoreid 2 blocks login only when GetDeviceKind also gives 2,
				// and then the callback gets false.
				if ((_auth.updateforce == "yes") && (_auth.updatestoreid == platform))
				{
					_state = LoginState.appupdate;
					GameUser.Instance.UpdateVersionForce = true;
					CallLoginCallback(false);
				}
				else
				{
					_state = LoginState.login_success;
					_isLogin = true;
					CallLoginCallback(true);
				}

				// Measured and logged with true on every valid reply, including the forced-update
				// case.
				_endTime = Time.realtimeSinceStartup - _startTime;

				//AppEvent
				AppLogEvent.Instance.LoginEvent(_endTime, true);
			}
			else
			{
				_state = CLoginManager.LoginState.login_failed;
				_isLogin = false;
				CallLoginCallback(false);
			}
		}

		/// <summary>
		/// Used for both the config and the login request. Only an error text containing
		/// "maintenance" changes _state; any other error leaves it as it was.
		/// </summary>
		void ErrorServerCallback(string obj)
		{
			if (!string.IsNullOrEmpty(obj) && obj.Contains("maintenance"))
			{
				_state = CLoginManager.LoginState.maintenance;
				_isLogin = false;
			}
			CallLoginCallback(false);
		}
        
    }
}
