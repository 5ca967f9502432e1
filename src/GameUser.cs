/*
 * Keeps the signed-in player's state in one lazily created instance. This covers the session key,
 * coins, XP, purchase flags, sale, deal, booster and multiplier values, and the app-link
 * parameters. Most members are plain accessors that other code fills in after a login. The
 * app-link dictionary drives two things: the Utm properties, which fall back to defaults, and a
 * reward gate. That gate works in order: SetAppLink, then IsEnableReward, then SetRewadRequested,
 * then ClearAppLinkReward.
 */
namespace SytaTo
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using LitJson;

	public class GameUser : User
	{
		/// <summary>
		/// Created on the first read of Instance, with no locking. Every later read returns the
		/// same object, and Clear resets its fields rather than replacing it.
		/// </summary>
		static GameUser _instance;

		// 로그인 디바이스 
		int _state;

		// 코인
		ulong _coin = 0;

		// 경험치
		ulong _xp = 0;

		ulong _xpNext = 0;

		long _levelReward = 0;

		// 레벨 max bet
		uint _levelMaxbet = 0;

		// 총 구매 금액, usd?
		ulong _payment = 0;

		// 세션키
		string _key = string.Empty;

		// 로그인 날짜 timestamp
		string _loginDt = string.Empty;

		// c social data set - Login ChecK
		int _lastLogin;

		int _isNRU;

		// 로컬
		string _locale;

		// 성별
		Gender _gender;

		// 방문자
		bool _guest = true;

		// 이름 - First 
		string _firstName = string.Empty;

		// 이름 - Last
		string _lastName = string.Empty;

		// 이메일
		string _email = string.Empty;

		// 친구 수
		int _friendCount = 0;

		// 업데이트
		string _supportVersion = "1.3.4";

		int _rateusBonus = 0;

		bool _isFBMerge = false;

		// 강제 업데이트
		bool _updateVersionForce = false;

		// 마켓 ID
		int _updateStoreId = 0;

		Dictionary<string, string> _appLink;

		bool _rewardRequested = false;

		// 푸시 타임 보상
		bool _rewardPopup = false;

		long _rewardBonus = 0;

		// 로컬 세이브가 됬을때 처리..
		bool _isChangedPurchased = false;

		// first purchase
		bool _isFirstPurchase = false;

		// Welcome Offer
		bool _isWelcomeOffer = false;

		// 세일
		bool _isSale = false;
		string _saleTitle = string.Empty;
		string _saleImgUrl = string.Empty;
		long _saleStart = 0;
		long _saleEnd = 0;

		// 딜
		bool _isDeal = false;
		long _dealRemain = 0;

		string _dealItem = string.Empty;

		string _dealProductId = string.Empty;
		int _dealSlotid = 0;

		// XP 부스터
		bool _isXpBooster = false;
		string _xpBoosterItem = string.Empty;
		long _xpBoosterRemain = 0;

		bool _isMysteryCoinReward = false;
		bool _isMultiplierReward = false;

		// multiplier
		double _multiplier = 0;
		long _multiplier_remain = 0;
		int _multiTime = 0; 

		/// <summary>
		/// Private so that the only instance comes from Instance. It sets the base-class kind to
		/// Me.
		/// </summary>
		private GameUser() { _userKind = UserKind.Me; }

		public static GameUser Instance
		{
			get
			{
				if (null == _instance)
				{
					_instance = new GameUser();
				}
				return _instance;
			}
		}

		// 로그인 디바이스
		public int State {
			get { return _state; }
			set { _state = value; }
		}

		// 코인
		public ulong Coin {
			get { return _coin; }
			set { _coin = value; }
		}

		// 경험치
		public ulong Xp {
			get { return _xp; }
			set { _xp = value; }
		}

		public ulong XpNext {
			get { return _xpNext; }
			set { _xpNext = value; }
		}

		// 업데이트
		public string SupportVersion {
			get
			{
				return _supportVersion;
			}
			set
			{
				_supportVersion = value;
			}
		}

		public int UpdateStoreId {
			get
			{
				return _updateStoreId;
			}
			set
			{
				_updateStoreId = value;
			}
		}

		public bool UpdateVersionForce {
			get {
				return _updateVersionForce;
			}
			set {
				_updateVersionForce = value;
			}
		}

		// level 보상
		public long LevelReward {
			get { return _levelReward; }
			set { _levelReward = value; }
		}

		// level max bet
		public uint LevelMaxbet {
			get { return _levelMaxbet; }
			set { _levelMaxbet = value; }
		}

		// 총 구매 금액, usd?
		public ulong Payment {
			get { return _payment; }
			set { _payment = value; }
		}

		// 세션키
		public string Key {
			get { return _key; }
			set { _key = value; }
		}

		// 로그인 날짜 timestamp
		public string LoginDt {
			get { return _loginDt; }
			set { _loginDt = value; }
		}

		// Login Check
		public int LastLogin {
			get { return _lastLogin; }
			set	{ _lastLogin = value; }
		}

		public int IsNRU {
			get { return _isNRU; }
			set	{ _isNRU = value; }
		}

		// 로컬
		public string Locale {
			get { return _locale; }
			set { _locale = value; }
		}

		// 성별
		public Gender Gender {
			get { return _gender; }
			set { _gender = value; }
		}

		// 방문자
		public bool Guest {
			// Write-only; read the value back through IsGuest().
			set {
				_guest = value;
			}
		}

		// 이름 - First 
		public string FirstName {
			get { return _firstName; }
			set { _firstName = value; }
		}

		// 이름 - Last
		public string LastName {
			get { return _lastName; }
			set { _lastName = value; }
		}

		// 이메일
		public string Email {
			get { return _email; }
			set { _email = value; }
		}

		public int RateUsBonus {
			get { return _rateusBonus; }
			set { _rateusBonus = value; }
		}

		public int FriendCount {
			get { return _friendCount; }
			set { _friendCount = value; }
		}

		public bool IsFBMerge {
			get { return _isFBMerge; }
			set { _isFBMerge = value; }
		}

		// 퍼스트 구매 여부
		public bool IsFirstPurchase {
			get { return _isFirstPurchase; }
			set { _isFirstPurchase = value; }
		}

		// Welcome Offer 구매 여부
		public bool IsWelcomeOffer {
			get { return _isWelcomeOffer; }
			set { _isWelcomeOffer = value; }
		}

		// 로컬 세이브가 됬을때 처리..
		public bool IsChangedPurchased
		{
			get { return _isChangedPurchased; }
			set { _isChangedPurchased = value; }
		}

		// 세일
		public bool IsSale
		{
			get { return _isSale; }
			set { _isSale = value; }
		}

		public long SaleStart
		{
			get { return _saleStart; }
			set { _saleStart = value; }
		}

		public long SaleEnd
		{
			get { return _saleEnd; }
			set { _saleEnd = value; }
		}

		public string SaleTitle
		{
			get { return _saleTitle; }
			set { _saleTitle = value; }
		}

		public string SaleImgUrl
		{
			get { return _saleImgUrl; }
			set { _saleImgUrl = value; }
		}

		// multi
		public double Multiplier {
			get { return _multiplier; }
			set { _multiplier = value; }
		}

		public long MultiplierRemain {
			get { return _multiplier_remain; }
			set { _multiplier_remain = value; }
		}

		public int MultiCollectTime {
			get { return _multiTime; }
			set { _multiTime = value; }
		}

		public bool IsDeal
		{
			get { return _isDeal; }
			set { _isDeal = value; }
		}

		public long DealReamin {
			get { return _dealRemain; }
			set { _dealRemain = value; }
		}

		public string DealProductId {
			get { return _dealProductId; }
			set { _dealProductId = value; }
		}

		public int DealSlotid {
			get { return _dealSlotid; }
			set { _dealSlotid = value; }
		}

		public bool IsXpBooster
		{
			get { return _isXpBooster; }
			set { _isXpBooster = value; }
		}

		public long XpBoosterReamin {
			get { return _xpBoosterRemain; }
			set { _xpBoosterRemain = value; }
		}

		public bool IsMysteryCoinReward {
			get { return _isMysteryCoinReward; }
			set { _isMysteryCoinReward = value; }
		}

		public bool IsMultiplierReward {
			get { return _isMultiplierReward; }
			set { _isMultiplierReward = value; }
		}

		/// <summary>
		/// Returns the literal organic value when there is no app link or no utm_source entry.
		/// </summary>
		public string UtmSource
		{
			get
			{
				string utm_source = string.Empty;
				utm_source = "android_organic";
				utm_source = GetApplLinkValue( "utm_source", utm_source );
				return utm_source;
			}			
		}

		public string UtmMedium
		{
			get
			{
				string utm_medium = "none";
				utm_medium = GetApplLinkValue( "utm_medium", utm_medium );
				return utm_medium;
			}			
		}

		public string UtmContent
		{
			get
			{
				string utm_content = "none";
				utm_content = GetApplLinkValue( "utm_content", utm_content );
				return utm_content;
			}			
		}

		/// <summary>
		/// Defaults to string.Empty when no app link or nan_pid entry exists.
		/// </summary>
		public string NaniNanPid
		{
			get
			{
				string naninan_pid = string.Empty;
				naninan_pid = GetApplLinkValue( "nan_pid", naninan_pid );
				return naninan_pid;
			}			
		}

		#region Public Methods

		public bool IsGuest()
		{
			return _guest;
		}

		/// <summary>
		/// Treats the id "0", and any id that sorts at or after the fixed threshold, as a guest id.
		/// The test is a string comparison, so ids are ordered character by character. For example,
		/// "9" sorts after the threshold, while "10000000000000000000" sorts before it.
		/// </summary>
		public bool IsGuestId()
		{
			return _id == "0" || _id.CompareTo( "8999999000000000000" ) >= 0;
		}

		/// <summary>
		/// Resets the session fields. _guest ends up false here even though the field starts as
		/// true. The app link, reward state, sale and deal details, booster details, multiplier
		/// values, welcome-offer flag and version fields keep their values.
		/// </summary>
		public void Clear() {
			_id = "0";
			_name = string.Empty;
			_pictureUrl = string.Empty;
			_state = 0;
			_coin = 0;
			_xp = 0;
			_xpNext = 0;
			_level = 0;
			_levelReward = 0;
			_levelMaxbet = 0;
			_payment = 0;
			_key = string.Empty;
			_loginDt = string.Empty;
			_locale = "en_US";
			_gender = Gender.Unknown;
			_guest = false;
			_firstName = string.Empty;
			_lastName = string.Empty;
			_email = string.Empty;
			_gender = Gender.Unknown;
			_friendCount = 0;
			_isFirstPurchase = false;
			_isSale = false;
			_isDeal = false;
			_isMysteryCoinReward = false;
			_isXpBooster = false;
			_isNRU = 0;
		}

		/// <summary>
		/// Replacing the link also clears _rewardRequested, so IsEnableReward can return true again
		/// for the new link's reward keys.
		/// </summary>
		public void SetAppLink( Dictionary<string, string> appLink )
		{
			_appLink = appLink;
			_rewardRequested = false;
		}

		public bool RewardPopupEnable
		{
			get { return _rewardPopup; }
			set {
				_rewardPopup = value;
			}
		}

		public long RewardBonus {
			get { return _rewardBonus; }
			set { _rewardBonus = value; }
		}

		/// <summary>
		/// Drops the bonus together with the flag, so a later popup does not reuse the old bonus.
		/// </summary>
		public void ClearRewardPopupEnable()
		{
			_rewardBonus = 0;
			_rewardPopup = false;
		}

		/// <summary>
		/// Unlike ClearAppLinkReward, this discards every entry, so each Utm property falls back to
		/// its default.
		/// </summary>
		public void ClearAppLink()
		{
			_rewardRequested = false;
			_appLink = null;
		}

		public void ClearRewardRequested()
		{
			_rewardRequested = false;
		}

		/// <summary>
		/// Acts only after SetRewadRequested. It removes reward_cat and reward_key so the same link
		/// cannot enable a reward again. Other entries, such as the utm values, stay readable.
		/// </summary>
		public void ClearAppLinkReward()
		{
			if( null == _appLink )
				return;
			
			if( false == _rewardRequested )
				return;

			_rewardRequested = false;

			if( _appLink.ContainsKey( "reward_cat" ) )
				_appLink.Remove( "reward_cat" );

			if( _appLink.ContainsKey( "reward_key" ) )
				_appLink.Remove( "reward_key" );
		}

		public void SetRewadRequested()
		{
			_rewardRequested = true;
		}

		/// <summary>
		/// True only when both reward keys are present and no request is pending. A null link or a
		/// pending request gives false.
		/// </summary>
		public bool IsEnableReward()
		{
			if( _rewardRequested )
				return false;

			if( _appLink == null )
				return false;

			if( _appLink.ContainsKey( "reward_cat" ) && _appLink.ContainsKey( "reward_key" ) )
				return true;

			return false;
		}

		/// <summary>
		/// Returns dv when there is no link. For a missing key, TryGetValue leaves actualValue
		/// null, which also maps to dv.
		/// </summary>
		public string GetApplLinkValue( string key, string dv = "" )
		{
			string actualValue = string.Empty;

			if( null == _appLink )
				return dv;

			_appLink.TryGetValue( key, out actualValue );
           
			return ( actualValue == null ) ? dv : actualValue;
		}
		#endregion
	}
}
