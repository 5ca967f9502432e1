/*
 * Builds and runs the top bar shown over the lobby and slot scenes: the coin balance counter, the
 * level/XP bar and XP booster, the collect multiplier gauge, the vault button, the buy-coin/deal
 * buttons and the system popups (spinner, connection fail/lost/problem, not enough coin). The
 * Instance getter finds or creates the component and calls Init, which instantiates the PopUI,
 * SystemUI and TopUI prefabs. InitTopUI and InitCommonUI then cache child objects by name, and
 * most other methods assume those fields are filled. Update runs once-per-second countdowns
 * (booster, multiplier timer, sale/deal expiry), refreshes changed vault data and re-lays out the
 * bar when the aspect ratio changes. HttpPool2's static events are hooked in OnEnable and unhooked
 * in OnDisable, so the network layer can open and close the popups here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using UnityEngine.EventSystems;

namespace SytaTo
{
	public class CTopScene : MonoBehaviour
	{
		private const string LOG_TAG = "TopScene";

		/// <summary>
		/// Cached singleton. The Instance getter fills it and the setter overwrites it; when the
		/// setter has stored a value, the getter returns it without running Init.
		/// </summary>
		public static CTopScene _instance; //instance

		GameObject					_UI				= null;
		GameObject					_topUI			= null; // user Panel
		/// <summary>
		/// PopUI and SystemUI are created with a null parent, so they sit at the scene root, apart
		/// from TopUI.
		/// </summary>
		GameObject					_popUI			= null;	// static popup section.
		GameObject					_sysUI			= null;	// system popup section.

		Button						_btnLobby	  	= null;	// Button lobby	
		Button						_btnLobby_s	  	= null;	// Button lobby
		GameObject					_logo		= null;	// Game Logo

		Button						_btnHelp		= null;	// Button help
		Button					    _btnHelp_s		= null;	// Button help vertical
		GameObject					_badgeNewHelp	= null;	// new tto reply icon

		Button						_btnOption		= null;	// Button Option
		Button						_btnOption_s	= null;	// Button Option vertical

		Button						_btnVault		= null;	// Button Vault
		Button						_btnVault_s		= null;	// Button Vault
		/// <summary>
		/// Found only under the small vault button. Every vault refresh hides it, and
		/// OnButtonVaultLock toggles it while the vault is prohibited or in an unknown state.
		/// </summary>
		GameObject					_overUnlock 	= null;
		// Vault Top Section current Vault size Over
		GameObject					_overMax		= null;
		GameObject					_over			= null;
		GameObject					_overMax_s		= null;
		GameObject					_over_s			= null;
		/// <summary>
		/// Set true on pointer enter and false on pointer exit. The delayed hide in
		/// OnMouseExitVault checks it, so entering a hover panel within 0.2 seconds of leaving the
		/// button keeps the panels open.
		/// </summary>
		bool 						_isShowVaultOver= false;

		Text						_txtBalance	  	= null;	// Text balance
		/// <summary>
		/// Counts the displayed coin value from 0 up to 1000000000000000, formatted with thousands
		/// separators.
		/// </summary>
		BENumber					_balance	  	= null;	// balance counting
		RectTransform				_balanceTrans	= null; // balance trans
		GameObject                  _balanceEff     = null;
		/// <summary>
		/// The "Balance" object under PopUI. Its counter mirrors _balance during coin animations in
		/// the lobby, and OnBalanceComplete hides it again.
		/// </summary>
		GameObject					_balanceCanvas	= null;	// canvas for animation coin count
		BENumber					_txtBalanceCanvas = null;
		/// <summary>
		/// One second after each aspect-ratio change, this copies the anchored position and size of
		/// _balanceTrans.
		/// </summary>
		RectTransform				_balanceOverlayTrans = null;  // top overlay balance for vertical
		Button						_btnBalance	 	= null;	// Button buy coins.

		Button						_btnBuyCoin 	= null;	// Button buy coins.
		Button						_btnDeal		= null;
		ImageFont					_dealRemain		= null;

		Text						_txtLevel	  	= null;	// User level
		Image						_barLevel		= null;	// level up bar
		/// <summary>
		/// Current fill of the level bar, tweened toward the XP fraction by SetLevel. _lvXpCur
		/// holds the XP last shown, so an unchanged value skips the animation.
		/// </summary>
		float						_barValue		= 0;
		ulong						_lvXpCur		= 0;	// Cur exp value
		Text						_percentLevel	= null;	// Txt -> 60%
		GameObject					_partLevel		= null;	// 30% ~ 95% -> fire effect
		GameObject					_levelupAni		= null;	// LevelUP -> On -> Animation
		GameObject					_levelBooster	= null;	// Level Booster
		Image						_barLevelBooster= null;	// level up bar
		float						_barBoosterValue= 0;
		Text						_percentLevelBooster = null;	// Txt -> 60%
		GameObject					_partLevelBooster= null;	// 30% ~ 95% -> fire effect
		GameObject					_levelBooster2x = null;
		ImageFont					_remainLevelBooster = null;

		GameObject					_levelPopup	  	= null;	// Level xp check popup
		GameObject					_loadingPopup	= null;	// Loading animation popup
		GameObject					_timeBonusPopup	= null;	// Time bonus collect fade image popup.
		GameObject                  _coinEFF        = null;

		CLoadingLayer				_loadingLayer	= null;	// Loading animation popup layer
		CLevelLayer					_levelLayer		= null;	// Level xp check popup layer
		CoinEffect              	_coinEFFLayer   = null;

		CLoadingLayer				_purchaseWaitLayer = null;
		CConnectLostLayer			_connectLostlayer = null;
		CConnectProblemLayer		_connectProblemLayer = null;
		CNotEnoughCoinLayer			_notEnoughCoinLayer = null;

		Button						_btnLevel	  	= null;	// Button level up

		// update background
		GameObject					_collectMulti		= null;
		Image						_collectMultiBarImage	= null;
		GameObject					_collectMultiADD		= null;
		GameObject					_collectMultiGaugeEFF	= null;
		GameObject					_collectMultiEff		= null;

		GameObject					_collectMultiTime		= null;
		Text						_collectMultiTimeText	= null;

		GameObject					_mysteryComplete		= null;
		bool						_isMissionComplete		= false;

		GameObject					_screenBlock	= null;	// for screen block.
		/// <summary>
		/// Displayed multiplier, tweened toward GameUser.Multiplier. The -1 start is raised to 1 on
		/// the first update, so the first comparison is made against 1.
		/// </summary>
		double 						_multiplier	= -1;
		/// <summary>
		/// Age in seconds of the multiplier effect in the lobby. Every time it passes the 10-second
		/// life, the effect object is switched off and on again.
		/// </summary>
		float						fMultiplierEffAge = 0;
		float						fMultiplierEffLife = 10;

		CConnectFailLayer			_connWaitLayer = null;
		/// <summary>
		/// Last seen aspect ratio. It starts at 0, so the first UpdateLevelBar call always applies
		/// a layout.
		/// </summary>
		private float _aspectRatio;
		/// <summary>
		/// These hold the next Time.time at which each once-per-second task may run. Each one is
		/// pushed 1 second ahead when it fires.
		/// </summary>
		private float _deltaLevelBar;
		private float _deltaLevelBooster;
		private float _saleTimeCheck;
		private float _multiTimeCheck;
		private bool _saleStatusChanged;
		private float _lastTimeCheck;
		/// <summary>
		/// Stamp from TimeUtil.GetTimeStamp, refreshed once a second by Update. OnApplicationPause
		/// compares it against the time on resume.
		/// </summary>
		private long _lastUpdateTime;
		private GameObject _bgObject;
		private bool _loadingComplete;

		public delegate void OnEventEntryCallback (PointerEventData data);

		/// <summary>
		/// Adds one EventTrigger entry whose listener casts the BaseEventData to PointerEventData
		/// before calling back. It is only used here with PointerEnter and PointerExit, which
		/// deliver pointer data.
		/// </summary>
		void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, OnEventEntryCallback call)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry ();
			entry.eventID = type;
			entry.callback.AddListener ((data) => { call((PointerEventData)data); });
			trigger.triggers.Add (entry);
		}


		/// <summary>
		/// Lazy singleton. When nothing is cached, it looks for a scene instance or creates a new
		/// GameObject carrying the component, then runs Init on it.
		/// </summary>
		public static CTopScene Instance 
		{
			get 
			{
				if (_instance != null) {
					return _instance;
				}

				_instance = FindObjectOfType (typeof(CTopScene)) as CTopScene;
				if (_instance == null) {
					GameObject obj = new GameObject ("CTopScene");
					_instance = obj.AddComponent (typeof(CTopScene)) as CTopScene;
				}

				// Init instantiates the UI prefabs. Clearing _instance through the setter and
				// reading Instance again builds a fresh set of top, popup and system UI.
				_instance.Init();

				return _instance;
			}
			set
			{ 
				_instance = value;
			}
		}

		#region Public Property
		public GameObject PopUI { get { return _popUI; } }

		public GameObject SysUI { get { return _sysUI; } }

		public GameObject LobbyBtn { get { return	_btnLobby.gameObject; } }
		public GameObject LobbyBtn_s { get { return _btnLobby_s.gameObject; } }
		public GameObject Logo { get { return _logo; } }

		public GameObject HelpBtn { get { return	_btnHelp.gameObject; } }
		public GameObject HelpBadge { get { return _badgeNewHelp; }}

		public BENumber Balance { get { return _balance; } set { _balance = value; } }
		public bool IsMissionComplete { get { return _isMissionComplete; } set { _isMissionComplete = value; } }

		public CLoadingLayer loadinglayer { get { return _loadingLayer; } }
		public CLevelLayer levellayer { get { return _levelLayer; } }
		public CLoadingLayer purchaseWaitingLayer { get { return _purchaseWaitLayer; } }

		/// <summary>
		/// The "Block" object lives under SystemUI. Nothing happens before Init has found it.
		/// </summary>
		public void	ShowScreenBlock(bool active)
		{
			if (_screenBlock != null)
				_screenBlock.SetActive (active);
		}

		public bool IsPopupNow()
		{
			return CPopupManager.Instance.IsPopUpExist;
		}

		public void setIsPopupNow(bool value)
		{ 
			CPopupManager.Instance.IsPopUpExist = value; 
		}

		public CConnectFailLayer ConnectWaitLayer { get { return _connWaitLayer; } }
		#endregion

		/// <summary>
		/// Turns on the BG Animation that Init switched off. It needs Init to have run, and it
		/// enables the animation whether complete is true or false.
		/// </summary>
		public void SetLoadingComplete(bool complete)
		{
			_loadingComplete = complete;
			var animator = _bgObject.GetComponent<Animation>();
			animator.enabled = true;
		}

		/// <summary>
		/// Subscribes to the static HttpPool2 events. OnDisable removes the same seven handlers, so
		/// a disabled or destroyed bar stops receiving network popups.
		/// </summary>
		void OnEnable()
		{
			HttpPool2.ShowConnectProblemPopup += ShowConnectProblemPopup;
			HttpPool2.ShowConnectLostPopup += ShowConnectLostPopup;
			HttpPool2.ShowNotEnoughCoinPopup += ShowNotEnoughCoinPopup;
			HttpPool2.HideWaitSpinner += HideWaitSpinnerPopup;
			HttpPool2.ShowWaitSpinner += ShowWaitSpinnerPopup;
			HttpPool2.HideResponseDelay += HideResponseDelayPopup;
			HttpPool2.ShowResponseDelay += ShowResponseDelayPopup;
		}

		void OnDisable()
		{
			HttpPool2.ShowConnectProblemPopup -= ShowConnectProblemPopup;
			HttpPool2.ShowConnectLostPopup -= ShowConnectLostPopup;
			HttpPool2.ShowNotEnoughCoinPopup -= ShowNotEnoughCoinPopup;
			HttpPool2.HideWaitSpinner -= HideWaitSpinnerPopup;
			HttpPool2.ShowWaitSpinner -= ShowWaitSpinnerPopup;
			HttpPool2.HideResponseDelay -= HideResponseDelayPopup;
			HttpPool2.ShowResponseDelay -= ShowResponseDelayPopup;
		}

		public void HideWaitSpinnerPopup()
		{
			ShowWaitSpinner(false);
		}

		public void ShowWaitSpinnerPopup()
		{
			ShowWaitSpinner(true);
		}

		public void HideResponseDelayPopup()
		{
			ShowResponseDelay(false);
		}

		public void ShowResponseDelayPopup()
		{
			ShowResponseDelay(true);
		}

		/// <summary>
		/// On resume only: if a store purchase was in progress, the flag is cleared and the player
		/// stays put. Otherwise the gap since the last Update stamp is checked; for example, last
		/// 1000 and now 1301 gives 301, which is over 300, so the login scene replaces the current
		/// one. While _lastUpdateTime is still 0, no check is made.
		/// </summary>
		void OnApplicationPause(bool paused)
		{
			if (!paused)
			{
				if (CStoreManager.Instance.IsPurchasingState)
				{
					CStoreManager.Instance.IsPurchasingState = false;
				}
				else
				{
					var diff = TimeUtil.GetTimeStamp() - _lastUpdateTime;
					if (_lastUpdateTime > 0 &&  diff > 300)
					{
						CSceneManager.Instance.ReplaceLoginScene();
					}
				}
			}
		}

		// topImage update -> Hide or Show
		public void Init()
		{
			GameUser user = GameUser.Instance;
			_loadingComplete = false;

			// Find UI parent.
			_UI				= GameObject.Find("UI");
			// TopUI is parented to the scene's "UI" object. The other two are root objects.
			_popUI			= CSceneManager.Instance.CreatePrefab(null, "topframe", "PopUI");
			_sysUI			= CSceneManager.Instance.CreatePrefab(null, "topframe", "SystemUI");
			_topUI			= CSceneManager.Instance.CreatePrefab(_UI, "topframe", "TopUI");

			// The BG animation stays off until SetLoadingComplete enables it.
			_screenBlock	= ObjectUtil.Find(_sysUI, "Block", true);
			_bgObject = ObjectUtil.Find(_topUI, "BG", true);
			var animator = _bgObject.GetComponent<Animation>();
			animator.enabled = false;

			// Order matters. InitTopUI fills the level, balance, vault and button fields that
			// SetLevel and the code below read, and InitCommonUI needs _popUI and SysUI already
			// created.
			InitTopUI();
			InitCommonUI();
			SetLevel(true);

			// was it lobby scene enter ?
			if (CGameManager.Instance.GameKind > 0) {
				_btnLobby.interactable = true;
				_btnLobby_s.interactable = true;
				_btnHelp.interactable = false;
				_btnHelp_s.interactable = false;
				LobbyBtn.SetActive(true);
				_btnLobby_s.gameObject.SetActive(true);
				HelpBtn.SetActive(false);
				_btnHelp_s.gameObject.SetActive(false);
			} else {
				_btnLobby.interactable = false;
				_btnLobby_s.interactable = false;
				_btnHelp.interactable = true;
				_btnHelp_s.interactable = true;
				LobbyBtn.SetActive(false);
				_btnLobby_s.gameObject.SetActive(false);
				HelpBtn.SetActive(true);
				_btnHelp_s.gameObject.SetActive(true);
			}

			// When Place is 0 or more, the wait spinner is hidden.
			if (CGameManager.Instance.Place > -1) {
				ShowWaitSpinner(false);
			}
		}

		/// <summary>
		/// Per frame, this does three jobs. Once a second it closes the level popup if the left
		/// mouse button is held. Once a second it counts down the XP booster. Whenever the screen
		/// aspect ratio differs from the cached one, it re-lays out the buttons and redraws the
		/// level bar.
		/// </summary>
		private void UpdateLevelBar()
		{
			if( Time.time > _deltaLevelBar )
			{
				_deltaLevelBar = Time.time + 1.0f;

				// The button state is sampled only on the once-per-second tick, so the press must
				// be held at that moment.
				if( Input.GetMouseButton(0) && _levelLayer != null && _levelLayer.isActive() )
				{
					_levelLayer.Hide(true);
				}
			}

			if( Time.time > _deltaLevelBooster )
			{
				_deltaLevelBooster = Time.time + 1.0f;

				if(GameUser.Instance.IsXpBooster)
				{
					// Shows the remaining time, then decrements it. With 2 left it shows 2 and
					// stores 1; the next tick shows 1, stores 0 and turns the booster display off.
					_remainLevelBooster.text = TimeUtil.GetLeftTime(GameUser.Instance.XpBoosterReamin--);
					if( GameUser.Instance.XpBoosterReamin <= 0 )
					{
						GameUser.Instance.IsXpBooster = false;
						SetLevelBooster(false);
					}
				}
			}

			var ratio = SystemUtil.GetScreenAspectRatio();
			if (_aspectRatio != ratio)
			{
				_aspectRatio = ratio;
				
				_btnOption.gameObject.SetActive(true);

				// Runs one second later, independent of time scale, and copies the rect only after
				// the new preferred widths below have been set.
				DOVirtual.DelayedCall(1.0f, () =>
				{
					_balanceOverlayTrans.anchoredPosition = new Vector2(_balanceTrans.anchoredPosition.x, _balanceTrans.anchoredPosition.y);
					_balanceOverlayTrans.sizeDelta = new Vector2(_balanceTrans.sizeDelta.x, _balanceTrans.sizeDelta.y);
				}, true);

				// The bands are checked in increasing order of the SystemUtil ratio constants. Up
				// to 16:9: large vault and lobby/help buttons, widths 350/280. Up to 16:10: small
				// vault, 295/320. Up to 3:2: small vault, 250/280. Beyond 3:2: small vault and
				// small lobby/help buttons, 250/280.
				if (SystemUtil.SCREEN_RATIO_2_1 >= ratio)
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(true);
						_btnLobby_s.gameObject.SetActive(false);
					} else {
						_btnHelp.gameObject.SetActive(true);
						_btnHelp_s.gameObject.SetActive(false);
					}

					_btnVault.gameObject.SetActive(true);
					_btnVault_s.gameObject.SetActive(false);
				
					// not support.
					// check trim tops.
					UpdateButtonLayout(350, 280);
				}
				else if (SystemUtil.SCREEN_RATIO_2_1 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_9)
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(true);
						_btnLobby_s.gameObject.SetActive(false);
					} else {
						_btnHelp.gameObject.SetActive(true);
						_btnHelp_s.gameObject.SetActive(false);
					}

					_btnVault.gameObject.SetActive(true);
					_btnVault_s.gameObject.SetActive(false);

					// not support.
					// check trim tops.
					UpdateButtonLayout(350, 280);
				}
				else if (SystemUtil.SCREEN_RATIO_16_9 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_10)
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(true);
						_btnLobby_s.gameObject.SetActive(false);
					} else {
						_btnHelp.gameObject.SetActive(true);
						_btnHelp_s.gameObject.SetActive(false);
					}

					_btnVault.gameObject.SetActive(false);
					_btnVault_s.gameObject.SetActive(true);

					// support in..
					// no trim top. 5:6
					UpdateButtonLayout(295, 320);
				}
				else if (SystemUtil.SCREEN_RATIO_16_10 < ratio && ratio <= SystemUtil.SCREEN_RATIO_3_2)
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(true);
						_btnLobby_s.gameObject.SetActive(false);
					} else {
						_btnHelp.gameObject.SetActive(true);
						_btnHelp_s.gameObject.SetActive(false);
					}

					_btnVault.gameObject.SetActive(false);
					_btnVault_s.gameObject.SetActive(true);

					// support in..
					// trimmon top. 9:16
					UpdateButtonLayout(250, 280);
				}
				else if (SystemUtil.SCREEN_RATIO_3_2 < ratio && ratio <= SystemUtil.SCREEN_RATIO_4_3)
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(false);
						_btnLobby_s.gameObject.SetActive(true);
					} else {
						_btnHelp.gameObject.SetActive(false);
						_btnHelp_s.gameObject.SetActive(true);
					}

					_btnVault.gameObject.SetActive(false);
					_btnVault_s.gameObject.SetActive(true);

					// support in..
					// trimmon top. 3:4
					UpdateButtonLayout(250, 280);
				}
				else
				{
					if (CGameManager.Instance.GameKind > 0) {
						_btnLobby.gameObject.SetActive(false);
						_btnLobby_s.gameObject.SetActive(true);
					} else {
						_btnHelp.gameObject.SetActive(false);
						_btnHelp_s.gameObject.SetActive(true);
					}

					_btnVault.gameObject.SetActive(false);
					_btnVault_s.gameObject.SetActive(true);

					// support in..
					// trimmon top. 29:40
					UpdateButtonLayout(250, 280);
				}

				// Forces the level bar to redraw, so the particle offset uses the width factor for
				// the new ratio band.
				SetLevel(true);
			}
		}

		// update balance or level width.
		void UpdateButtonLayout(int balanceWidth, int levelWidth)
		{
			var ble = _btnBalance.gameObject.GetComponent<LayoutElement>();
			ble.preferredWidth = balanceWidth;

			var lle = _btnLevel.gameObject.GetComponent<LayoutElement>();
			lle.preferredWidth = levelWidth;
		}

		// update Sale Discount and Deal,buy button images
		private void CheckSaleTime()
		{
			if( Time.time > _saleTimeCheck )
			{
				_saleTimeCheck = Time.time + 1.0f;

				GameUser user = GameUser.Instance;

				if(user.IsSale)
				{
					long startsale	= user.SaleStart;
					long endsale	= user.SaleEnd;
					long timestamp = TimeUtil.GetTimeStamp();

					if (startsale <= timestamp && timestamp <= endsale)
						user.IsSale		= true;
					else
					{
						user.IsSale		= false;
						_saleStatusChanged = true;
					}
				}

				// is changed? -> update
				if( _saleStatusChanged )
				{
					_saleStatusChanged = false;
					InitBuyButton();
				}
				else if (user.IsChangedPurchased)
				{
					user.IsChangedPurchased = false;
					InitBuyButton();
				}

				// Deal countdown: it shows the remaining time, then decrements. At 0 or below, it
				// clears both deal flags first, so the countdown stops, and then reloads store
				// items. The buy buttons are rebuilt whether the request succeeds or fails.
				if (user.IsDeal || user.IsWelcomeOffer) {
					
					if( _dealRemain != null	)
					{
						_dealRemain.text = TimeUtil.GetLeftTime(GameUser.Instance.DealReamin);
					}
					GameUser.Instance.DealReamin--;

					// 종료 체크!!
					if (GameUser.Instance.DealReamin <= 0)
					{
						user.IsDeal = false;
						user.IsWelcomeOffer = false;

						CWebProtocol.StoreItem().Call((data) => {

							CWebProtocolParser.ParseStoreItem(data);
							InitBuyButton();
						}, (msg) => {

							InitBuyButton();
						});
					}
				}
			}
		}

		void HideMultiplierEffect()
		{
			_collectMultiEff.SetActive(false);
		}

		/// <summary>
		/// Shows the child named after the integer part of the multiplier and hides the others,
		/// among "1x" to "20x". For example, 3.7 becomes "3x", which scales in with a bounce and
		/// fades in over 0.5 seconds. A value outside 1–20 matches no child, so all are hidden. The
		/// flash effect turns off after 2 seconds.
		/// </summary>
		void ChangeMultiplierFont(double multiplier)
		{
			_collectMultiEff.SetActive(true);

			DOVirtual.DelayedCall(2.0f, HideMultiplierEffect);
				
			for (int i = 1; i <= 20; ++i) {
				var strmul = string.Format ("{0}x", (int)multiplier);
				var name = string.Format ("{0}x", i);

				GameObject go = ObjectUtil.Find (_collectMulti, name, true);
				if (go != null) {
					if (strmul == name) {
						go.SetActive (true);
						go.transform.localScale = Vector3.zero;
						go.transform.DOScale (new Vector3 (1, 1), 0.5f).SetEase (Ease.InOutBounce);

						var image = go.GetComponent<Image> ();
						// The zero-length fade sets alpha to 0 at once, so the next fade always
						// starts from transparent.
						image.DOFade (0.0f, 0.0f);
						image.DOFade (1.0f, 0.5f);
					} else {
						go.SetActive (false);
					}
				}
			}
		}

		/// <summary>
		/// Hides the add marker now and the gauge effect one second later.
		/// </summary>
		void EndMultiplier()
		{
			_collectMultiADD.SetActive (false);

			DOVirtual.DelayedCall (1.0f, () => {
				_collectMultiGaugeEFF.SetActive (false);
			});
		}

		// 터스 획득시 이펙트 생성
		public	void	UpdateMultiplier(double m)
		{
			var image = _collectMultiBarImage;

			var progress = _multiplier - (int)_multiplier;
			image.fillAmount = (float)progress;

			_collectMultiADD.transform.localPosition = new Vector3(0, 50.0f * (float)progress);
		}

		/// <summary>
		/// Per frame, this moves the displayed multiplier toward the user's value. A new 0.2-second
		/// tween starts only while the add marker is hidden, and EndMultiplier hides it again when
		/// the tween finishes. A later change therefore waits for the running tween to end.
		/// </summary>
		private	void UpdateMultiplier()
		{
			if( CGameManager.Instance.GameKind < 1 && _collectMultiEff != null )
			{
				fMultiplierEffAge += Time.deltaTime;
				if (fMultiplierEffAge > fMultiplierEffLife) {
					fMultiplierEffAge = 0;
					_collectMultiEff.SetActive (false);
					_collectMultiEff.SetActive (true);
				}
			}
			double usermul = GameUser.Instance.Multiplier;
			int remainTime = GameUser.Instance.MultiCollectTime;

			if (_multiplier < 1)
				_multiplier = 1;

			// An exact 1 becomes 1.0001, which passes the > 1 test below. The display then tweens
			// to a gauge fill of almost zero.
			if (usermul == 1) {
				// delay check.
				usermul = 1.0001;
			}

			if (usermul > 1) {
				// 폰트 변경.
				if ((int)_multiplier != (int)usermul) {
					ChangeMultiplierFont (usermul);
				}

				if (_multiplier != usermul && _collectMultiADD.activeSelf == false) {

					_collectMultiADD.SetActive (true);
					if (_collectMultiGaugeEFF.activeSelf) {
						_collectMultiGaugeEFF.SetActive(false);
					}
					_collectMultiGaugeEFF.SetActive (true);

					(DOTween.To (() => _multiplier, x => _multiplier = x, usermul, 0.2f)).OnUpdate (() => UpdateMultiplier(_multiplier)).OnComplete (() => EndMultiplier());
				}
			}

			// Once a second, this shows the timer at multiplier 20 and displays the remaining time
			// before decrementing it. At 0 or below, it resets to 86400, the same 24 hours as the
			// "24:00:00" text set in InitTopUI.
			if( Time.time > _multiTimeCheck )
			{
				_multiTimeCheck = Time.time + 1.0f;

				if ( GameUser.Instance.Multiplier == 20 ) {
					_collectMultiTime.SetActive(true);
				}
					
				_collectMultiTimeText.text = TimeUtil.GetLeftTime(GameUser.Instance.MultiplierRemain--); 

				if( GameUser.Instance.MultiplierRemain <= 0 )
				{
					GameUser.Instance.MultiplierRemain = 86400;
				}
			}
		}

		void Update()
		{
			// The stamp keeps moving only while frames run, so after a pause it marks when the app
			// stopped updating.
			if( Time.time > _lastTimeCheck )
			{
				_lastTimeCheck = Time.time + 1.0f;
				_lastUpdateTime = TimeUtil.GetTimeStamp();
			}
				

			UpdateLevelBar();
			UpdateMultiplier();
			UpdateVault();

			CheckSaleTime();

			// The Android back key goes to the lobby only from inside a game (GameKind > 0).
			if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape) && CGameManager.Instance.GameKind > 0) {
				ToLobby ();
			}
		}

		/// <summary>
		/// Sets up PopUI and SystemUI. PopUI's canvas is pointed at the camera named "POPCamera";
		/// if none exists, the canvas camera is left as it was.
		/// </summary>
		void InitCommonUI()
		{
			// 팝업 캔버스 카메라 업데이트 -> 독립 구성
			Canvas canvas = _popUI.GetComponent<Canvas>();
			foreach (Camera camera in Camera.allCameras)
			{
				if (camera.name == "POPCamera")
				{
					canvas.worldCamera = camera;
					break;
				}
			}

			// for vertical only
			var balances		= ObjectUtil.Find(_popUI, "Balance", true);
			_balanceOverlayTrans = ObjectUtil.Find(balances, "Grid", true).GetComponent<RectTransform>();

			// Loading Layer
			_loadingPopup		= CSceneManager.Instance.CreatePrefab(SysUI, "topframe", "SpinnerWait");
			_loadingLayer		= _loadingPopup.AddComponent<CLoadingLayer>();
			// As the first sibling under SystemUI, the spinner is drawn beneath the system popups
			// added after it.
			_loadingPopup.transform.SetAsFirstSibling();
			_loadingPopup.SetActive(false);

			GameObject tempImage = CPopupManager.Instance.CreatePrefab (SysUI, "commonpop", "ConnectFail");
			_connWaitLayer = tempImage.AddComponent<CConnectFailLayer> ();

			GameObject tempPurchase		= CSceneManager.Instance.CreatePrefab(SysUI, "topframe", "PurchaseWait");
			_purchaseWaitLayer			= tempPurchase.AddComponent<CLoadingLayer>();
			_purchaseWaitLayer.Hide(false);

			// Payment Check Manager
			CPaymentCheck.Instance.SetPurchaseResultLayer(PopUI, _purchaseWaitLayer);
		}

		/// <summary>
		/// Finds and wires every TopUI child by name and builds both coin counters. It ends by
		/// setting up the buy and vault buttons. UpdateVault needs _btnVault, so InitVaultButton
		/// must come before it.
		/// </summary>
		public void InitTopUI()
		{
			GameUser user = GameUser.Instance;

			RectTransform trans = _topUI.GetComponent<RectTransform>();
			// Zero offsets stretch TopUI to fill its parent rect exactly.
			trans.offsetMin = new Vector2(0,0);
			trans.offsetMax = new Vector2(0,0);

			// Balance.
			var balance		= ObjectUtil.Find(_topUI, "Balance", true);
			GameObject balance_obj			= ObjectUtil.Find(balance, "Value", true);
			_balanceEff     = ObjectUtil.Find(balance, "CoinEFF", true);
			_balanceEff.SetActive(false);
			_txtBalance		= balance_obj.GetComponent<Text>();
			_btnBalance = balance.GetComponent<Button>();
			_btnBalance.onClick.AddListener(() => OnButtonBuyCoin());
			balance.AddComponent<RaycastFilter>();
			_balanceTrans	= balance.GetComponent<RectTransform>();

			// Starts at the user's current coins. OnBalanceComplete is named as the receiver here
			// and for the canvas counter below, so renaming that method needs these strings
			// changed too.
			_balance		= new BENumber(BENumber.IncType.VALUE, "#,##0", 0, 1000000000000000, user.Coin);
			_balance.AddUIText(_txtBalance);
			_balance.SetReceiver(gameObject, "OnBalanceComplete");

			// Balance Animation canvas obj.
			// this is temporary ==> if new scene is loaded. -> Auto destroy !!!
			GameObject objCanvas = CSceneManager.Instance.CreatePrefab (null, "topframe", "CoinCanvas");
			objCanvas.name = "CoinCanvas";
			objCanvas.SetActive(true);

			_balanceCanvas		= ObjectUtil.Find(_popUI, "Balance", true);
			Text canvasText	= ObjectUtil.Find(_balanceCanvas, "Value", true).GetComponent<Text>();
			_txtBalanceCanvas		= new BENumber(BENumber.IncType.VALUE, "#,##0", 0, 1000000000000000, user.Coin);
			_txtBalanceCanvas.AddUIText(canvasText);
			_txtBalanceCanvas.SetReceiver(gameObject, "OnBalanceComplete");

			// Level.
			var level			= ObjectUtil.Find(_topUI, "Level", true);
			_txtLevel		= ObjectUtil.Find(level, "Value", true).GetComponent<Text>();
			_barLevel		= ObjectUtil.Find(level, "Bar", true).GetComponent<Image>();

			_partLevel		= ObjectUtil.Find(level, "Particle", true);
			_percentLevel	= ObjectUtil.Find(level, "Percent", true).GetComponent<Text>();
			_percentLevel.text = string.Empty;
			_partLevel.SetActive(false);

			_levelupAni		= ObjectUtil.Find(level, "LevelUp", true);
			_levelupAni.SetActive(false);


			// Booster
			_levelBooster			= ObjectUtil.Find(_topUI, "Boost", true);
			_barLevelBooster		= ObjectUtil.Find(_levelBooster, "Bar", true).GetComponent<Image>();

			_partLevelBooster		= ObjectUtil.Find(_levelBooster, "Particle", true);
			_percentLevelBooster	= ObjectUtil.Find(_levelBooster, "Percent", true).GetComponent<Text>();
			_percentLevelBooster.text = string.Empty;
			_partLevelBooster.SetActive(false);

			GameObject remain_booster = ObjectUtil.Find(_levelBooster, "Time", true);
			_remainLevelBooster = remain_booster.GetComponent<ImageFont>();

			// x2 
			GameObject bg			= ObjectUtil.Find(level, "BG", true);

			_levelBooster2x			= ObjectUtil.Find(level, "2XImg", true);

			_levelPopup		= ObjectUtil.Find(_topUI, "LevelCheck", true);
			// AddComponent on an inactive object delays Awake, so the popup is switched on first
			// so that CLevelLayer's Awake runs, then hidden.
			_levelPopup.SetActive(true);
			_levelLayer		= _levelPopup.AddComponent<CLevelLayer>();
			_levelPopup.SetActive(false); // after Awake.

			//Button/
			_btnLobby		= ObjectUtil.Find(_topUI, "Btn_Lobby", true).GetComponent<Button>();
			_btnLobby.onClick.AddListener( () => OnButtonLobby() );
			_btnLobby.gameObject.AddComponent<RaycastFilter>();

			_btnLobby_s		= ObjectUtil.Find(_topUI, "Btn_Lobby_S", true).GetComponent<Button>();
			_btnLobby_s.onClick.AddListener( () => OnButtonLobby() );
			_btnLobby_s.gameObject.AddComponent<RaycastFilter>();

			var btnhelp		= ObjectUtil.Find(_topUI, "Btn_Help", true);
			_btnHelp		= btnhelp.GetComponent<Button>();
			_btnHelp.onClick.AddListener( () => OnButtonHelp() );
			_btnHelp.gameObject.AddComponent<RaycastFilter>();

			_btnHelp_s		= ObjectUtil.Find(_topUI, "Btn_Help_S", true).GetComponent<Button>();
			_btnHelp_s.onClick.AddListener( () => OnButtonHelp() );
			_btnHelp_s.gameObject.AddComponent<RaycastFilter>();

			// Multiplier
			_collectMulti		= ObjectUtil.Find(_topUI, "Multiplier", true);
			_collectMultiBarImage = ObjectUtil.Find (_collectMulti, "Bar", true).GetComponent<Image>();
			_collectMultiADD	= ObjectUtil.Find (_collectMulti, "ADD", true);
			_collectMultiGaugeEFF = ObjectUtil.Find (_collectMulti, "GaugeEFF", true);
			_collectMultiEff	= ObjectUtil.Find (_collectMulti, "EFF", true);

			_collectMultiTime	= ObjectUtil.Find (_collectMulti, "Time", true);
			_collectMultiTimeText	= ObjectUtil.Find (_collectMultiTime, "Text", true).GetComponent<Text>();
			_collectMultiTimeText.text = "24:00:00";
			// The timer starts visible only at multiplier 20. Otherwise it appears when the
			// multiplier button is pressed.
			if ( GameUser.Instance.Multiplier == 20 ) {
				_collectMultiTime.SetActive(true);
			}

			Button btnMulti = _collectMulti.GetComponent<Button> ();
			btnMulti.onClick.AddListener (() => OnButtonMultiplier ());
			
			_badgeNewHelp	= ObjectUtil.Find (btnhelp, "New", true);
			_badgeNewHelp.SetActive(false);

			_btnOption		= ObjectUtil.Find(_topUI, "Btn_Option", true).GetComponent<Button>();
			_btnOption.onClick.AddListener( () => OnButtonOption() );
			_btnOption.gameObject.AddComponent<RaycastFilter>();


			// The same "Level" object found above. Its LayoutElement width is set by
			// UpdateButtonLayout.
			_btnLevel		= ObjectUtil.Find(_topUI, "Level", true).GetComponent<Button>();
			_btnLevel.onClick.AddListener( () => OnButtonLevel() );



			// Logo
			var logo = ObjectUtil.Find(_topUI, "Logo", true);

			_logo = logo;
			RefreshNewVersionBadge();
			InitBuyButton();
			InitVaultButton();
			UpdateVault(true);
		}

		void InitVaultButton()
		{
			VaultData vault = CGameManager.Instance.VaultData;

			GameObject objBtnVault	= ObjectUtil.Find(_topUI, "Btn_Vault", true);
			_btnVault = objBtnVault.GetComponent<Button>();

			GameObject objBtnVault_s	= ObjectUtil.Find(_topUI, "Btn_Vault_S", true);
			_btnVault_s = objBtnVault_s.GetComponent<Button>();

			// The unlock hint exists only on the small vault button.
			_overUnlock = ObjectUtil.Find(objBtnVault_s, "OverUnlock", true);
			_overUnlock.SetActive(false);
		}

		/// <summary>
		/// Listeners are cleared before adding, because UpdateVault calls this on every refresh.
		/// The EventTrigger entries are added only when the component is first created, so repeated
		/// refreshes do not duplicate them.
		/// </summary>
		void InitVaultUI(Button btnVault)
		{
			btnVault.onClick.RemoveAllListeners();
			btnVault.onClick.AddListener(() => OnButtonVault());
			btnVault.gameObject.AddComponent<RaycastFilter>();

			EventTrigger trigger = btnVault.gameObject.GetComponent<EventTrigger>();
			if (trigger == null)
			{
				trigger = btnVault.gameObject.AddComponent<EventTrigger>();
				AddEventTriggerEntry(trigger, EventTriggerType.PointerEnter, OnMouseOverVault);
				AddEventTriggerEntry(trigger, EventTriggerType.PointerExit, OnMouseExitVault);
			}
		}

		/// <summary>
		/// Fills the caller's hover panel fields by reference. Only the max panel is clickable.
		/// Both panels get PointerEnter, so hovering a panel counts as still hovering the vault.
		/// </summary>
		void InitVaultOver(GameObject vaultBtn, ref GameObject overMax, ref GameObject over)
		{
			overMax = ObjectUtil.Find(vaultBtn, "OverPopMax", true);
			over = ObjectUtil.Find(vaultBtn, "OverPop", true);

			var buttonMax = overMax.GetComponent<Button>();
			buttonMax.onClick.RemoveAllListeners();
			buttonMax.onClick.AddListener(() => OnButtonVault());

			var triggerMax = overMax.GetComponent<EventTrigger>();
			if (triggerMax == null)
			{
				triggerMax = overMax.AddComponent<EventTrigger>();
				AddEventTriggerEntry(triggerMax, EventTriggerType.PointerEnter, OnMouseOverVault);
			}

			var triggerOver = over.GetComponent<EventTrigger>();
			if (triggerOver == null)
			{
				triggerOver = over.AddComponent<EventTrigger>();
				AddEventTriggerEntry(triggerOver, EventTriggerType.PointerEnter, OnMouseOverVault);
			}
		}

		/// <summary>
		/// Runs only when VaultData is flagged changed or when forced, and it clears the flag.
		/// PROGRESSING and LOCKED wire both buttons and their hover panels, and show the fancysize
		/// text in the processing or max badge. PROHIBITED and any other status show the lock
		/// badge, and the small button then only toggles the unlock hint. The badges are looked up
		/// only under the large button.
		/// </summary>
		public void UpdateVault(bool force = false)
		{
			VaultData vault = CGameManager.Instance.VaultData;

			if (vault.isChanged || force)
			{
				vault.isChanged = false;

				GameObject objLock		= ObjectUtil.Find(_btnVault.gameObject, "Lock", true);
				GameObject objProcess	= ObjectUtil.Find(_btnVault.gameObject, "Processing", true);
				GameObject objMax		= ObjectUtil.Find(_btnVault.gameObject, "Max", true);

				if (_overUnlock != null)
				{
					_overUnlock.SetActive(false);
				}

				if (vault.status == "PROHIBITED")
				{
					objLock.SetActive(true);
					objProcess.SetActive(false);
					objMax.SetActive(false);

					_btnVault_s.onClick.RemoveAllListeners();
					_btnVault_s.onClick.AddListener(() => OnButtonVaultLock());
				}
				else if (vault.status == "PROGRESSING")
				{
					InitVaultUI(_btnVault);
					InitVaultOver(_btnVault.gameObject, ref _overMax, ref _over);
					InitVaultUI(_btnVault_s);
					InitVaultOver(_btnVault_s.gameObject, ref _overMax_s, ref _over_s);

					objLock.SetActive(false);
					objProcess.SetActive(true);
					objMax.SetActive(false);

					Text txt = ObjectUtil.Find(objProcess, "Text", true).GetComponent<Text>();
					txt.text = vault.fancysize;
				}
				else if (vault.status == "LOCKED")
				{
					InitVaultUI(_btnVault);
					InitVaultOver(_btnVault.gameObject, ref _overMax, ref _over);
					InitVaultUI(_btnVault_s);
					InitVaultOver(_btnVault_s.gameObject, ref _overMax_s, ref _over_s);

					objLock.SetActive(false);
					objProcess.SetActive(false);
					objMax.SetActive(true);

					Text txt = ObjectUtil.Find(objMax, "Text01", true).GetComponent<Text>();
					txt.text = vault.fancysize;
				}
				else
				{
					objLock.SetActive(true);
					objProcess.SetActive(false);
					objMax.SetActive(false);

					_btnVault_s.onClick.RemoveAllListeners();
					_btnVault_s.onClick.AddListener(() => OnButtonVaultLock());
				}
			}
		}

		/// <summary>
		/// In the LOCKED state, the max panels show the price formatted "##.##": 12.5 gives "12.5",
		/// and 0.5 gives ".5". Otherwise the plain panels show vaultsize as "##,###": 1234567 gives
		/// "1,234,567", and 0 gives an empty string.
		/// </summary>
		public void OnMouseOverVault(PointerEventData data)
		{
			VaultData vault = CGameManager.Instance.VaultData;

			if (vault.status == "LOCKED")
			{
				var overValue = ObjectUtil.Find(_overMax, "CoinValue", true).GetComponent<ImageFont>();

				overValue.text = vault.price.ToString("##.##");

				_overMax.SetActive(true);

				var overValue_s = ObjectUtil.Find(_overMax_s, "CoinValue", true).GetComponent<ImageFont>();

				overValue_s.text = vault.price.ToString("##.##");

				_overMax_s.SetActive(true);
			}
			else
			{
				var overValue = ObjectUtil.Find(_over, "CoinValue", true).GetComponent<Text>();

				overValue.text = vault.vaultsize.ToString("##,###");

				_over.SetActive(true);

				var overValue_s = ObjectUtil.Find(_over_s, "CoinValue", true).GetComponent<Text>();

				overValue_s.text = vault.vaultsize.ToString("##,###");

				_over_s.SetActive(true);
			}

			_isShowVaultOver = true;
		}

		/// <summary>
		/// The flag is cleared now, and the hide is decided 0.2 seconds later, ignoring time scale.
		/// If a PointerEnter on the button or a hover panel sets the flag in between, all four
		/// panels stay open.
		/// </summary>
		public void OnMouseExitVault(PointerEventData data)
		{
			DOVirtual.DelayedCall(0.2f, () =>
			{
				if (!_isShowVaultOver)
				{
					_overMax.SetActive(false);
					_overMax_s.SetActive(false);
					_over.SetActive(false);
					_over_s.SetActive(false);
				}
			}, true);

			_isShowVaultOver = false;
		}

		private void OnButtonVaultLock()
		{
			if (_overUnlock != null)
			{
				_overUnlock.SetActive(!_overUnlock.activeSelf);
			}
		}

		/// <summary>
		/// At multiplier 20 the timer is always shown. Otherwise each press toggles it.
		/// </summary>
		void OnButtonMultiplier()
		{
			if (_collectMultiTime != null) {
				if ( GameUser.Instance.Multiplier == 20 ) {
					_collectMultiTime.SetActive(true);
				} else {
					_collectMultiTime.SetActive( !_collectMultiTime.activeSelf );
				}
			}
		}


		/// <summary>
		/// Hides all six buy variants, then shows one by priority. Sale with first purchase shows
		/// Type05. First purchase alone shows Type06. Sale with a deal or welcome offer shows
		/// Type04, and sale alone shows Type02. A deal or welcome offer alone shows Type03, and
		/// everything else shows Type01. _btnBuyCoin always points to the shown variant. _btnDeal
		/// is reassigned only for Type03–Type06, and _dealRemain only for Type03 and Type04;
		/// otherwise they keep earlier references.
		/// </summary>
		public void InitBuyButton()
		{
			GameObject objBuyCoin	= ObjectUtil.Find(_topUI, "BuyCoins", true);

			GameObject buyCommon	= ObjectUtil.Find(objBuyCoin, "Type01", true);
			GameObject buySale		= ObjectUtil.Find(objBuyCoin, "Type02", true);
			GameObject buyDeal		= ObjectUtil.Find(objBuyCoin, "Type03", true);
			GameObject buyBothX		= ObjectUtil.Find(objBuyCoin, "Type04", true);
			GameObject buyFirstTime	= ObjectUtil.Find(objBuyCoin, "Type05", true);
			GameObject buyWelcome	= ObjectUtil.Find(objBuyCoin, "Type06", true);

			// Hide All.
			buyCommon.SetActive(false);
			buySale.SetActive(false);
			buyDeal.SetActive(false);
			buyBothX.SetActive(false);
			buyFirstTime.SetActive(false);
			buyWelcome.SetActive(false);

			if (GameUser.Instance.IsSale && GameUser.Instance.IsFirstPurchase)
			{
				buyFirstTime.SetActive(true);

				_btnBuyCoin		= ObjectUtil.Find(buyFirstTime, "Btn_Buy", true).GetComponent<Button>();
				if (_btnBuyCoin != null)
				{
					_btnBuyCoin.onClick.RemoveAllListeners();
					_btnBuyCoin.onClick.AddListener( () => OnButtonBuyCoin() );
				}

				_btnDeal		= ObjectUtil.Find(buyFirstTime, "Btn_Deal", true).GetComponent<Button>();

				if (_btnDeal != null)
				{
					_btnDeal.onClick.RemoveAllListeners();
					_btnDeal.onClick.AddListener(() => OnButtonDeal());
				}
			}
			else if (GameUser.Instance.IsFirstPurchase)
			{
				buyWelcome.SetActive(true);

				_btnBuyCoin = ObjectUtil.Find(buyWelcome, "Btn_Buy", true).GetComponent<Button>();

				if (_btnBuyCoin != null)
				{
					_btnBuyCoin.onClick.RemoveAllListeners();
					_btnBuyCoin.onClick.AddListener(() => OnButtonBuyCoin());
				}

				_btnDeal = ObjectUtil.Find(buyWelcome, "Btn_Deal", true).GetComponent<Button>();

				if (_btnDeal != null)
				{
					_btnDeal.onClick.RemoveAllListeners();
					_btnDeal.onClick.AddListener(() => OnButtonDeal());
				}
			}
			else if ( GameUser.Instance.IsSale )
			{
				if ( GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer)
				{
					buyBothX.SetActive(true);

					_btnBuyCoin		= ObjectUtil.Find(buyBothX, "Btn_Buy", true).GetComponent<Button>();
					if( _btnBuyCoin != null )
					{
						_btnBuyCoin.onClick.RemoveAllListeners();
						_btnBuyCoin.onClick.AddListener( () => OnButtonBuyCoin() );
					}

					_btnDeal		= ObjectUtil.Find(buyBothX, "Btn_Deal", true).GetComponent<Button>();

					if( _btnDeal != null )
					{
						_btnDeal.onClick.RemoveAllListeners();
						_btnDeal.onClick.AddListener( () => OnButtonDeal() );
					}

					_dealRemain = ObjectUtil.Find(buyBothX, "Time", true).GetComponent<ImageFont>();
				}
				else
				{
					buySale.SetActive(true);

					_btnBuyCoin = ObjectUtil.Find(buySale, "Btn_Buy", true).GetComponent<Button>();
					if( _btnBuyCoin != null )
					{
						_btnBuyCoin.onClick.RemoveAllListeners();
						_btnBuyCoin.onClick.AddListener( () => OnButtonBuyCoin() );
					}
				}
			}
			else if( GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer) // 기본싸진거 없고 딜하고있으면
			{
				buyDeal.SetActive(true);

				_btnBuyCoin		= ObjectUtil.Find(buyDeal, "Btn_Buy", true).GetComponent<Button>();
				if( _btnBuyCoin != null )
				{
					_btnBuyCoin.onClick.RemoveAllListeners();
					_btnBuyCoin.onClick.AddListener( () => OnButtonBuyCoin() );
				}

				_btnDeal		= ObjectUtil.Find(buyDeal, "Btn_Deal", true).GetComponent<Button>();

				if( _btnDeal != null )
				{
					_btnDeal.onClick.RemoveAllListeners();
					_btnDeal.onClick.AddListener( () => OnButtonDeal() );
				}

				_dealRemain		= ObjectUtil.Find(buyDeal, "Time", true).GetComponent<ImageFont>();
			}
			else
			{
				buyCommon.SetActive(true);

				_btnBuyCoin = ObjectUtil.Find(buyCommon, "Btn_Buy", true).GetComponent<Button>();
				if( _btnBuyCoin != null )
				{
					_btnBuyCoin.onClick.RemoveAllListeners();
					_btnBuyCoin.onClick.AddListener( () => OnButtonBuyCoin() );
				}
			}
		}

		/// <summary>
		/// Only clears the mission-complete flag when it is set.
		/// </summary>
		public void ShowMysteryComplete()
		{
			if (_isMissionComplete)
			{
				_isMissionComplete = false;
			}
		}

		/// <summary>
		/// Shows the "New" badge on the option button when SupportVersion parses and is above
		/// 1.3.4. "1.3.5" and "1.4" show it; "1.3.4", null and unparsable text hide it.
		/// </summary>
		public void RefreshNewVersionBadge()
		{
			{
				GameObject objBtnOption = ObjectUtil.Find(_topUI, "Btn_Option", true);
				GameObject objNew		= ObjectUtil.Find(objBtnOption, "New", true);

				Version supportVersion;
				if (Version.TryParse(GameUser.Instance.SupportVersion, out supportVersion) && supportVersion > new Version("1.3.4"))
				{
					objNew.SetActive(true);
				}
				else
				{
					objNew.SetActive(false);
				}
			}
		}
			
		/// <summary>
		/// coin up popup 가 올라간뒤 canvas 를 Canvas 를 맨뒤로 보내기 => 코인들이 상단에 표시되게 처리!
		///     popup는 자동으로 맨앞으로 옮기기 때문에 Canvas는 맨뒤로 옮겨주어야 한다.
		/// </summary>
		public void	SetLastBalanceCanvas()
		{
			// Moving the canvas last under PopUI draws it above the coin popup, which is raised to
			// the front when opened.
			if (_balanceCanvas != null) {
				_balanceCanvas.transform.SetAsLastSibling ();
			}
		}

		/// <summary>
		/// Creates the coin effect canvas once and reuses it afterwards. The sound and fly
		/// animation from pos play only when popup is true.
		/// </summary>
		public void ShowCoinEFFPopup(bool active, bool popup = true, string pos = "Default")
		{
			if (_coinEFF == null)
			{
				_coinEFF = CSceneManager.Instance.CreatePrefab(null, "topframe", "CoinCanvas");
				_coinEFF.name = "CoinCanvas";
				_coinEFF.SetActive(true);
				_coinEFFLayer = _coinEFF.GetComponent<CoinEffect>();
			}

			if (_coinEFFLayer != null && popup)
			{
				SoundPlayer.Instance.SoundPlayByName( "CommonCoinCollect" ); // COMMON -> GAME -> MY
				_coinEFFLayer.GotoCoinPlay(pos);
			}
		}

		/// <summary>
		/// The lost-connection popup is created on first need, cached, and shown again on each
		/// call.
		/// </summary>
		public void ShowConnectLostPopup()
		{
			if (_connectLostlayer == null)
			{
				_connectLostlayer = CPopupManager.Instance.CreateConnectLostPopup(PopUI);
			}

			if (_connectLostlayer != null)
			{
				_connectLostlayer.Show(PopUI, true);
			}
		}

		/// <summary>
		/// Same create-once-then-show pattern for the connection problem popup.
		/// </summary>
		public void ShowConnectProblemPopup()
		{
			if (_connectProblemLayer == null)
			{
				_connectProblemLayer = CPopupManager.Instance.CreateConnectProblemPopup(PopUI);
			}

			if (_connectProblemLayer != null)
			{
				_connectProblemLayer.Show(PopUI, true);
			}
		}

		/// <summary>
		/// Shows the delay layer only if it is not already shown, and hides it otherwise. It
		/// returns the layer, which is null before InitCommonUI.
		/// </summary>
		public CConnectFailLayer ShowResponseDelay(bool active)
		{
			if (_connWaitLayer != null)
			{
				if (active)
				{
					if (_connWaitLayer.isActive() == false)
						_connWaitLayer.Show(SysUI, true);
				}
				else
					_connWaitLayer.Hide(true);
			}
			return _connWaitLayer;
		}

		/// <summary>
		/// Same create-once-then-show pattern for the not-enough-coin popup.
		/// </summary>
		public void ShowNotEnoughCoinPopup()
		{
			if (_notEnoughCoinLayer == null)
			{
				_notEnoughCoinLayer = CPopupManager.Instance.CreateNotEnoughCoinPopup(PopUI);
			}

			if (_notEnoughCoinLayer != null)
			{
				_notEnoughCoinLayer.Show(PopUI, true);
			}
		}

		public void ShowWaitSpinner(bool active)
		{
			if (_loadingPopup != null)
			{
				_loadingPopup.SetActive(active);
			}
		}

		/// <summary>
		/// Shortcut with no payout, no duration and no effect, so the balance jumps straight to the
		/// new value.
		/// </summary>
		public void SetCoinBalance(double usercoin) // 이펙트 없는 베팅용
		{
			SetCoinBalance(usercoin, 0, 0.0f, false);
		}

		/// <summary>
		/// Negative totals are ignored. The new balance truncates both amounts to whole coins:
		/// 1500.9 plus 200 gives 1700. GameUser.Coin changes at once, and only the display
		/// animates.
		/// </summary>
		public void SetCoinBalance(double usercoin, double paycoin = 0, float duration = 0.0f, bool popup = true, string pos = "Default")
		{
			if (usercoin < 0) return;

			GameUser user = GameUser.Instance;
			var prevcoin = user.Coin;
			var toCoin = (ulong)usercoin + (ulong)paycoin;

			var ustrincNum = string.Format("{0:##,##0}", (double)usercoin);
			var strincNum = string.Format("{0:##,##0}", (double)paycoin);
			var curstr = string.Format ("{0:##,##0}", prevcoin);

			user.Coin = toCoin;

			// balance Animation update
			ShowCoinEFFPopup(true, popup, pos); // effect popup show

			// With a duration and a popup, counting starts after 1 second and runs for 1 second
			// ("LevelUp") or 2 seconds, whatever duration was passed. Without a popup it starts at
			// once and uses duration. With no duration, both counters jump immediately.
			if (duration > 0.0f)
			{
				if (popup)
				{
					if (pos == "LevelUp")
					{
						DOVirtual.DelayedCall(1.0f, () => UpdateCoinAni(toCoin, 1f, popup));
					}
					else
					{
						DOVirtual.DelayedCall(1.0f, () => UpdateCoinAni(toCoin, 2.0f, popup));
					}
				}
				else
				{
					UpdateCoinAni(toCoin, duration, popup);
				}
			}
			else
			{
				_balance.UpdateImmediate(toCoin);

				_balanceCanvas.SetActive(true);
				_txtBalanceCanvas.UpdateImmediate(toCoin);
			}
		}

		/// <summary>
		/// A count already in progress is finished first, so the new count starts from the latest
		/// shown value. The canvas counter follows only in the lobby (GameKind 0).
		/// </summary>
		void UpdateCoinAni(ulong toCoin, float duration, bool popup)
		{
			if (_balance.isCountTween())
			{
				_balance.CountComplete();
			}

			_balance.ChangeTo(toCoin, duration);

			if (CGameManager.Instance.GameKind == 0) {
				_balanceCanvas.SetActive(true);
				_txtBalanceCanvas.ChangeTo(toCoin, duration);
			}

			if (popup)
			{
				_balanceEff.SetActive(true);
			}
		}

		/// <summary>
		/// Skips only the main counter's count. The canvas counter is not touched.
		/// </summary>
		public void CoinAniSkip()
		{
			_balance.SkipCount();
		}

		/// <summary>
		/// Reached as the receiver named in InitTopUI when a counter finishes. It hides the overlay
		/// balance and the coin effect.
		/// </summary>
		void OnBalanceComplete() // event msg
		{
			_balanceCanvas.SetActive(false);
			_balanceEff.SetActive(false);
		}

		/// <summary>
		/// Progress is Xp divided by XpNext, and stays 0 when XpNext is 0. For example, 450 of 600
		/// gives 0.75 and "75%". The text is clamped to "0%" and "99%". The bar tweens over 1
		/// second from its current fill, so after a level-up it runs backward, for example from 0.9
		/// to 0.1. It redraws only when XP changed or force is set.
		/// </summary>
		public void SetLevel(bool force = false)
		{
			GameUser user = GameUser.Instance;
			_txtLevel.text = user.Level.ToString();

			float progress = 0;
			float exp = user.Xp;
			float expnext = user.XpNext;

			if (expnext > 0)
				progress = exp / expnext;

			int percent = (int)(progress * 100);

			if (_lvXpCur != user.Xp || force)
			{
				_lvXpCur = user.Xp;

				if (percent <= 0)
					_percentLevel.text = "0%";
				else if (percent >= 100)
					_percentLevel.text = "99%";
				else 
					_percentLevel.text = percent.ToString ("###") + "%";

				var ratio = SystemUtil.GetScreenAspectRatio();
				var trans = _partLevel.GetComponent<RectTransform>();
				(DOTween.To(() => _barValue, x => _barValue = x, progress, 1.0f)).OnUpdate (() => UpdateLevelUpBar(_barValue, ratio, trans)).OnComplete (() => EndLevelUpBar ());

				if (_levelLayer != null)
				{
					_levelLayer.SetLevel(user.Xp, user.XpNext - user.Xp, user.XpNext, user.LevelReward, user.LevelMaxbet);
				}


				SetLevelBooster( GameUser.Instance.IsXpBooster );
			}
		}

		/// <summary>
		/// The particle's left offset is a band factor times the fill: 170 up to 16:9, 210 up to
		/// 16:10, 165 up to 3:2, and 120 beyond. For example, a fill of 0.5 in the 16:9 band gives
		/// 85. The bands match UpdateLevelBar's layout bands.
		/// </summary>
		void UpdateLevelUpBar(float progress, float ratio, RectTransform trans)
		{
			_barLevel.fillAmount = progress;

			float width = 0;

			if (SystemUtil.SCREEN_RATIO_2_1 >= ratio)
			{
				width = 170.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_2_1 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_9)
			{
				width = 170.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_16_9 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_10)
			{
				width = 210.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_16_10 < ratio && ratio <= SystemUtil.SCREEN_RATIO_3_2)
			{
				width = 165.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_3_2 < ratio && ratio <= SystemUtil.SCREEN_RATIO_4_3)
			{
				width = 120.0f * progress;
			}
			else
			{
				width = 120.0f * progress;
			}

			trans.offsetMin = new Vector2(width, -0.5f);

			if (_partLevel.activeSelf == false)
				_partLevel.SetActive(true);
		}

		/// <summary>
		/// The particle stays visible one second after the bar stops.
		/// </summary>
		void EndLevelUpBar()
		{
			DOVirtual.DelayedCall (1.0f, () => {
				_partLevel.SetActive (false);
			});
		}

		/// <summary>
		/// Shows or hides the booster bar and the 2x mark together. When active, it computes the
		/// same percent and clamping as SetLevel.
		/// </summary>
		public void SetLevelBooster(bool active)
		{
			_levelBooster.SetActive(active);
			_levelBooster2x.SetActive(active);

			if (active == false)
				return;

			GameUser user = GameUser.Instance;  

			float progress = 0;
			float exp = user.Xp;
			float expnext = user.XpNext;

			if (expnext > 0)
				progress = exp / expnext;

			int percent = (int)(progress * 100);

			if (percent <= 0)
			_percentLevelBooster.text = "0%";
			else if (percent >= 100)
			_percentLevelBooster.text = "99%";
			else 
			_percentLevelBooster.text = percent.ToString ("###") + "%";

			var ratio = SystemUtil.GetScreenAspectRatio();
			var trans = _partLevelBooster.GetComponent<RectTransform>();
			(DOTween.To(() => _barBoosterValue, x => _barBoosterValue = x, progress, 1.0f)).OnUpdate(() => UpdateLevelUpBarBooster(_barValue, ratio, trans)).OnComplete(() => EndLevelUpBarBooster());

		}

		/// <summary>
		/// Uses the same band factors as UpdateLevelUpBar, applied to the booster particle.
		/// </summary>
		void UpdateLevelUpBarBooster(float progress, float ratio, RectTransform trans)
		{
			_barLevelBooster.fillAmount = progress;

			float width = 0;

			if (SystemUtil.SCREEN_RATIO_2_1 >= ratio)
			{
				width = 170.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_2_1 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_9)
			{
				width = 170.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_16_9 < ratio && ratio <= SystemUtil.SCREEN_RATIO_16_10)
			{
				width = 210.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_16_10 < ratio && ratio <= SystemUtil.SCREEN_RATIO_3_2)
			{
				width = 165.0f * progress;
			}
			else if (SystemUtil.SCREEN_RATIO_3_2 < ratio && ratio <= SystemUtil.SCREEN_RATIO_4_3)
			{
				width = 120.0f * progress;
			}
			else
			{
				width = 120.0f * progress;
			}

			trans.offsetMin = new Vector2(width, -0.5f);

			if (_partLevelBooster.activeSelf == false)
				_partLevelBooster.SetActive(true);
		}

		void EndLevelUpBarBooster()
		{
			DOVirtual.DelayedCall(1.0f, () =>
			{
				_partLevelBooster.SetActive(false);
			});
		}

		/// <summary>
		/// If an unread support reply is flagged, the flag and badge are cleared and the support
		/// popup opens in RECEIVE mode. Otherwise it opens in SEND mode.
		/// </summary>
		public	void OnButtonHelp()
		{
			// btn help sound~
			SoundPlayer.Instance.SoundPlayByName( "CommonButtonClick" );

			AppLogEvent.Instance.SendLogEvent(0, 0, "popup", "help", "open");

			CSupportLayer supportForm	= CPopupManager.Instance.CreateSupportPopup(Instance.PopUI, false);
			if (CGameManager.Instance.TTLReplyNew) {
				CGameManager.Instance.TTLReplyNew = false;

				HelpBadge.SetActive(false);
				supportForm.Init(CSupportLayer.SupportType.RECEIVE);
			} else {
				supportForm.Init(CSupportLayer.SupportType.SEND);
			}
			supportForm.Show(Instance.PopUI, true);
		}

		/// <summary>
		/// A free spin at index 2 or later that has not ended asks for confirmation first. A choice
		/// game, or a free spin before index 2, is given up on the server, and the bar goes to the
		/// lobby whether that call succeeds or fails. Any other state goes straight to the lobby.
		/// </summary>
		public	void OnButtonLobby()
		{
			SoundPlayer.Instance.SoundPlayByName( "CommonButtonClick" );

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			SpinData endsd = CGameManager.Instance.EndSpinData;

			if (sd != null && sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN &&
				sd.freeindx >= 2 && endsd != null && endsd.isEndFreeSpin == false) {
				// 현재 진행중인 FREESPIN이 있을 경우에만 경고창을 띄운다.
					CToLobbyLayer toLobbyForm = CPopupManager.Instance.CreateToLobbyPopup (PopUI, false);
					if (toLobbyForm != null) {
						toLobbyForm.Show (PopUI, true);
					}
			} else {
				if (sd != null && (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE || 
					 (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN && sd.freeindx < 2))) {
					CWebProtocol.GiveUP ().Call (SuccessServerCallback, ErrorServerCallback);
				} else {
					ToLobby ();
				}
			}
		}

		private void SuccessServerCallback(JsonData data)
		{
			ToLobby ();
		}

		private void ErrorServerCallback(string obj)
		{
			ToLobby ();
		}

		/// <summary>
		/// Shows the loading layer at 0 and re-enables the buy buttons before replacing the scene.
		/// It then clears spin data and stops all audio.
		/// </summary>
		public void ToLobby()
		{
			CSceneManager.Instance.CreateLoadingLayer(LoadingSceneType.EnterLobbyFromSlot);
			CSceneManager.Instance.ShowLoadingProgress(0);
			CSceneManager.Instance.ShowLoadingLayer(true);

			BtnInteractable(true);

			CSceneManager.Instance.ReplaceLobbyScene(); // bg some error bug popup
			AppLogEvent.Instance.ActionToLobbyEvent();

			CGameManager.Instance.ClearSpinData();
			SoundPlayer.Instance.MusicStop();
			SoundPlayer.Instance.StopAllEffect();

			CGameManager.Instance.SlotDebugStr = string.Empty;
		}

		public	void OnButtonVip()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonPopup");

			CVipLayer vipForm	= CPopupManager.Instance.CreateVipPopup(PopUI, false);
			if (vipForm != null) {
				vipForm.Show(PopUI, true);
			}
		}

		/// <summary>
		/// Priority is: a mystery deal with a slot id above 0, then the welcome offer, then first
		/// purchase. If none apply, the deal state is reset and the buttons are rebuilt. A deal
		/// with no matching prize data opens nothing. The deal popup gets the live remaining time.
		/// </summary>
		public	void OnButtonDeal()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonPopup");

			if (GameUser.Instance.IsDeal && GameUser.Instance.DealSlotid > 0)
			{
				// get deal data.
				LobbyMysteryPrize deal = CGameManager.Instance.MysterySlotList.GetMysteryDealPrize(GameUser.Instance.DealSlotid, GameUser.Instance.DealProductId);
				if (deal != null)
				{
					// mystery deal purchase popup open.
					CMysteryDealLayer	purchaseLayer = CPopupManager.Instance.CreateMysteryDealPopup(PopUI, false);
					if (purchaseLayer != null)
					{
						deal.remain = (int)GameUser.Instance.DealReamin;
						// previous page was slot, so not widgetcall.
						purchaseLayer.Init(deal.slotid, deal.productid, deal.type, deal.remain, false, true);
						purchaseLayer.Show(PopUI, true);
					}
				}
			}
			else if (GameUser.Instance.IsWelcomeOffer)
			{
				CWelcomeOfferLayer Purchase = CPopupManager.Instance.CreateWelcomeOfferPopup(PopUI, false);
				if (Purchase != null)
				{
					Purchase.Show(PopUI, true);
				}
			}
			else if (GameUser.Instance.IsFirstPurchase)
			{
				CFirstPurchaseLayer Purchase = CPopupManager.Instance.CreateFirstPurchasePopup(PopUI, false);
				if (Purchase != null)
				{
					Purchase.Show(PopUI, true);
				}
			}
			else
			{
				GameUser.Instance.IsDeal = false;
				GameUser.Instance.DealSlotid		= 0;
				GameUser.Instance.DealProductId	= string.Empty;
				
				// refresh button.
				InitBuyButton();
			}
		}

		/// <summary>
		/// The spinner stays up while "payment_payout" is requested. On success, store items are
		/// parsed if present and the store opens. On failure, only the spinner is removed.
		/// </summary>
		public void OnButtonBuyCoin()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonPopup");

			AppLogEvent.Instance.ActionBuyCoinsEvent();

			ShowWaitSpinner (true);
			CProtocolManager.Instance.RequestAPI("payment_payout", (json) => {

				// parsing.
				JsonData winData = JsonWrapper.GetObject(json, "payment_payout");
				if (winData != null)
				{
					// load Store Item.
					CWebProtocolParser.ParseStoreItem(winData);
				}

				CStoreLayer storeLayer = CPopupManager.Instance.CreateStorePopup_AOS(PopUI, false);
				storeLayer.Show(PopUI, true);
				ShowWaitSpinner (false);
			}, (msg) => {
				ShowWaitSpinner (false);
			});
		}

		public void OnButtonVault()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

			Debug.Log("OnButtonVault =========================================");

			CVaultLayer vaultForm	= CPopupManager.Instance.CreateVault(PopUI, false);
			vaultForm.Show(PopUI, true);
		}

		/// <summary>
		/// The log event carries the GameKind when called inside a game, and zeros in the lobby.
		/// </summary>
		public void OnButtonOption()
		{
			SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

			if (CGameManager.Instance.GameKind > 0) {
				AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "setting", "window", "open");
			} else {
				AppLogEvent.Instance.SendLogEvent(0, 0, "setting", "window", "open");
			}

			CSettingLayer settingForm 	= CPopupManager.Instance.CreateSettingPopup(PopUI, false);
			settingForm.Show(PopUI, true);
		}

		/// <summary>
		/// Toggles the level popup. Opening it plays the click sound, logs the event and refreshes
		/// the XP figures first.
		/// </summary>
		public	void OnButtonLevel()
		{
			if( _levelLayer != null )
			{
				if( _levelLayer.isActive() )
				{
					_levelLayer.Hide(true);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

					AppLogEvent.Instance.ActionLevel();

					GameUser user = GameUser.Instance;
					if (user != null)
					{
						_levelLayer.SetLevel(user.Xp, user.XpNext - user.Xp, user.XpNext, user.LevelReward, user.LevelMaxbet);
					}

					_levelLayer.Show(null, false);
				}
			}
		}

		/// <summary>
		/// [New] Quick ui control.
		/// </summary>
		public	void BtnInteractable(bool bEnable)
		{
			if (_btnBalance)
				_btnBalance.interactable = bEnable;

			if (_btnBuyCoin)
				_btnBuyCoin.interactable = bEnable;

			if (_btnDeal)
				_btnDeal.interactable = bEnable;
		}

		/// <summary>
		/// [New] control level up image manager.
		/// </summary>
		/// <param name="val">If set to <c>true</c> value.</param>
		public	void LevelupAniOnOff(bool val = false)
		{
			_levelupAni.SetActive(val);
		}
	}
}
