/*
 * Wraps the Facebook Unity SDK in a lazily created singleton that initializes the SDK, logs in,
 * requests permissions, and reads the player's profile, friends, invitable friends and app
 * requests. It also sends gifts and invites, shares posts, starts canvas payments and logs app
 * events. Most asynchronous reads store the caller's FacebookCallback in a per-operation field,
 * call the SDK, parse the LitJson response into cached fields inside a private handler, then fire
 * the stored callback once and null it. Paged reads follow each response's paging.next link
 * through the same handler and report back only after the last page. Profile and friend results
 * are copied into GameUser, and ClearProfile resets the cached state on init, logout and every
 * profile fetch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Facebook;
using Facebook.Unity;
using LitJson;

namespace SytaTo {
	public class FacebookManager {

		const string LOG_TAG = "FacebookManager";

		// facebook urls
		public const string FACEBOOK_APPS_URL = "https://apps.facebook.com/";
		public const string FACEBOOK_GRAPH_URL = "https://graph.facebook.com";
		public const string FACEBOOK_WEB_URL = "https://slots.example/";
		/// <summary>
		/// Format string whose {0} takes a user id and yields a 100 by 100 profile picture address;
		/// GetPictureURL fills it.
		/// </summary>
		public const string FACEBOOK_PICTURE_URL = "https://graph.facebook.com/{0}/picture?width=100&height=100";
		public const string FACEBOOK_FEED_LINK_URL = "https://slots.example/slots/facebook/feed.php";
		public const string FACEBOOK_APPLICATION_URL = "https://apps.facebook.com/slotsapp";

		// permission flag
		public const string PERMISSION_USER_LIKES = "user_likes";
		public const string PERMISSION_USER_FRIENDS = "user_friends";
		public const string PERMISSION_PUBLISH_ACTIONS = "publish_actions";
		public const string PERMISSION_EMAIL = "email";
		public const string PERMISSION_PROFILE = "public_profile";
		/// <summary>
		/// Cap used by GetInvitableFriendCount: with 120 cached invitable friends it reports 50. It
		/// is also the field initializer of _inviteLimit until ClearProfile zeroes that field.
		/// </summary>
		public const int DEFAULT_REQUEST_MAX = 50;
		/// <summary>
		/// Paging of invitable friends stops once the cache holds at least this many entries.
		/// InviteLimit also reports this value while _inviteLimit is 0.
		/// </summary>
		const int DEFAULT_INVITE_LIMIT = 150;

		// request type
		const string SEND_GIFT = "GIFT";
		/// <summary>
		/// Passed with SEND_GIFT as the data argument of FB.AppRequest, tagging each request as a
		/// gift or an invite.
		/// </summary>
		const string INVITE = "Invite";

		// Instance
		static FacebookManager _instance = null;

		// Init
		bool _isActivated;

		// DeepLink
		bool _deepLink;

		// profile
		string _userId;
		string _firstName;
		string _lastName;
		string _name;
		string _locale;
		string _gender;
		string _picture;
		string _email;

		/// <summary>
		/// Permission names known to be granted. MeInfo fills it from entries whose status is
		/// "granted", and the permission login merges in the current token's list. ClearProfile
		/// empties it, so HasPermission returns false after Init until one of those runs.
		/// </summary>
		HashSet<string> _permisions;

		//friends
		List<FBFriend> _friendList;
		/// <summary>
		/// Id index over _friendList. It keeps the first object seen for an id, while the list
		/// keeps every parsed entry, duplicates included.
		/// </summary>
		Dictionary<string, FBFriend> _friendMap;

		// total facebook friend count
		int _totalFriendCount;

		// facebook maximum friend count
		int _maxFriendCount;

		//invitable friends
		Dictionary<string, FBInvitableFriend> _invitableFriendMap;

		/// <summary>
		/// Set only when a page of invitable friends has no next link; nothing in this class reads
		/// it back or resets it.
		/// </summary>
		bool _inviteRequestNoMore;
		string _inviteNextUrl;
		/// <summary>
		/// Counters owned by callers through InviteNum and InviteSent; ClearProfile and
		/// ClearInviteFriendTime reset the sent count to 0.
		/// </summary>
		int _inviteNum;
		int _inviteSent;
		/// <summary>
		/// Stored value 0 means "use DEFAULT_INVITE_LIMIT" (see the InviteLimit getter), and
		/// ClearProfile sets it to 0 on first use.
		/// </summary>
		int _inviteLimit = DEFAULT_REQUEST_MAX;

		//gifts
		List<FBGift> _friendGifts;

		//callback
		FacebookCallback _initCallback;
		/// <summary>
		/// One pending callback per operation. A second call of the same kind before the first
		/// completes overwrites the slot, so only the latest caller is notified.
		/// </summary>
		FacebookCallback _loginCallback;
		FacebookCallback _meCallback;
		FacebookCallback _maxfriendCallback;
		FacebookCallback _friendCallback;
		FacebookCallback _invitableFriendCallback;
		FacebookCallback _requestPermCallback;
		FacebookCallback _giftCallback;

		/// <summary>
		/// Private so that all access goes through Instance.
		/// </summary>
		private FacebookManager() {
		}

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public static FacebookManager Instance {
			// Created on first access, with InternalInit run immediately so the collections exist
			// before any member is used.
			get {
				if(null == _instance) {
					_instance = new FacebookManager();
					_instance.InternalInit();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Sets or gets if DeepLink is enable
		/// </summary>
		public bool DeepLink {
			get {
				return _deepLink;
			}
			set {
				_deepLink = value;
			}
		}

		/// <summary>
		/// Gets the friends.
		/// </summary>
		public List<FBFriend> Friends {
			get {
				return _friendList;
			}
		}

		/// <summary>
		/// Counts friends for which IsGiftExpired returns false. A null or empty list gives 0.
		/// </summary>
		public int GetSendableFriends() {
			if(null == _friendList || 0 == _friendList.Count) return 0;

			int num = 0;
			for(int i=0; i<_friendList.Count; i++) {
				FBFriend friend = _friendList[i];
				if(false == friend.IsGiftExpired()) {
					num++;
				}
			}
			return num;
		}

		/// <summary>
		/// Gets the total friend count.
		/// </summary>
		public int TotalFriendCount {
			get {
				return _totalFriendCount;
			}
		}

		/// <summary>
		/// Gets the maximum friend count.
		/// </summary>
		public int MaxFriendCount {
			get {
				return _maxFriendCount;
			}
		}

		/// <summary>
		/// Gets the invitable friends.
		/// </summary>
		public Dictionary<string, FBInvitableFriend> InvitableFriends {
			get {
				return _invitableFriendMap;
			}
		}

		public int InviteNum {
			get {
				return _inviteNum;
			}
			set {
				_inviteNum = value;
			}
		}

		public int InviteSent {
			get {
				return _inviteSent;
			}
			set {
				_inviteSent = value;
			}
		}

		public int InviteLimit {
			get {
				// Example: after ClearProfile or ClearInviteFriendTime the field is 0, so this
				// returns 150; after InviteLimit = 30 it returns 30.
				return 0==_inviteLimit?DEFAULT_INVITE_LIMIT:_inviteLimit;
			}
			set {
				_inviteLimit = value;
			}
		}

		public List<FBGift> FriendGifts {
			get {
				return _friendGifts;
			}
		}

		public static string CurrentAccessToken {
			get {
				// Reads the token cached in PlayerPrefs under "AccessToken", not the SDK's live
				// token. A missing or empty key yields string.Empty rather than null.
				string accessToken = PlayerPrefs.GetString("AccessToken");
				if (string.IsNullOrEmpty(accessToken))
					return string.Empty;
				else
					return accessToken;
			}
		}


		/// <summary>
		/// Inits the internal.
		/// </summary>
		bool InternalInit() {
			// Always returns true; its only job is to allocate the cached collections through
			// ClearProfile.
			ClearProfile();
			return true;
		}

		/// <summary>
		/// Clears the profile.
		/// </summary>
		void ClearProfile() {
			// Allocates fresh collections instead of clearing them, so any list previously handed
			// out through Friends, InvitableFriends or FriendGifts keeps its old contents. _email
			// and _picture are not touched here.
			_userId = "0";
			_firstName = string.Empty;
			_lastName = string.Empty;
			_name = string.Empty;
			_locale = string.Empty;
			_gender = string.Empty;
			_permisions = new HashSet<string>();

			_friendList = new List<FBFriend>();
			_friendMap = new Dictionary<string, FBFriend>();
			_totalFriendCount = 0;

			_invitableFriendMap = new Dictionary<string, FBInvitableFriend>();
			_inviteSent = 0;
			_inviteLimit = 0;

			_friendGifts = new List<FBGift>();
		}

		/// <summary>
		/// Empties the existing collections in place and keeps the profile strings; Logout runs it
		/// before ClearProfile.
		/// </summary>
		public void ClearAll() {
			if(null != _permisions) _permisions.Clear();

			if(null != _friendList) _friendList.Clear();
			if(null != _friendMap) _friendMap.Clear();

			if(null != _invitableFriendMap) _invitableFriendMap.Clear();

			if(null != _friendGifts) _friendGifts.Clear();
		}

		/// <summary>
		/// initial sdk client application
		/// </summary>
		public void Init(FacebookCallback callback) {
			// The profile is reset before the SDK is touched, so cached data from an earlier
			// session never survives a re-init.
			_initCallback = callback;
			ClearProfile();

			try {
				// When the SDK is already initialized, OnInitCallback runs synchronously and the
				// callback fires before Init returns. Otherwise the SDK calls it later, with
				// OnHideUnity as the visibility hook.
				if(FB.IsInitialized) {
					OnInitCallback();
				} else {
					FB.Init(OnInitCallback, OnHideUnity);
				}
			} catch (Exception e) {
				Debug.Log("-------------------------------------------" + e.Message);
			}
		}

		/// <summary>
		/// Reports success only when FB.IsInitialized is true after the SDK's init attempt.
		/// </summary>
		void OnInitCallback() {
			bool ret = true;
			if(FB.IsInitialized) {	// Signal an app activation App Event
				// _isActivated is never reset, so the app activation event is sent at most once
				// per process, even across repeated Init calls.
				if(false == _isActivated) {
					_isActivated = true;

					FB.ActivateApp();
				}

				// DeepLink is a one-shot request: it is cleared here, so an app link is fetched
				// once per time a caller sets it to true.
				if(true == _deepLink) {
					_deepLink = false;

					FB.GetAppLink(UnityDeeplinks.Instance.OnAppLinkCallback);
				}
			} else {
				ret = false;
			}

			// The init callback always gets null as its message, success or not.
			if(null != _initCallback) {
				_initCallback(ret, null);
				_initCallback = null;
			}
		}

		/// <summary>
		/// Freezes game time while the SDK's overlay hides the game and restores normal speed when
		/// the game is shown again.
		/// </summary>
		void OnHideUnity(bool isGameShown) {
			if(!isGameShown) {
				Time.timeScale = 0;
			} else {
				Time.timeScale = 1;
			}
		}

		/// <summary>
		/// Logs out of the SDK, then empties the old collections and allocates new ones with
		/// default profile values.
		/// </summary>
		public void Logout() {
			FB.LogOut();
			ClearAll();
			ClearProfile();
		}

		/// <summary>
		/// Login with specified callback.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void Login(FacebookCallback callback) {
			// Login requests only the public profile and email read permissions; publish or friend
			// permissions go through RequestPermission or RequestPermission_Publish.
			_loginCallback = callback;

			List<string> permListLogin = new List<string>(){ PERMISSION_PROFILE,PERMISSION_EMAIL };
			try {
				// An existing session skips the dialog and completes synchronously with a null
				// result, which OnLoginCallback handles.
				if (FB.IsLoggedIn) {
					OnLoginCallback(null);
				}else{
					FB.LogInWithReadPermissions(permListLogin, OnLoginCallback);
				}
			} catch (Exception e) {
				Debug.Log("-------------------------------------------" + e.Message);
			}
		}

		/// <summary>
		/// Determines whether has the specified permission.
		/// </summary>
		/// <returns><c>true</c> if has permission; otherwise, <c>false</c>.</returns>
		/// <param name="permission">Permission.</param>
		public bool HasPermission(string permission) {
			// Only as current as the last MeInfo or permission login; it does not query the SDK
			// token.
			return _permisions.Contains(permission);
		}

		/// <summary>
		/// Requests the permission.
		/// </summary>
		/// <param name="permission">Permission.</param>
		/// <param name="callback">Callback.</param>
		public void RequestPermission(string permission, FacebookCallback callback) {
			// Read permissions go through the login dialog; an already-known permission succeeds
			// at once with an empty message. Exceptions from the SDK are swallowed, and the stored
			// callback then stays pending.
			_requestPermCallback = callback;

			if(false == HasPermission(permission)) {
				List<string> permList = new List<string>(){permission};
				try {
					FB.LogInWithReadPermissions(permList, OnLoginWithPermissionCallback);
				} catch (Exception) {
				}
			} else {
				bool ret = true;
				string msg = string.Empty;
				if(null != _requestPermCallback) {
					_requestPermCallback(ret, msg);
					_requestPermCallback = null;
				}
			}
		}

		/// <summary>
		/// Request publish permission
		/// </summary>
		/// <param name="permission">Permission.</param>
		/// <param name="callback">Callback.</param>
		public void RequestPermission_Publish(string permission, FacebookCallback callback) {
			// Same flow as RequestPermission, but it asks for publish permissions through
			// LogInWithPublishPermissions. It shares the same callback slot and completion
			// handler.
			_requestPermCallback = callback;

			if(false == HasPermission(permission)) {
				List<string> permList = new List<string>(){permission};
				try {
					FB.LogInWithPublishPermissions(permList, OnLoginWithPermissionCallback);
				} catch (Exception) {
				}
			} else {
				bool ret = true;
				string msg = string.Empty;
				if(null != _requestPermCallback) {
					_requestPermCallback(ret, msg);
					_requestPermCallback = null;
				}
			}
		}

		/// <summary>
		/// Raises the login with permission callback event.
		/// </summary>
		/// <param name="result">Result.</param>
		void OnLoginWithPermissionCallback(ILoginResult result) {
			// Permissions are only ever added here, never removed, so a permission revoked
			// elsewhere stays in the set until ClearProfile runs.
			bool ret = true;
			string msg = string.Empty;

			if(FB.IsLoggedIn) {
				AccessToken accessToken = AccessToken.CurrentAccessToken;
				foreach(string perm in accessToken.Permissions) {
					if(false == _permisions.Contains(perm)) {
						_permisions.Add(perm);
					}
				}
			} else {
				ret = false;
				msg = result.Error;
			}

			if(null != _requestPermCallback) {
				_requestPermCallback(ret, msg);
				_requestPermCallback = null;
			}
		}

		/// <summary>
		/// Raises the login callback event.
		/// </summary>
		/// <param name="result">Result.</param>
		void OnLoginCallback(ILoginResult result) {
			// Success is judged by FB.IsLoggedIn rather than the result object, which lets Login
			// pass a null result for an existing session.
			bool ret = true;
			string msg = string.Empty;
			if(!FB.IsLoggedIn) {
				ret = false;
				if(null != result && null != result.Error) {
					msg = result.Error;
				}
			} else {
				// Copies the token's user id into GameUser as soon as login succeeds, before
				// MeInfo fills in the rest of the profile.
				string userId = GetUserId();
				if(false==string.IsNullOrEmpty(userId)) {
					GameUser user = GameUser.Instance;
					user.Id = userId;
				}
			}

			if(null != _loginCallback) {
				_loginCallback(ret, msg);
				_loginCallback = null;
			}
		}

		/// <summary>
		/// Gets the access token.
		/// </summary>
		/// <returns>The access token.</returns>
		public string GetAccessToken() {
			// Returns null without a current SDK token; GetUserId follows the same rule.
			AccessToken accessToken = AccessToken.CurrentAccessToken;
			if(null==accessToken) return null;
			return accessToken.TokenString;
		}

		public string GetUserId() {
			AccessToken accessToken = AccessToken.CurrentAccessToken;
			if(null==accessToken) return null;
			return accessToken.UserId;
		}


		/// <summary>
		/// Gets the url.
		/// </summary>
		/// <returns>The url.</returns>
		/// <param name="userId">User identifier.</param>
		public string GetPictureURL(string userId) {
			// Example: userId "123" produces the picture address with 123 in place of {0}.
			return string.Format(FACEBOOK_PICTURE_URL, userId);
		}

		/// <summary>
		/// Gets the friend by user identifier.
		/// </summary>
		/// <returns>The friend.</returns>
		/// <param name="userId">User identifier.</param>
		public FBFriend GetFriend(string userId) {
			// Returns null for an unknown id. The lookup runs against the map, so it returns the
			// first object stored for that id.
			FBFriend friend = null;
			_friendMap.TryGetValue(userId, out friend);
			return friend;
		}

		/// <summary>
		/// Gets the invitable friend by user identifier.
		/// </summary>
		/// <returns>The invitable friend.</returns>
		/// <param name="userId">User identifier.</param>
		public FBInvitableFriend GetInvitableFriend(string userId) {
			FBInvitableFriend friend = null;
			_invitableFriendMap.TryGetValue(userId, out friend);
			return friend;
		}

		/// <summary>
		/// Gets the invitable friend count.
		/// </summary>
		/// <returns>The invitable friend count.</returns>
		public int GetInvitableFriendCount() {
			// Returns at most DEFAULT_REQUEST_MAX even though the cache may hold more.
			int num = _invitableFriendMap.Count;
			if(num > DEFAULT_REQUEST_MAX) {
				num = DEFAULT_REQUEST_MAX;
			}
			return num;
		}

		/// <summary>
		/// Determines whether this instance is logged in the specified callback.
		/// </summary>
		/// <returns><c>true</c> if this instance is logged in the specified callback; otherwise, <c>false</c>.</returns>
		/// <param name="callback">Callback.</param>
		public bool IsLoggedIn(FacebookCallback callback = null) {
			// With a callback supplied, a logged-out state also fires callback(false, "")
			// synchronously; a logged-in state fires nothing.
			bool ret = FB.IsLoggedIn;
			if(!ret && null != callback) {
				callback(false, string.Empty);
			}
			return ret;
		}

		/// <summary>
		/// Gets the user's information.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void MeInfo(FacebookCallback callback) {
			// The field list asks for profile, permissions, picture and email in one Graph call,
			// all parsed by OnMeCallback.
			_meCallback = callback;

			FB.API("me?fields=first_name,name,last_name,locale,gender,permissions,picture,email", HttpMethod.GET, OnMeCallback);
		}

		/// <summary>
		/// Silently ignores ids missing from the friend map.
		/// </summary>
		public void SetLastGiftTime(string friendId, long time) {
			FBFriend friend = null;
			if(null == _friendMap) return;
			_friendMap.TryGetValue(friendId, out friend);
			if(null != friend) {
				friend.SetLastGiftTime(time);
			}
		}

		/// <summary>
		/// Resets InviteSent to 0 and InviteLimit to 0, which makes the effective limit
		/// DEFAULT_INVITE_LIMIT.
		/// </summary>
		public void ClearInviteFriendTime() {
			InviteSent = 0;
			InviteLimit = 0;
		}

		/// <summary>
		/// Raises the me callback event.
		/// </summary>
		/// <param name="result">Result.</param>
		void OnMeCallback(IGraphResult result) {
			// On success the message passed to the callback is the raw JSON; on error it is the
			// error text and no cached state changes.
			bool ret = true;
			string msg = string.Empty;
			if(null != result.Error) {
				ret = false;
				msg = result.Error;
			} else {
				msg = result.RawResult;

				JsonData json_info = JsonWrapper.ToJsonData(msg);
				// Runs ClearProfile before parsing, so every successful MeInfo also discards the
				// cached friends, invitable friends, gifts and permissions; fetch those again
				// afterwards.
				ClearProfile();
				if(null != json_info) {
					_userId = 		JsonWrapper.GetString(json_info, "id");
					_firstName = 	JsonWrapper.GetString(json_info, "first_name");
					_lastName = 	JsonWrapper.GetString(json_info, "last_name");
					_name =			JsonWrapper.GetString(json_info, "name");
					_locale = 		JsonWrapper.GetString(json_info, "locale");
					_gender = 		JsonWrapper.GetString(json_info, "gender");
					_email = 		JsonWrapper.GetString(json_info, PERMISSION_EMAIL);

					JsonData info_perm = JsonWrapper.GetObject(json_info, "permissions");
					if(null != info_perm) {
						JsonData array = JsonWrapper.GetArray(info_perm, "data");
						if(null != array) {
							for(int i=0; i<array.Count; i++) {
								JsonData onePerm = array[i];
								if(null != onePerm) {
									string permission = JsonWrapper.GetString(onePerm, "permission");
									string status = JsonWrapper.GetString(onePerm, "status");
									// Only entries whose status is exactly "granted" and whose
									// name is not empty are kept.
									if((string.Empty != permission) && status=="granted") {
										_permisions.Add(permission);
									}
								}
							}
						}
					}

					JsonData info_pic = JsonWrapper.GetObject(json_info, "picture");
					if(null != info_pic) {
						JsonData pic_data = JsonWrapper.GetObject(info_pic, "data");
						if(null != pic_data) {
							_picture = JsonWrapper.GetString(pic_data, "url");
						}
					}

					//------------------------------------------
					// Update user info
					GameUser user = GameUser.Instance;
					// GameUser is updated only when the response parsed to JSON; a parse failure
					// leaves it untouched but still reports success.
					if(user.Id != _userId) {
						user.Id = _userId;
					}

					user.FirstName = 		_firstName;
					user.LastName = 		_lastName;
					user.Name = 			_name;
					user.Locale = 			_locale;

					// Any gender other than "male", including an empty or missing field, becomes
					// Gender.Female.
					if(_gender == "male") {
						user.Gender = Gender.Male;
					} else {
						user.Gender = Gender.Female;
					}

					user.PictureUrl = 		_picture;
					user.Email = 			_email;
				}
			}

			if(null != _meCallback) {
				_meCallback( ret, msg );
				_meCallback = null;
			}
		}

		/// <summary>
		/// Gets the maximum friend.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void GetMaxFriend(FacebookCallback callback = null) {
			// The callback is optional; OnMaxFriendCallback updates _maxFriendCount from
			// summary.total_count when present.
			_maxfriendCallback = callback;

			FB.API("/me/friends?field=total_count", HttpMethod.GET, OnMaxFriendCallback);
		}

		/// <summary>
		/// Raises the maximum friend callback event.
		/// </summary>
		/// <param name="result">Result.</param>
		void OnMaxFriendCallback(IResult result) {

			bool ret = true;
			string msg = string.Empty;
			if(null != result.Error) {
				ret = false;
				msg = result.Error;
			} else {
				msg = result.RawResult;
				JsonData json_info = JsonWrapper.ToJsonData(msg);
				if(null != json_info) {

					// Without a summary object the previous _maxFriendCount is kept.
					JsonData o_summary = JsonWrapper.GetObject(json_info, "summary");
					if(null != o_summary) {
						_maxFriendCount = JsonWrapper.GetInt(o_summary, "total_count");
					}
				}
			}

			if(null != _maxfriendCallback) {
				_maxfriendCallback( ret, msg );
				_maxfriendCallback = null;
			}
		}


		/// <summary>
		/// Gets the friends.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void GetFriends(FacebookCallback callback = null) {
			// Fetches 100 friends per page; OnFriendsCallback walks the rest through NextFriends.
			_friendCallback = callback;

			// Pages are appended to _friendList and _friendMap, which are emptied only by
			// ClearProfile or ClearAll.
			FB.API("/me/friends?limit=100&fields=first_name,last_name,name", HttpMethod.GET, OnFriendsCallback);
		}

		void NextFriends(string nextUrl) {
			FB.API(nextUrl, HttpMethod.GET, OnFriendsCallback);
		}

		void OnFriendsCallback(IResult result) {

			bool ret = true;
			string msg = string.Empty;
			bool bHasMore = false;
			string nextUrl = string.Empty;

			if(null != result.Error) {
				ret = false;
				msg = result.Error;
			} else {
				msg = result.RawResult;
				JsonData json_info = JsonWrapper.ToJsonData(msg);
				if(null == json_info) {
					bHasMore = false;
				} else {

					JsonData array_data = JsonWrapper.GetArray(json_info, "data");
					if(null != array_data) {

						for(int i=0; i<array_data.Count; i++) {

							// Array entries that are not JSON objects are skipped without counting
							// as errors.
							JsonData info = array_data[i];
							if(null != info && info.IsObject == true) {

								FBFriend fbFriend = new FBFriend();
								fbFriend.Id = JsonWrapper.GetString(info, "id");
								fbFriend.Name = JsonWrapper.GetString(info, "name");
								fbFriend.FirstName = JsonWrapper.GetString(info, "first_name");
								fbFriend.LastName = JsonWrapper.GetString(info, "last_name");

								_friendList.Add(fbFriend);
								// For a repeated id, the map keeps the earlier object, and the
								// newly listed object copies that object's last gift time.
								if(!_friendMap.ContainsKey(fbFriend.Id))	{
									_friendMap.Add(fbFriend.Id, fbFriend);
								} else {
									FBFriend tfriend;
									_friendMap.TryGetValue(fbFriend.Id, out tfriend);
									if(null != tfriend) {
										fbFriend.SetLastGiftTime(tfriend.LastGiftTime);
									}
								}
							}
						}
					}

					JsonData o_summary = JsonWrapper.GetObject(json_info, "summary");
					if(null != o_summary) {
						_totalFriendCount = JsonWrapper.GetInt(o_summary, "total_count");
					}

					// A missing paging object or an empty next link ends the walk. Example: 230
					// friends come as pages of 100, 100 and 30, and the callback fires after the
					// third.
					JsonData o_paging = JsonWrapper.GetObject(json_info, "paging");
					if(null != o_paging) {
						nextUrl = JsonWrapper.GetString(o_paging, "next");
						if(null==nextUrl || string.Empty==nextUrl) {
							bHasMore = false;
						} else {
							bHasMore = true;
						}
					}
				}
			}

			// Only the final page reaches the callback, so msg holds the last page's raw JSON, or
			// the error that stopped the walk.
			if(bHasMore && !string.IsNullOrEmpty(nextUrl)) {
				NextFriends(nextUrl);
			} else {
				// Counts list entries, duplicates included, not the summary total.
				GameUser.Instance.FriendCount = _friendList.Count;
				if(null != _friendCallback) {
					_friendCallback( ret, msg );
					_friendCallback = null;
				}
			}
		}

		/// <summary>
		/// Gets the invitable friends.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void GetInvitableFriends(FacebookCallback callback = null) {
			// Fetches 100 invitable friends per page, with picture data, into _invitableFriendMap.
			_invitableFriendCallback = callback;

			FB.API("/me/invitable_friends?limit=100&fields=name,picture", HttpMethod.GET, OnInvitableFriendsCallback);
		}

		public void NextInvitableFriends(string nextUrl) {
			FB.API(nextUrl, HttpMethod.GET, OnInvitableFriendsCallback);
		}

		/// <summary>
		/// Same paging pattern as OnFriendsCallback, except the next link is kept in _inviteNextUrl
		/// and a size cap can stop paging early.
		/// </summary>
		public void OnInvitableFriendsCallback(IResult result) {
			bool ret = true;
			string msg = string.Empty;
			bool bHasMore = false;

			if(null != result.Error) {
				ret = false;
				msg = result.Error;

			} else {
				msg = result.RawResult;
				JsonData json_info = JsonWrapper.ToJsonData(msg);
				if(null == json_info) {
					bHasMore = false;
				} else {

					JsonData array_data = JsonWrapper.GetArray(json_info, "data");
					if(null != array_data) {
						for(int i=0; i<array_data.Count; i++) {

							JsonData info = array_data[i];
							if(null != info && info.IsObject == true) {
								FBInvitableFriend fbFriend = new FBInvitableFriend();
								fbFriend.Id = JsonWrapper.GetString(info, "id");
								fbFriend.Name = JsonWrapper.GetString(info, "name");

								JsonData info_pic = JsonWrapper.GetObject(info, "picture");
								if(null != info_pic) {
									JsonData pic_data = JsonWrapper.GetObject(info_pic, "data");
									if(null != pic_data) {
										fbFriend.PictureUrl = JsonWrapper.GetString(pic_data, "url");
									}

								}

								// Duplicate ids keep the first entry seen.
								if(!_invitableFriendMap.ContainsKey(fbFriend.Id)) {
									_invitableFriendMap.Add(fbFriend.Id, fbFriend);
								}
							}
						}
					}

					JsonData o_paging = JsonWrapper.GetObject(json_info, "paging");
					if(null != o_paging) {
						// The next link is stored on the instance even when the cap below stops
						// paging.
						_inviteNextUrl = JsonWrapper.GetString(o_paging, "next");
						if(null==_inviteNextUrl || string.Empty==_inviteNextUrl) {
							bHasMore = false;
							_inviteRequestNoMore = true;
						} else {
							bHasMore = true;
						}
					}

					// The cap is checked per page, so the map can exceed it. Example: pages of 100
					// and 100 give 200 entries, which is at least 150, so no third page is
					// requested.
					if(DEFAULT_INVITE_LIMIT <= _invitableFriendMap.Count) {
						bHasMore = false;
					}
				}
			}

			if(bHasMore && !string.IsNullOrEmpty(_inviteNextUrl)) {
				NextInvitableFriends(_inviteNextUrl);
			} else {
				if(null != _invitableFriendCallback) {
					_invitableFriendCallback( ret, msg );
					_invitableFriendCallback = null;
				}
			}
		}

		/// <summary>
		/// Sends the gift.
		/// </summary>
		/// <param name="friends">Friends.</param>
		/// <param name="callback">Callback.</param>
		public void SendGift(List<string> friends, FacebookCallback callback) {
			// An empty or null recipient list fails at once with an empty message and sends
			// nothing.
			if(null==friends || 0==friends.Count) {
				if(null != callback) {
					callback(false, string.Empty);
				}
				return;
			}

			string message = "Here are some free coins for you. Enjoy!";
			// The result handler is a closure over the caller's callback rather than a shared
			// slot, so overlapping sends each report to their own caller.
			FB.AppRequest(message,
				OGActionType.SEND,
				"YOUR_GIFT_OBJECT_ID",
				friends,
				SEND_GIFT,
				string.Empty, (IAppRequestResult result) => {
				bool ret = true;
				string msg = string.Empty;
				if(null != result.Error) {
					ret = false;
					msg = result.Error;
				} else {
					msg = result.RawResult;
				}

				if(null != callback) {
					callback(ret, msg);
				}
			}
			);
		}

		/// <summary>
		/// Gets the gifts.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void GetGifts(FacebookCallback callback) {
			// Reads incoming app requests 100 per page into _friendGifts, which is never emptied
			// here before appending.
			_giftCallback = callback;

			FB.API("/me/apprequests?limit=100&fields=from,message,data,created_time", HttpMethod.GET, OnGiftsCallback);
		}

		void NextGifts(string nextUrl) {
			FB.API(nextUrl, HttpMethod.GET, OnGiftsCallback);
		}

		/// <summary>
		/// Paging mirrors OnFriendsCallback: one callback after the last page, carrying the last
		/// page's raw JSON or the error.
		/// </summary>
		void OnGiftsCallback(IResult result) {
			bool ret = true;
			string msg = string.Empty;
			bool bHasMore = false;
			string nextUrl = string.Empty;

			if(null != result.Error) {
				ret = false;
				msg = result.Error;
			} else {
				msg = result.RawResult;

				JsonData json_info = JsonWrapper.ToJsonData(msg);
				if(null == json_info) {
					bHasMore = false;

				} else {
					JsonData array_data = JsonWrapper.GetArray(json_info, "data");
					if(null != array_data) {

						for(int i=0; i<array_data.Count; i++) {

							JsonData info = array_data[i];
							if(null != info && info.IsObject == true) {

								FBGift fbGift = new FBGift();
								fbGift.id = JsonWrapper.GetString(info, "id");

								JsonData info_from = JsonWrapper.GetObject(info, "from");
								if(null != info_from) {
									fbGift.fromId = JsonWrapper.GetString(info_from, "id");
									fbGift.name = JsonWrapper.GetString(info_from, "name");
								}

								fbGift.message = JsonWrapper.GetString(info, "message");
								fbGift.data = JsonWrapper.GetString(info, "data");
								fbGift.created_time = JsonWrapper.GetString(info, "created_time");

								_friendGifts.Add(fbGift);
							}
						}
					}

					JsonData o_paging = JsonWrapper.GetObject(json_info, "paging");
					if(null != o_paging) {
						nextUrl = JsonWrapper.GetString(o_paging, "next");
						if(null==nextUrl || string.Empty==nextUrl) {
							bHasMore = false;
						} else {
							bHasMore = true;
						}
					}
				}
			}

			// Paging continues even after CancelGifts; only the final notification is dropped.
			if(bHasMore && !string.IsNullOrEmpty(nextUrl)) {
				NextGifts(nextUrl);
			} else {
				if(null != _giftCallback) {
					_giftCallback( ret, msg );
					_giftCallback = null;
				}
			}
		}

		/// <summary>
		/// Cancels the gifts.
		/// </summary>
		public void CancelGifts() {
			// Dropping the callback suppresses the notification, but any page request already in
			// flight still runs and appends gifts.
			if(null != _giftCallback) {
				_giftCallback = null;
			}
		}


		/// <summary>
		/// Sends the invite.
		/// </summary>
		/// <param name="invitableFriends">Invitable friends.</param>
		/// <param name="callback">Callback.</param>
		public void SendInvite(List<string> invitableFriends, FacebookCallback callback) {
			// Same empty-list rule and closure-based result handling as SendGift, with INVITE as
			// the request data.
			if(null==invitableFriends || 0==invitableFriends.Count) {
				if(null != callback) {
					callback(false, string.Empty);
				}
				return;
			}

			string message = "Come join to play in 7Luck Vegas - Free Slots!";

			FB.AppRequest(message,
				OGActionType.SEND,
				"YOUR_INVITE_OBJECT_ID",
				invitableFriends,
				INVITE,
				string.Empty, (IAppRequestResult result) => {
				bool ret = true;
				string msg = string.Empty;
				if(null != result.Error) {
					ret = false;
					msg = result.Error;
				} else {
					msg = result.RawResult;
				}

				if(null != callback) {
					callback(ret, msg);
				}
			}
			);
		}


		/// <summary>
		/// Deletes the request.
		/// </summary>
		/// <param name="requestId">Request identifier.</param>
		/// <param name="callback">Callback.</param>
		public void DeleteRequest(string requestId, FacebookCallback callback) {
			// Deletes one request by id. Success follows the response's "success" flag, and the
			// message stays empty unless the call errored.
			FB.API("/" + requestId, HttpMethod.DELETE, (IGraphResult result) => {
				bool ret = true;
				string msg = string.Empty;
				if(null != result.Error) {
					ret = false;
					msg = result.Error;
				} else {
					// Parsed with JsonMapper directly, unlike the other handlers, which go through
					// JsonWrapper.ToJsonData.
					JsonData json_data = LitJson.JsonMapper.ToObject<JsonData>(result.RawResult);
					bool flag = JsonWrapper.GetBoolean(json_data, "success");
					ret = flag;
				}

				if(null != callback) {
					callback(ret, msg);
				}
			});
		}

		/// <summary>
		/// Deletes the requests.
		/// </summary>
		/// <param name="requestIds">Request identifiers.</param>
		/// <param name="callback">Callback.</param>
		public void DeleteRequests(List<string> requestIds, FacebookCallback callback) {
			if(null==requestIds || 0==requestIds.Count) {
				if(null != callback) {
					callback(false, string.Empty);
				}
				return;
			}

			// Joins ids with commas and no trailing separator: ["a","b","c"] becomes "a,b,c".
			string param = string.Empty;
			for(int i=0; i<requestIds.Count; i++) {
				param += requestIds[i];
				if(i != requestIds.Count-1) {
					param += ",";
				}
			}

			// One batched DELETE with the ids query. Success is reported whenever there is no
			// error, and the raw response is passed on without checking per-id results.
			FB.API("/?ids=" + param, HttpMethod.DELETE, (IGraphResult result) => {
				bool ret = true;
				string msg = string.Empty;
				if(null != result.Error) {
					ret = false;
					msg = result.Error;
				} else {
					msg = result.RawResult;
				}

				if(null != callback) {
					callback(ret, msg);
				}
			});
		}

		/// <summary>
		/// Gets the feed link.
		/// </summary>
		/// <returns>The feed link.</returns>
		/// <param name="key">Key.</param>
		/// <param name="content">Content.</param>
		/// <param name="appid">Appid.</param>
		/// <param name="num">Number.</param>
		/// <param name="val">Value.</param>
		/// <param name="unm">Unitmoney.</param>
		/// <param name="kind">Kind.</param>
		public string GetFeedLink(string key, string content, string appid, string num, string val, string unm, string kind) {
			// Placeholders map as {0}=content, {1}=key, {2}=num, {3}=val, {4}=unm, {5}=kind.
			// Example: content "c" and key "k" give
			// "...utm_content=c&reward_cat=clicker&reward_key=k...".
			var format = FACEBOOK_FEED_LINK_URL + "?utm_source=" + PlatformInfo.GetUtmSource() + "&utm_medium=feed&utm_content={0}&reward_cat=clicker&reward_key={1}&reward_num={2}&reward_val={3}&unm={4}&kind={5}";
			return string.Format(format, content, key, num, val, unm, kind);
		}

		/// <summary>
		/// Shares the feed.
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void ShareFeed(string friend, string link, string name, string caption, string desc, string picture, string mediaSource, FacebookShareFeedCallback callback) {
			// Runs only when logged in. link and picture must be absolute URIs, because System.Uri
			// throws on a relative or malformed string before the SDK is called.
			if(FB.IsLoggedIn) {
				FB.FeedShare(friend,
					new System.Uri(link),
					name,
					caption,
					desc,
					new System.Uri(picture),
					mediaSource, (result) => {
					string pid = null;
					string error = string.Empty;

					pid = result.PostId;
					if(null != result.Error) {
						error = result.Error;
						pid = null;
					}

					if(null != callback) {
						callback(pid, error);
					}
				});
			}
		}

		public void ShareLink(string link, string title, string desc, string photo, FacebookShareFeedCallback callback) {
			if(FB.IsLoggedIn) {
				// Same contract as ShareFeed: the callback receives the post id on success, or
				// null with the error text.
				FB.ShareLink(new System.Uri(link),
					title,
					desc,
					new System.Uri(photo), (result) => {
					string pid = null;
					string error = string.Empty;

					pid = result.PostId;
					if(null != result.Error) {
						error = result.Error;
						pid = null;
					}

					if(null != callback) {
						callback(pid, error);
					}
				});
			}
		}

		/// <summary>
		/// Shares the open graph action.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <param name="param">Parameter.</param>
		/// <param name="callback">Callback.</param>
		public void ShareOG(string query, Dictionary<string, string> param, FacebookCallback callback) {
			// Posts param as the request's form data to the given Graph path; the raw response is
			// passed on as the message on success.
			if(FB.IsLoggedIn) {
				FB.API(query, HttpMethod.POST, (result) => {
					bool ret = true;
					string msg = string.Empty;
					if(null != result.Error) {
						msg = result.Error;
						ret = false;
					} else {
						msg = result.RawResult;
					}

					if(null != callback) {
						callback(ret, msg);
					}
				}, param);
			}
		}

		/// <summary>
		/// Shares the photo.
		/// </summary>
		/// <param name="texture">Picture.</param>
		/// <param name="message">Message.</param>
		/// <param name="callback">Callback.</param>
		public void SharePhoto(Texture2D texture, string message, FacebookCallback callback) {
			if(null == texture) {
				if(null != callback) {
					callback(false, string.Empty);
				}
				return;
			}

			// The texture must be readable for PNG encoding; the bytes go up as the multipart
			// "image" field along with the caption.
			byte[] bytes = texture.EncodeToPNG();

			WWWForm parameters = new WWWForm();
			// On success the callback gets an empty message, not the raw response.
			parameters.AddBinaryData("image", bytes, "Test.png");
			parameters.AddField("caption", message);

			FB.API("me/photos", HttpMethod.POST, (result) => {
				bool ret = true;
				string msg = string.Empty;
				if(null != result.Error) {
					msg = result.Error;
					ret = false;
				}

				if(null != callback) {
					callback(ret, msg);
				}
			}, parameters);
		}


		/// <summary>
		/// Buies the product.
		/// </summary>
		/// <param name="productID">Product identifier.</param>
		/// <param name="requestID">Request identifier.</param>
		/// <param name="callback">Callback.</param>
		public void BuyProductID(string productID, string requestID, FacebookDelegate<IPayResult> callback) {
			// Always buys a quantity of 1 with the "purchaseitem" action; only the product and
			// request ids vary.
			try {
				string action = "purchaseitem";
				int quantity = 1;
				FB.Canvas.Pay(productID, action, quantity,null, null, requestID, null, null, callback);
			} catch {
				// A synchronous exception is reported by invoking the callback with a null result,
				// so the callback must handle null.
				if(null != callback) {
					callback(null);
				}
			}
		}

		/// <summary>
		/// Sends the log event.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		/// <param name="param">Parameter.</param>
		public void SendLogEvent(string name, float value = 0, Dictionary<string, object> param = null) {
			// Events logged before the SDK finishes initializing are dropped silently;
			// SendLogPurchase follows the same rule.
			if(false == FB.IsInitialized) return;

			FB.LogAppEvent(name, value, param);
		}

		/// <summary>
		/// Sends the log purchase.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="currency">Currency.</param>
		/// <param name="param">Parameter.</param>
		public void SendLogPurchase(float value, string currency, Dictionary<string, object> param = null) {
			if(false == FB.IsInitialized) return;

			FB.LogPurchase(value, currency, param);
		}
	}// FacebookManager

}// SytaTo
