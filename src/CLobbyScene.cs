/*
 * Runs the lobby of a slot-machine game: builds paged machine stages from CGameManager.LobbyStage,
 * loads their images, keeps each machine's lock, download, mystery and play state in step with its
 * asset bundle, and starts slot entry. Start wires the loading layer, bottom bar and stage view;
 * the layer's completion runs OnLoadingComplete, which builds the pages and then applies login or
 * slot-return entry. LoadStageImage and the image callbacks hand control back and forth, so one
 * image loads at a time. Once about half have arrived, _loadingDataComplete opens the timers
 * Update fires, and a login entry starts a popup queue shown one per close.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LitJson;
using DG.Tweening;

namespace SytaTo
{
    /// <summary>
    /// A MonoBehaviour that registers itself as CSceneManager.LobbyScene in Start, so popups and
    /// other scenes reach it through the scene manager. It relies on scene objects named LobbyMain
    /// and UI, and on the LobbyUI, Stage, BG01, BG02 and BG_Event objects found below them.
    /// </summary>
    public class CLobbyScene : MonoBehaviour
    {
        private const string LOG_TAG = "LobbyScene";

        /// <summary>
        /// The stage page view. Page 0 is built from the landing prefab and later pages from stage
        /// prefabs, one page per key of CGameManager.LobbyStage; SlotData.stagePosition is the
        /// 1-based index of a machine's page in this view.
        /// </summary>
        private PageView _pvSlotStage;
        public PageView StagePageView { get { return _pvSlotStage; } }

        private GameObject _trSlotStageViewPort;
        private Button _btnSlotStageLeft;
        private Button _btnSlotStageRight;

        /// <summary>
        /// X position where the last stage drag began; OnEndDragStage compares the end position
        /// with it to pick the direction.
        /// </summary>
        private float _posDragStage = 0;
        /// <summary>
        /// True between BeginDrag and EndDrag. While set, the arrow handlers change buttons, sounds
        /// and _currentIndexStage but do not call ScrollToPage.
        /// </summary>
        private bool _draggingStage = false;
        private bool _draggingStageLeft = false;
        private bool _draggingStageRight = false;
        /// <summary>
        /// Page index last chosen by an arrow, a drag end or a jump. The arrow handlers store their
        /// destination as is, so after a press at either end it can hold -1 or the page count;
        /// UpdatePageViewVisible clamps it only during a drag.
        /// </summary>
        private int _currentIndexStage = 0;

        private Button _btnGift;
        private Button _btnInbox;
        private Button _btnDailySpin;
        /// <summary>
        /// The queued popup now on screen; CloseInitPopup destroys it before asking for the next
        /// one.
        /// </summary>
        private CPopupLayer _initPopup;
        /// <summary>
        /// Set on the first InitPopupList call so the login popup queue is built once per lobby
        /// instance.
        /// </summary>
        private bool _initPopupList = false;
        /// <summary>
        /// Popups waiting to be shown one at a time by ShowPopupList. InitPopupList fills it on
        /// login entry, and ShowMysteryPrizePopup adds reward popups after a mystery slot opens.
        /// </summary>
        private Queue<CPopupLayer> _popupList = new Queue<CPopupLayer>();

        private GameObject _UI;

        /// <summary>
        /// Public, but Start overwrites it by looking up LobbyMain; InitLobbySound, InitLobbyStage
        /// and the background lookups all search under it.
        /// </summary>
        public GameObject _lobbyMain;
        /// <summary>
        /// Assigned in Start as the LobbyUI child of the UI object; InitLobbyBottom finds the gift,
        /// daily-spin and time-bonus groups under it.
        /// </summary>
        public GameObject _lobbyBottom;

        private GameObject _bottomGift;
        private GameObject _bottomDaily;
        private GameObject _bottomTimeBonus;

        private GameObject _arrNavigation;
        /// <summary>
        /// Aspect ratio the bottom layout was last built for. It starts at 0, so the first
        /// SetLobbyBottomLayout call with all objects found applies a layout.
        /// </summary>
        private float _aspectRatio = 0;

        private GameObject _giftNew;
        private GameObject _inboxNew;

        private Text _txtGiftNum;
        private Text _txtInboxNum;

        private GameObject _dailySpinNowAni;
        private GameObject _dailyPurchaseAni;
        private Text _dailySpinTime;

        private GameObject _collectMulti;
        /// <summary>
        /// Multiplier value last drawn by UpdateMultiplier; starting at 0 means the first loaded
        /// value is drawn unless it is also 0.
        /// </summary>
        private double _multiplier = 0;

        PageView _pvBanner;
        /// <summary>
        /// Banner page last scrolled to by UpdateBannerRolling; -1 means the rotation has not run
        /// yet.
        /// </summary>
        private int _lastBannerIndexs = -1;
        private CTimeBonusLayer _timeBonusLayer;

        /// <summary>
        /// Gate for timer work in Update: daily-spin and time-bonus countdowns, banner rolling,
        /// landing flashes and machine animations return early until it is true. LoadStageImage
        /// sets it once about half the images are in, and AdjustLobbyStagePosition sets it at once
        /// on return from a slot.
        /// </summary>
        private bool _loadingDataComplete = false;

        private CInitBetLayer _initBetLayer;
        /// <summary>
        /// True from a machine tap until the slot-enter reply or error arrives. OnButtonSlot
        /// ignores taps while it is set, and RemoveSlotGame will not open the remove popup.
        /// </summary>
        private bool _touchSlot = false;
        /// <summary>
        /// Kind of the slot being entered; set in OnButtonSlot, read by the enter callback and bet
        /// handlers, and reset to 0 once DownloadAndReplaceSlotScene starts the scene change.
        /// </summary>
        private int _initBetSlotKind = 0;
        /// <summary>
        /// True while a popup from the queue is showing; Update will not open the Android exit
        /// popup while it is set.
        /// </summary>
        private bool _hasInitPopup = false;

        /// <summary>
        /// Each _delta field holds the Time.time at which its timer in Update may next fire. All
        /// start at 0, so every timer fires on the first frame.
        /// </summary>
        private float _deltaDailyBonusTime = 0;
        private float _deltaBannerTime = 0;
        private float _deltaSlotRemoveTime = 0;
        private float _deltaButtonCheck = 0;
        private float _deltaLandingAni = 0;
        private float _deltaEventTime = 0;
        private float _deltaSlotDeleteTime = 0;
        /// <summary>
        /// Time.time of the press that may become a long press to remove a slot; 0 means no press
        /// is being tracked.
        /// </summary>
        private float _touchTime = 0;
        /// <summary>
        /// Hovered object of that press; its name is the slot's scene name, which RemoveSlotGame
        /// uses to look the slot up.
        /// </summary>
        private GameObject _touchTarget = null;

        /// <summary>
        /// Every SlotData placed on a page by SetSlotLoadingState, in page order. Landing entries
        /// are separate copies; stage entries are the shared objects from CGameManager.GetSlotInfo,
        /// so state set on them is seen wherever that slot is looked up.
        /// </summary>
        private List<SlotData> _downloadSlotButton = new List<SlotData>();
        /// <summary>
        /// List of bundles walked by GetNextAssetBundle and DownloadCheck; _downloadFileIndex
        /// points one past the entry now downloading.
        /// </summary>
        private List<AssetData> _downloadFileList;
        private int _downloadFileIndex;
        private float _totalProgress = 0;
        private float _curProgress = 0;
        /// <summary>
        /// Bundle meta DownloadCheck polls each frame; null stops the polling.
        /// </summary>
        private AssetBundles.AssetBundleMeta _target = null;

        /// <summary>
        /// Chosen in Start from CGameManager.Place: true when a positive Place marks a return from
        /// a slot. It selects the slot-return or login path in OnEnterLobby, LoadStageImage,
        /// AdjustLobbyStagePosition and the event background.
        /// </summary>
        private bool _enterLobbyFromSlot = false;
        private SlotData _slotTarget = null;

        /// <summary>
        /// One entry of _downloadFileList. GetNextAssetBundle treats type 0 as a plain bundle
        /// download and type 1 as a slot bundle whose download also starts entry into that slot;
        /// other types yield no download.
        /// </summary>
        public class AssetData
        {
            public int type;
            public string assetBundle;

            public AssetData(int type, string assetBundle)
            {
                this.type = type;
                this.assetBundle = assetBundle;
            }
        }

        public delegate void OnEventEntryCallback(PointerEventData data);
        /// <summary>
        /// Adds one EventTrigger entry whose callback casts the event data to PointerEventData.
        /// Every trigger type registered through it in InitLobbyStage is a pointer event, so the
        /// cast holds for those uses.
        /// </summary>
        private void AddEventTriggerEntry(EventTrigger trigger, EventTriggerType type, OnEventEntryCallback call)
        {
            var entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener((data) => { call((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }

        int _comingSoonCount = 0;

        #region LOADING_SLOTIMAGE

        /// <summary>
        /// Machines per stage page. LoadLobbyStageNew hides children Machine01 to Machine04 and
        /// fills them in order; a page listing more slot entries than this finds no child for the
        /// extras and skips them.
        /// </summary>
        private const int SLOT_STAGE_PAGECOUNT = 4;
        /// <summary>
        /// Slot whose image request is in flight; LoadSlotMachineImage configures it when the
        /// request returns.
        /// </summary>
        private SlotData _curDownloadSlotImage = null;
        private bool _updateVisible = false;
        /// <summary>
        /// Count of image callbacks received, failures included; LoadStageImage compares it with
        /// _loadSlotHalfCount.
        /// </summary>
        private int _loadSlotImageCount = 0;
        /// <summary>
        /// Threshold for declaring the lobby loaded: half the queue length by integer division at
        /// first, then raised to one more than the machine count so the completion block in
        /// LoadStageImage runs only once.
        /// </summary>
        private int _loadSlotHalfCount = 0;
        /// <summary>
        /// Machines waiting for an image, taken one at a time by LoadStageImage.
        /// </summary>
        private Queue<SlotData> _loadSlotButton = new Queue<SlotData>();
        private GameObject _landingPageBG = null;
        private GameObject _landingLightAll = null;
        private GameObject _landingSpotLightAll = null;
        private GameObject _stagePageBG = null;
        private GameObject _eventPageBG = null;
        /// <summary>
        /// True once the landing background texture has been applied; UpdateEventBGAni does nothing
        /// before that.
        /// </summary>
        private bool _eventPageBGLoading = false;

        #endregion

        public AnimationCurve _animCurveDailySpin;

        /// <summary>
        /// True until the image queue has drained or DisablePageHorizontalLayoutGroup runs; while
        /// true UpdateVisibleSlotAni returns at once.
        /// </summary>
        private bool _disablePageViewLayout = true;
        /// <summary>
        /// Page for which machine animations and backgrounds were last updated; -1 forces the first
        /// update.
        /// </summary>
        private int _prevPageIndex = -1;
        /// <summary>
        /// Page that AdjustLobbyStagePosition, LoadStageImage or MoveToUnlockSlotPosition last
        /// chose.
        /// </summary>
        private int _curPageIndex = -1;

        private LobbyMysterySlot _curMissionSlot = null;
        /// <summary>
        /// Open mission panel and its input block. While set, any primary mouse press seen by
        /// Update's 0.1 s check closes the panel.
        /// </summary>
        private GameObject _curMissionTarget = null;
        private GameObject _curMissionBlock = null;
        /// <summary>
        /// Reward-open pair: set when a mystery reward request succeeds and cleared inside
        /// MysterySlotOpen's delayed call. While both are set, OnButtonReqeustMysteryReward ignores
        /// further taps.
        /// </summary>
        private LobbyMysterySlot _mysteryOpenSlot = null;
        private SlotData _slotOpenTarget = null;
        private bool _opentoallUpdate = false;
        /// <summary>
        /// Full width of a download progress bar, read from the first bar SetSlotMachineDownload
        /// sees; the field is static, so every machine and lobby instance scales against that one
        /// value.
        /// </summary>
        private static float _downloadBarWidth = 0;
        /// <summary>
        /// Time.time before which SetProgressBar skips updates.
        /// </summary>
        private float _progressBarTime = 0;
        private int _completeCount = 0;
        /// <summary>
        /// Guard set by the bet handlers and cleared when the slot scene load reports back or entry
        /// is refused, so a second bet choice cannot start a second entry.
        /// </summary>
        private bool _loadingSlotGame = false;

        //START ===========================================================================================================

        private void Start()
        {
            // Sets everything up before the loading layer reports back: registers the lobby, picks
            // the entry path, starts the loading layer, then finds and initialises the scene
            // objects. Work that needs server data continues in OnLoadingComplete.
            var game = CGameManager.Instance;
            var scene = CSceneManager.Instance;

            // Registered first so code reached from the calls below can find the lobby through the
            // scene manager.
            scene.LobbyScene = this;

            // GameKind stays 0 while in the lobby; DownloadAndReplaceSlotScene sets it to the
            // chosen slot's kind.
            CGameManager.Instance.GameKind = 0;

            // state goes to the loading layer's RequestAPI: 1 when Place is -1, which also shows
            // the wait spinner, and 0 otherwise.
            int state = 0;
            _enterLobbyFromSlot = false;

            if (game.Place == -1)
            {
                CTopScene.Instance.ShowWaitSpinner(true);
                state = 1;
            }
            else if (game.Place > 0)
            {
                _enterLobbyFromSlot = true;
                CTopScene.Instance.UpdateVault(true);
            }

            AppLogEvent.Instance.LobbyEvent();
            AppsFlyerManager.Instance.SendInstall();

            AssetBundles.AssetBundleManager.Instance.SetCallback(null, null, null);
            // Caps how many slot bundles the bundle manager keeps, using
            // CGameManager.KeepSlotsCount.
            AssetBundles.AssetBundleManager.SetMaxSlots(CGameManager.Instance.KeepSlotsCount);

            scene.CreateLoadingLayer(LoadingSceneType.EnterLobby);
            scene.ShowLoadingProgress(1f);
            scene.ShowLoadingLayer(true);
            CLoginManager.Instance.SetFBLoginCallback(new CLoginManager.LoadingCallback(FBLoginCallback));
            // The completion callback is attached before RequestAPI so the layer can hand control
            // to OnLoadingComplete when its requests finish.
            scene.LoadingLayer.SetCompleteCallback(OnLoadingComplete);
            scene.LoadingLayer.RequestAPI(state);

            // Clears popups left from the previous scene before the lobby builds its own.
            CPopupManager.Instance.DestroyPopup(true);

            //LobbyStage
            _lobbyMain = GameObject.Find("LobbyMain");
            // These lookups must run before InitLobbySound, InitLobbyBottom and InitLobbyStage,
            // which search under the found objects.
            _UI = GameObject.Find("UI");
            _lobbyBottom = ObjectUtil.Find(_UI, "LobbyUI");

            // Created once and reused: OnButtonSlot binds its bet button to OnButtonInitBetSlot,
            // and DownloadAndReplaceSlotScene hides it when entry is refused.
            _initBetLayer = CPopupManager.Instance.CreateInitBetPopup(CTopScene.Instance.PopUI, true);

            InitLobbySound();
            // InitLobbyBottom runs before InitLobbyStage, so its SetLobbyBottomLayout call returns
            // early on the still-null arrow navigation; the first Update applies the layout once
            // the stage objects exist.
            InitLobbyBottom();
            InitLobbyStage();
        }

        private void OnLoadingComplete()
        {
            var game = CGameManager.Instance;
            var scene = CSceneManager.Instance;

            // Detached first so a second completion signal from the layer cannot build the pages
            // twice.
            scene.LoadingLayer.SetCompleteCallback(null);

            // Guest refresh, VIP info and Facebook friend fetches run only on entry from login, never on
            // return from a slot.
            if (!_enterLobbyFromSlot)
            {
                if (GameUser.Instance.IsGuest())
                {
                    CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.UserUpdate);
                }
                CProtocolManager.Instance.RequestGameInfo(CProtocolManager.LoadingGameState.VipInfo);

                var fb = FacebookManager.Instance;
                if (fb.IsLoggedIn())
                {
                    if (fb.HasPermission("user_friends"))
                    {
                        fb.GetInvitableFriends(null);
                        fb.GetFriends(CWebProtocolParser.OnFBFriendsCallback);
                    }
                }
            }

            // Pages and their image queue are built before the entry path runs; LoadLobbyStageNew
            // also starts the image chain.
            LoadLobbyStageNew();
            OnEnterLobby(_enterLobbyFromSlot);
        }


        //SOUND =========================================================================================================

        void InitLobbySound()
        {
            // Common clips come from the CommonSound prefab in the topframe bundle, and lobby
            // effects plus the BGM source from LobbyMain's SoundEFF child; both sets go to
            // SoundPlayer in one call.
            var go = CSceneManager.Instance.CreatePrefab(null, "topframe", "CommonSound", true);
            go.name = "CommonSound";
            CSoundManager com = go.GetComponent<CSoundManager>();
            CSoundManager com2 = ObjectUtil.Find(_lobbyMain, "SoundEFF").GetComponent<CSoundManager>();
            SoundPlayer.Instance.InitSound(com.audioClip, com.AudioName, com.IsBGM, com2.audioClip, com2.AudioName, com2.IsBGM, com2.AudioSourceBGM);
        }

        #region LOBBY_BG


        /// <summary>
        /// Resets the landing event background and requests its image. _eventPageBG is used without
        /// a null check, so InitLobbyStage must have found it. SubBG starts hidden at alpha 0 so
        /// LoadImageEventBG and UpdateEventBGAni can reveal it; with an empty LandingBGUrl no
        /// request is made and _eventPageBGLoading stays false, which keeps UpdateEventBGAni idle.
        /// </summary>
        void InitLobbyBG()
        {
            _eventPageBG.SetActive(false);
            _eventPageBGLoading = false;
            var subBG = ObjectUtil.Find(_eventPageBG, "SubBG", true);
            subBG.SetActive(false);

            var img = subBG.GetComponent<Image>();
            Color32 color = img.color;
            img.color = new Color32(color.r, color.g, color.b, 0);

            var landingBGUrl = CGameManager.Instance.LandingBGUrl;
            if (!string.IsNullOrEmpty(landingBGUrl))
            {
                CImageManager.Instance.LoadNormalImage(landingBGUrl, img, LoadImageEventBG);
            }
        }

        #endregion

        //LOBBY =========================================================================================================

        void OnEnterLobby(bool enterLobbyFromSlot)
        {
            // Applies the entry path chosen in Start, refreshes the gift and help badges, and ends
            // with Place set to 0.
            var scene = CSceneManager.Instance;
            var game = CGameManager.Instance;

            // Return from a slot: refresh the top bar, then maybe ask the server whether to show
            // the rate-us popup.
            if (enterLobbyFromSlot)
            {
                //slot --> lobby
                EnterFromSlotScene();

                if(GameUser.Instance.RateUsBonus == RateUsConfirm.NO)
                {
                    // Trigger levels are matched against the stored level, which is bumped by one
                    // once matched so the same level cannot trigger again: stored 11 matches,
                    // becomes 12 and the check request goes out; the next return at 12 matches
                    // nothing.
                    int lastLevel = GetLastUserLevel();
                    if (lastLevel == 6 || lastLevel == 11 || lastLevel == 16 || lastLevel == 21 || lastLevel == 51 || 
                        lastLevel == 101 || lastLevel == 151 || lastLevel == 201 || lastLevel == 251 || lastLevel == 301 || 
                        lastLevel == 351 || lastLevel == 401 || lastLevel == 451 || lastLevel == 501)
                    {
                        lastLevel++;
                        Settings.Instance.SetUserLevel(lastLevel);
                        CWebProtocol.RateUsBonus("check")
                            .Call(okRateUsCallback, errRateUsCallBack);
                    }
                }
            }
            else
            {
                //login --> lobby
                EnterFromLoginScene();
            }

            // Gift badge only; the inbox badge is refreshed by SetInboxCount.
            SetGiftCount();

            if(CGameManager.Instance.TTLReplyList.Count > 0)
            {
                CTopScene.Instance.HelpBadge.SetActive(true);
            }
            else
            {
                CTopScene.Instance.HelpBadge.SetActive(false);
            }

            // Place 0 marks the player as in the lobby; SetInboxCount shows its reward popup only
            // when Place is 0.
            CGameManager.Instance.Place = 0;
        }

        /// <summary>
        /// Handles the reply to the check request. For kind "check", state "ok" keeps RateUsBonus
        /// at NO and shows the rate-us popup; any other state sets YES and shows the popup only
        /// when the stored choice is LATER. Invalid replies and other kinds change nothing.
        /// </summary>
        void okRateUsCallback(JsonData data)
        {
            var rv = CWebProtocolParser.ParseRateUs(data);
            if (!rv.valid)
            {
                return;
            }

            if(rv.kind == "check")
            {
                if(rv.state == "ok")
                {
                    GameUser.Instance.RateUsBonus = RateUsConfirm.NO;
                    CRateUsLayer popup = CPopupManager.Instance.CreateRateUsLayer(CTopScene.Instance.PopUI, false);
                    popup.Show(CTopScene.Instance.PopUI, true);
                }
                else
                {
                    GameUser.Instance.RateUsBonus = RateUsConfirm.YES;
                    if(Settings.Instance.GetRateUsStore() == RateUsPopupType.LATER)
                    {
                        CRateUsLayer popup = CPopupManager.Instance.CreateRateUsLayer(CTopScene.Instance.PopUI, false);
                        popup.Show(CTopScene.Instance.PopUI, true);
                    }
                }
            }
        }
        /// <summary>
        /// Passes the error text to the shared protocol status handler; the lobby itself does
        /// nothing more.
        /// </summary>
        void errRateUsCallBack(string obj)
        {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        int GetLastUserLevel()
        {
            // Stored level from Settings, falling back to GameUser.Level when nothing is stored
            // (0).
            int level = Settings.Instance.GetUserLevel();

            if(level == 0)
            {
                level = GameUser.Instance.Level;
            }

            return level;
        }

        /// <summary>
        /// Builds the login popup queue in a fixed order: app-link reward, support replies,
        /// welcome-back bonus, daily stamp, the two daily-spin copies, then each web popup that
        /// passes its checks. Popups are created with the flag true and shown later one at a time.
        /// The loading layer is hidden first so the chain started by ShowPopupList appears above
        /// the finished lobby.
        /// </summary>
        void InitPopupList()
        {
            if (_initPopupList)
            {
                return;
            }
            _initPopupList = true;

            bool enableReward = GameUser.Instance.RewardPopupEnable;
            if (enableReward)
            {
                CAppLinkRewardLayer rewardLayer = CPopupManager.Instance.CreateFBRewardLayer(CTopScene.Instance.PopUI, true);
                rewardLayer.Init();
                _popupList.Enqueue(rewardLayer);
            }

            if (CGameManager.Instance.TTLReplyList.Count > 0)
            {
                CSupportLayer receiveLayer = CPopupManager.Instance.CreateSupportPopup(CTopScene.Instance.PopUI, true);
                receiveLayer.Init(CSupportLayer.SupportType.RECEIVE);
                _popupList.Enqueue(receiveLayer);
            }

            var loginAuth = CLoginManager.Instance.UserAuth;
            if (loginAuth.welcomebackbonus > 0)
            {
                CWelcomeBackLayer welcomeLayer = CPopupManager.Instance.CreateWelcomeBackLayer(CTopScene.Instance.PopUI, true);
                welcomeLayer.Init(loginAuth.welcomebackbonus, loginAuth.welcomebackdays, loginAuth.welcomebackhours);
                _popupList.Enqueue(welcomeLayer);
            }

            
            DailyStampData dailyStampData = CGameManager.Instance.DailyStampData;
            if (dailyStampData.claim_ok > 0)
            {
                CDailyStampLayer popup = CPopupManager.Instance.CreateDailyStampLayer(CTopScene.Instance.PopUI, true);
                _popupList.Enqueue(popup);
            }

            
            var dailySpinData = CGameManager.Instance.DailySpinData;
            // Two daily-spin popups are queued on purpose. CloseInitPopup dequeues the next entry
            // when the daily-spin popup closes and enter_ok is still 1. A spin that was used
            // therefore skips its twin, while the second copy still shows if enter_ok changed.
            if (dailySpinData.enter_ok == 1)
            {
                for(int i = 0; i < 2; i++)
                {
                    CDailySpinLayer popup = CPopupManager.Instance.CreateDailySpinLayer(CTopScene.Instance.PopUI, true, false);
                    popup.AnimCurveDailySpin = _animCurveDailySpin;
                    _popupList.Enqueue(popup);
                }
            }

            WebPopData webPopData = CGameManager.Instance.WebPopData;
            // Walks the first records entries of the web popup list; an entry is queued only when
            // all four checks pass.
            for(int i = 0; i < webPopData.records; i++)
            {
                WebItem web = webPopData.List[i];
                if (web.IsSupportOS() && web.IsValidDate() && web.IsPopupAviable() && web.IsSupportVersionBelow())
                {
                    CEventPopLayer popup = CPopupManager.Instance.CreateEventPopup(CTopScene.Instance.PopUI, true);
                    popup.Init(web, this);
                    _popupList.Enqueue(popup);
                }
            }
            
           
            CSceneManager.Instance.ShowLoadingLayer(false);
            ShowPopupList();
        }

        /// <summary>
        /// Shows the next queued popup or ends the chain. The close callback is CloseInitPopup,
        /// which destroys this popup and calls back here, so the queue drains one popup per close;
        /// an empty queue clears _hasInitPopup and lifts the screen block.
        /// </summary>
        void ShowPopupList()
        {
            if (_popupList.Count > 0)
            {
                _hasInitPopup = true;
                _initPopup = _popupList.Dequeue();
                if(_initPopup != null)
                {
                    Hashtable logHash = new Hashtable();
                    logHash.Add("name", _initPopup.name);
                    // Logs the popup's object name as an open event; CloseInitPopup logs the
                    // matching close.
                    AppLogEvent.Instance.SendLogEvent(LogState.AsByParam, LogKind.AsByParam, "popup", "self_notification", "open", logHash);

                    _initPopup.InitialPopup = true;
                    _initPopup.SetCloseCallback(CloseInitPopup);
                    _initPopup.Show(CTopScene.Instance.PopUI, true);
                    CTopScene.Instance.ShowWaitSpinner(false);
                    CTopScene.Instance.ShowScreenBlock(false);
                }
            }
            else
            {
                _hasInitPopup = false;
                CTopScene.Instance.ShowScreenBlock(false);
            }
        }

        public void CloseInitPopup()
        {
            // Guarded so a call with no current popup still advances the queue through
            // ShowPopupList.
            if (_initPopup != null && _initPopup.gameObject != null)
            {
                Hashtable logHash = new Hashtable();
                // The daily-spin popup. See the double enqueue in InitPopupList.
                if (_initPopup.name == "DailySpin")
                {
                    logHash.Add("name", "DailySpin");

                    if(CGameManager.Instance.DailySpinData.enter_ok == 1)
                    {
                        _popupList.Dequeue();
                    }
                }
                else
                {
                    logHash.Add("name", _initPopup.name);
                }

                AppLogEvent.Instance.SendLogEvent(LogState.AsByParam, LogKind.AsByParam, "popup", "self_notification", "close", logHash);
                // Destroyed before the next one is shown, so at most one queued popup is on screen
                // at a time.
                GameObject.DestroyObject(_initPopup.gameObject);
            }

            ShowPopupList();
        }

        /// <summary>
        /// Rebuilds the banner page view inside a landing event machine from
        /// CGameManager.LobbyEventUrl: one cloned page per entry, its image loaded from the entry's
        /// url and its button bound to OnButtonBanner. RemoveAllPages first lets
        /// RefreshLandingEventBanner call it again after removing an entry without doubling pages.
        /// </summary>
        void InitLobbyEvent(GameObject evt)
        {
            GameObject banner = ObjectUtil.Find(evt, "Banner");
            _pvBanner = banner.GetComponent<PageView>();

            _pvBanner.SetUseNavigation(true);
            _pvBanner.Init();
            _pvBanner.RemoveAllPages();

            int count = CGameManager.Instance.LobbyEventUrl.Count;

            for(int i = 0; i < count; i++)
            {
                // events is declared inside the loop body, so each button's lambda keeps its own
                // LobbyEvent.
                LobbyEvent events = CGameManager.Instance.LobbyEventUrl[i];
                GameObject banner1 = _pvBanner.ClonePrefab();
                Image img = banner1.GetComponent<Image>();

                Button btn = banner1.GetComponent<Button>();
                btn.onClick.AddListener(() => OnButtonBanner(events));

                CImageManager.Instance.LoadNormalImage(events.url, img, LoadImageNormal);

                _pvBanner.AddPage(banner1);
            }

            _pvBanner.SetDragCallback(OnBannerDragCallback);
        }

        /// <summary>
        /// A drag on the banner ends in a near-instant scroll to the page the view reports;
        /// UpdateBannerRolling then continues from that page.
        /// </summary>
        void OnBannerDragCallback(int page)
        {
            _pvBanner.ScrollToPage(page, true, 0.001f);
        }

        /// <summary>
        /// Completion callback for one queued image request. It counts the callback even when the
        /// texture is null, so a failed download still advances the queue; it applies the sprite,
        /// configures the machine through LoadSlotMachineImage, then calls LoadStageImage to start
        /// the next request.
        /// </summary>
        void LoadImageSlot(string url, Image target, Texture2D texture)
        {
            _loadSlotImageCount++;

            if (texture != null)
            {
                if (target != null)
                {
                    target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }

            LoadSlotMachineImage();

            LoadStageImage();
        }

        /// <summary>
        /// Overload for atlas sprites from SetLoadingSlotImage. It runs synchronously inside that
        /// call, so the next LoadStageImage call starts before SetLoadingSlotImage returns.
        /// </summary>
        void LoadImageSlot(Image target, Sprite texture)
        {
            _loadSlotImageCount++;

            if (texture != null)
            {
                if (target != null)
                {
                    target.overrideSprite = texture;
                }
            }

            LoadSlotMachineImage();

            LoadStageImage();
        }
        
        /// <summary>
        /// Configures the machine whose image just arrived. Kind above 0 goes to SetLandingMachine
        /// for landing copies or SetSlotMachine for stage machines; a landing last-played entry
        /// with kind 0 or less only empties its download overlay.
        /// </summary>
        void LoadSlotMachineImage()
        {
            if (_curDownloadSlotImage != null)
            {
                if (_curDownloadSlotImage.kind > 0)
                {
                    if (_curDownloadSlotImage.islandingpage)
                    {
                        SetLandingMachine(_curDownloadSlotImage);
                    }
                    else
                    {
                        SetSlotMachine(_curDownloadSlotImage, _curDownloadSlotImage.loadingObject);
                    }
                }
                else
                {
                    if (_curDownloadSlotImage.islandingpage && _curDownloadSlotImage.islastplayed)
                    {
                        var bt = ObjectUtil.Find(_curDownloadSlotImage.machineObject, "Downloading", true);
                        if (bt != null)
                        {
                            Image img1 = bt.GetComponent<Image>();
                            img1.fillAmount = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up a landing machine's buttons from its slot copy. MachineBT is shown only for
        /// slots marked isupdate, the Downloading overlay only when IsDownloadedSlot reports false,
        /// and the Image button ends with one listener after RemoveAllListeners: kind 999 goes to
        /// the coming stage, isupdate to the store, a missing bundle starts the landing download,
        /// anything else enters the slot.
        /// </summary>
        private void SetLandingMachine(SlotData slot)
        {
            if(slot == null)
            {
                return;
            }

            var imgBtn = ObjectUtil.Find(slot.machineObject, "MachineBT", true);
            if(imgBtn != null)
            {
                imgBtn.SetActive(false);

                if(slot.isupdate)
                {
                    imgBtn.SetActive(true);
                    Button btn = imgBtn.GetComponent<Button>();
                    btn.enabled = true;
                    btn.interactable = true;
                    btn.onClick.AddListener(() => OnButtonGotoStore(slot.kind));
                }
            }

            var btDowanload = ObjectUtil.Find(slot.machineObject, "Downloading", true);
            if (btDowanload != null)
            {
                if(slot.isupdate)
                {
                    //nothing..
                }
                else if (!IsDownloadedSlot(slot))
                {
                    btDowanload.SetActive(true);
                }
                else
                {
                    btDowanload.SetActive(false);
                }
            }

            var btnUpdate = ObjectUtil.Find(slot.machineObject, "Update", true);
            if (btnUpdate != null)
            {
                btnUpdate.SetActive(false);
            }

            var imgObject = ObjectUtil.Find(slot.machineObject, "Image", true);
            if (imgObject != null)
            {
                Button btn = imgObject.GetComponent<Button>();
                btn.enabled = true;
                btn.interactable = true;
                btn.onClick.RemoveAllListeners();

                // Tested before isupdate and the download check, so kind 999 always opens the
                // coming stage.
                if(slot.kind == 999)
                {
                    if (btDowanload != null)
                    {
                        Image img = btDowanload.GetComponent<Image>();
                        img.fillAmount = 0;
                    }

                    btn.onClick.AddListener(() => OnButtonGotoComingStage(slot));
                }
                else if(slot.isupdate)
                {
                    if (btnUpdate != null)
                    {
                        btnUpdate.SetActive(true);
                    }

                    btn.onClick.AddListener(() => OnButtonGotoStore(slot.kind));
                }
                else if (!IsDownloadedSlot(slot))
                {
                    if(btDowanload != null)
                    {
                        Image img = btDowanload.GetComponent<Image>();
                        img.fillAmount = 0;
                    }

                    btn.onClick.AddListener(() => OnButtonLandingDownload(slot));
                }
                else
                {
                    btn.onClick.AddListener(() => OnButtonSlot(slot.kind));
                }
            }
        }

        /// <summary>
        /// Scrolls to the last page over 0.5 s, then calls the right-arrow handler. Once on the
        /// last page that handler takes its out-of-range branch, which only disables the right
        /// arrow and refreshes the event background and machine animations.
        /// </summary>
        private void OnButtonGotoComingStage(SlotData slot)
        {
            _pvSlotStage.ScrollToPage(_pvSlotStage.GetPageCount() - 1, true, 0.5f);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                OnButtonStageRightArrow();
            });
        }

        private void OnButtonGotoStore(int kind)
        {
            // Opens a fixed store page through Application.OpenURL.
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.casinogame");
        }

        /// <summary>
        /// Starts a download from a landing machine. With the bundle missing it logs the landing
        /// type, covers the machine with a full overlay, clears the Image button's listeners so
        /// taps do nothing during the download, and starts two progress coroutines: one for this
        /// landing copy and one for the stage machine of the same kind from GetSlotInfo, so both
        /// show the download. With the bundle present it just hides the overlay.
        /// </summary>
        private void OnButtonLandingDownload(SlotData slot)
        {
            var imgBtn = ObjectUtil.Find(slot.machineObject, "MachineBT", true);
            var imgBox = ObjectUtil.Find(slot.machineObject, "Downloading", true);

            if (imgBtn != null)
            {
                imgBtn.SetActive(false);
            }

            if (!IsDownloadedSlot(slot))
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_BUTTONCLICK);

                if(slot.isnewslot)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Download, LogKind.WebGL, "landing", "new_slot", "download");
                }
                else if(slot.isfeatured)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Download, LogKind.WebGL, "landing", "featured", "download");
                }
                else if(slot.islastplayed)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Download, LogKind.WebGL, "landing", "last_played", "download");
                }

                Image pBarBottom = imgBox.GetComponent<Image>();
                // Fill 1 covers the whole image; the coroutine shrinks it as progress rises.
                pBarBottom.fillAmount = 1;

                GameObject btn = ObjectUtil.Find(slot.machineObject, "Image", true); 
                Button evt = btn.GetComponent<Button>();
                evt.onClick.RemoveAllListeners();
                StartCoroutine(DownloadSlotProgressAssetBundle(pBarBottom, slot));

                SlotData stageSlot = CGameManager.Instance.GetSlotInfo(slot.kind);
                if(stageSlot != null)
                {
                    StartCoroutine(DownloadSlotProgressAssetBundle(stageSlot));
                }
            }
            else
            {
                if (imgBox != null)
                {
                    imgBox.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Drives a landing machine's overlay during a bundle download, polling every 0.1 s with
        /// fill = 1 - progress, so progress 0.3 leaves 0.7 of the image covered. While isdownload
        /// is true IsDownloadedSlot reports the slot as present, which keeps other taps from
        /// starting a second download. On success it clears the overlay, waits 0.2 s, binds the
        /// Image button to enter the slot and refreshes the stage machine of that kind; on ERROR or
        /// STORAGE_ERROR it only resets isdownload.
        /// </summary>
        private IEnumerator DownloadSlotProgressAssetBundle(Image img, SlotData slot)
        {
            // A slot with no bundle name has nothing to download, and the overlay is left as it
            // is.
            if (slot.assetBundle == null || slot.assetBundle.Length <= 0)
            {
                yield break;
            }

            slot.isdownload = true;

            AssetBundles.AssetBundleMeta target = AssetBundles.AssetBundleManager.Instance.Download(slot.assetBundle, true);
            bool occurError = true;
            // A null meta from Download skips the loop and ends in the error branch because
            // occurError starts true.
            while (target != null)
            {
                float percent = (1 - target.progress);
                img.fillAmount = percent;

                if (target.IsDownloaded())
                {
                    occurError = false;
                    break;
                }
                if (target.GetState() == AssetBundles.DownloadState.ERROR || 
                    target.GetState() == AssetBundles.DownloadState.STORAGE_ERROR)
                {
                    occurError = true;
                    img.fillAmount = 1;
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            if (occurError)
            {
                slot.isdownload = false;
                yield break;
            }

            img.fillAmount = 0;
            yield return new WaitForSeconds(0.2f);

            slot.isdownload = false;
            GameObject btnImg = ObjectUtil.Find(slot.machineObject, "Image", true);
            if (btnImg != null)
            {
                Button evt = btnImg.GetComponent<Button>();
                evt.onClick.AddListener(() => OnButtonSlot(slot.kind));
            }

            SlotData stageSlot = CGameManager.Instance.GetSlotInfo(slot.kind);
            // The stage machine is refreshed only if it has been built; otherwise SetSlotMachine
            // reads the bundle state when that machine's image arrives.
            if(stageSlot != null && stageSlot.machineObject != null)
            {
                InitSlotMachineStatus(stageSlot);
                SetSlotMachinePlayOnce(stageSlot);
                CheckSlotMachineState(stageSlot, stageSlot.machineObject);
                PlaySlotMachineAni(stageSlot, true);
            }
        }

        /// <summary>
        /// Callback for the landing background image. It applies the sprite at full alpha, shows
        /// the background at once only on login entry, then marks it loaded and lets
        /// UpdateEventBGAni set visibility and tweens from the current page. A null texture or
        /// target leaves _eventPageBGLoading false, so the background never animates.
        /// </summary>
        void LoadImageEventBG(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                if (target != null)
                {
                    target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                    Color32 color = target.color;

                    target.color = new Color32(color.r, color.g, color.b, 255);

                    if (_enterLobbyFromSlot)
                    {
                        _eventPageBG.SetActive(false);
                    }
                    else
                    {
                        _eventPageBG.SetActive(true);
                    }

                    _eventPageBGLoading = true;
                    UpdateEventBGAni();
                }
            }
        }

        /// <summary>
        /// Callback for banner and mystery title images: applies the sprite and forces alpha to
        /// 255; a null texture leaves the image untouched.
        /// </summary>
        void LoadImageNormal(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                if (target != null)
                {
                    target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                    Color32 color = target.color;

                    target.color = new Color32(color.r, color.g, color.b, 255);
                }
            }
        }

        /// <summary>
        /// Called every frame from Update; it returns early until every group is found and whenever
        /// the ratio equals the cached one, so work happens only on the first full pass and after a
        /// ratio change. Bands are tested in order against the SystemUtil 2:1, 16:9, 16:10, 3:2 and
        /// 4:3 constants; each sets arrow offsets, bottom and arrow-bar minimum widths, the
        /// NEW-game light height and the viewport scale. The 16:10 band, for example, gives an
        /// arrow bar of 1050, light height 130 and scale 0.9.
        /// </summary>
        void SetLobbyBottomLayout()
        {
            if (_bottomGift == null || _bottomDaily == null || _bottomTimeBonus == null || _arrNavigation == null)
            {
                return;
            }

            float aspectRatio = SystemUtil.GetScreenAspectRatio();
            if (_aspectRatio == aspectRatio)
            {
                return;
            }

            _aspectRatio = aspectRatio;

            LayoutElement leGift = _bottomGift.GetComponent<LayoutElement>();
            GameObject decoGift = ObjectUtil.Find(_bottomGift, "Deco", true);

            LayoutElement leDaily = _bottomDaily.GetComponent<LayoutElement>();

            LayoutElement leTimebonus = _bottomTimeBonus.GetComponent<LayoutElement>();
            GameObject decoTimebonus = ObjectUtil.Find(_bottomTimeBonus, "Deco", true);

            LayoutElement leArrowNav = _arrNavigation.GetComponent<LayoutElement>();

            // Decorations are hidden first and turned back on only in the first three bands.
            decoGift.SetActive(false);
            decoTimebonus.SetActive(false);

            if (SystemUtil.SCREEN_RATIO_2_1 >= aspectRatio)
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(130, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-130, -375, 0);


                leGift.minWidth = 420;
                leDaily.minWidth = 340;
                leTimebonus.minWidth = 420;
                leArrowNav.minWidth = 1200;

                UpdateNewgameLight(100);

                _trSlotStageViewPort.transform.localScale = new Vector3(1, 1, 1);

                decoGift.SetActive(true);
                decoTimebonus.SetActive(true);
            }
            else if (SystemUtil.SCREEN_RATIO_2_1 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_16_9)
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(15, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, -375, 0);

                leGift.minWidth = 420;
                leDaily.minWidth = 340;
                leTimebonus.minWidth = 420;
                leArrowNav.minWidth = 1200;

                UpdateNewgameLight(100);

                _trSlotStageViewPort.transform.localScale = new Vector3(1, 1, 1);

                decoGift.SetActive(true);
                decoTimebonus.SetActive(true);
            }
            else if (SystemUtil.SCREEN_RATIO_16_9 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_16_10)
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(15, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, -375, 0);

                leGift.minWidth = 420;
                leDaily.minWidth = 340;
                leTimebonus.minWidth = 420;
                leArrowNav.minWidth = 1050;

                UpdateNewgameLight(130);

                _trSlotStageViewPort.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

                decoGift.SetActive(true);
                decoTimebonus.SetActive(true);
            }
            else if (SystemUtil.SCREEN_RATIO_16_10 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_3_2)
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(15, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, -375, 0);

                leGift.minWidth = 340;
                leDaily.minWidth = 340;
                leTimebonus.minWidth = 340;
                leArrowNav.minWidth = 1000;

                UpdateNewgameLight(140);

                _trSlotStageViewPort.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            else if (SystemUtil.SCREEN_RATIO_3_2 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_4_3)
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(15, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, -375, 0);

                leGift.minWidth = 340;
                leDaily.minWidth = 300;
                leTimebonus.minWidth = 340;
                leArrowNav.minWidth = 800;

                UpdateNewgameLight(150);

                _trSlotStageViewPort.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            else
            {
                _btnSlotStageLeft.GetComponent<RectTransform>().anchoredPosition = new Vector3(15, -375, 0);
                _btnSlotStageRight.GetComponent<RectTransform>().anchoredPosition = new Vector3(-15, -375, 0);

                leGift.minWidth = 340;
                leDaily.minWidth = 300;
                leTimebonus.minWidth = 340;
                leArrowNav.minWidth = 800;

                UpdateNewgameLight(150);

                _trSlotStageViewPort.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }

        /// <summary>
        /// Moves the NewgameLight child of each machine to the given local y, keeping x and z.
        /// Machines come from _downloadSlotButton, so only built pages are affected;
        /// SetLobbyMachineEffectLayout calls it again once all images are in.
        /// </summary>
        private void UpdateNewgameLight(float height)
        {
            for(int i = 0; i < _downloadSlotButton.Count; i++)
            {
                SlotData slot = _downloadSlotButton[i];
                GameObject newgame = ObjectUtil.Find(slot.machineObject, "NewgameLight", true);
                if(newgame != null)
                {
                    Vector3 pos = newgame.transform.localPosition;
                    pos.y = height;
                    newgame.transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Finds the bottom-bar groups under LobbyUI and caches their buttons, badges and texts.
        /// Badges start hidden at "0", the free-spin effect off and the wheel animator stopped
        /// until UpdateDailySpinTime runs after loading. Listeners are removed before being added
        /// so each button holds one handler.
        /// </summary>
        void InitLobbyBottom()
        {
            _bottomGift = ObjectUtil.Find(_lobbyBottom, "Gift", true);
            _btnGift = ObjectUtil.Find(_bottomGift, "Friends", true).GetComponent<Button>();
            _btnGift.gameObject.AddComponent<RaycastFilter>();

            _btnInbox = ObjectUtil.Find(_bottomGift, "Inbox", true).GetComponent<Button>();
            _btnInbox.gameObject.AddComponent<RaycastFilter>();

            _giftNew = ObjectUtil.Find(_bottomGift, "FriendsNew");
            _txtGiftNum = ObjectUtil.Find(_giftNew, "Num").GetComponent<Text>();
            _txtGiftNum.text = "0";
            _giftNew.SetActive(false);


            _inboxNew = ObjectUtil.Find(_bottomGift, "InboxNew");
            _txtInboxNum = ObjectUtil.Find(_inboxNew, "Num").GetComponent<Text>();
            _txtInboxNum.text = "0";
            _inboxNew.SetActive(false);

            _bottomDaily = ObjectUtil.Find(_lobbyBottom, "DailySpin", true);
            _btnDailySpin = ObjectUtil.Find(_bottomDaily, "SpinBtn", true).GetComponent<Button>();
            _btnDailySpin.gameObject.AddComponent<RaycastFilter>();

            _dailySpinNowAni = ObjectUtil.Find(_bottomDaily, "FreeAni");
            _dailySpinNowAni.SetActive(false);
            _dailyPurchaseAni = ObjectUtil.Find(_bottomDaily, "PurchaseAni");
            _dailyPurchaseAni.SetActive(true);

            var wheel = ObjectUtil.Find(_bottomDaily, "Wheel", true);
            wheel.GetComponent<Animator>().enabled = false;

            _dailySpinTime = ObjectUtil.Find(_bottomDaily, "Time").GetComponent<Text>();
            _dailySpinTime.text = "00:00:00";

            _collectMulti = ObjectUtil.Find(_bottomDaily, "Multiplier");

            _bottomTimeBonus = ObjectUtil.Find(_lobbyBottom, "TimeBonus");
            // The time-bonus layer is created here and must exist before OnEnterLobby, whose entry
            // helpers reset its bar.
            _timeBonusLayer = _bottomTimeBonus.AddComponent<CTimeBonusLayer>();
            _timeBonusLayer.Init();

            SetLobbyBottomLayout();

            _btnGift.onClick.RemoveAllListeners();
            _btnInbox.onClick.RemoveAllListeners();
            _btnDailySpin.onClick.RemoveAllListeners();

            _btnGift.onClick.AddListener(OnButtonGifts);
            _btnInbox.onClick.AddListener(OnButtonInbox);
            _btnDailySpin.onClick.AddListener(OnButtonDailySpin);
        }

        /// <summary>
        /// Once a second after loading, updates the daily-spin button: the free-spin effect when
        /// the countdown has run out or enter_ok is 1, otherwise the purchase effect with the
        /// remaining time. It also starts the wheel animator and refreshes the multiplier.
        /// </summary>
        void UpdateDailySpinTime()
        {
            DailySpinData dailyData = CGameManager.Instance.DailySpinData;

            if (dailyData == null || _dailySpinNowAni == null || _dailyPurchaseAni == null || _loadingDataComplete == false)
            {
                return;
            }

            var wheel = ObjectUtil.Find(_bottomDaily, "Wheel", true);
            wheel.GetComponent<Animator>().enabled = true;

            // Postfix decrement: the stored countdown drops by one on each call while the local
            // keeps the previous value for display, so a stored 3661 is shown as 3661 and becomes
            // 3660.
            long enter_remain = dailyData.enter_remain--;
            if (enter_remain <= 0)
            {
                enter_remain = 0;
            }

            if (enter_remain <= 0 || dailyData.enter_ok == 1)
            {
                _dailySpinNowAni.SetActive(true);
                _dailyPurchaseAni.SetActive(false);
            }
            else
            {
                _dailySpinNowAni.SetActive(false);
                _dailyPurchaseAni.SetActive(true);
                string timeValue = TimeUtil.GetLeftTime(enter_remain);
                _dailySpinTime.text = timeValue;
            }

            //----- Update Multiplier
            UpdateMultiplier();
        }

        /// <summary>
        /// Runs only when GameUser.Multiplier differs from the last drawn value. The value is
        /// truncated to an int and, among the children 1x to 20x, only the one whose name matches
        /// is shown: 3.7 shows 3x, and a value below 1 or above 20 hides them all.
        /// </summary>
        void UpdateMultiplier()
        {
            double mlt = GameUser.Instance.Multiplier;
            if (_multiplier != mlt && _loadingDataComplete)
            {
                _multiplier = mlt;
                int multi = (int)_multiplier;
                for (int i = 1; i <= 20; i++)
                {
                    string showMulti = string.Format("{0}x", multi);
                    string name = string.Format("{0}x", i);
                    GameObject btn = ObjectUtil.Find(_collectMulti, name, true);
                    if (btn != null)
                    {
                        if (showMulti == name)
                        {
                            btn.SetActive(true);
                        }
                        else
                        {
                            btn.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the banner every 5 s and wraps at the end. If the player swiped since the last
        /// roll, it continues from the page now shown: with 3 banners and the last roll at 2, it
        /// goes to 0, but after a swipe to 0 it goes to 1. The first roll, starting from -1, goes
        /// to page 0.
        /// </summary>
        void UpdateBannerRolling()
        {
            if (CGameManager.Instance.LobbyEventUrl.Count == 0 || _pvBanner == null || _loadingDataComplete == false)
            {
                return;
            }

            int i = _lastBannerIndexs;
            if (i != -1 && _pvBanner.CurrentIndex != i)
            {
                i = _pvBanner.CurrentIndex;
            }
            i++;

            if (i >= CGameManager.Instance.LobbyEventUrl.Count)
            {
                i = 0;
            }
            _lastBannerIndexs = i;

            _pvBanner.ScrollToPage(i, false, 0.2f);
        }
        
        /// <summary>
        /// Turns a machine's looping animation on or off and refreshes its status overlay.
        /// slotState is recomputed first; MachineAni is shown only when play is requested, the
        /// state is PLAY or PLAYONCE and the slot is neither locked nor badged comingsoon. An
        /// animator already active and enabled is left running rather than restarted.
        /// </summary>
        private void PlaySlotMachineAni(SlotData slot, bool play)
        {
            if (slot.machineObject == null || _loadingDataComplete == false)
            {
                return;
            }

            var ani = ObjectUtil.Find(slot.machineObject, "MachineAni", true);
            if (ani != null)
            {
                bool playable = false;

                CheckSlotMachineState(slot, slot.machineObject);
                playable = (slot.slotState == SlotState.PLAY || slot.slotState == SlotState.PLAYONCE) ? true : false;

                if (slot.slock || slot.badge == "comingsoon")
                {
                    ani.SetActive(false);
                }
                else if (play && playable)
                {
                    var ac = ani.GetComponent<Animator>();
                    if (ac.isActiveAndEnabled == false)
                    {
                        ani.SetActive(true);
                    }
                }
                else
                {
                    ani.SetActive(false);
                }
            }


            // A mystery slot opened but never played (lastplay 0) shows its first-open overlay;
            // statusObject and mysteryFirstObject must already be cached by InitSlotMachineStatus.
            if (slot.mysteryFirstOpen && slot.lastplay == 0)
            {
                slot.statusObject.SetActive(true);
                slot.mysteryFirstObject.SetActive(true);
            }
            else
            {
                if (slot.iscomingsoon)
                {
                    slot.statusObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Every 2 s scans the bundle manager's metas for bundles that are not downloaded and
        /// neither downloading nor processing, maps each scene name in them to a slot, recomputes
        /// the state and reapplies the machine visuals. Slots in DOWNLOAD state are left to their
        /// progress coroutine, so a machine whose bundle is absent falls back to its unlock or lock
        /// display.
        /// </summary>
        private void CheckSlotStatus()
        {
            Dictionary<string, AssetBundles.AssetBundleMeta> metas = AssetBundles.AssetBundleManager.Instance.GetMetas();
            var e = metas.GetEnumerator();
            AssetBundles.AssetBundleMeta meta = null;
            while (e.MoveNext())
            {
                meta = e.Current.Value;
                if (meta == null || meta.IsDownloaded() || meta.GetState() == AssetBundles.DownloadState.DOWNLOADING || meta.GetState() == AssetBundles.DownloadState.PROCESSING)
                {
                    continue;
                }

                List<string> scenes = meta.sceneNames;
                if (scenes != null)
                {
                    for (int idx = 0; idx < scenes.Count; idx++)
                    {
                        SlotData slot = CGameManager.Instance.GetSlotInfo(scenes[idx]);
                        if (slot != null && slot.machineObject != null)
                        {
                            CheckSlotMachineState(slot, slot.machineObject);
                            if (slot.slotState != SlotState.DOWNLOAD)
                            {
                                SetSlotMachineState(slot);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every 5 s while page 0 is shown, flashes the Banner_Light of each landing machine for
        /// 0.5 s in turn: the first at 1 s, the second at 2 s, and so on, counting only machines
        /// that have the light.
        /// </summary>
        void UpdateLandingAni()
        {
            if(_pvSlotStage == null || _loadingDataComplete == false)
            {
                return;
            }

            int curPage = _pvSlotStage.CurrentIndex;
            if(curPage == 0)
            {
                float defaultDelay = 1;
                float curDelay = 0;
                float delayValue = 1;
                for(int i = 0; i < _downloadSlotButton.Count; i++)
                {
                    SlotData slot = _downloadSlotButton[i];

                    if(slot.islandingpage && slot != null && slot.machineObject != null)
                    {
                        var light = ObjectUtil.Find(slot.machineObject, "Banner_Light", true);
                        if(light != null)
                        {
                            curDelay = defaultDelay * delayValue;

                            DOVirtual.DelayedCall(curDelay, () =>
                            {
                                light.SetActive(true);

                                DOVirtual.DelayedCall(0.5f, () =>
                                {
                                    light.SetActive(false);
                                });
                            });
                            delayValue++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the current page differs from the last one handled, plays animations only for
        /// machines whose 1-based stagePosition equals the page index plus 1 and stops all others,
        /// so page 2 animates machines with stagePosition 3. It also switches backgrounds: BG01 on
        /// the landing page, BG02 on the rest.
        /// </summary>
        void UpdateVisibleSlotAni()
        {
            if (_disablePageViewLayout || _loadingDataComplete == false)
            {
                return;
            }

            int idx = _pvSlotStage.CurrentIndex;
            if (_prevPageIndex != idx)
            {
                for (int i = 0; i < _downloadSlotButton.Count; i++)
                {
                    SlotData slot = _downloadSlotButton[i];
                    if (slot.stagePosition == idx + 1)
                    {
                        PlaySlotMachineAni(slot, true);
                    }
                    else
                    {
                        PlaySlotMachineAni(slot, false);
                    }
                }

                var col = _landingPageBG.GetComponent<Image>();

                if (idx == 0)
                {
                    if (col != null)
                    {
                        col.DOFade(1, 1);
                    }

                    if (_landingPageBG != null)
                    {
                        _landingPageBG.SetActive(true);
                    }
                    if (_stagePageBG != null)
                    {
                        _stagePageBG.SetActive(false);
                    }
                }
                else
                {
                    if (col != null)
                    {
                        col.DOFade(0, 0.5f);
                    }

                    if (_landingPageBG != null)
                    {
                        _landingPageBG.SetActive(false);
                    }
                    if (_stagePageBG != null)
                    {
                        _stagePageBG.SetActive(true);
                    }
                }


                _prevPageIndex = idx;
            }
        }

        /// <summary>
        /// Disables the HorizontalLayoutGroup on the stage content and on each page so child
        /// positions are no longer recomputed, and clears _disablePageViewLayout so
        /// UpdateVisibleSlotAni can run.
        /// </summary>
        void DisablePageHorizontalLayoutGroup()
        {
            HorizontalLayoutGroup content = _pvSlotStage.m_content.GetComponent<HorizontalLayoutGroup>();
            content.enabled = false;

            var pages = _pvSlotStage.PageList;
            for (int i = 0; i < pages.Count; i++)
            {
                HorizontalLayoutGroup horz = pages[i].GetComponent<HorizontalLayoutGroup>();
                if (horz != null)
                {
                    horz.enabled = false;
                }
            }

            _disablePageViewLayout = false;
        }

        /// <summary>
        /// Once a second after loading, lowers the shared time-bonus countdown by one, never below
        /// 0, and lets the time-bonus layer refresh its button animation.
        /// </summary>
        void UpdateTimebonus()
        {
            TimeBonusData timBonus = CGameManager.Instance.TimebonusData;
            if (timBonus == null || _loadingDataComplete == false)
            {
                return;
            }

            timBonus.remain--;
            if (timBonus.remain <= 0)
            {
                timBonus.remain = 0;
            }

            if(_timeBonusLayer != null)
            {
                _timeBonusLayer.SetButtonAniActive();
            }
        }

        void UpdateEventTime()
        {
            // Returns at once when there is no bingo data or the game is not both started and
            // enabled.
            var bingo = CGameManager.Instance.BingoGameData;
            if (bingo == null)
            {
                return;
            }

            if (bingo.isStart == false || bingo.isEnable == false)
            {
                return;
            }

            // The expiry string is parsed with Convert.ToDateTime and compared to UTC now. Within
            // a day of it, the game is stopped on the first check at or past the expiry second.
            System.DateTime nowTime = System.DateTime.UtcNow;
            var diff = System.Convert.ToDateTime(bingo.expire).Subtract(nowTime);
            if (diff.Days <= 1)
            {
                long diffSec = bingo.etime - TimeUtil.GetTimeStamp(true);

                if (diffSec <= 0)
                {
                    bingo.isStart = false;
                }
            }
        }

        /// <summary>
        /// Once a second, ends the open-to-all promotion five seconds after its etime and rebuilds
        /// the stage: with etime 1000, now 1004 gives 1 and nothing happens, now 1005 gives 0 and
        /// it ends. isStart is cleared before the request, so only one request goes out and a
        /// failed one is not retried. The reply re-parses lobby_stage, clears the pages, resets the
        /// half count and runs LoadLobbyStageNew, which rebuilds pages and queues images again.
        /// </summary>
        public void CheckSlotOpenToAll()
        {
            if (CGameManager.Instance.LobbySlotOpenToAll.isStart == false)
            {
                return;
            }

            long diffSec = 0L;
            long etime = CGameManager.Instance.LobbySlotOpenToAll.etime;

            if (etime <= 0)
            {
                return;
            }

            long nowTime = TimeUtil.GetTimeStamp(true);

            diffSec = etime - nowTime + 5;

            if(diffSec <= 0)
            {
                Debug.Log("=====================CheckSlotOpenToAll -> DIFF: " + diffSec + " EXPIRED: " + etime + " NOW: " + nowTime);

                CGameManager.Instance.LobbySlotOpenToAll.isStart = false;

                List<string> cmds = new List<string>();
                cmds.Add("lobby_stage");

                CWebProtocol.RequestAPI(cmds).Call(
                    (json) =>
                    {
                        JsonData data = JsonWrapper.GetObject(json, "lobby_stage");
                        if (data != null)
                        {
                            CWebProtocolParser.ParseLobbyStage(data);
                        }

                        _pvSlotStage.RemoveAllPages();
                        _loadSlotHalfCount = 0;

                        LoadLobbyStageNew();
                    },
                    (msg) =>
                    {
                    },
                    false);
            }
        }

        /// <summary>
        /// Drives the lobby from Time.time: a 0.1 s press check, the Android back key, per-frame
        /// bundle polling, 5 s landing flashes and banner rolls, 1 s countdowns and event checks,
        /// 0.5 s long-press checks, 2 s bundle state checks, and the layout check every frame.
        /// </summary>
        void Update()
        {
            if (Time.time > _deltaButtonCheck)
            {
                _deltaButtonCheck = Time.time + 0.1f;
                
                // Any press of the primary mouse button closes the open mission panel at the next
                // check.
                if (Input.GetMouseButton(0))
                {
                    if (_curMissionTarget != null)
                    {
                        onButtonCloseMission(_curMissionTarget, _curMissionBlock);
                    }
                }
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                // Back opens the exit popup only when neither a queued popup nor any other popup
                // is up.
                if (Input.GetKey(KeyCode.Escape))
                {
                    bool tempPopup = CTopScene.Instance.IsPopupNow();
                    if (!_hasInitPopup && !tempPopup)
                    {
                        CExitAppLayer popup = CPopupManager.Instance.CreateAndroidExitLayer(CTopScene.Instance.PopUI, false);
                        popup.Show(CTopScene.Instance.PopUI, true);
                    }
                }
            }

            DownloadCheck();

            if (Time.time > _deltaLandingAni)
            {
                _deltaLandingAni = Time.time + 5f;
                UpdateLandingAni();
            }

            if (Time.time > _deltaDailyBonusTime)
            {
                _deltaDailyBonusTime = Time.time + 1f;
                UpdateDailySpinTime();
                UpdateTimebonus();
            }

            if (Time.time > _deltaBannerTime)
            {
                _deltaBannerTime = Time.time + 5f;
                UpdateBannerRolling();
            }

            if (Time.time > _deltaEventTime)
            {
                _deltaEventTime = Time.time + 1f;
                UpdateEventTime();
                CheckSlotOpenToAll();
            }

            // Example of the held time: a press at t=10.0 resets _deltaSlotRemoveTime to 0, so
            // checks run at about 10.0, 10.5 and so on, each measuring the next check time minus
            // 10.0; the 3 s rule is met at the check near t=12.5, about 2.5 s after the press.
            if (_touchTime > 0 && Time.time > _deltaSlotRemoveTime)
            {
                _deltaSlotRemoveTime = Time.time + 0.5f;
                RemoveSlotGame();
            }

            //check slot machine state.
            if(Time.time > _deltaSlotDeleteTime)
            {
                _deltaSlotDeleteTime = Time.time + 2.0f;
                CheckSlotStatus();
            }

            SetLobbyBottomLayout();
        }

        /// <summary>
        /// On first contact with the stage, searches the hovered objects for one named after an
        /// unlocked slot in PLAY or PLAYONCE state; machines are renamed to their slot's scene,
        /// which makes this name lookup work. The first match starts the long-press timer and
        /// resets the next check time to 0 so Update checks on the next frame.
        /// </summary>
        public void OnPointerInitDrag(PointerEventData data)
        {
            if (data.hovered != null)
            {
                for (int i = 0; i < data.hovered.Count; i++)
                {
                    if (data.hovered[i] == null)
                    {
                        continue;
                    }

                    SlotData slot = CGameManager.Instance.GetSlotInfo(data.hovered[i].name);
                    if (slot != null && slot.slock == false)
                    {
                        if( slot.slotState == SlotState.PLAY || slot.slotState == SlotState.PLAYONCE)
                        {
                            _touchTime = Time.time;
                            _deltaSlotRemoveTime = 0;
                            _touchTarget = data.hovered[i];
                            _touchSlot = false;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the remove-slot popup once the hold is long enough, logging the removal event with
        /// the current slot count; without a target it just resets the tracking.
        /// </summary>
        void RemoveSlotGame()
        {
            // Time held is the next check time minus the press time. The popup needs at least 3 s
            // and no slot entry under way (_touchSlot clear).
            float diffTime = _deltaSlotRemoveTime - _touchTime;

            if (_touchTarget != null)
            {
                if (_touchTime > 0 && diffTime >= 3 && !_touchSlot)
                {
                    SlotData slot = CGameManager.Instance.GetSlotInfo(_touchTarget.name);

                    if (slot != null)
                    {
                        int slotCount = CGameManager.Instance.SlotList.Count;

                        AppLogEvent.Instance.RemoveSlotEvent(slot.kind, 0, 0, 0, slotCount, false);
                        CRemoveSlotLayer popup = CPopupManager.Instance.CreateRemoveSlotPopup(CTopScene.Instance.PopUI, false);
                        popup.Init(slot, RemoveSlotResult);
                        popup.Show(CTopScene.Instance.PopUI, true);
                    }

                    // Tracking ends whether or not the slot was found, so one press opens at most
                    // one popup.
                    _touchTime = 0;
                    _touchTarget = null;
                }
            }
            else
            {
                _touchTime = 0;
                _touchTarget = null;
            }
        }

        void RemoveSlotResult(bool result, SlotData slot)
        {
            // On confirmation the slot goes back to UNLOCK and its visuals are reapplied, bringing
            // the download button back; a cancel changes nothing.
            if (result)
            {
                slot.slotState = SlotState.UNLOCK;
                SetSlotMachineState(slot);
            }
        }

        //COMMON ===========================================================================================================

        public void SetGiftCount()
        {
            // Returns without change until InitLobbyBottom has cached the badge text; otherwise
            // shows the friend gift count, or hides the badge at 0.
            if (_txtGiftNum == null) return;

            int val = GiftManager.Instance.FBGiftCount();
            if (val > 0)
            {
                _txtGiftNum.text = val.ToString();
                _giftNew.SetActive(true);
            }
            else
            {
                _txtGiftNum.text = "0";
                _giftNew.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the inbox badge with its count. With items waiting, while Place is 0 and reward
        /// popups are enabled, it also opens the app-link reward popup directly, outside the queue.
        /// </summary>
        public void SetInboxCount()
        {
            if (_txtInboxNum == null) return;

            int val = GiftManager.Instance.SevenGiftCount();
            if (val > 0)
            {
                _txtInboxNum.text = val.ToString();
                _inboxNew.SetActive(true);

                bool enableReward = GameUser.Instance.RewardPopupEnable;
                var game = CGameManager.Instance;
                if (game.Place == 0 && enableReward)
                {
                    CAppLinkRewardLayer rewardLayer = CPopupManager.Instance.CreateFBRewardLayer(CTopScene.Instance.PopUI, false);
                    rewardLayer.Init();
                    rewardLayer.Show(CTopScene.Instance.PopUI, true);
                }
            }
            else
            {
                _txtInboxNum.text = "0";
                _inboxNew.SetActive(false);
            }
        }

        /// <summary>
        /// Records the start x and marks the drag so the arrow handlers called at drag end skip
        /// their own scroll.
        /// </summary>
        public void OnBeginDragStage(PointerEventData data)
        {
            _posDragStage = data.position.x;
            _draggingStage = true;
        }

        /// <summary>
        /// Reads the wheel axis directly: a positive value goes to the previous page, any other
        /// value to the next.
        /// </summary>
        public void OnScrollStage(PointerEventData data)
        {
            float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
            if (scrollDelta > 0f)
            {
                OnButtonStageLeftArrow();
            }
            else
            {
                OnButtonStageRightArrow();
            }
        }

        public void OnDragStage(PointerEventData data)
        {
            // GetTouch(0) needs an active touch; a mouse drag has none and counts as a move. A
            // drag movement cancels a pending long-press removal.
            Touch oneFingerTouch = Input.touchCount > 0 ? Input.GetTouch(0) : new Touch { phase = TouchPhase.Moved };
            if (oneFingerTouch.phase == TouchPhase.Moved || oneFingerTouch.phase == TouchPhase.Ended || oneFingerTouch.phase == TouchPhase.Canceled)
            {
                _touchTime = 0;
                _touchTarget = null;
            }
        }

        /// <summary>
        /// Cancels any long press, then a drag ending right of its start goes to the previous page
        /// and any other to the next: start 400, end 250 calls the right-arrow handler.
        /// _draggingStage is still true during that call, so the handler updates buttons and index
        /// without ScrollToPage; all drag flags are cleared afterwards.
        /// </summary>
        public void OnEndDragStage(PointerEventData data)
        {
            _touchTime = 0;
            _touchTarget = null;

            if (data.position.x > _posDragStage)
            {
                _draggingStageLeft = true;
                OnButtonStageLeftArrow();
            }
            else
            {
                _draggingStageRight = true;
                OnButtonStageRightArrow();
            }
            _draggingStage = false;
            _draggingStageLeft = false;
            _draggingStageRight = false;
        }

        /// <summary>
        /// Navigation callback of the page view: on the first page only the right arrow works, on
        /// the last only the left, elsewhere both. With a single page the first branch wins and the
        /// right arrow stays enabled.
        /// </summary>
        void OnPageViewNaviButtonArrow(int pageNum)
        {
            int naviIconCount = _pvSlotStage.GetPageCount();

            int curPage = pageNum;

            if (curPage == 0)
            {
                _btnSlotStageLeft.interactable = false;
                _btnSlotStageRight.interactable = true;
            }
            else if (curPage == naviIconCount - 1)
            {
                _btnSlotStageLeft.interactable = true;
                _btnSlotStageRight.interactable = false;
            }
            else
            {
                _btnSlotStageLeft.interactable = true;
                _btnSlotStageRight.interactable = true;
            }
        }

        /// <summary>
        /// Moves one page left. With a valid destination it plays the sound, scrolls unless
        /// dragging, enables both arrows and disables the left one on reaching page 0. At the first
        /// page it only sets the arrows, playing the sound during a drag unless the index was
        /// already -1. It then stores the destination and refreshes the event background and
        /// machine animations.
        /// </summary>
        void OnButtonStageLeftArrow()
        {
            int destIndex = _pvSlotStage.CurrentIndex - 1;

            if (destIndex >= 0)
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_ARROW_LEFT);

                if (_draggingStage == false)
                {
                    _pvSlotStage.ScrollToPage(destIndex, false, 0.2f);
                }

                _btnSlotStageLeft.interactable = true;
                _btnSlotStageRight.interactable = true;

                if (_draggingStage == false && destIndex - 1 < 0)
                {
                    _btnSlotStageLeft.interactable = false;
                }
            }
            else
            {
                if (_draggingStage && destIndex == -1 && _currentIndexStage != destIndex)
                {
                    SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_ARROW_LEFT);
                }

                _btnSlotStageLeft.interactable = false;
                _btnSlotStageRight.interactable = true;
            }

            _currentIndexStage = destIndex;

            UpdateEventBGAni();

            UpdateVisibleSlotAni();
        }

        /// <summary>
        /// Shows and slides in the landing event background on page 0 and hides it elsewhere; it
        /// does nothing without the object, without a landing URL or before the image arrives.
        /// Running tweens are killed with complete set, jumping them to their end values. Away from
        /// page 0 the object is hidden and moved to x -500 after 0.5 s, so the next visit to page 0
        /// slides it to 0 over 0.8 s while the image fades in over 1.5 s.
        /// </summary>
        void UpdateEventBGAni()
        {
            if (_eventPageBG != null && !string.IsNullOrEmpty(CGameManager.Instance.LandingBGUrl))
            {
                if(_eventPageBGLoading == false)
                {
                    return;
                }

                var subBG = ObjectUtil.Find(_eventPageBG, "SubBG", true);
                subBG.SetActive(true);

                var img = subBG.GetComponent<Image>();

                _eventPageBG.transform.DOKill(true);
                if (img != null)
                {
                    img.DOKill(true);
                }

                if (_pvSlotStage.CurrentIndex == 0)
                {
                    _eventPageBG.SetActive(true);

                    if (img != null)
                    {
                        img.DOFade(1, 1.5f);
                    }
                    
                    _eventPageBG.transform.DOLocalMoveX(0, 0.8f);
                }
                else
                {
                    _eventPageBG.SetActive(false);
                    _eventPageBG.transform.DOLocalMoveX(-500, 0.01f).SetDelay(0.5f);

                    if (img != null)
                    {
                        img.DOFade(0, 0.5f);
                    }
                }
            }
        }

        /// <summary>
        /// During a drag, moves _currentIndexStage one step in the drag direction, kept between 0
        /// and the page count, then starts UpdateCurrentStagePage.
        /// </summary>
        public void UpdatePageViewVisible()
        {
            int pageCount = _pvSlotStage.GetPageCount();
            if (_draggingStage)
            {
                if (_draggingStageLeft)
                {
                    _currentIndexStage = _currentIndexStage + 1;
                    if (_currentIndexStage > pageCount)
                    {
                        _currentIndexStage = pageCount;
                    }

                }
                else if (_draggingStageRight)
                {
                    _currentIndexStage = _currentIndexStage - 1;
                    if (_currentIndexStage < 0)
                    {
                        _currentIndexStage = 0;
                    }
                }
            }

            StartCoroutine(UpdateCurrentStagePage());
        }

        /// <summary>
        /// After 0.1 s, activates only the page whose index equals _currentIndexStage and
        /// deactivates every other page.
        /// </summary>
        IEnumerator UpdateCurrentStagePage()
        {
            yield return new WaitForSeconds(0.1f);

            for (int i = 0; i < _pvSlotStage.GetPageCount(); i++)
            {
                GameObject page = _pvSlotStage.PageList[i];

                if (i == _currentIndexStage)
                {
                    page.SetActive(true);
                }
                else
                {
                    page.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Mirror of the left handler. A valid destination scrolls unless dragging and disables the
        /// right arrow on the last page; with 4 pages, moving from 2 to 3 scrolls and disables it.
        /// At the end it only sets the arrows. It then stores the destination as is and refreshes
        /// the background and animations.
        /// </summary>
        void OnButtonStageRightArrow()
        {
            int totalIndex = _pvSlotStage.GetPageCount();
            int destIndex = _pvSlotStage.CurrentIndex + 1;

            if (destIndex < totalIndex)
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_ARROW_RIGHT);
                if (_draggingStage == false)
                {
                    _pvSlotStage.ScrollToPage(destIndex, false, 0.2f);
                }

                _btnSlotStageLeft.interactable = true;
                _btnSlotStageRight.interactable = true;

                if (_draggingStage == false && destIndex == totalIndex - 1)
                {
                    _btnSlotStageRight.interactable = false;
                }
                else if (_draggingStage && destIndex == totalIndex)
                {
                    _btnSlotStageRight.interactable = false;
                }
            }
            else
            {
                if (_draggingStage && destIndex == totalIndex && _currentIndexStage != destIndex)
                {
                    SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_ARROW_RIGHT);
                }

                _btnSlotStageLeft.interactable = true;
                _btnSlotStageRight.interactable = false;
            }

            _currentIndexStage = destIndex;

            UpdateEventBGAni();

            UpdateVisibleSlotAni();
        }

        /// <summary>
        /// Caches the stage page view, its viewport, the landing, stage and event backgrounds and
        /// the arrow buttons; the lights and event background start hidden, and pages are cleared
        /// for LoadLobbyStageNew to fill.
        /// </summary>
        void InitLobbyStage()
        {
            GameObject stage = ObjectUtil.Find(_lobbyMain, "Stage", true);
            _pvSlotStage = stage.GetComponent<PageView>();
            _pvSlotStage.Init();
            _pvSlotStage.SetNaviCallback(OnPageViewNaviButtonArrow);

            _trSlotStageViewPort = ObjectUtil.Find(stage, "Viewport", true);

            _landingPageBG = ObjectUtil.Find(_lobbyMain, "BG01", true);
            _landingLightAll = ObjectUtil.Find(_landingPageBG, "Light_All", true);
            _landingSpotLightAll = ObjectUtil.Find(_landingPageBG, "SpotLight_All", true);

            _stagePageBG = ObjectUtil.Find(_lobbyMain, "BG02", true);

            if (_landingLightAll != null)
            {
                _landingLightAll.SetActive(false);
            }

            if (_landingSpotLightAll != null)
            {
                _landingSpotLightAll.SetActive(false);
            }

            _eventPageBG = ObjectUtil.Find(_lobbyMain, "BG_Event", true);
            if(_eventPageBG != null)
            {
                _eventPageBG.SetActive(false);
            }

            EventTrigger evt = stage.GetComponent<EventTrigger>();
            // Drag, scroll and press handlers are added only when the Stage object has no
            // EventTrigger yet, so repeated setup does not register them twice.
            if (evt == null)
            {
                evt = stage.AddComponent<EventTrigger>();
                AddEventTriggerEntry(evt, EventTriggerType.BeginDrag, OnBeginDragStage);
                AddEventTriggerEntry(evt, EventTriggerType.EndDrag, OnEndDragStage);
                AddEventTriggerEntry(evt, EventTriggerType.Drag, OnDragStage);
                AddEventTriggerEntry(evt, EventTriggerType.InitializePotentialDrag, OnPointerInitDrag);
                AddEventTriggerEntry(evt, EventTriggerType.Scroll, OnScrollStage);
            }

            GameObject arrowObject = ObjectUtil.Find(stage, "Arrow", true);
            _arrNavigation = ObjectUtil.Find(arrowObject, "Navigation", true);

            _btnSlotStageLeft = ObjectUtil.Find(arrowObject, "Left", true).GetComponent<Button>();
            // Removing before adding keeps exactly one arrow listener per button.
            _btnSlotStageLeft.onClick.RemoveListener(OnButtonStageLeftArrow);
            _btnSlotStageLeft.onClick.AddListener(OnButtonStageLeftArrow);

            _btnSlotStageRight = ObjectUtil.Find(arrowObject, "Right", true).GetComponent<Button>();
            _btnSlotStageRight.onClick.RemoveListener(OnButtonStageRightArrow);
            _btnSlotStageRight.onClick.AddListener(OnButtonStageRightArrow);

            _pvSlotStage.RemoveAllPages();
        }

        /// <summary>
        /// Picks the starting page and fills the image queue. With IsNRU 1 the start page is 1,
        /// otherwise 0. Every built machine is queued and the half count set to half the queue, 17
        /// giving 8. On return from a slot the last played slot's page is used (stagePosition 1 is
        /// page 0), falling back to the saved stage location; the view scrolls there and loading
        /// counts as complete at once.
        /// </summary>
        void AdjustLobbyStagePosition(int lastUnlockSlotKind = 0)
        {
            CGameManager game = CGameManager.Instance;

            _curPageIndex = 0;

            if(GameUser.Instance.IsNRU == 1)
            {
                _curPageIndex = 1;
            }

            if (_landingPageBG != null)
            {
                _landingPageBG.SetActive(true);
            }

            if(_eventPageBG != null)
            {
                _eventPageBG.SetActive(false);
            }

            for (int i = 0; i < _downloadSlotButton.Count; i++)
            {
                SlotData slot = _downloadSlotButton[i];
                _loadSlotButton.Enqueue(slot);
            }

            _loadSlotHalfCount = (_loadSlotButton.Count / 2);


            if (_enterLobbyFromSlot)
            {
                int lastOpSlotKind = Settings.Instance.GetLastSlotKind();

                if(lastOpSlotKind > 0)
                {
                    SlotData slotInfo = CGameManager.Instance.GetSlotInfo(lastOpSlotKind);
                    if(slotInfo != null)
                    {
                        _curPageIndex = slotInfo.stagePosition - 1;
                    }
                    else
                    {
                        _curPageIndex = game.SlotStageLocation;
                    }
                }
                else
                {
                    _curPageIndex = game.SlotStageLocation;
                }

                _pvSlotStage.ScrollToPage(_curPageIndex, false, 0.2f);

                _loadingDataComplete = true;
                UpdateVisibleSlotAni();
            }

            // Arrow state and _currentIndexStage follow the chosen page on both entry paths.
            OnPageViewNaviButtonArrow(_curPageIndex);
            _currentIndexStage = _curPageIndex;
        }

        /// <summary>
        /// Scrolls almost instantly to the page of a slot: the given kind when positive, else the
        /// last played kind. Without slot info it uses the saved stage location minus 1, and a
        /// negative result becomes page 0.
        /// </summary>
        void MoveToUnlockSlotPosition(int lastUnlockSlotKind = 0)
        {
            int curIndex = 0;

            int lastOpSlotKind = Settings.Instance.GetLastSlotKind();
            if (lastUnlockSlotKind > 0)
            {
                lastOpSlotKind = lastUnlockSlotKind;
            }

            SlotData slot = CGameManager.Instance.GetSlotInfo(lastOpSlotKind);
            if(slot != null)
            {
                curIndex = slot.stagePosition - 1;
            }
            else
            {
                curIndex = Settings.Instance.GetLastSlotStageLocation() - 1;
            }

            if(curIndex < 0)
            {
                curIndex = 0;
            }

            _curPageIndex = curIndex;

            _pvSlotStage.ScrollToPage(curIndex, false, 0.01f);

        }

        /// <summary>
        /// Builds one page per key of LobbyStage: key 0 from the landing prefab, key 1 from the
        /// first-stage prefab, others from the stage prefab. Landing entries go to fixed children
        /// by type, and slot and mystery entries fill Machine01 onward in list order with the
        /// shared slot from GetSlotInfo. stagePosition comes from the count of pages built so far,
        /// not from the key. It then sets the start page and queue, prepares the landing background
        /// and starts the image chain.
        /// </summary>
        void LoadLobbyStageNew()
        {
            var gameUser = GameUser.Instance;

            CSceneManager.Instance.ShowLoadingLayer(true);

            _downloadSlotButton.Clear();

            int pagecount = 0;
            foreach (int page in CGameManager.Instance.LobbyStage.Keys)
            {
                GameObject pageClone;
                if (page == 0)
                {
                    pageClone = _pvSlotStage.ClonePrefabLanding();
                }
                else if (page == 1)
                {
                    pageClone = _pvSlotStage.ClonePrefabStageFirst();
                }
                else
                {
                    pageClone = _pvSlotStage.ClonePrefabStage();
                }

                _pvSlotStage.AddPage(pageClone);

                for (int i = 1; i <= SLOT_STAGE_PAGECOUNT; i++)
                {
                    var obj = ObjectUtil.Find(pageClone, string.Format("Machine{0:D2}", i), true);
                    if (obj != null)
                    {
                        obj.SetActive(false);
                    }
                }

                int machineIndex = 0;
                List<LobbyStage> stageList = CGameManager.Instance.LobbyStage[page];

                for (int i = 0; i < stageList.Count; i++)
                {
                    LobbyStage stage = stageList[i];

                    if (stage.type == "event")
                    {
                        GameObject landingMachine = ObjectUtil.Find(pageClone, "Landing_Event", true);
                        SetSlotLoadingState(pageClone, landingMachine, stage, pagecount, true);
                    }
                    else if (stage.type == "newslot")
                    {
                        GameObject landingMachine = ObjectUtil.Find(pageClone, "Landing_New", true);
                        SetSlotLoadingState(pageClone, landingMachine, stage, pagecount, true);
                    }
                    else if (stage.type == "featured" || stage.type == "coming")
                    {
                        GameObject landingMachine = ObjectUtil.Find(pageClone, "Landing_Featured", true);
                        SetSlotLoadingState(pageClone, landingMachine, stage, pagecount, true);
                    }
                    else if (stage.type == "lastplayed")
                    {
                        GameObject landingMachine = ObjectUtil.Find(pageClone, "Landing_LastPlayed", true);
                        SetSlotLoadingState(pageClone, landingMachine, stage, pagecount, true);
                    }
                    else if (stage.type == "slot" || stage.type == "mystery")
                    {
                        stage.slot = CGameManager.Instance.GetSlotInfo(stage.kind);
                        // machineIndex grows with every slot or mystery entry, so a fifth one
                        // looks for Machine05 and finds nothing.
                        int index = ++machineIndex;
                        GameObject machine = ObjectUtil.Find(pageClone, string.Format("Machine{0:D2}", index), true);
                        if (machine != null)
                        {
                            machine.SetActive(true);
                            SetSlotLoadingState(pageClone, machine, stage, pagecount);
                        }
                    }
                }
                pagecount++;
            }

            AdjustLobbyStagePosition();
            InitLobbyBG();
            LoadStageImage();
        }

        /// <summary>
        /// One step of the image chain; the image callbacks call it again, so one machine loads at
        /// a time. On login entry with IsNRU 1 the view moves to page 1 before the first image, and
        /// the wait spinner is shown while at most 8 images are done. With 10 machines the half
        /// mark is 5, so the loaded block runs right after the fifth callback starts the sixth
        /// load; with one machine the mark is 0 and it runs on the first call.
        /// </summary>
        void LoadStageImage()
        {
            if (_loadSlotButton.Count > 0)
            {
                if(_enterLobbyFromSlot == false)
                {
                    if(GameUser.Instance.IsNRU == 1 && _loadSlotImageCount == 0)
                    {
                        _curPageIndex = 1;
                        _pvSlotStage.ScrollToPage(_curPageIndex, false, 0.2f);
                    }
                }


                SlotData slot = _loadSlotButton.Dequeue();
                if (slot != null)
                {
                    if (_enterLobbyFromSlot)
                    {
                        SetLoadingSlotImage(slot);
                        CTopScene.Instance.ShowScreenBlock(false);
                    }
                    else
                    {
                        if (_loadSlotImageCount > 8)
                        {
                            CSceneManager.Instance.ShowLoadingLayer(false);
                            SetLoadingSlotImage(slot);
                        }
                        else
                        {
                            if (_loadSlotImageCount <= 8)
                            {
                                CTopScene.Instance.ShowWaitSpinner(true);
                            }

                            SetLoadingSlotImage(slot);
                        }
                    }
                }
                CSceneManager.Instance.ShowLoadingLayer(false);

                // The half count is raised above the list size right away, so this block runs
                // once: spinner off, popups started on login entry, loading marked complete.
                if (_loadSlotImageCount >= _loadSlotHalfCount)
                {
                    _loadSlotHalfCount = _downloadSlotButton.Count + 1;

                    if (_enterLobbyFromSlot)
                    {
                        CTopScene.Instance.ShowWaitSpinner(false);
                        CTopScene.Instance.ShowScreenBlock(false);
                    }
                    else
                    {
                        CTopScene.Instance.ShowWaitSpinner(false);
                        CheckInitPopList();
                    }

                    _loadingDataComplete = true;
                    CTopScene.Instance.SetLoadingComplete(true);
                }
            }
            else
            {
                // Empty queue: every machine is configured, so page layout work, NEW-light
                // heights, a pending mystery jump and the page refresh run now.
                _disablePageViewLayout = false;

                if (_enterLobbyFromSlot)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    CSceneManager.Instance.ShowLoadingLayer(false);
                }

                SetLobbyMachineEffectLayout();

                //mystery open..
                if(CGameManager.Instance.MysteryOpenInSlot)
                {
                    // A mystery opened inside a slot scene is remembered by the game manager; the
                    // lobby scrolls to it once and clears the flag.
                    CGameManager.Instance.MysteryOpenInSlot = false;
                    GoToMysterySlotPos(CGameManager.Instance.MysteryOpenInSlotId);
                }

                UpdateVisibleSlotAni();
                UpdateEventBGAni();

                CSceneManager.Instance.ShowLoadingLayer(false);
            }
        }

        /// <summary>
        /// Scrolls with the arrow animation to a mystery slot's page: stagePosition 3 gives page 2,
        /// and 0 or below gives page 0. Unknown ids do nothing.
        /// </summary>
        public void GoToMysterySlotPos(int slotid)
        {
            SlotData mystery = CGameManager.Instance.GetSlotInfo(slotid);
            if(mystery != null)
            {
                int pageIndex = mystery.stagePosition - 1;
                if(pageIndex < 0)
                {
                    pageIndex = 0;
                }

                _pvSlotStage.ScrollToPageArrow(pageIndex);
                _currentIndexStage = pageIndex;
            }
        }

        IEnumerator HideWaitSpinner()
        {
            // Hides the wait spinner after 10 s when IsNRU is 1 and after 1 s otherwise.
            float delayTime = 10;
            if(GameUser.Instance.IsNRU == 1)
            {
                delayTime = 10;
            }
            else
            {
                delayTime = 1;
            }

            yield return new WaitForSeconds(delayTime);
            CTopScene.Instance.ShowWaitSpinner(false);
        }

        void SetLobbyMachineEffectLayout ()
        {
            // Sets the NEW-game light height by aspect ratio with the same values as
            // SetLobbyBottomLayout, except that everything up to the 16:9 constant gets 100. It
            // runs after all images load, so every machine is covered.
            float aspectRatio = SystemUtil.GetScreenAspectRatio();
            if (SystemUtil.SCREEN_RATIO_16_9 >= aspectRatio)
            {
                UpdateNewgameLight(100);
            }
            else if (SystemUtil.SCREEN_RATIO_16_9 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_16_10)
            {
                UpdateNewgameLight(130);
            }
            else if (SystemUtil.SCREEN_RATIO_16_10 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_3_2)
            {
                UpdateNewgameLight(140);
            }
            else if (SystemUtil.SCREEN_RATIO_3_2 < aspectRatio && aspectRatio <= SystemUtil.SCREEN_RATIO_4_3)
            {
                UpdateNewgameLight(150);
            }
            else
            {
                UpdateNewgameLight(150);
            }
        }

        void DownloadSlotAssetBundle(string slotAssetBundle)
        {
            // Resets the multi-bundle download state with a fresh list and counters, then asks
            // GetNextAssetBundle for the first entry; DownloadCheck polls the result each frame.
            _downloadFileList = new List<AssetData>();
            _downloadFileIndex = 0;
            _totalProgress = 0;
            _curProgress = 0;
            _completeCount = 0;

            _target = GetNextAssetBundle();
        }

        /// <summary>
        /// Takes the next entry, advancing the index even when no download results. Type 0
        /// downloads the bundle; type 1 also finds the slot owning the bundle and starts its
        /// machine progress coroutine and EnterSlot_WebGL, which waits for that download and then
        /// enters the slot. A missing slot, unknown type or the end of the list returns null, which
        /// stops DownloadCheck.
        /// </summary>
        AssetBundles.AssetBundleMeta GetNextAssetBundle()
        {
            if (_downloadFileIndex < _downloadFileList.Count)
            {
                var data = _downloadFileList[_downloadFileIndex++];
                if (data.type == 0)
                {
                    return AssetBundles.AssetBundleManager.Instance.Download(data.assetBundle, true);
                }
                else if (data.type == 1)
                {
                    SlotData slot = CGameManager.Instance.GetSlotInfoFromAssetBundle(data.assetBundle);
                    if (slot != null)
                    {
                        AssetBundles.AssetBundleMeta meta = AssetBundles.AssetBundleManager.Instance.Download(data.assetBundle, true);
                        StartCoroutine(DownloadSlotProgressAssetBundle(slot));
                        StartCoroutine(EnterSlot_WebGL(slot));
                        return meta;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Polled every frame while _target is set. Progress goes to SetProgressBar; a finished
        /// download marks the bar complete and moves to the next entry, or stops after the last. An
        /// ERROR state, reported as downloaded or not, restarts the list from its first entry.
        /// </summary>
        void DownloadCheck()
        {
            if (_target != null)
            {
                SetProgressBar(_target.progress);

                if (_target.IsDownloaded())
                {
                    if (_target.GetState() == AssetBundles.DownloadState.ERROR)
                    {
                        _target = null;
                        _completeCount = 0;
                        _downloadFileIndex = 0;
                        _target = GetNextAssetBundle();
                    }
                    else
                    {
                        _target = null;
                        if (_downloadFileIndex < _downloadFileList.Count)
                        {
                            SetProgressBar(1f, true);
                            _target = GetNextAssetBundle();
                        }
                    }
                }
                else if (_target.GetState() == AssetBundles.DownloadState.ERROR)
                {
                    _target = null;
                    _completeCount = 0;
                    _downloadFileIndex = 0;
                    _target = GetNextAssetBundle();
                }

            }
        }

        /// <summary>
        /// Updates the slot loading bar at most once per 0.01 s. _downloadFileIndex is already one
        /// past the current file, so the running value is (index - 1 + progress) / count: file 2 of
        /// 4 at 0.5 gives 1.5 / 4 = 0.375. On completion it is index / count, 2 of 4 giving 0.5.
        /// Only values below 1 are shown.
        /// </summary>
        void SetProgressBar(float progress, bool complete = false)
        {
            if (Time.time > _progressBarTime)
            {
                _progressBarTime = Time.time + 0.01f;

                if (complete)
                {
                    _totalProgress = (float)_downloadFileIndex / _downloadFileList.Count;
                    _curProgress = _totalProgress;
                }
                else
                {
                    _totalProgress = _downloadFileIndex - 1 + progress;
                    _curProgress = _totalProgress / _downloadFileList.Count;
                }

                if (_curProgress < 1)
                {
                    CSceneManager.Instance.ShowLoadingSlotProgress(_curProgress);
                }
            }
        }

        /// <summary>
        /// Binds one stage entry to its page object and adds its SlotData to _downloadSlotButton.
        /// Landing entries get a new SlotData, copied from the cached slot or built from the
        /// entry's type, kind and isupdate, with one type flag set and all three object fields on
        /// the landing child; MachineBT starts transparent. Stage entries reuse the shared slot,
        /// record their page and 1-based position, and mystery entries start in MYSTERY state.
        /// </summary>
        void SetSlotLoadingState(GameObject page, GameObject machine, LobbyStage stage, int pagecount, bool isLanding = false)
        {
            if (isLanding)
            {
                SlotData slot = new SlotData();

                SlotData cache = CGameManager.Instance.GetSlotInfo(stage.kind);

                if (cache != null)
                {
                    slot.SetData(cache);
                }
                else
                {
                    slot.name = stage.type;
                    slot.kind = stage.kind;
                    slot.isupdate = stage.isupdate;
                }

                slot.isevent = false;
                slot.isnewslot = false;
                slot.isfeatured = false;
                slot.iscomingsoon = false;
                slot.islastplayed = false;

                if (stage.type == "event")
                {
                    slot.isevent = true;
                }
                else if (stage.type == "newslot")
                {
                    slot.isnewslot = true;
                }
                else if (stage.type == "featured")
                {
                    slot.isfeatured = true;
                }
                else if (stage.type == "coming")
                {
                    slot.iscomingsoon = true;
                }
                else if (stage.type == "lastplayed")
                {
                    slot.islastplayed = true;
                    if(cache == null)
                    {
                        // A last-played entry without slot data gets a placeholder image name.
                        slot.image = "LastPlayed_dummy";
                    }
                }
                slot.islandingpage = true;

                slot.stagePage = page;
                slot.stagePosition = pagecount + 1;
                slot.machineObject = machine;
                slot.loadingObject = machine;
                slot.parentObject = machine;

                stage.slot = slot;

                var imgBtn = ObjectUtil.Find(machine, "MachineBT", true);

                if (imgBtn != null)
                {
                    Image img = imgBtn.GetComponent<Image>();
                    if (img != null)
                    {
                        Color32 color = img.color;
                        img.color = new Color32(color.r, color.g, color.b, 0);
                    }
                }

                _downloadSlotButton.Add(slot);
            }
            else
            {
                if (stage.slot == null)
                {
                    stage.slot = new SlotData();
                }

                stage.slot.loadingObject = machine;
                stage.slot.stagePage = page;
                stage.slot.stagePosition = pagecount + 1;
                // The machine takes the slot's scene name; the name lookups in OnPointerInitDrag
                // and CheckSlotStatus depend on it.
                machine.name = stage.slot.scene;

                if (stage.type == "mystery")
                {
                    stage.slot.ismystery = true;
                    stage.slot.slotState = SlotState.MYSTERY;
                }

                var img = ObjectUtil.Find(machine, "Loading", true);
                var text = ObjectUtil.Find(img, "Text", true).GetComponent<Text>();
                if (text != null)
                {
                    text.text = stage.slot.name;
                }

                stage.slot.parentObject = ObjectUtil.Find(machine, "SlotMachine", true);
                _downloadSlotButton.Add(stage.slot);
            }
        }

        /// <summary>
        /// Starts the image load for one machine; each path ends in a LoadImageSlot call, now or
        /// from the image loader, which moves the chain on. A machine with no loading object is
        /// skipped without counting. Event entries build their banner and count at once. New and
        /// featured landing entries show the NEW or Featured badge from landingBadge and load New_
        /// or Slot_ images; last-played and coming-soon load Slot_. Stage machines use the atlas
        /// sprite Stage_{kind}.
        /// </summary>
        void SetLoadingSlotImage(SlotData slot)
        {
            if (slot.loadingObject == null)
            {
                LoadStageImage();
                return;
            }

            _curDownloadSlotImage = slot;

            if (slot.isevent)
            {
                InitLobbyEvent(slot.machineObject);
                LoadImageSlot(null, null, null);
            }
            else if(slot.islandingpage && slot.isnewslot)
            {
                GameObject nlobj = ObjectUtil.Find(slot.loadingObject, "New", true);
                GameObject flobj = ObjectUtil.Find(slot.loadingObject, "Featured", true);

                if(slot.landingBadge == "NEW")
                {
                    nlobj.SetActive(true);
                    flobj.SetActive(false);

                    SetLoadLandingSlotImage(slot.machineObject, slot.image, slot.kind, slot.isupdate, true);
                }
                else
                {
                    nlobj.SetActive(false);
                    flobj.SetActive(true);

                    SetLoadLandingSlotImage(slot.machineObject, slot.image, slot.kind, slot.isupdate);
                }
            }
            else
            {
                if(slot.islandingpage)
                {
                    if (slot.isfeatured ||
                        slot.islastplayed ||
                        slot.iscomingsoon)
                    {
                        if (slot.isfeatured)
                        {
                            GameObject nlobj = ObjectUtil.Find(slot.loadingObject, "New", true);
                            GameObject flobj = ObjectUtil.Find(slot.loadingObject, "Featured", true);
                            if (slot.landingBadge == "NEW")
                            {
                                nlobj.SetActive(true);
                                flobj.SetActive(false);

                                SetLoadLandingSlotImage(slot.machineObject, slot.image, slot.kind, slot.isupdate, true);
                            }
                            else
                            {
                                nlobj.SetActive(false);
                                flobj.SetActive(true);

                                SetLoadLandingSlotImage(slot.machineObject, slot.image, slot.kind, slot.isupdate);
                            }
                        }
                        else
                        {
                            SetLoadLandingSlotImage(slot.machineObject, slot.image, slot.kind, slot.isupdate);
                        }

                        return;
                    }
                }

                GameObject btnobj = ObjectUtil.Find(slot.loadingObject, "MachineBT", true);
                Image img = btnobj.GetComponent<Image>();

                string atlasKey = string.Format("Stage_{0}", slot.kind);
                if (CSceneManager.Instance.AtlasImage.ContainsKey(atlasKey))
                {
                    LoadImageSlot(img, CSceneManager.Instance.AtlasImage[atlasKey]);
                }
                else
                {
                    // A missing atlas key still goes through the three-argument overload with a
                    // null texture, so the machine is configured and the chain advances.
                    LoadImageSlot(null, img, null);
                    Debug.Log("Not Found===============================>> " + atlasKey);
                }
            }
        }

        /// <summary>
        /// Loads a landing image from CDN_URL: New_{kind}.png when isNew, Slot_{kind}.png
        /// otherwise, with LoadImageSlot as the callback. An Image child without an Image component
        /// counts as done at once.
        /// </summary>
        private void SetLoadLandingSlotImage(GameObject machineObject, string image, int kind, bool isupdate, bool isNew = false)
        {
            GameObject imageObj = ObjectUtil.Find(machineObject, "Image", true);
            if(imageObj != null)
            {
                Image img = imageObj.GetComponent<Image>();
                if(img != null)
                {
                    string newUrl = "";
                    if(isNew)
                    {
                        newUrl = string.Format("{0}/images/slotimg/New_{1}.png", CGameManager.Instance.CDN_URL, kind);
                    }
                    else
                    {
                        newUrl = string.Format("{0}/images/slotimg/Slot_{1}.png", CGameManager.Instance.CDN_URL, kind);
                    }
                    
                    CImageManager.Instance.LoadNormalImage(newUrl, img, LoadImageSlot);
                }
                else
                {
                    LoadImageSlot(null, null, null);
                }
            }
            else
            {
                Debug.Log("SetLoadLandingSlotImage ================= NULL MACHINE ");
            }
        }

        void SetSlotMachine(SlotData slot, GameObject machine)
        {
            // Order matters: InitSlotMachineStatus caches the children the later steps use,
            // CheckSlotMachineState sets slotState, then the animation prefab and badges are
            // prepared and SetSlotMachineState applies the visuals.
            InitSlotMachineStatus(slot, machine);
            CheckSlotMachineState(slot, machine);
            SetSlotMachineAni(slot, machine);
            SetSlotMachineNewBadge(slot, machine);
            SetSlotMachineState(slot);
        }

        /// <summary>
        /// Caches a machine's children and buttons in its SlotData and hides every overlay.
        /// MachineBT, MysteryBT and Status are used without null checks and must exist; the rest
        /// are optional. The machine button stays non-interactive until a state handler enables it,
        /// and a slot already played (lastplay above 0) loses its first-open flag.
        /// </summary>
        void InitSlotMachineStatus(SlotData slot, GameObject machine)
        {
            slot.machineObject = machine;
            slot.machineObject.name = slot.scene;

            slot.machineBT = ObjectUtil.Find(machine, "MachineBT", true);
            slot.machineBtn = slot.machineBT.GetComponent<Button>();
            slot.machineBtn.interactable = false;

            slot.mysteryBT = ObjectUtil.Find(machine, "MysteryBT", true);
            slot.mysteryBtn = slot.mysteryBT.GetComponent<Button>();

            slot.statusObject = ObjectUtil.Find(machine, "Status", true);
            slot.statusObject.SetActive(false);

            GraphicRaycaster rayCast = slot.statusObject.GetComponent<GraphicRaycaster>();
            if (rayCast == null)
            {
                rayCast = slot.statusObject.AddComponent<GraphicRaycaster>();
            }

            slot.lockObject = ObjectUtil.Find(slot.statusObject, "Lock", true);
            if (slot.lockObject != null)
            {
                slot.lockObject.SetActive(false);
            }

            slot.mysteryObject = ObjectUtil.Find(slot.statusObject, "MysteryLock", true);
            if (slot.mysteryObject != null)
            {
                slot.mysteryObject.SetActive(false);

                slot.missionBtn = slot.mysteryObject.GetComponent<Button>();
            }

            slot.mysteryFirstObject = ObjectUtil.Find(slot.statusObject, "MysteryFirst", true);
            if (slot.mysteryFirstObject != null)
            {
                slot.mysteryFirstObject.SetActive(false);

                if (slot.lastplay > 0)
                {
                    slot.mysteryFirstOpen = false;
                }
            }

            slot.missionLeftObject = ObjectUtil.Find(slot.statusObject, "MissionLeft", true);
            if (slot.missionLeftObject != null)
            {
                slot.missionLeftObject.SetActive(false);
            }

            slot.missionRightObject = ObjectUtil.Find(slot.statusObject, "MissionRight", true);
            if (slot.missionRightObject != null)
            {
                slot.missionRightObject.SetActive(false);
            }

            slot.unlockObject = ObjectUtil.Find(slot.statusObject, "Unlock", true);
            if (slot.unlockObject != null)
            {
                slot.unlockObject.SetActive(false);
            }

            slot.downloadObject = ObjectUtil.Find(slot.statusObject, "Downloading", true);
            if (slot.downloadObject != null)
            {
                slot.downloadObject.SetActive(false);
            }

            slot.comingObject = ObjectUtil.Find(slot.statusObject, "ComingSoon", true);
            if (slot.comingObject != null)
            {
                slot.comingObject.SetActive(false);
            }

            GameObject badge = ObjectUtil.Find(slot.statusObject, "Badge", true);
            if (badge != null)
            {
                badge.SetActive(true);
            }
        }

        /// <summary>
        /// Hides the lock, mystery, unlock and download overlays before a state is applied, so a
        /// state change does not leave an earlier overlay up.
        /// </summary>
        void InitSlotMachineStatus(SlotData slot)
        {
            if (slot.lockObject != null)
            {
                slot.lockObject.SetActive(false);
            }
            if (slot.mysteryObject != null)
            {
                slot.mysteryObject.SetActive(false);
            }
            if (slot.unlockObject != null)
            {
                slot.unlockObject.SetActive(false);
            }
            if (slot.downloadObject != null)
            {
                slot.downloadObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the download overlay with an empty bar and "0%". The first bar seen fixes the
        /// shared full width that later progress values scale.
        /// </summary>
        void SetSlotMachineDownload(SlotData slot)
        {
            slot.downloadObject.SetActive(true);

            var bar = ObjectUtil.Find(slot.downloadObject, "Bar", true);
            slot.progressBar = ObjectUtil.Find(bar, "Bar", true).GetComponent<RectTransform>();

            if(_downloadBarWidth == 0)
            {
                _downloadBarWidth = slot.progressBar.rect.width;
            }

            float width = 0;
            float height = slot.progressBar.rect.height;

            slot.progressBar.sizeDelta = new Vector2(width, height);

            var txt = ObjectUtil.Find(slot.downloadObject, "Value", true);
            if (txt != null)
            {
                slot.progressTxt = txt.GetComponent<ImageFont>();
                slot.progressTxt.text = "0%";
            }
        }

        void SetSlotMachineProgressBar(SlotData slot, float progress)
        {
            // Bar width is the shared full width times progress: 300 at 0.42 gives 126. The
            // "####%" format multiplies by 100, so 0.42 prints 42% and 1 prints 100%; progress 0
            // gets a literal "0%" because that format prints no digits for zero.
            float width = _downloadBarWidth;
            float logWidth = width * progress;
            float height = slot.progressBar.rect.height;

            slot.progressBar.sizeDelta = new Vector2(logWidth, height);

            if (slot.progressTxt != null)
            {
                if (progress == 0)
                {
                    slot.progressTxt.text = "0%";
                }
                else
                {
                    slot.progressTxt.text = progress.ToString("####%");
                }
            }
        }

        /// <summary>
        /// Shows the coming-soon overlay; the machine button is enabled but not interactive and the
        /// looping animation is hidden. A mystery slot also swaps to its mystery button with the
        /// Mystery_{kind} title image.
        /// </summary>
        void SetSlotMachineComingSoon(SlotData slot)
        {
            slot.comingObject.SetActive(true);
            slot.statusObject.SetActive(true);
            slot.machineBtn.enabled = true;
            slot.machineBtn.interactable = false;

            var ani = ObjectUtil.Find(slot.machineObject, "MachineAni", true);
            if (ani != null)
            {
                ani.SetActive(false);
            }

            if (slot.ismystery)
            {
                slot.machineBT.SetActive(false);
                slot.mysteryBT.SetActive(true);

                Image img = ObjectUtil.Find(slot.mysteryBT, "TitleImage", true).GetComponent<Image>();
                if (img != null)
                {
                    string url = string.Format("{0}/images/slotimg/Mystery_{1}.png", CGameManager.Instance.CDN_URL, slot.kind);
                    CImageManager.Instance.LoadNormalImage(url, img, LoadImageNormal);
                }
            }
        }

        /// <summary>
        /// Shows the lock overlay with the slot's required level and keeps the machine button
        /// non-interactive.
        /// </summary>
        void SetSlotMachineLock(SlotData slot)
        {
            slot.lockObject.SetActive(true);
            slot.statusObject.SetActive(true);

            ImageFont level = ObjectUtil.Find(slot.lockObject, "Level", true).GetComponent<ImageFont>();
            level.text = slot.level.ToString();

            GameObject machineBT = ObjectUtil.Find(slot.machineObject, "MachineBT", true);
            Button btn = machineBT.GetComponent<Button>();
            btn.enabled = true;
            btn.interactable = false;
        }

        /// <summary>
        /// Shows a mystery slot's button and picks one of three cases from its mission info.
        /// Completed with a prize waiting: the button plays its open state and requests the reward.
        /// Completed: the regular machine returns, playable when the bundle is present and
        /// downloadable otherwise. Not completed: below trigger_value the mystery lock shows and
        /// the button is off; at or above it the button opens the mission panel. Slots without
        /// mission info are left as they are.
        /// </summary>
        public void SetSlotMachineMysteryLock(SlotData slot)
        {
            var mysteryInfo = CGameManager.Instance.GetMysterySlotInfo(slot.kind);
            if (mysteryInfo != null)
            {
                slot.machineBT.SetActive(false);
                slot.mysteryBT.SetActive(true);

                Image img = ObjectUtil.Find(slot.mysteryBT, "TitleImage", true).GetComponent<Image>();
                if (img != null)
                {
                    string url = string.Format("{0}/images/slotimg/Mystery_{1}.png", CGameManager.Instance.CDN_URL, slot.kind);
                    CImageManager.Instance.LoadNormalImage(url, img, LoadImageNormal);
                }

                Button btn = slot.mysteryBT.GetComponent<Button>();
                // Old listeners are removed so the one added below is the only handler.
                btn.onClick.RemoveAllListeners();

                if (mysteryInfo.iscompleted && mysteryInfo.isprizewait)
                {
                    Animator ani = slot.mysteryBT.GetComponent<Animator>();
                    ani.SetInteger("Open", 1);

                    btn.onClick.AddListener(() => OnButtonReqeustMysteryReward(mysteryInfo, slot));
                }
                else if (mysteryInfo.iscompleted)
                {
                    slot.machineBT.SetActive(true);
                    slot.mysteryBT.SetActive(false);

                    if(IsDownloadedSlot(slot))
                    {
                        slot.slotState = SlotState.PLAYONCE;
                        SetSlotMachinePlayOnce(slot);
                    }
                    else
                    {
                        slot.slotState = SlotState.UNLOCK;
                        SetSlotMachineUnlock(slot);
                    }
                    
                }
                else
                {
                    int curLevel = GameUser.Instance.Level;

                    slot.statusObject.SetActive(true);

                    if (curLevel < mysteryInfo.trigger_value)
                    {
                        slot.mysteryObject.SetActive(true);
                        btn.interactable = false;

                        ImageFont level = ObjectUtil.Find(slot.mysteryObject, "Level", true).GetComponent<ImageFont>();
                        level.text = slot.level.ToString();
                    }
                    else
                    {
                        slot.mysteryObject.SetActive(false);
                        btn.interactable = true;
                        btn.onClick.AddListener(() => OnButtonShowMysteryMission(mysteryInfo, slot));
                    }
                }
            }
        }

        /// <summary>
        /// Requests a mystery slot's reward with input blocked and both buttons off. On an OK code
        /// it stores the opening pair, gives the slot's CLobbyEffectCallback a reference to this
        /// lobby, saves the reward JSON and sets the SlotOpen animator value; MysterySlotOpen later
        /// reads the stored pair. A failed call restores both buttons and lifts the block.
        /// </summary>
        void OnButtonReqeustMysteryReward(LobbyMysterySlot mystery, SlotData slot)
        {
            if(_mysteryOpenSlot != null && _slotOpenTarget != null)
            {
                return;
            }

            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_COMMON_BUTTONCLICK);
            CTopScene.Instance.ShowWaitSpinner(true);

            CTopScene.Instance.ShowScreenBlock(true);

            slot.mysteryBtn.interactable = false;
            slot.machineBtn.interactable = false;
            CWebProtocol.MysterySlotMission(48, mystery.slotid, 0, string.Empty, CHttpConnect.WEB_ROLE_INBOX)
            .Call
            (
                (json) =>
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    string okResult = JsonWrapper.GetString(json, "code");
                    if (okResult != CWebCmd.OK)
                    {
                        return;
                    }

                    _mysteryOpenSlot = mystery;
                    _slotOpenTarget = slot;

                    CLobbyEffectCallback cale = slot.mysteryBT.GetComponent<CLobbyEffectCallback>();
                    cale.Lobby = this;
                    CGameManager.Instance.MysterySlotList.SetMysteryRewardJson(json);

                    Animator ani = slot.mysteryBT.GetComponent<Animator>();
                    ani.SetInteger("SlotOpen", 2);
                },
                (msg) =>
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    CTopScene.Instance.ShowScreenBlock(false);

                    slot.mysteryBtn.interactable = true;
                    slot.machineBtn.interactable = true;
                },
                false
            );
        }

        public void MysteryOpenSound()
        {
            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_MYSTERYOPEN);
        }

        /// <summary>
        /// Finishes opening a mystery slot and does nothing without the stored pair. The mystery
        /// button gives way to the machine, whose image blends from transparent to opaque over 1.5
        /// s while the state is recomputed and the first-open overlay shown. After those 1.5 s the
        /// prize popups are queued, the machine becomes playable or downloadable, the pair and
        /// screen block are cleared, and a refreshed mission list updates the top bar and maybe the
        /// event banner.
        /// </summary>
        public void MysterySlotOpen()
        {
            if(_mysteryOpenSlot == null || _slotOpenTarget == null)
            {
                return;
            }

            _slotOpenTarget.mysteryBT.SetActive(false);
            _slotOpenTarget.machineBT.SetActive(true);
            Image img = _slotOpenTarget.machineBT.GetComponent<Image>();
            Color32 color = img.color;
            img.color = new Color32(color.r, color.g, color.b, 0);

            _mysteryOpenSlot = CGameManager.Instance.GetMysterySlotInfo(_slotOpenTarget.kind);
            // isprizewait is cleared before CheckSlotMachineState so the slot no longer counts as
            // a mystery with a prize waiting.
            _mysteryOpenSlot.isprizewait = false;

            CheckSlotMachineState(_slotOpenTarget, _slotOpenTarget.machineObject);
            SetSlotMachineState(_slotOpenTarget);
            PlaySlotMachineAni(_slotOpenTarget, true);


            img.DOBlendableColor(new Color32(color.r, color.g, color.b, 255), 1.5f);
            _slotOpenTarget.statusObject.SetActive(true);
            _slotOpenTarget.mysteryFirstObject.SetActive(true);
            _slotOpenTarget.mysteryFirstOpen = true;


            _slotOpenTarget.machineBtn.interactable = false;
            DOVirtual.DelayedCall(1.5f, () =>
            {
                // ShowMysteryPrizePopup reads _mysteryOpenSlot, so it has to run before the pair
                // is cleared below.
                ShowMysteryPrizePopup();

                bool isDown = CSceneManager.Instance.IsDownloadedScene(_slotOpenTarget.assetBundle);
                if (isDown)
                {
                    _slotOpenTarget.machineBtn.interactable = true;
                    SetSlotMachinePlayOnce(_slotOpenTarget);
                }
                else
                {
                    _slotOpenTarget.machineBtn.interactable = false;
                    SetSlotMachineUnlock(_slotOpenTarget);
                }

                _slotOpenTarget.mysteryBtn.interactable = true;

                _mysteryOpenSlot = null;
                _slotOpenTarget = null;

                CTopScene.Instance.ShowScreenBlock(false);

                CWebProtocol.MysterySlotMission(16, 0, 0, string.Empty, CHttpConnect.WEB_ROLE_INBOX)
                    .Call
                (
                    (json) =>
                    {
                        CGameManager.Instance.MysterySlotList.SetJsonData(json);
                        CTopScene.Instance.InitBuyButton();
                        CTopScene.Instance.SetLevelBooster(GameUser.Instance.IsXpBooster);

                        RefreshLandingEventBanner();
                    },
                    (msg) =>
                    {
                    },
                    false
                );
            });
        }

        /// <summary>
        /// Finds the opened slot in the mission list and queues one popup per prize: deal popups by
        /// product id, level booster or multiplier popups by type; other prizes get none.
        /// ShowPopupList then shows them one per close.
        /// </summary>
        private void ShowMysteryPrizePopup()
        {
            LobbyMysteryMission mysteryList = CGameManager.Instance.MysterySlotList;
            var list = mysteryList.slots;
            for(int i = 0; i < list.Count; i++)
            {
                var mystery = list[i];
                if(mystery.slotid == _mysteryOpenSlot.slotid)
                {
                    for(int k = 0; k < mystery.prizelist.Count; k++)
                    {
                        var prize = mystery.prizelist[k];
                        if(LobbyMysteryRewardType.IsDeal(prize.productid))
                        {
                            CMysteryDealLayer deal = CPopupManager.Instance.CreateMysteryDealPopup(CTopScene.Instance.PopUI, true);
                            deal.Init(prize.slotid, prize.productid, prize.type, prize.remain);
                            _popupList.Enqueue(deal);
                        }
                        else if(LobbyMysteryRewardType.IsLevelBooster(prize.type))
                        {
                            CLevelBoosterLayer booster = CPopupManager.Instance.CreateLevelBoosterPopup(CTopScene.Instance.PopUI, true);
                            booster.Init(prize.slotid, prize.type, prize.remain);
                            _popupList.Enqueue(booster);
                        }
                        else if(LobbyMysteryRewardType.IsMultiplier(prize.type))
                        {
                            CMysteryMultiplierLayer multipler = CPopupManager.Instance.CreateMysteryMultiplierPopup(CTopScene.Instance.PopUI, true);
                            multipler.Init(prize.slotid, prize.type, prize.remain);
                            _popupList.Enqueue(multipler);
                        }
                    }

                    break;
                }
            }

            ShowPopupList();
        }

        /// <summary>
        /// Counts mysteries that are neither available nor waiting for a prize; the two tested
        /// patterns differ only in iscompleted, so completion does not matter. When every mystery
        /// counts (three of three, or an empty list), the first mystery banner is removed and the
        /// landing event machine's banner is rebuilt without it.
        /// </summary>
        private void RefreshLandingEventBanner()
        {
            LobbyMysteryMission mysteryList = CGameManager.Instance.MysterySlotList;
            var list = mysteryList.slots;

            int completeCount = 0;

            for (int i = 0; i < list.Count; i++)
            {
                var mystery = list[i];

                if( (mystery.isavailable == false && mystery.iscompleted == true && mystery.isprizewait == false) ||
                    (mystery.isavailable == false && mystery.iscompleted == false && mystery.isprizewait == false) )
                {
                    completeCount++;
                }
            }

            if (list.Count == completeCount)
            {
                int count = CGameManager.Instance.LobbyEventUrl.Count;
                for (int i = 0; i < count; i++)
                {
                    LobbyEvent evt = CGameManager.Instance.LobbyEventUrl[i];
                    if (evt.action == "mystery")
                    {
                        CGameManager.Instance.LobbyEventUrl.Remove(evt);
                        break;
                    }
                }

                var landings = CGameManager.Instance.LobbyStage[0];
                for(int i = 0; i < landings.Count; i++)
                {
                    LobbyStage landingEvent = landings[i];
                    if(landingEvent.type == "event")
                    {
                        if (landingEvent != null)
                        {
                            InitLobbyEvent(landingEvent.slot.machineObject);
                        }

                        break;
                    }
                }
            }
        }


        #region MysteryMission =========================================================

        /// <summary>
        /// Opens the mission panel beside a mystery machine. Even order values other than 4 use the
        /// right panel, odd values and 4 the left: order 2 goes right, 3 and 4 left. The panel is
        /// bound and made current but stays hidden until the mission request returns; an error
        /// hides it and clears the current-panel fields.
        /// </summary>
        void OnButtonShowMysteryMission(LobbyMysterySlot mystery, SlotData slot)
        {
            CTopScene.Instance.ShowWaitSpinner(true);
            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_COMMON_BUTTONCLICK);

            GameObject block = ObjectUtil.Find(slot.statusObject, "Block", true);
            block.SetActive(false);

            int chk = slot.order % 2;
            GameObject target = null;

            if (chk == 0 && slot.order != 4)
            {
                //show mission right object..
                slot.missionRightObject.SetActive(false);

                Button btn = ObjectUtil.Find(slot.missionRightObject, "CloseBT", true).GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => onButtonCloseMission(slot.missionRightObject, block));

                _curMissionTarget = slot.missionRightObject;
                target = slot.missionRightObject;
            }
            else
            {
                //show mission left object..
                slot.missionLeftObject.SetActive(false);

                Button btn = ObjectUtil.Find(slot.missionLeftObject, "CloseBT", true).GetComponent<Button>();
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => onButtonCloseMission(slot.missionLeftObject, block));

                _curMissionTarget = slot.missionLeftObject;
                target = slot.missionLeftObject;
            }

            _curMissionBlock = block;
            _curMissionSlot = mystery;

            CWebProtocol.MysterySlotMission(4098, mystery.slotid, 0, string.Empty, CHttpConnect.WEB_ROLE_INBOX)
            .Call
            (
                (json) =>
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    mystery.SetJsonData(json);

                    GameObject line02 = ObjectUtil.Find(target, "02", true);
                    GameObject line03 = ObjectUtil.Find(target, "03", true);

                    // Exactly two missions use the 02 line layout; any other count uses 03.
                    if(mystery.mission.Count == 2)
                    {
                        line02.SetActive(true);
                        line03.SetActive(false);
                    }
                    else
                    {
                        line02.SetActive(false);
                        line03.SetActive(true);
                    }

                    GameObject contents = ObjectUtil.Find(target, "Contents", true);

                    for (int i = 1; i <= 3; i++)
                    {
                        string findname = string.Format("Mission_{0}", i);
                        var obj = ObjectUtil.Find(contents, findname, true);
                        if (obj != null)
                        {
                            if (mystery.mission.Count >= i)
                            {
                                LobbyMysteryMissionInfo ms = mystery.mission.ElementAt(i - 1);


                                if (ms != null)
                                {
                                    // Progress is capped at the goal before the ratio, so 7 of 10
                                    // gives a 0.7 bar and "7/10", and a full bar shows the check
                                    // and completed bar.
                                    if(ms.progress > ms.goal)
                                    {
                                        ms.progress = ms.goal;
                                    }

                                    float percent = (float)ms.progress / (float)ms.goal;


                                    if (percent > 1)
                                    {
                                        percent = 1;
                                    }

                                    Text title = ObjectUtil.Find(obj, "Text", true).GetComponent<Text>();
                                    title.text = ms.title;

                                    Text value = ObjectUtil.Find(obj, "Value", true).GetComponent<Text>();
                                    value.text = string.Format("{0}/{1}", ms.progress, ms.goal);



                                    Image progress = ObjectUtil.Find(obj, "Bar", true).GetComponent<Image>();
                                    progress.fillAmount = percent;

                                    GameObject barComplete = ObjectUtil.Find(obj, "BarComplete", true);
                                    GameObject check = ObjectUtil.Find(obj, "Check", true);

                                    if (percent == 1)
                                    {
                                        check.SetActive(true);
                                        barComplete.SetActive(true);


                                    }
                                    else
                                    {
                                        check.SetActive(false);
                                        barComplete.SetActive(false);
                                    }

                                    obj.SetActive(true);
                                }
                                else
                                {
                                    obj.SetActive(false);
                                }
                            }
                            else
                            {
                                obj.SetActive(false);

                                // Rows past the mission count are hidden with the line named after
                                // the row before: row 3 hides Line02.
                                string linename = string.Format("Line0{0}", (i - 1));
                                GameObject line = ObjectUtil.Find(contents, linename, true);
                                if (line != null)
                                {
                                    line.SetActive(false);
                                }
                            }
                        }
                    }

                    block.SetActive(true);
                    target.SetActive(true);
                },
                (msg) =>
                {
                    CTopScene.Instance.ShowWaitSpinner(false);

                    block.SetActive(false);
                    target.SetActive(false);

                    _curMissionTarget = null;
                    _curMissionBlock = null;
                    _curMissionSlot = null;
                },
                false
            );
        }

        /// <summary>
        /// Hides the panel and its input block and clears the current-panel fields, which stops
        /// Update's press check from closing it again.
        /// </summary>
        void onButtonCloseMission(GameObject missionObject, GameObject block)
        {
            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_COMMON_BUTTONCLICK);
            missionObject.SetActive(false);
            block.SetActive(false);

            _curMissionTarget = null;
            _curMissionBlock = null;
            _curMissionSlot = null;
        }
        #endregion

        /// <summary>
        /// Shows the unlock overlay with its text hidden and makes the machine button interactive;
        /// the overlay's own button starts OnButtonDownload for the slot.
        /// </summary>
        void SetSlotMachineUnlock(SlotData slot)
        {
            slot.unlockObject.SetActive(true);
            slot.statusObject.SetActive(true);
            slot.machineBtn.enabled = true;
            slot.machineBtn.interactable = true;

            GameObject text = ObjectUtil.Find(slot.unlockObject, "UnlockText", true);
            text.SetActive(false);

            Button btn = slot.unlockObject.GetComponent<Button>();
            btn.onClick.AddListener(() => OnButtonDownload(slot.kind));
        }

        /// <summary>
        /// Shows playObject, hides the status overlay and binds the play button to enter the slot.
        /// </summary>
        void SetSlotMachinePlay(SlotData slot)
        {
            slot.playObject.SetActive(true);
            slot.statusObject.SetActive(false);
            slot.machineBtn.enabled = true;
            slot.machineBtn.interactable = true;

            Button btn = slot.playObject.GetComponent<Button>();
            btn.onClick.AddListener(() => OnButtonSlot(slot.kind));
        }

        /// <summary>
        /// Makes the machine button itself the entry point: enabled, interactive and bound to
        /// OnButtonSlot. Returns if the button was never cached.
        /// </summary>
        void SetSlotMachinePlayOnce(SlotData slot)
        {
            if (slot.machineBtn == null)
            {
                return;
            }

            slot.machineBtn.enabled = true;
            slot.machineBtn.interactable = true;
            slot.machineBtn.onClick.AddListener(() => OnButtonSlot(slot.kind));
        }

        /// <summary>
        /// Clears the overlays, then applies the handler for slotState. PLAY and PLAYONCE share one
        /// handler, and DOWNLOAD starts the machine's progress coroutine.
        /// </summary>
        void SetSlotMachineState(SlotData slot)
        {
            InitSlotMachineStatus(slot);

            switch (slot.slotState)
            {
                case SlotState.COMINGSOON: SetSlotMachineComingSoon(slot); break;
                case SlotState.LOCK: SetSlotMachineLock(slot); break;
                case SlotState.MYSTERY: SetSlotMachineMysteryLock(slot); break;
                case SlotState.UNLOCK: SetSlotMachineUnlock(slot); break;
                case SlotState.DOWNLOAD: StartCoroutine(DownloadSlotProgressAssetBundle(slot)); break;
                case SlotState.PLAY: SetSlotMachinePlayOnce(slot); break;
                case SlotState.PLAYONCE: SetSlotMachinePlayOnce(slot); break;
            }
        }

        /// <summary>
        /// Derives slotState from bundle presence, mission info and flags. MYSTERY wins for a
        /// mystery slot with all three mission flags false, a completed mission with a prize
        /// waiting, or an available mission not yet completed. Otherwise a locked slot is LOCK, a
        /// present bundle gives PLAY, and a missing one gives DOWNLOAD while isdownload is set and
        /// UNLOCK otherwise. Example: missing bundle, no mission, not locked, download under way
        /// gives DOWNLOAD.
        /// </summary>
        void CheckSlotMachineState(SlotData slot, GameObject machine)
        {
            var mystery = CGameManager.Instance.GetMysterySlotInfo(slot.kind);
            bool down = CSceneManager.Instance.IsDownloadedScene(slot.assetBundle);

            if (down)
            {
                if (mystery != null)
                {
                    if( (slot.ismystery && mystery.isavailable == false && mystery.iscompleted == false && mystery.isprizewait == false) ||
                        (mystery.isavailable == false && mystery.iscompleted == true && mystery.isprizewait == true) ||
                        (mystery.isavailable == true && mystery.iscompleted == false && mystery.isprizewait == false) )
                    {
                            slot.slotState = SlotState.MYSTERY;
                    }
                    else
                    {
                        if (slot.slock)
                        {
                            slot.slotState = SlotState.LOCK;
                        }
                        else
                        {
                            slot.slotState = SlotState.PLAY;
                        }
                    }
                }
                else
                {
                    if (slot.slock)
                    {
                        slot.slotState = SlotState.LOCK;
                    }
                    else
                    {
                        slot.slotState = SlotState.PLAY;
                    }
                }
            }
            else
            {
                if(mystery != null)
                {
                    if ((slot.ismystery && mystery.isavailable == false && mystery.iscompleted == false && mystery.isprizewait == false) ||
                        (mystery.isavailable == false && mystery.iscompleted == true && mystery.isprizewait == true) ||
                        (mystery.isavailable == true && mystery.iscompleted == false && mystery.isprizewait == false))
                    {
                        slot.slotState = SlotState.MYSTERY;
                    }
                    else
                    {
                        if (slot.slock)
                        {
                            slot.slotState = SlotState.LOCK;
                        }
                        else if (slot.isdownload)
                        {
                            slot.slotState = SlotState.DOWNLOAD;
                        }
                        else
                        {
                            slot.slotState = SlotState.UNLOCK;
                        }
                    }
                }
                else
                {
                    if (slot.slock)
                    {
                        slot.slotState = SlotState.LOCK;
                    }
                    else if (slot.isdownload)
                    {
                        slot.slotState = SlotState.DOWNLOAD;
                    }
                    else
                    {
                        slot.slotState = SlotState.UNLOCK;
                    }
                }                
            }

            //check comingsoon 
            if( slot.iscomingsoon)
            {
                slot.slotState = SlotState.COMINGSOON;
            }
        }

        /// <summary>
        /// Shows at most one badge, in priority order new, featured, open-to-all, else none; the
        /// NEW-game light is lit only for new and featured.
        /// </summary>
        void SetSlotMachineNewBadge(SlotData slot, GameObject machine)
        {
            GameUser gameUser = GameUser.Instance;

            GameObject light = ObjectUtil.Find(machine, "NewgameLight", true);
            GameObject badge = ObjectUtil.Find(machine, "Badge", true);

            GameObject badgeNew = ObjectUtil.Find(badge, "NewGame", true);
            GameObject badgeFeatured = ObjectUtil.Find(badge, "Featured", true);
            GameObject badgeOpenAll = ObjectUtil.Find(badge, "OpenToAll", true);

            if (slot.level > gameUser.Level)
            {
                if (slot.isnewslot)
                {
                    badge.SetActive(true);
                    light.SetActive(true);

                    badgeNew.SetActive(true);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(false);
                }
                else if (slot.isfeatured)
                {
                    badge.SetActive(true);
                    light.SetActive(true);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(true);
                    badgeOpenAll.SetActive(false);
                }
                else if (slot.isopentoall)
                {
                    badge.SetActive(true);
                    light.SetActive(false);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(true);
                }
                else
                {
                    badge.SetActive(false);
                    light.SetActive(false);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(false);
                }
            }
            else
            {
                if (slot.isnewslot)
                {
                    badge.SetActive(true);
                    light.SetActive(true);

                    badgeNew.SetActive(true);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(false);
                }
                else if (slot.isfeatured)
                {
                    badge.SetActive(true);
                    light.SetActive(true);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(true);
                    badgeOpenAll.SetActive(false);
                }
                else if (slot.isopentoall)
                {
                    badge.SetActive(true);
                    light.SetActive(false);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(true);
                }
                else
                {
                    badge.SetActive(false);
                    light.SetActive(false);

                    badgeNew.SetActive(false);
                    badgeFeatured.SetActive(false);
                    badgeOpenAll.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Prepares the looping animation: unless the slot is badged comingsoon, creates the
        /// Ani_{image} prefab from the billboard-ani bundle under MachineBT when no MachineAni
        /// child exists yet, names it MachineAni and hides it for PlaySlotMachineAni to show.
        /// </summary>
        void SetSlotMachineAni(SlotData slot, GameObject machine)
        {
            if (slot.badge == "comingsoon")
            {
                return;
            }

            string fileName = string.Format("Ani_{0}", slot.image);

            GameObject orig = ObjectUtil.Find(machine, "MachineBT", true);
            GameObject clone = ObjectUtil.Find(machine, "MachineAni", true);

            if (clone == null)
            {
                clone = CSceneManager.Instance.CreatePrefab(orig, "billboard-ani", fileName, true);
            }
            if (clone != null)
            {
                clone.name = "MachineAni";
                clone.SetActive(false);
            }
        }

        void CheckInitPopList()
        {
            // Runs when the lobby counts as loaded. On return from a slot it only lifts the
            // spinner and loading layer; on login it asks the store manager to restore purchases
            // and builds the popup queue only when CPaymentCheck.RestoreState is false.
            if (_enterLobbyFromSlot)
            {
                CTopScene.Instance.ShowWaitSpinner(false);
                CSceneManager.Instance.ShowLoadingLayer(false);
            }
            else
            {
                CStoreManager.Instance.RestorePurchase();
                if (CPaymentCheck.Instance.RestoreState == false)
                {
                    InitPopupList();
                }
            }
        }

        void EnterFromLoginScene()
        {
            //reset time..
            _timeBonusLayer.SetTimeBonusBar();

            CTopScene.Instance.SetCoinBalance(GameUser.Instance.Coin);
            CTopScene.Instance.SetLevel(true);
        }

        void EnterFromSlotScene()
        {
            //reset time..
            _timeBonusLayer.SetTimeBonusBar();

            CTopScene.Instance.SetCoinBalance(GameUser.Instance.Coin);
            CTopScene.Instance.SetLevel(true);
        }

        void FBLoginCallback(bool rv)
        {
        }

        bool IsPopupNow()
        {
            // Same answer as CTopScene.IsPopupNow.
            if (CTopScene.Instance.IsPopupNow())
            {
                return true;
            }
            return false;
        }

        public void OnButtonGifts()
        {
            // Opens the gifts layer in collect mode with the spinner up; OnButtonGiftsInvite does
            // the same in invite mode.
            CTopScene.Instance.ShowWaitSpinner(true);
            SoundPlayer.Instance.SoundPlayByName("Gift");
            AppLogEvent.Instance.ActionInboxEvent();

            CGiftsLayer gitfsObject = CPopupManager.Instance.CreateGiftsLayer(CTopScene.Instance.PopUI, this, false);

            gitfsObject.Init(GiftInitShowType.collect);
            gitfsObject.Show(CTopScene.Instance.PopUI, true);
        }

        public void OnButtonGiftsInvite()
        {
            CTopScene.Instance.ShowWaitSpinner(true);

            SoundPlayer.Instance.SoundPlayByName("Gift");
            AppLogEvent.Instance.ActionInboxEvent();

            CGiftsLayer gitfsObject = CPopupManager.Instance.CreateGiftsLayer(CTopScene.Instance.PopUI, this, false);

            gitfsObject.Init(GiftInitShowType.invite);
            gitfsObject.Show(CTopScene.Instance.PopUI, true);
        }

        public void OnButtonInbox()
        {
            // Requests inbox collection first and opens the gifts layer in inbox mode only from
            // the callback, whatever its result.
            CTopScene.Instance.ShowWaitSpinner(true);
            SoundPlayer.Instance.SoundPlayByName("Gift");
            AppLogEvent.Instance.ActionInboxEvent();

            CProtocolManager.Instance.RequestInboxCollect(OnInboxCollectCallback);
        }

        void OnInboxCollectCallback(bool result)
        {
            CGiftsLayer gitfsObject = CPopupManager.Instance.CreateGiftsLayer(CTopScene.Instance.PopUI, this, false);
            gitfsObject.Init(GiftInitShowType.inbox);
            gitfsObject.Show(CTopScene.Instance.PopUI, true);
        }

        public void OnButtonDailySpin()
        {
            // Opens the daily-spin popup outside the queue; when enter_ok is not 1 the tap is
            // logged as a purchase action.
            DailySpinData data = CGameManager.Instance.DailySpinData;

            if(data.enter_ok != 1)
            {
                AppLogEvent.Instance.ActionDailySpinPurchaseEvent();
            }

            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_POPUP);
            CDailySpinLayer dailySpinPopup = CPopupManager.Instance.CreateDailySpinLayer(CTopScene.Instance.PopUI, false, false);
            dailySpinPopup.AnimCurveDailySpin = _animCurveDailySpin;
            dailySpinPopup.Show(CTopScene.Instance.PopUI, true);
        }

        public void OnButtonBanner(LobbyEvent evt)
        {
            // Dispatches a banner tap by action: app_page opens a fixed web page, sale the
            // buy-coin handler, vip the VIP popup, bingo the board when the game is running and an
            // OOPS popup otherwise, mystery the mystery list bound to this lobby, mobile the
            // mobile popup. Other actions do nothing.
            if (evt.action == "app_page")
            {
                AppLogEvent.Instance.SendLogEvent(LogState.Clicked, LogKind.WebGL, "banner", "news", "clicked");


                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_BUTTONCLICK);
                Application.OpenURL("https://www.facebook.com/examplecasino");
            }
            else if (evt.action == "sale")
            {
                AppLogEvent.Instance.SendLogEvent(LogState.Clicked, LogKind.WebGL, "banner", "sale", "clicked");

                CTopScene.Instance.OnButtonBuyCoin();
            }
            else if (evt.action == "vip")
            {
                CVipLayer popup = CPopupManager.Instance.CreateVipPopup(CTopScene.Instance.PopUI, false);
                popup.Show(CTopScene.Instance.PopUI, true);
            }
            else if (evt.action == "bingo")
            {
                BingoGameData data = CGameManager.Instance.BingoGameData;
                if (data.isStart)
                {
                    BingoGame popup = CPopupManager.Instance.CreateBingoGameBoard(CTopScene.Instance.PopUI, false);
                    popup.Show(CTopScene.Instance.PopUI, true);
                }
                else
                {
                    BingoPopup popup = CPopupManager.Instance.CreateBingoGamePopup(CTopScene.Instance.PopUI, false);
                    popup.Init(BingoPopup.Type.OOPS);
                    popup.Show(CTopScene.Instance.PopUI, true);
                }
            }
            else if (evt.action == "mystery")
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_BUTTONCLICK);
                CMysterySlotListLayer popup = CPopupManager.Instance.CreateMysterySlotList(CTopScene.Instance.PopUI, true);

                popup.SetLobbyScene(this);
                popup.Init();
                popup.Show(CTopScene.Instance.PopUI, true);
            }
            else if(evt.action == "mobile")
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_BUTTONCLICK);
                CMobilePopLayer popup = CPopupManager.Instance.CreateMobilePop(CTopScene.Instance.PopUI, false);
                popup.Show(CTopScene.Instance.PopUI, true);
            }
        }

        void SetBetUnlockLevel()
        {
            // A stored level of 10, 20 or 30 is bumped by one, 20 becoming 21, so each is matched
            // once; the rate-us check reads the same stored level.
            int lvDeal = Settings.Instance.GetUserLevel();

            if (lvDeal == 10 ||
                lvDeal == 20 ||
                lvDeal == 30)
            {
                lvDeal++;
                Settings.Instance.SetUserLevel(lvDeal);
            }
        }

        void EnterSlot_Mobile(SlotData slot)
        {
            CTopScene.Instance.ShowWaitSpinner(true);
            // Replaces the lobby with the slot scene through the scene manager. The callback lifts
            // the spinner, releases _loadingSlotGame and, with a positive payline count, turns the
            // total bet into a per-line bet: 5000 over 25 lines gives 200.
            CSceneManager.Instance.ReplaceLoadingSlotScene(slot.image, slot.assetBundle,
                (b) =>
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    SetBetUnlockLevel();
                    _loadingSlotGame = false;

                    if(CGameManager.Instance.Paylines != null)
                    {
                        //Reset and Register
                        if (CGameManager.Instance.Paylines.payline > 0)
                        {
                            CGameManager.Instance.SlotBet = CGameManager.Instance.SlotInitTotalBet / CGameManager.Instance.Paylines.payline;
                            CGameManager.Instance.SlotPayLine = CGameManager.Instance.Paylines.payline;
                        }
                    }
                });
        }

        IEnumerator EnterSlot_WebGL(SlotData slot)
        {
            // Waits frame by frame until the slot's download coroutine clears isdownload, then
            // shows 99% and enters the slot.
            while (slot.isdownload)
            {
                yield return null;
            }
            CSceneManager.Instance.ShowLoadingSlotProgress(0.99f);
            EnterSlot_Mobile(slot);
        }

        public void OnButtonInitBetSlot(string totalbet)
        {
            // Bet chosen in the init-bet popup. The string is parsed as decimal and converted with
            // Convert.ToInt64, which rounds halves to even: "12.5" gives 12 and "13.5" gives 14; a
            // string decimal.Parse rejects throws. The total is stored and entry starts.
            if(_loadingSlotGame)
            {
                return;
            }

            _loadingSlotGame = true;

            long slotBet = 0;
            long initBet = 0;
            decimal bet = decimal.Parse(totalbet);
            slotBet = System.Convert.ToInt64(bet);

            initBet = slotBet;

            CGameManager.Instance.SlotInitTotalBet = initBet;
            CGameManager.Instance.UnlockBetIndex = -1;

            AppLogEvent.Instance.SlotInitBetEvent(_initBetSlotKind, initBet, 0);

            DownloadAndReplaceSlotScene();
        }

        void DownloadAndReplaceSlotScene()
        {
            // Last step of entry: ends any long press, then for an unlocked slot records GameKind,
            // saves the current page and the last played slot and time, shows the loading layer
            // and loads the scene. Otherwise it hides the bet popup and releases the guard. The
            // saved kind is what AdjustLobbyStagePosition reads on the next return.
            _touchTime = 0;
            _touchTarget = null;

            int kind = _initBetSlotKind;
            SlotData slot = CGameManager.Instance.GetSlotInfo(kind);
            if (slot != null && slot.slock == false)
            {
                CGameManager.Instance.GameKind = _initBetSlotKind;
                _initBetSlotKind = 0;

                CGameManager.Instance.SetSlotStageLocation(_pvSlotStage.CurrentIndex);
                Settings.Instance.SetLastSlotGameTime(slot.scene);
                Settings.Instance.SetLastSlotKind(slot.kind);

                CSceneManager.Instance.ShowLoadingSlotLayer(true, slot);

                EnterSlot_Mobile(slot);
            }
            else
            {
                _initBetLayer.Hide(false);

                _loadingSlotGame = false;
            }
        }

        void OnButtonFreegameInitBetSlot(SpinData sp)
        {
            // Entry after the missed-bonus popup closes: the pending spin's channel becomes
            // BetchansIndex, and its per-line bet times the payline count becomes the total, 100
            // over 20 lines giving 2000. A bet string that does not parse keeps the previous
            // total.
            if (_loadingSlotGame)
            {
                return;
            }

            _loadingSlotGame = true;

            long slotBet = 0;
            CGameManager.Instance.BetchansIndex = sp.chan;
            if (long.TryParse(sp.bet, out slotBet))
            {
                CGameManager.Instance.SlotInitTotalBet = slotBet * CGameManager.Instance.Paylines.payline;
                CGameManager.Instance.UnlockBetIndex = -1;
            }

            DownloadAndReplaceSlotScene();
        }

        public void OnButtonSlot(int kind)
        {
            // Tap on a playable machine. It ignores unknown slots, missing bundles and taps while
            // a request is pending, cancels any long press, prepares the slot loading layer
            // hidden, logs landing taps by type, binds the bet popup and sends the slot-enter
            // request; either callback releases the guard.
            SlotData slot = CGameManager.Instance.GetSlotInfo(kind);
            if(slot == null || CSceneManager.Instance.IsDownloadedScene(slot.assetBundle) == false)
            {
                return;
            }

            if (slot == null || _touchSlot)
            {
                return;
            }
            _touchSlot = true;
            _touchTime = 0;
            _touchTarget = null;

            CSceneManager.Instance.CreateLoadingSlotLayer();
            CSceneManager.Instance.ShowLoadingSlotLayer(false, null);

            SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_SLOT_SELECT);

            if(slot.islandingpage)
            {
                if(slot.isnewslot)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Clicked, LogKind.WebGL, "landing", "new_slot", "clicked");
                }
                else if(slot.isfeatured)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Clicked, LogKind.WebGL, "landing", "featured", "clicked");
                }
                else if(slot.islastplayed)
                {
                    AppLogEvent.Instance.SendLogEvent(LogState.Clicked, LogKind.WebGL, "landing", "last_played", "clicked");
                }
            }

            _initBetSlotKind = kind;
            _initBetLayer.SetButtonClickCallback(OnButtonInitBetSlot);

            CTopScene.Instance.ShowWaitSpinner(true);

            CProtocol slotProtocol = SytaTo.Slot.CSlotProtocol.SlotEnter(kind);
            slotProtocol.Call(okEnterCallback, errEnterCallBack, false);
        }

        void okEnterCallback(JsonData obj)
        {
            // Slot-enter reply. The whole reply is mapped to PayLines, and the slot is marked
            // PLAYONCE and refreshed. With a missed free game pending, the spin data gets the
            // player's xp and level, is queued in the game manager, and a missed-bonus popup opens
            // whose close enters with that spin's bet; otherwise EnterSlotMachine picks the bet.
            CGameManager.Instance.Paylines = JsonMapper.ToObject<PayLines>(obj.ToJson());
            int kind = _initBetSlotKind;
            SlotData slot = CGameManager.Instance.GetSlotInfo(kind);

            if(slot != null)
            {
                slot.slotState = SlotState.PLAYONCE;
                SetSlotMachineState(slot);
            }


            SpinData sp = new SpinData(obj);
            sp = JsonMapper.ToObject<SpinData>(obj.ToJson());

            if (sp.freegame > 0)
            {
                GameUser gu = GameUser.Instance;
                sp.xp = gu.Xp;
                sp.level = gu.Level;
                CGameManager.Instance.addSpinData(sp);
                CGameManager.Instance.nextSpinData();

                AppLogEvent.Instance.SlotMissFreeGameEvent(kind, sp.chan, sp.lob, long.Parse(sp.bet), sp.line, sp.freegame, sp.freespin, sp.freeindx);

                CMissedBonusLayer popup = CPopupManager.Instance.CreateFreegameLayer(CTopScene.Instance.PopUI, false);
                popup.Init(sp);
                popup.SetCloseCallback(() => OnButtonFreegameInitBetSlot(sp));
                popup.Show(CTopScene.Instance.PopUI, true);
            }
            else
            {
                AppLogEvent.Instance.SlotEnterEvent(kind, 0);
                EnterSlotMachine();
            }

            _touchSlot = false;
            CTopScene.Instance.ShowWaitSpinner(false);
        }

        void EnterSlotMachine()
        {
            // Picks the starting total bet. For each init bet the first j with LevelBetRange[j]
            // equal to it and j not above the player level matches, a later matching init bet
            // replacing it, and the matched value serves as a flat index into 5-wide betchans
            // rows: 7 gives row 1, column 2. Rows from there down to 0 are searched for the
            // largest chan × payline not above a hundredth of the coin balance; payline 20, limit
            // 900 and chans 5, 10, 25, 50 give 500. No fit leaves 0.
            long gameUserBalace = (long)(GameUser.Instance.Coin / 100);
            long slotBet = 0;
            int playerLevel = GameUser.Instance.Level;
            int tableIndex = 0;
            int betIndex = 0;
            for (int i = 0; i < CGameManager.Instance.Paylines.initbets.Length; i++)
            {
                int betUnit = CGameManager.Instance.Paylines.initbets[i];
                for (int j = 0; j < CGameManager.Instance.LevelBetRange.Length; j++)
                {
                    if (CGameManager.Instance.LevelBetRange[j] == betUnit && playerLevel >= j)
                    {
                        tableIndex = j;
                        betIndex = betUnit;
                        break;
                    }
                }
            }

            int row = betIndex / 5;
            int column = betIndex % 5;
            long initialBet = (long)CGameManager.Instance.Paylines.payline * (long)CGameManager.Instance.Paylines.betchans[row][column];

            for (int i = row; i >= 0; i--)
            {
                for (int j = 0; j <= 4; j++)
                {
                    long slotbet = (long)CGameManager.Instance.Paylines.betchans[i][j] * (long)CGameManager.Instance.Paylines.payline;
                    if (slotbet <= gameUserBalace && slotbet > slotBet)
                    {
                        slotBet = slotbet;
                    }
                }
            }
            CGameManager.Instance.SlotInitTotalBet = slotBet;
            CGameManager.Instance.UnlockBetIndex = -1;

            AppLogEvent.Instance.SlotInitBetEvent(_initBetSlotKind, slotBet, 0);

            DownloadAndReplaceSlotScene();
        }

        void errEnterCallBack(string obj)
        {
            // Releases the tap guard and the spinner and hands the error to the shared status
            // handler.
            CTopScene.Instance.ShowWaitSpinner(false);
            _touchSlot = false;
            CProtocolManager.Instance.CheckProtocolStatus(obj);

        }

        /// <summary>
        /// Shows a stage machine's download on its overlay bar, polling every 0.1 s, with a mystery
        /// slot's first-open overlay hidden meanwhile. On ERROR or STORAGE_ERROR the bar hides and
        /// the slot returns to UNLOCK, bringing the download button back. On success the bar fills,
        /// and after 0.2 s the machine becomes playable, its state and animation refresh, and a
        /// mystery slot shows its first-open overlay again.
        /// </summary>
        IEnumerator DownloadSlotProgressAssetBundle(SlotData slot)
        {
            InitSlotMachineStatus(slot);
            SetSlotMachineDownload(slot);

            // While set, IsDownloadedSlot reports the slot as present and CheckSlotMachineState
            // gives DOWNLOAD for a missing bundle, so no second download starts for this slot.
            slot.isdownload = true;

            if(slot.ismystery)
            {
                slot.mysteryFirstObject.SetActive(false);
            }

            SetSlotMachineProgressBar(slot, 0);
            AssetBundles.AssetBundleMeta target = AssetBundles.AssetBundleManager.Instance.Download(slot.assetBundle, true);
            bool occurError = true;
            while (target != null)
            {
                SetSlotMachineProgressBar(slot, target.progress);

                if (target.IsDownloaded())
                {
                    occurError = false;
                    break;
                }
                if (target.GetState() == AssetBundles.DownloadState.ERROR ||
                    target.GetState() == AssetBundles.DownloadState.STORAGE_ERROR)
                {
                    occurError = true;
                    slot.progressBar.gameObject.SetActive(false);
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }
            if (occurError)
            {
                slot.slotState = SlotState.UNLOCK;
                SetSlotMachineState(slot);
                slot.isdownload = false;
                yield break;
            }

            SetSlotMachineProgressBar(slot, 1);
            yield return new WaitForSeconds(0.2f);

            InitSlotMachineStatus(slot);
            SetSlotMachinePlayOnce(slot);
            CheckSlotMachineState(slot, slot.machineObject);
            PlaySlotMachineAni(slot, true);

            if (slot.ismystery)
            {
                slot.mysteryFirstObject.SetActive(true);
                slot.mysteryFirstOpen = true;
            }

            // Cleared last, after CheckSlotMachineState has seen the present bundle;
            // EnterSlot_WebGL moves on once this runs.
            slot.isdownload = false;
        }

        private bool IsDownloadedSlot(SlotData slot)
        {
            // False only for an unlocked slot with no download under way whose bundle is missing.
            // A null slot, a locked slot or one mid-download counts as downloaded, so callers
            // start no download for it.
            if (slot != null && slot.slock == false && slot.isdownload == false)
            {
                bool isDown = CSceneManager.Instance.IsDownloadedScene(slot.assetBundle);
                if (isDown == false)
                {
                    return false;
                }
            }
            return true;
        }

        public void OnButtonDownload(int kind)
        {
            // Download tap on a stage machine's unlock overlay. When a download is needed it
            // starts the stage progress coroutine and, for the first landing copy of the same
            // kind, fills its overlay, clears its Image listeners and starts its own progress
            // coroutine, so both machines show the download.
            SlotData slot = CGameManager.Instance.GetSlotInfo(kind);
            if(IsDownloadedSlot(slot) == false)
            {
                SoundPlayer.Instance.SoundPlayByName(CSoundMaster.SOUND_LOBBY_BUTTONCLICK);

                Button evt = slot.unlockObject.GetComponent<Button>();
                evt.onClick.RemoveListener(() => OnButtonDownload(slot.kind));
                StartCoroutine(DownloadSlotProgressAssetBundle(slot));

                for(int i = 0; i < _downloadSlotButton.Count; i++)
                {
                    SlotData stageSlot = _downloadSlotButton[i];
                    if(stageSlot.islandingpage && stageSlot.kind == kind)
                    {
                        GameObject btnBox = ObjectUtil.Find(stageSlot.machineObject, "Downloading", true);
                        Image pBarBottom = btnBox.GetComponent<Image>();
                        pBarBottom.fillAmount = 1;

                        GameObject btn = ObjectUtil.Find(stageSlot.machineObject, "Image", true);
                        Button btnEvt = btn.GetComponent<Button>();
                        btnEvt.onClick.RemoveAllListeners();
                        StartCoroutine(DownloadSlotProgressAssetBundle(pBarBottom, stageSlot));

                        break;
                    }
                }
            }
        }
    }
}
