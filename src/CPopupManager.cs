/*
 * Loads popup prefabs from asset bundles, attaches the matching layer component to each, and keeps
 * a list of the ones shown so they can be torn down together. A single manager is reached through
 * Instance, which finds or creates it and keeps it across scene loads. Every Create method calls
 * CreatePrefab to load and place the object, adds or fetches its layer, renames and deactivates
 * it, and then hands it to AddPopup. AddPopup records the popup unless initPopup is true and
 * refreshes the top scene's balance canvas. DestroyPopup empties that list, either when called
 * directly or through the destroy callback each recorded layer receives. SetPopupLayer keeps a
 * separate cache keyed by name, and DestroyPopup never touches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SytaTo
{
    public class CPopupManager : MonoBehaviour
    {
        private const string LOG_TAG = "PopupManager";

        /// <summary>
        /// One recorded popup holds its GameObject, the name the object had when recorded, its
        /// layer and flag. AddPopup sets flag to false. A true flag would make DestroyPopup drop
        /// the entry without destroying the target.
        /// </summary>
        public class PopupInfo
        {
            public GameObject target;
            public string name;
            public bool flag;
            public CPopupLayer layer;
        }

        /// <summary>
        /// Filled by the first Instance access. While it holds a live object, Instance returns it
        /// without searching.
        /// </summary>
        public static CPopupManager _instance = null;

        public static CPopupManager Instance
        {
            get
            {
                // Unity's overloaded != treats a destroyed manager as null, so a destroyed
                // instance falls through to a fresh search.
                if (_instance != null)
                    return _instance;

                // A manager already in the loaded scenes is used first. A new GameObject is
                // created to host one only when none exists.
                _instance = FindObjectOfType(typeof(CPopupManager)) as CPopupManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("_PopupManager_");
                    _instance = go.AddComponent(typeof(CPopupManager)) as CPopupManager;
                }
                // Init runs only on this lookup path, not when the cached instance is returned.
                _instance.Init();
                return _instance;
            }

        }

        public void Init()
        {
        }

        void Awake()
        {
            // Keeps the manager's GameObject alive across scene loads, so the popup list and the
            // layer cache outlive the scene that created them.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// This is a static backing field, so PopupShow reads and writes one value shared by every
        /// CPopupManager instance, unlike IsPopUpExist.
        /// </summary>
        static bool _popupShow;
        public bool PopupShow
        {
            get { return _popupShow; }
            set { _popupShow = value; }
        }

        /// <summary>
        /// Set to true when AddPopup records a popup and back to false when DestroyPopup clears a
        /// non-empty list. An empty list leaves it unchanged.
        /// </summary>
        bool _isPopUpExist;
        public bool IsPopUpExist
        {
            get { return _isPopUpExist; }
            set { _isPopUpExist = value; }
        }

        /// <summary>
        /// Holds the popups created with initPopup false, in creation order. DestroyPopup empties
        /// it as a whole.
        /// </summary>
        List<PopupInfo> _popupList = new List<PopupInfo>();
        /// <summary>
        /// Holds the layers created by SetPopupLayer, keyed by prefab name only. The same prefab
        /// name under two asset labels therefore shares one entry.
        /// </summary>
        Dictionary<string, CPopupLayer> _popupMap = new Dictionary<string, CPopupLayer>();

        /// <summary>
        /// Returns null when SetPopupLayer has not created a layer for this prefab name.
        /// </summary>
        public CPopupLayer GetPopupLayer(string prefabName)
        {
            CPopupLayer layer = null;
            _popupMap.TryGetValue(prefabName, out layer);
            return layer;
        }

        /// <summary>
        /// Creates a layer at most once per prefab name and reports whether one exists afterwards.
        /// A second call with a registered name returns true without loading anything, even if
        /// layer names a different type. If the added component is not a CPopupLayer, the cast
        /// yields null and false is returned with no map entry. Layers made here are not added to
        /// _popupList, so DestroyPopup leaves them alone.
        /// </summary>
        public bool SetPopupLayer(string assetLabel, string prefabName, GameObject parent, Type layer)
        {
            CPopupLayer _layer = null;
            if (_popupMap.TryGetValue(prefabName, out _layer))
                return true;

            GameObject prefab = CreatePrefab(parent, assetLabel, prefabName);
            if (prefab == null)
                return false;

            // AddComponent with a runtime Type lets the caller choose the layer class. SetActive
            // is not called here, so the object keeps the active state it was loaded with.
            _layer = prefab.AddComponent(layer) as CPopupLayer;
            if (_layer == null)
                return false;

            _popupMap[prefabName] = _layer;
            return true;
        }

        /// <summary>
        /// Records a popup and wires it into the shared teardown. Nothing is recorded when popup is
        /// null or initPopup is true, but the top scene's balance canvas is refreshed in every
        /// case.
        /// </summary>
        void AddPopup(CPopupLayer popup, GameObject prefab, bool initPopup)
        {
            if (popup != null && initPopup == false)
            {
                _isPopUpExist = true;

                // The callback calls DestroyPopup with force false. When any recorded layer fires
                // it, every recorded popup is destroyed, not only this one, and the list is
                // cleared.
                popup.SetDestroyCallback(() => { DestroyPopup(); });

                PopupInfo info = new PopupInfo();
                // prefab.name is read after the Create method has renamed the object. For example,
                // a FacebookRewards prefab is recorded as FBReward.
                info.name = prefab.name;
                info.target = prefab;
                info.flag = false;
                info.layer = popup;

                _popupList.Add(info);
            }

            CTopScene.Instance.SetLastBalanceCanvas();
        }

        /// <summary>
        /// Tears down every recorded popup. With force true, each layer first gets Hide(true), and
        /// then each target whose flag is false is destroyed. For example, with two recorded
        /// popups, DestroyPopup(true) hides both, destroys both, and leaves the list empty and
        /// IsPopUpExist false. On an empty list nothing happens and IsPopUpExist keeps its value.
        /// </summary>
        public void DestroyPopup(bool force = false)
        {
            PopupInfo info = null;
            if (_popupList.Count > 0)
            {
                for (int i = 0; i < _popupList.Count; i++)
                {
                    info = _popupList[i];
                    if (info != null)
                    {
                        if (info.layer != null && force)
                            info.layer.Hide(true);

                        if (info.flag == false)
                            UnityEngine.Object.DestroyObject(info.target);
                    }
                }

                // The list is cleared after the loop rather than inside it, so removing entries
                // cannot shift the indexes being iterated.
                _popupList.Clear();
                _isPopUpExist = false;
            }
        }

        /// <summary>
        /// Loads a prefab instance through the scene manager, optionally parents it, and resets its
        /// local scale to 1 and local position to 0. Because scale and position are overwritten,
        /// parentWorldPosStay only changes the local rotation. True keeps the world rotation under
        /// the new parent, and false keeps the prefab's own local rotation. With a null parent the
        /// object keeps whatever parent it was loaded with, and only the resets apply.
        /// </summary>
        public GameObject CreatePrefab(GameObject parent, string assetbundleName, string prefabName, bool parentWorldPosStay = true)
        {
            GameObject go = CSceneManager.Instance.LoadAssetPrefab(assetbundleName, prefabName);

            if (parent != null)
            {
				go.transform.SetParent(parent.transform, parentWorldPosStay);
            }

            go.transform.localScale = new Vector3(1, 1, 1);
            go.transform.localPosition = new Vector3(0, 0, 0);

            return go;
        }

        #region 팝업 만들기

        /// <summary>
        /// The Create methods below mostly share one order: load with CreatePrefab, add the layer
        /// component, rename the GameObject, deactivate it, then call AddPopup. Deactivating before
        /// returning keeps the popup hidden until the caller shows it. Unity runs a component's
        /// Start only once its object is active, so button wiring done in Start waits until then.
        /// </summary>
        public CWelcomeBackLayer CreateWelcomeBackLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "WelcomeBack", true);
            CWelcomeBackLayer popup = go.AddComponent<CWelcomeBackLayer>();
            go.name = "WelcomeBack";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }


        public COpenToAllLayer CreateOpenToAllLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "newevent", "OpenToAll", true);
            COpenToAllLayer popup = go.AddComponent<COpenToAllLayer>();
            go.name = "OpenToAll";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        /// <summary>
        /// selfDestroy is copied to the layer before the object is deactivated or recorded.
        /// </summary>
        public CDailySpinLayer CreateDailySpinLayer(GameObject parent, bool initPopup = false, bool selfDestroy = false)
        {
            GameObject go = CreatePrefab(parent, "dailyspin", "DailySpin", true);
            CDailySpinLayer popup = go.AddComponent<CDailySpinLayer>();
            popup.SelfDestroy = selfDestroy;
            go.name = "DailySpin";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CDailyStampLayer CreateDailyStampLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "dailystamp", "DailyStamp", true);
            CDailyStampLayer popup = go.AddComponent<CDailyStampLayer>();
            go.name = "DailyStamp";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CGiftsLayer CreateGiftsLayer(GameObject parent, CLobbyScene lobby, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "inbox", "Gifts", true);
            // Unlike the other Create methods, this one takes the CGiftsLayer already on the
            // prefab instead of adding one. It also hands the lobby scene to the layer before
            // recording it.
            CGiftsLayer popup = go.GetComponent<CGiftsLayer>();
            popup.LobbyScene = lobby;
            go.name = "Gifts";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public InviteGiftLayer CreateInviteGiftLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "InviteGift", true);
            InviteGiftLayer popup = go.AddComponent<InviteGiftLayer>();
            go.name = "InviteGift";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CollectGiftLayer CreateCollectGiftLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "CollectGift", true);
            CollectGiftLayer popup = go.AddComponent<CollectGiftLayer>();
            go.name = "CollectGift";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public MyteryGiftLayer CreateHeartGiftLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "inbox", "MysteryGift", true);
            MyteryGiftLayer popup = go.AddComponent<MyteryGiftLayer>();
            go.name = "MysteryGift";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        /// <summary>
        /// Loads the Freegame_Lobby prefab. CreateToLobbyPopup uses the separate Freegame prefab.
        /// </summary>
        public CMissedBonusLayer CreateFreegameLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Freegame_Lobby", true);
            CMissedBonusLayer popup = go.AddComponent<CMissedBonusLayer>();
            go.name = "Freegame_Lobby";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CRateUsLayer CreateRateUsLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "RateUs", true);
            CRateUsLayer popup = go.AddComponent<CRateUsLayer>();
            go.name = "RateUs";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }


        public CExitAppLayer CreateAndroidExitLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "AndroidExit", true);
            CExitAppLayer popup = go.AddComponent<CExitAppLayer>();
            go.name = "AndroidExit";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CAppLinkRewardLayer CreateFBRewardLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "FacebookRewards", true);
            CAppLinkRewardLayer popup = go.AddComponent<CAppLinkRewardLayer>();
            go.name = "FBReward";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CSaleEventLayer CreateSaleLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "saleevent", "SaleEvent", true);
            CSaleEventLayer popup = go.AddComponent<CSaleEventLayer>();
            go.name = "SaleEvent";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CMaintenanceLayer CreateMaintenanceLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "MainTenance", true);
            CMaintenanceLayer popup = go.AddComponent<CMaintenanceLayer>();
            // Init receives the parent while the object is still in its loaded active state,
            // before SetActive(false).
            popup.Init(parent);
            go.name = "Maintenance";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CConnectErrorLayer CreateConnectErrorLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "ConnectError", true);
            CConnectErrorLayer popup = go.AddComponent<CConnectErrorLayer>();
            go.name = "ConnectError";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CStorageFullLayer CreateStorageFullLayer(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "StorageFull", true);
            CStorageFullLayer popup = go.AddComponent<CStorageFullLayer>();
            go.name = "StorageFull";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region 환경설정
        public CSignOutLayer CreateSignOutPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "SignOut", true);
            CSignOutLayer popup = go.AddComponent<CSignOutLayer>();
            go.name = "SignOut";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CSignInLayer CreateSignInPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "SignIn", true);
            CSignInLayer popup = go.AddComponent<CSignInLayer>();
            go.name = "SignIn";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CPushNoticeLayer CreatePushNoticePopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "PushNotice", true);
            CPushNoticeLayer popup = go.AddComponent<CPushNoticeLayer>();
            go.name = "PushNotice";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CRemoveSlotLayer CreateRemoveSlotPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "RemoveSlot", true);
            CRemoveSlotLayer popup = go.AddComponent<CRemoveSlotLayer>();
            go.name = "RemoveSlot";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CSupportLayer CreateSupportPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Support", true);
            CSupportLayer popup = go.AddComponent<CSupportLayer>();
            go.name = "SupportHelp";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CSupportSuccessLayer CreateSupportSuccessPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "SupportSuccess", true);
            CSupportSuccessLayer popup = go.AddComponent<CSupportSuccessLayer>();
            go.name = "SupportSendOK";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CAboutLayer CreateAboutPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "About", true);
            CAboutLayer popup = go.AddComponent<CAboutLayer>();
            go.name = "About";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CSettingLayer CreateSettingPopup(GameObject parent, bool initPopup = false)
        {
            string prefabName = string.Empty;

            prefabName = "Setting";

            GameObject go = CreatePrefab(parent, "commonpop", prefabName, true);
            CSettingLayer popup = go.AddComponent<CSettingLayer>();
            go.name = "Setting";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region 상점
        public CVipLayer CreateVipPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "VIP", true);
            CVipLayer popup = go.AddComponent<CVipLayer>();
            go.name = "VIP";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CVipStatusUpLayer CreateVipStatusUpPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "VIPUP", true);
            CVipStatusUpLayer popup = go.AddComponent<CVipStatusUpLayer>();
            go.name = "VIPStatusUP";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        /// <summary>
        /// Loads BuyCoins. CreateStorePopup_AOS below loads BuyCoins_AOS but adds the same
        /// CStoreLayer and the same StoreShop name, so the two cannot be told apart by name once
        /// created.
        /// </summary>
        public CStoreLayer CreateStorePopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "BuyCoins", true);
            CStoreLayer popup = go.AddComponent<CStoreLayer>();
            go.name = "StoreShop";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CStoreLayer CreateStorePopup_AOS(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "BuyCoins_AOS", true);
            CStoreLayer popup = go.AddComponent<CStoreLayer>();
            go.name = "StoreShop";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CWelcomeOfferLayer CreateWelcomeOfferPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "WelcomeOffer", true);
            CWelcomeOfferLayer popup = go.AddComponent<CWelcomeOfferLayer>();
            go.name = "WelcomeOffer";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CFirstPurchaseLayer CreateFirstPurchasePopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "1stPurchase", true);
            CFirstPurchaseLayer popup = go.AddComponent<CFirstPurchaseLayer>();
            go.name = "FirstPurchase";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CPaymentLayer CreatePaymentPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "Purchase", true);
            CPaymentLayer popup = go.AddComponent<CPaymentLayer>();
            go.name = "PaymentCheck";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region 스토어 이벤트
        public CDealLayer CreateStoreDealPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "SpecialDeal", true);
            CDealLayer popup = go.AddComponent<CDealLayer>();
            go.name = "StoreDeal";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region 서버점검, 연결끊김, 지갑부족
        public CToLobbyLayer CreateToLobbyPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Freegame", true);
            CToLobbyLayer popup = go.AddComponent<CToLobbyLayer>();
            go.name = "ToLobby";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CConnectLostLayer CreateConnectLostPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "ConnectLost", true);
            CConnectLostLayer popup = go.AddComponent<CConnectLostLayer>();
            go.name = "ConnectLost";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CConnectProblemLayer CreateConnectProblemPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "ConnectProblem", true);
            CConnectProblemLayer popup = go.AddComponent<CConnectProblemLayer>();
            go.name = "ConnectProblem";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CNotEnoughCoinLayer CreateNotEnoughCoinPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "NotEnoughCoins", true);
            CNotEnoughCoinLayer popup = go.AddComponent<CNotEnoughCoinLayer>();
            go.name = "NotEnoughCoins";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region Event Popup
        public CEventPopLayer CreateEventPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "newevent", "EventPop", true);
            CEventPopLayer popup = go.AddComponent<CEventPopLayer>();
            go.name = "EventPop";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        #endregion

        #region 이니셜 베팅 팝업
        public CInitBetLayer CreateInitBetPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "InitialBet", true);
            CInitBetLayer popup = go.AddComponent<CInitBetLayer>();
            go.name = "InitialBet";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region 미스테리 스피
        public CMysteryDealLayer CreateMysteryDealPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "shop", "MysteryDeal", true);
            CMysteryDealLayer popup = go.AddComponent<CMysteryDealLayer>();
            go.name = "MysteryDeal";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CLevelBoosterLayer CreateLevelBoosterPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Mystery2xBooster", true);
            CLevelBoosterLayer popup = go.AddComponent<CLevelBoosterLayer>();
            go.name = "MysteryLevelBooster";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region VaultCompleteLayer
        public CMysteryCompleteLayer CreateMysteryCompletePopup(GameObject parent, bool initPopup = false)
        {
            // From here on, prefabs are parented with parentWorldPosStay false. They keep the
            // local rotation stored in the prefab instead of matching their previous world
            // rotation.
            GameObject go = CreatePrefab(parent, "commonpop", "MysteryComplete", false);
            CMysteryCompleteLayer popup = go.AddComponent<CMysteryCompleteLayer>();
            go.name = "MysteryComplete";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public CMysteryMultiplierLayer CreateMysteryMultiplierPopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Mystery20xMultiplier", false);
            CMysteryMultiplierLayer popup = go.AddComponent<CMysteryMultiplierLayer>();
            go.name = "MysteryMultiplier";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion

        #region BingoGame
        /// <summary>
        /// The board, popup and banner are each recorded separately. If any one of them fires its
        /// destroy callback, all three are removed along with every other recorded popup.
        /// </summary>
        public BingoGame CreateBingoGameBoard(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Bingo_Board", false);
            BingoGame popup = go.AddComponent<BingoGame>();
            go.name = "BingoGame";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        public BingoPopup CreateBingoGamePopup(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Bingo_PopUp", false);
            BingoPopup popup = go.AddComponent<BingoPopup>();
            go.name = "BingoGamePopUp";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }


        public BingoBanner CreateBingoGameBanner(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Bingo_Slot_Cut", false);
            BingoBanner popup = go.AddComponent<BingoBanner>();
            go.name = "BingoGameBanner";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
        #endregion
        
        public CMysterySlotListLayer CreateMysterySlotList(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "MysterySlot", false);
            CMysterySlotListLayer popup = go.AddComponent<CMysterySlotListLayer>();
            go.name = "MysterySlotList";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        // 모바일 팝업
        public CMobilePopLayer CreateMobilePop(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "MobilePop", false);
            CMobilePopLayer popup = go.AddComponent<CMobilePopLayer>();
            go.name = "MobilePop";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }

        // 밸트
        public CVaultLayer CreateVault(GameObject parent, bool initPopup = false)
        {
            GameObject go = CreatePrefab(parent, "commonpop", "Vault", false);
            CVaultLayer popup = go.AddComponent<CVaultLayer>();
            go.name = "VaultPop";
            go.SetActive(false);
            AddPopup(popup, go, initPopup);

            return popup;
        }
    }
}
