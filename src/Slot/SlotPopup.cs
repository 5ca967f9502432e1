/*
 * Shows the in-game common pop-ups (level-up reward, slot unlock, level-up mystery, tourney result
 * and info, multiplier and mystery notices, and the mystery slot mission pager) from one prefab
 * whose children are looked up once in Start. Callers pick a pop-up through the static Show, which
 * forwards to _Show; _Show records Type, resets the age timer, activates one child group and
 * deactivates the others. Update closes whatever is showing once fAge passes fLife, and Hide runs
 * type-specific teardown, including chaining a level-up into the unlock or level-up mystery
 * pop-up. The mystery slot pager is filled by asynchronous mission requests and is finished in
 * MysteryPageViewLoadComplete once every slot has either answered or been skipped.
 */
using UnityEngine;
using DG.Tweening;

using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

namespace SytaTo.Slot
{
    /// SlotPopup, Lobby Slot 등의 Common Popup 표시 함수 구현
    public class SlotPopup : MonoBehaviour {
        /// <summary>
        /// Pop-up type ids passed to Show and stored in Type. The unlock-slot pop-up is handled in
        /// _Show and Hide under the literal id 6, which has no constant here.
        /// </summary>
        public  static int TYPE_TOURNEYRESULT = 2;
        public static int TYPE_TOURNEYINFO = 3;
        public static int TYPE_MultiplierNotice = 4;
        public static int TYPE_MysteryNotice = 10;
        public static int TYPE_MYSTERYSLOT = 15;
        public static int TYPE_LEVELUP = 20;
        public static int TYPE_LEVELUPMYSTERY = 25;
        /// <summary>
        /// Set in Start and used by the static Show and the tourney page buttons, so Show must not
        /// be called before Start has run on the pop-up object.
        /// </summary>
        private static SlotPopup instance;

        /// <summary>
        /// Type of the pop-up currently or last shown; it stays -1 until the first _Show, and Hide
        /// and okWebFeedCallback read it to decide what teardown or share to do.
        /// </summary>
        private int Type = -1;
        /// <summary>
        /// Seconds a pop-up may stay open before Update closes it. Each branch of _Show that sets
        /// it overrides the previous value; the tourney branches do not set it, so they keep
        /// whatever the last pop-up left (5 before any pop-up).
        /// </summary>
        private float fLife = 5.0f; 
        /// <summary>
        /// Tourney info pages, filled in Start with the children named "01" and "02"; InfoImageShow
        /// wraps its index within this list.
        /// </summary>
        public List<GameObject> pages = new List<GameObject>();

        //Levelup Result
        private GameObject Levelup;
        private Animator LevelupAni;
        private Text LevelBonusNum; //Levelup 보너스
        private Text MaxBetNum; // 뱃 레인지에서 변경된 최고 베팅
        private GameObject UnlockSlot; //새로운 슬롯 오픈 오픈 팝업

        private Text UnlockSlotText;

        private GameObject LevelupMystery;
        //Tourney
        private GameObject TourneyResult; //예선,본선 등 토너먼트 결과 팝업
        private GameObject TourneyInfo; //토너먼트 플레이방법

        //Button
        private GameObject LevelupShare;
        private GameObject LuvelupOk;

        /// <summary>
        /// Seconds since the current pop-up opened; _Show resets it to 0 and Update adds the frame
        /// time.
        /// </summary>
        private float fAge = 0.0f;
        /// <summary>
        /// Index of the tourney info page currently shown, kept within pages by InfoImageShow.
        /// </summary>
        private int Page;

        //mulitplier
        private GameObject MultiPlierNotice;
        /// <summary>
        /// Multiplier badges in the order x2, x3, x5, x10; _Show activates at most one of them by
        /// the spin's multiplier.
        /// </summary>
        private GameObject[] MultiPlierNoticeValue;
        //mystery slot notice
        private GameObject MysteryNotice;
        private GameObject MysterySlot;
        private GameObject PopupBG;

        /// <summary>
        /// Page view of the mystery slot pager; assigned in initMysterySlot, so it stays null until
        /// the first mystery slot pop-up, which is why Hide checks it for null.
        /// </summary>
        private PageView pvmystery;
        private Button _btnLeft;
        private Button _btnRight;
        private Button _btnClose;
        /// <summary>
        /// Last page the user moved to in the mystery pager, kept across openings so
        /// MysteryPageViewLoadComplete can return to it.
        /// </summary>
        private int _mysterylastIndex;
        /// <summary>
        /// Page index to jump to when the pager finishes loading; -1 means no page was singled out.
        /// </summary>
        private int _mysteryCompletedPage = -1;
        /// <summary>
        /// Number of mystery slot pages actually added to the pager during the current load.
        /// </summary>
        private int _mysteryCompletedCount;
        /// <summary>
        /// Slot id found by the mystery notice pop-up for a completed slot awaiting its prize;
        /// initMysterySlot uses it to pick the page to open on and then resets it to 0.
        /// </summary>
        private int _mysteryLastSlotId;
	    // Use this for initialization
        private int UnlockKind;
        private int MysteryKind;
		void Start () {
            // The pop-up deactivates itself right away and is later reactivated only by _Show, so
            // Update does not tick while nothing is shown.
            instance = this;
            gameObject.SetActive(false);

            //LevelUp
            Levelup                             = ObjectUtil.Find(gameObject, "Levelup", true);
            LevelupAni                          = Levelup.GetComponent<Animator>();
            LevelBonusNum                       = ObjectUtil.Find(Levelup, "LevelBonusValue", true).GetComponent<Text>();
            MaxBetNum                           = ObjectUtil.Find(Levelup, "MaxbetValue", true).GetComponent<Text>();

            UnlockSlot                          = ObjectUtil.Find(gameObject, "UnlockSlot", true);
            LevelupMystery                      = ObjectUtil.Find(gameObject, "LevelupMystery", true);

            // These listeners are added once here. The unlock and mystery buttons are also removed
            // in Hide and re-added in _Show, so each of those buttons has at most one copy of its
            // handler while its pop-up is up.
            ObjectUtil.Find(Levelup, "BT", true).GetComponent<Button>().onClick.AddListener(OnLevelCollect);
            ObjectUtil.Find(UnlockSlot, "BT", true).GetComponent<Button>().onClick.AddListener(GotoUnLockSlot);
            ObjectUtil.Find(LevelupMystery, "BT", true).GetComponent<Button>().onClick.AddListener(MysteryChekc);

            //tourney
            TourneyResult                       = ObjectUtil.Find(gameObject, "TourneyResult", true);
            TourneyInfo                         = ObjectUtil.Find(gameObject, "TourneyInfo", true);
            ObjectUtil.Find(TourneyInfo, "BT_Close", true).GetComponent<Button>().onClick.AddListener(Hide);
            // Next and Back pass an index one past either end; InfoImageShow wraps it around the
            // page list.
            ObjectUtil.Find(TourneyInfo, "BT_Next", true).GetComponent<Button>().onClick.AddListener(() => InfoImageShow(instance.Page + 1));
            ObjectUtil.Find(TourneyInfo, "BT_Back", true).GetComponent<Button>().onClick.AddListener(() => InfoImageShow(instance.Page - 1));

            pages.Add(ObjectUtil.Find(TourneyInfo, "01", true));
            pages.Add(ObjectUtil.Find(TourneyInfo, "02", true));

            //open slot
            GameObject UnlockSlotID              = ObjectUtil.Find(UnlockSlot, "SlotName", true);
            UnlockSlotText                      = UnlockSlotID.GetComponent<Text>() ;

            //button
            LevelupShare                        = ObjectUtil.Find(Levelup, "BT", true);
            // Both fields resolve the same "BT" child of the level-up panel that Start wires to
            // OnLevelCollect.
            LuvelupOk                           = ObjectUtil.Find(Levelup, "BT", true);

            MultiPlierNotice                    = ObjectUtil.Find(gameObject, "MultiPlierNotice", true);
            MultiPlierNoticeValue               = new GameObject[4];
            MultiPlierNoticeValue[0]            = ObjectUtil.Find(MultiPlierNotice, "x2", true);
            MultiPlierNoticeValue[1]            = ObjectUtil.Find(MultiPlierNotice, "x3", true);
            MultiPlierNoticeValue[2]            = ObjectUtil.Find(MultiPlierNotice, "x5", true);
            MultiPlierNoticeValue[3]            = ObjectUtil.Find(MultiPlierNotice, "x10", true);
          
            //Mystery Slot notice
            MysteryNotice                       = ObjectUtil.Find(gameObject, "MysteryComplete", true);

            // The mystery slot pager is instantiated from a prefab rather than found among the
            // existing children.
            MysterySlot                         = CSceneManager.Instance.CreatePrefab(gameObject, "commonpop", "MysterySlot", false);
            PopupBG                             = ObjectUtil.Find(gameObject, "Black", true);
	    }
	
	    // Update is called once per frame
        void Update()
        {
            fAge += Time.deltaTime;
            // On timeout every child group and the dark background are turned off and Hide runs
            // the type-specific teardown. Hide deactivates the object, so Update stops and this
            // block runs once per pop-up.
            if (fAge > fLife)
            {
                // Resetting the animator state to 0 before disabling it lets the next level-up
                // start from a known state.
                LevelupAni.SetInteger("state", 0);
                Levelup.SetActive(false);
                UnlockSlot.SetActive(false);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);

                PopupBG.SetActive(false);

                LevelupAni.enabled = false;

                LevelupMystery.SetActive(false);
                Hide();
            }
            
            // The mystery slot pop-up closes on a click outside it: while the left button is held,
            // a ray from the camera named "POPCamera" that hits any collider other than "BG",
            // "Left" or "Right" closes it. Only the first camera with that name is checked.
            if (Type == TYPE_MYSTERYSLOT)
            {
                foreach(Camera cam in Camera.allCameras)
                {
                    if(cam.name == "POPCamera")
                    {
                        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit = new RaycastHit();
                        if (Input.GetMouseButton(0) && Physics.Raycast(ray, out hit) &&
                         hit.transform.gameObject.name != "BG" &&
                         hit.transform.gameObject.name != "Left" &&
                         hit.transform.gameObject.name != "Right")
                        {
                            Hide();
                            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
                        }
                        break;
                    }
                }    
            }
        }

        //Hide
        public void Hide()
        {
            // Hide always plays the click sound, including when it is reached through the Update
            // timeout.
            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            // Removing these handlers keeps the AddListener calls in _Show from stacking when the
            // same pop-up is shown again.
            ObjectUtil.Find(UnlockSlot, "BT", true).GetComponent<Button>().onClick.RemoveListener(GotoUnLockSlot);
            ObjectUtil.Find(LevelupMystery, "BT", true).GetComponent<Button>().onClick.RemoveListener(MysteryChekc);
            gameObject.SetActive(false);

            // Only tourney result, tourney info and any other type not listed here notify CGame
            // that the effect has ended; the level-up, unlock (6), mystery and multiplier pop-ups
            // do not.
            if (Type != TYPE_MultiplierNotice && Type != TYPE_MysteryNotice && Type != TYPE_MYSTERYSLOT && Type != TYPE_LEVELUP
                && Type != 6 && Type != TYPE_LEVELUPMYSTERY)
            {
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }

            // Clears the previous mystery pager pages so the next initMysterySlot starts from an
            // empty view.
            if (pvmystery != null)
            { 
                pvmystery.RemoveAllPages();
            }

            if (Type == TYPE_MYSTERYSLOT)
            {
                CTopScene.Instance.setIsPopupNow(false);
            }

            // A level-up pop-up closing, by timeout or by button, leads straight to the next
            // pop-up: unlock takes priority, and the level-up mystery pop-up is shown only when no
            // slot was unlocked. The checks read Type before _Show overwrites it.
            if(Type == TYPE_LEVELUP)
            {
                LevelupAni.SetInteger("state", 0);
                LevelupAni.enabled = false;
                CTopScene.Instance.LevelupAniOnOff(false);

                //unlock Slot
                if(UnlockKind > 0)
                {
                    _Show(6);
                }
                else if(MysteryKind > 0)
                {
                    _Show(TYPE_LEVELUPMYSTERY);
                }
            }
        }

        /// <summary>
        /// Credits the level-up reward from the current spin data to the slot balance, animates the
        /// top bar balance over half a second and logs the free-coin and share events. It runs once
        /// per level-up pop-up, from _Show.
        /// </summary>
        private void UpdateLevelCoin()
        {
            if (Type == TYPE_LEVELUP)
            {
                SingletonMonoBehaviour<CSlot>.Instance.Balance += CGameManager.Instance.CurrentSpinData.reward;
                CTopScene.Instance.SetCoinBalance(SingletonMonoBehaviour<CSlot>.Instance.Balance, 0, 0.5f, true, "LevelUp");

                Debug.Log("levelUP Balance" + SingletonMonoBehaviour<CSlot>.Instance.Balance.ToString());

                AppLogEvent.Instance.FreeCoinLevelUpEvent ((long)CGameManager.Instance.CurrentSpinData.reward);
                AppLogEvent.Instance.ActionShareEvent("levelup", false);
            }
        }

        public void OnLevelCollect()
        {
            // Signed-in users send a share request tagged with a fresh GUID as the transaction id
            // and the reward amount as text; guests are sent to sign-in instead. The pop-up closes
            // at once in both cases.
            if(GameUser.Instance.IsGuest() == false)
            {
                string txid = Guid.NewGuid().ToString();
                string invite_text = CGameManager.Instance.CurrentSpinData.reward.ToString();

                // The share request is sent and the pop-up closes at once; the callback runs later
                // as a level-up share.
                CWebProtocol.FiveClicker("levelup", txid, invite_text).Call((JsonData data) => OnShareFeedReply(data, TYPE_LEVELUP), errWebCallBack);
            }
            else
            {
                CSignInLayer signIn = CPopupManager.Instance.CreateSignInPopup(CTopScene.Instance.PopUI);
                signIn.Show(CTopScene.Instance.PopUI);
            }

            Hide();
        }
        public void OnLevelOk()
        {
            Hide();
        }

        /// <summary>
        /// Sends an unlock share request with a fixed amount text and does not close the pop-up;
        /// the reply goes through okWebFeedCallback.
        /// </summary>
        public void OnUnlockCollect()
        {
            if(GameUser.Instance.IsGuest() == false)
            {
                string txid = Guid.NewGuid().ToString();
                CWebProtocol.FiveClicker("unlock", txid, "50000").Call(okWebFeedCallback, errWebCallBack);
            }
        }
        public void OnUnlockOk()
        {
            Hide();
        }

        /// <summary>
        /// Passes the value of Type at the moment the reply arrives, not the type that was showing
        /// when the request was sent.
        /// </summary>
        private void okWebFeedCallback(JsonData data)
        {
            OnShareFeedReply(data, Type);
        }

        private void OnShareFeedReply(JsonData data, int shareType)
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string isValid = JsonWrapper.GetString(data, "is_valid");
            // The reply is dropped only when both checks fail: a reply with proto "daily_bonus"
            // continues even if is_valid is not "ok", and a reply with is_valid "ok" continues
            // whatever its proto.
            if (proto != "daily_bonus" && isValid != "ok") { return; }

            string rewardKey = JsonWrapper.GetString(data, "reward_key");
            long rewardPay = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");
            // The share feed depends on the pop-up type given for the reply.
            if (shareType == TYPE_LEVELUP)
            {
                ShareFeed.LevelUp(person, rewardPay, rewardKey);
            }
            else if (shareType == 6)
            {
                ShareFeed.UnLock(person, rewardPay, rewardKey);
            }
        }

        /// <summary>
        /// Web errors from both share requests are handed to the protocol manager's status check.
        /// </summary>
        private void errWebCallBack(string obj)
        {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        //popup type
        public void _Show(int type)
        {
            // Storing the type and resetting the age first means every pop-up starts its own
            // timer, and a pop-up shown from Hide replaces the previous one's state.
            Type = type;
            fAge = 0.0f;

            gameObject.SetActive(true);
        
            if(Type == TYPE_LEVELUP)
            {
                // UnlockKind is cleared before the new value is read below, and InLevelUpEffect
                // stays true until the delayed call three seconds later clears it.
                UnlockKind = 0;
                SingletonMonoBehaviour<CSlot>.Instance.InLevelUpEffect = true;

                SpinData spinData = CGameManager.Instance.CurrentSpinData;

                LevelupAni.enabled = true;
                PopupBG.SetActive(false);

                // The level-up pop-up closes itself after 4 seconds unless a button closes it
                // first.
                fLife = 4.0f;
                Levelup.SetActive(true);

                LevelupMystery. SetActive (false);
                UnlockSlot.SetActive(false);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);

                string unit = "<color=#878787> Coins </color>";

                LevelBonusNum.text = spinData.reward.ToString("#,##0") + unit;

                // The user level indexes LevelBetRange and is clamped to its last entry; for
                // example level 120 with a 100-entry table uses index 99. The value found there is
                // itself an index into the slot's BetTable.
                int levelupBetIndex = GameUser.Instance.Level;
                
                if( levelupBetIndex >= CGameManager.Instance.LevelBetRange.Length )
                {
                    levelupBetIndex = CGameManager.Instance.LevelBetRange.Length - 1;
                }
                int betIndex = CGameManager.Instance.LevelBetRange[levelupBetIndex];
                ulong MaxBet = (ulong)SingletonMonoBehaviour<CSlot>.Instance.BetTable[betIndex];

                // The maximum total bet is the line count times the per-line bet, for example 25
                // lines at 1,000 gives 25,000, shown as "25,000" followed by the grey " Coins"
                // suffix.
                ulong MaxbetTotalValue = ((ulong)SingletonMonoBehaviour<CSlot>.Instance.Line * MaxBet);

                CTopScene.Instance.LevelupAniOnOff(true);

                // The max bet text is only rewritten when the bet range changed; otherwise the
                // label keeps its earlier text.
                if(spinData.isChangeBetRange == true)
                {
                    MaxBetNum.text = MaxbetTotalValue.ToString("#,##0") + unit;
                }

                UpdateLevelCoin();

                UnlockKind = spinData.UnLockKind;
                MysteryKind = spinData.MysteryKind;

                // Marks the granted mystery slot as available in the shared slot list, which makes
                // initMysterySlot include it later instead of skipping it.
                if(MysteryKind > 0)
                {
                    var msListData = CGameManager.Instance.MysterySlotList.slots;
                    for (int i = 0; i < msListData.Count; i++)
                    {
                        LobbyMysterySlot info = msListData[i];
                        if(info.slotid == MysteryKind)
                        {
                            info.isavailable = true;
                            break;
                        }
                    }
                }

                // InLevelUpEffect is cleared after 3 seconds, before the 4 second lifetime ends.
                DOVirtual.DelayedCall(3f, delegate ()
                {
                    offInLevelEffect();
                });

                // Animator states by the two flags: neither bet range nor time bonus changed gives
                // 1, bet range only 2, time bonus only 3, both 4.
                if(spinData.isChangeBetRange == false && spinData.isChangeTimeBonus == false)
                {
                    LevelupAni.SetInteger("state", 1);
                }
                else if(spinData.isChangeBetRange == true && spinData.isChangeTimeBonus == false)
                {
                    LevelupAni.SetInteger("state", 2);
                }
                else if(spinData.isChangeBetRange == false && spinData.isChangeTimeBonus == true)
                {
                    LevelupAni.SetInteger("state", 3);
                }
                else if(spinData.isChangeBetRange == true && spinData.isChangeTimeBonus == true)
                {
                    LevelupAni.SetInteger("state", 4);
                }

                // The share or OK button is revealed one second into the animation.
                DOVirtual.DelayedCall(1f, delegate()
                {
                    showLevelupButton();
                });

                int currentUserLevel = GameUser.Instance.Level;
                Settings.Instance.SetUserLevel(currentUserLevel);
                SoundPlayer.Instance.SoundPlayByName("LevelUp");
            }

            else if(Type == 6)
            {
                fLife = 5f;

                // The slot name is shown as text with each space turned into a line break, for
                // example "A B" becomes two lines. When the CDN symbol image for this kind loads,
                // LoadImage clears that text so the image replaces it.
                GameObject UnlockSymbol = ObjectUtil.Find(UnlockSlot, "SlotSymbol", true);
                int kind = UnlockKind;
                AppLogEvent.Instance.SlotUnlockEvent (kind);

                SlotData info = CGameManager.Instance.GetSlotInfo(kind);
                UnlockSlotText.text = info.name.Replace(" ", "\n");

                string UnlockURL = CGameManager.Instance.CDN_URL + "/images/slotlock/Unlock_" + kind + ".png";

                CImageManager.Instance.LoadNormalImage(UnlockURL, UnlockSymbol.GetComponent<Image>(), LoadImage, true);
                // The unlock button handler is added here and removed again in Hide and
                // GotoUnLockSlot.
                ObjectUtil.Find(UnlockSlot, "BT", true).GetComponent<Button>().onClick.AddListener(GotoUnLockSlot);

                Levelup.SetActive(false);
                LevelupMystery.SetActive(false);
                UnlockSlot.SetActive(true);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);

                AppLogEvent.Instance.SlotUnlockEvent(kind);
            }

            else if(Type == TYPE_LEVELUPMYSTERY)
            {
                // The mystery data is requested from the server as this pop-up opens; its button
                // leads to the mystery slot pager through MysteryChekc.
                CProtocolManager.Instance.RequestProtocol(CProtocolManager.RequestItem.Mystery);
                fLife = 5f;

                ObjectUtil.Find(LevelupMystery, "BT", true).GetComponent<Button>().onClick.AddListener(MysteryChekc);
                
                Levelup.SetActive(false);
                UnlockSlot.SetActive(false);
                LevelupMystery.SetActive(true);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);
            }

            else if(Type == TYPE_TOURNEYRESULT)
            {
                Levelup.SetActive(false);
                UnlockSlot.SetActive(false);
                TourneyResult.SetActive(true);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);
                LevelupMystery.SetActive(false);
            }

            else if (Type == TYPE_TOURNEYINFO)
            {
                // Tourney info always opens on its first page.
                InfoImageShow(0);

                Levelup.SetActive(false);
                UnlockSlot.SetActive(false);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(true);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);
                LevelupMystery.SetActive(false);
            }
            else if(Type == TYPE_MultiplierNotice)
            {
                fLife = 3f;
                int i = 0;
                PopupBG.SetActive(false);
                SpinData spinData = CGameManager.Instance.CurrentSpinData;
                SoundPlayer.Instance.SoundPlayByName("CompleteEffect");

                // Every badge is turned off first; a multiplier other than 2, 3, 5 or 10 leaves
                // none of them on.
                for(i = 0; i < MultiPlierNoticeValue.Length; i++)
                {
                    MultiPlierNoticeValue[i].SetActive(false);
                }

                if(spinData.multiplier == 2) { MultiPlierNoticeValue[0].SetActive(true); }
                else if(spinData.multiplier == 3) { MultiPlierNoticeValue[1].SetActive(true); }
                else if(spinData.multiplier == 5) { MultiPlierNoticeValue[2].SetActive(true); }
                else if(spinData.multiplier == 10) { MultiPlierNoticeValue[3].SetActive(true); }

                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(true);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(false);
            }
            else if(Type == TYPE_MysteryNotice)
            {
                SoundPlayer.Instance.SoundPlayByName("CompleteEffect");
                fLife = 3f;
                PopupBG.SetActive(false);
                
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(true);
                MysterySlot.SetActive(false);

                // Scans the slot list backward from its end for a slot that is completed and
                // waiting for its prize, and keeps the first match's id for initMysterySlot.
                var msListData = CGameManager.Instance.MysterySlotList.slots;
                for (int i = msListData.Count - 1; i > 0; i--)
                {
                    LobbyMysterySlot info = msListData[i];
                    if(info.iscompleted == true && info.isprizewait)
                    {
                        _mysteryLastSlotId = info.slotid;
                        break;
                    }
                }
            }
            else if(Type == TYPE_MYSTERYSLOT)
            {
                SoundPlayer.Instance.SoundPlayByName("CompleteEffect");
                // A 300 second lifetime keeps the pager open until the user closes it in practice.
                fLife = 300f;

                Levelup.SetActive(false);
                UnlockSlot.SetActive(false);
                TourneyResult.SetActive(false);
                TourneyInfo.SetActive(false);
                MultiPlierNotice.SetActive(false);
                MysteryNotice.SetActive(false);
                MysterySlot.SetActive(true);
                LevelupMystery.SetActive(false);

                // The root is kept inactive until a mission reply adds the first page;
                // initMysterySlot reactivates it then, so nothing is shown when no slot produces a
                // page.
                gameObject.SetActive(false);
                PopupBG.SetActive(false);

                initMysterySlot();
            }
        }

        /// <summary>
        /// Moves one page right with wraparound: with 4 pages, from index 3 it goes to 0.
        /// </summary>
        void OnButtonRightArrow()
        {
            int index = pvmystery.CurrentIndex;
            int cnt = pvmystery.GetPageCount();

            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            if (index == cnt - 1)
            {
                pvmystery.ScrollToPageArrow(0);
            }
            else
            {
                 pvmystery.ScrollToPageArrow(index + 1);
            }

            // Remembers the new page so the next opening of the pager can return to it.
            _mysterylastIndex = pvmystery.CurrentIndex;
        }

        /// <summary>
        /// Moves one page left with wraparound: from index 0 it goes to the last page.
        /// </summary>
        void OnButtonLeftArrow()
        {
            int index = pvmystery.CurrentIndex;
            int cnt = pvmystery.GetPageCount();

            SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");

            if (index == 0)
            {
                pvmystery.ScrollToPageArrow(cnt - 1);
            }
            else
            {
                pvmystery.ScrollToPageArrow(index - 1);
            }

            _mysterylastIndex = pvmystery.CurrentIndex;
        }

        /// <summary>
        /// Page indicator and drag changes report the page they land on here, so the remembered
        /// page also follows navigation that does not use the arrows.
        /// </summary>
        void OnPageViewNaviButtonArrow(int pageNum)
        {
            _mysterylastIndex = pageNum;
        }

        /// <summary>
        /// Rebuilds the mystery slot pager. It rewires the arrow and close buttons, resets the page
        /// view, sorts slots by trigger value and sends one mission request per eligible slot. Each
        /// reply adds a page or counts the slot as having no mission, and the load finishes when
        /// added pages plus skipped slots equal the slot count.
        /// </summary>
        void initMysterySlot() 
        {
            GameObject Mask = ObjectUtil.Find(MysterySlot, "Mask", true);
            GameObject Arrow = ObjectUtil.Find(MysterySlot, "Arrow", true);
            _btnLeft = ObjectUtil.Find(Arrow, "Left", true).GetComponent<Button>();            
            // Each handler is removed before it is added so repeated openings do not register it
            // twice.
            _btnLeft.onClick.RemoveListener(OnButtonLeftArrow);
            _btnLeft.onClick.AddListener(OnButtonLeftArrow);           
            _btnRight = ObjectUtil.Find(Arrow, "Right", true).GetComponent<Button>();
            _btnRight.onClick.RemoveListener(OnButtonRightArrow);
            _btnRight.onClick.AddListener(OnButtonRightArrow);
            _btnClose = ObjectUtil.Find(MysterySlot, "CloseBT", true).GetComponent<Button>();
            _btnClose.onClick.RemoveListener(Hide);
            _btnClose.onClick.AddListener(Hide);
            ScrollRect scrollRect = Mask.GetComponent<ScrollRect>();
            // The ScrollRect is turned off and the PageView handles paging.
            scrollRect.enabled = false;
            pvmystery = Mask.GetComponent<PageView>();            
            pvmystery.SetUseNavigation(true);
            pvmystery.ScrollHorizonalOffset = 580f;            
            pvmystery.Init();  
            pvmystery.SetNaviCallback(OnPageViewNaviButtonArrow);  
            pvmystery.SetDragCallback(OnPageViewNaviButtonArrow);  
            pvmystery.RemoveAllPages();
            
            var msListData = CGameManager.Instance.MysterySlotList.slots; 
            // Slots are ordered by ascending trigger_value; slots with equal values have no
            // guaranteed relative order.
            msListData.Sort((LobbyMysterySlot A, LobbyMysterySlot B) =>
            {
                if (A.trigger_value > B.trigger_value)
                    return 1;
                else if (A.trigger_value < B.trigger_value)
                    return -1;
                return 0;
            });
            _mysteryCompletedCount = 0;
            _mysteryCompletedPage = -1;
            int noMission = 0;
            for (int i = 0; i < msListData.Count; i++)
            {                
                LobbyMysterySlot info = msListData[i];
                
                // The two conditions together skip every slot that is neither available nor
                // waiting for a prize, whatever its completed flag.
                if ((!info.isavailable && info.iscompleted && !info.isprizewait)
                || (!info.isavailable && !info.iscompleted && !info.isprizewait))
                {
                    noMission++;
                    continue;
                }
                // Replies arrive asynchronously and pages are added in reply order, so a page's
                // index in the view follows arrival, not the sorted order. noMission is captured
                // by every callback and shared with the loop.
                CWebProtocol.MysterySlotMission(4098, info.slotid).Call((JsonData json) =>
                {                                                          
                    CTopScene.Instance.ShowWaitSpinner(false);          
                    info.SetJsonData(json);
                    // A failed reply, or one with no missions, counts as no mission and clears the
                    // slot's flags so later openings skip it. It still has to run the completion
                    // check, or the load would never finish when this is the last reply.
                    if (info.mission.Count == 0 || info.code != "ok")
                    {
                        noMission++;
                        info.isavailable = false;
                        info.iscompleted = false;
                        info.isprizewait = false;
                        if (_mysteryCompletedCount + noMission == msListData.Count)
                        {
                            MysteryPageViewLoadComplete();
                        }
                        return;
                    }             
                    _mysteryCompletedCount++;
                    GameObject page = pvmystery.ClonePrefabMystery();
                    page.name = string.Format("Mystery_{0}", info.slotid);
                    pvmystery.AddPage(page);
                    // The first page added reactivates the pop-up root and dark background that
                    // _Show left off.
                    this.gameObject.SetActive(true);
                    PopupBG.SetActive(true);
                    Image img_TitleImage = ObjectUtil.Find(page, "TitleImage", true).GetComponent<Image>();
                    string url = string.Format("{0}/images/slotimg/Mystery_{1}.png", 
                    CGameManager.Instance.CDN_URL, 
                    info.slotid);
                    CImageManager.Instance.LoadNormalImage(url, img_TitleImage, LoadImageNormal);
                    GameObject Contents = ObjectUtil.Find(page, "Contents", true);
                    int completedCnt = 0;
                    // Fills up to three mission rows, Mission_1 to Mission_3, from the slot's
                    // missions in order.
                    for (int j = 1; j <= 3; j++)
                    {
                        string key = string.Format("Mission_{0}", j);
                        GameObject objMission = ObjectUtil.Find(Contents, key, true);
                        if (objMission != null)
                        {
                            if (info.mission.Count >= j)
                            {                                
                                LobbyMysteryMissionInfo missionInfo = info.mission.ElementAt(j - 1);
                                if (missionInfo != null)
                                {
                                    // Progress is clamped to the goal before the ratio: 30 of 120
                                    // gives a bar of 0.25, while 150 of 120 becomes 120/120, a
                                    // full bar with the check mark, and counts as a completed
                                    // mission.
                                    if (missionInfo.progress > missionInfo.goal)
                                    {
                                        missionInfo.progress = missionInfo.goal;
                                    }
                                    float amount = (float)missionInfo.progress / (float)missionInfo.goal;
                                    if (amount > 1f)
                                    {
                                        amount = 1f;
                                    }        
                                    Text Text = ObjectUtil.Find(objMission, "Text", true).GetComponent<Text>();
                                    Text.text = missionInfo.title; 
                                    Text Value = ObjectUtil.Find(objMission, "Value", true).GetComponent<Text>();
                                    Value.text = string.Format("{0}/{1}", missionInfo.progress, missionInfo.goal);
                                    Image Bar = ObjectUtil.Find(objMission, "Bar", true).GetComponent<Image>();
                                    Bar.fillAmount = amount;
                                    GameObject BarComplete = ObjectUtil.Find(objMission, "BarComplete", true);
                                    GameObject Check = ObjectUtil.Find(objMission, "Check", true);
                                    if (amount == 1)
                                    {
                                        Check.SetActive(true);
                                        BarComplete.SetActive(true);
                                        completedCnt++;
                                    }
                                    else
                                    {
                                        Check.SetActive(false);
                                        BarComplete.SetActive(false);
                                    }
                                    objMission.SetActive(true);
                                }
                                else
                                {
                                    objMission.SetActive(false);    
                                }
                            }
                            else
                            {
                                // Rows past the mission count are hidden with the separator before
                                // them; with 2 missions, Mission_3 and Line02 are hidden.
                                objMission.SetActive(false);
                                string line = string.Format("Line0{0}", j - 1);                                
                                GameObject objLine = ObjectUtil.Find(Contents, line, true);
                                if (objLine != null)
                                {
                                    objLine.SetActive(false);
                                }
                            }                            
                            // The slot just granted by a level-up takes priority as the page to
                            // open on. Since this page was just added, its index is the added
                            // count minus one, and MysteryKind is cleared so it applies only once.
                            if (MysteryKind > 0 && MysteryKind == info.slotid)
                            {        
                                _mysteryCompletedPage = _mysteryCompletedCount - 1;
                                if(_mysteryCompletedPage < 0) { _mysteryCompletedPage = -1;}
                                MysteryKind = 0;
                            }
                            else if (_mysteryLastSlotId > 0 && _mysteryLastSlotId == info.slotid 
                            && info.mission.Count == completedCnt && _mysteryCompletedPage == -1)
                            {
                                _mysteryCompletedPage = _mysteryCompletedCount - 1;
                                if(_mysteryCompletedPage < 0) { _mysteryCompletedPage = -1;}
                                _mysteryLastSlotId = 0;              
                            }
                        }
                    }                
                    GameObject Title = ObjectUtil.Find(page, "Title", true);
                    GameObject two = ObjectUtil.Find(Title, "02", true);
                    GameObject three = ObjectUtil.Find(Title, "03", true);
                    // The "02" header shows for two missions and "03" for any other count. Both
                    // are hidden below when every mission is complete.
                    if(info.mission.Count == 2)
                    {
                        two.SetActive(true);
                        three.SetActive(false);
                    }
                    else
                    {
                        two.SetActive(false);
                        three.SetActive(true);
                    }
                    GameObject OpenText = ObjectUtil.Find(page, "OpenText", true);
                    GameObject OpenBT = ObjectUtil.Find(page, "OpenBT", true);
                    // When every mission is done the open button appears; it flags the slot to
                    // open in the lobby and leaves for the lobby after a 0.1 second delay.
                    if (completedCnt == info.mission.Count)
                    {
                        two.SetActive(false);
                        three.SetActive(false);
                        OpenText.SetActive(true);
                        OpenBT.SetActive(true);
                        var btn = OpenBT.GetComponent<Button>();
                        btn.onClick.AddListener(() => {                            
                        SoundPlayer.Instance.SoundPlayByName("CommonButtonClick");
                        DOVirtual.DelayedCall(0.1f, delegate()
                        {
                            CGameManager.Instance.MysteryOpenInSlot = true;
                            CGameManager.Instance.MysteryOpenInSlotId = info.slotid;
                            CTopScene.Instance.ToLobby();
                        });
                        });
                    }
                    else
                    {
                        OpenText.SetActive(false);
                        OpenBT.SetActive(false);
                    }                    
                    page.SetActive(true);                    
                    // Each successful reply also checks for completion, since any reply may be the
                    // last.
                    if (_mysteryCompletedCount + noMission == msListData.Count)
                    {
                        MysteryPageViewLoadComplete();
                    }                    
                }, (string msg) => {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    Hide();
                });   
            }
            // Covers the case where every slot was skipped and no request was sent, so the load
            // completes immediately.
            if (_mysteryCompletedCount + noMission == msListData.Count) 
            {
                MysteryPageViewLoadComplete();
            }
        }

        void offInLevelEffect()
        {
            SingletonMonoBehaviour<CSlot>.Instance.InLevelUpEffect = false;
        }

        /// <summary>
        /// Finishes the pager once all replies are in. With fewer than two pages, navigation and
        /// arrows are off; with none, the spinner and the top scene's pop-up flag are also cleared.
        /// With two or more pages it scrolls to the chosen page, or else to the remembered page
        /// when that is above 0.
        /// </summary>
        void MysteryPageViewLoadComplete()
        {
            if(_mysteryCompletedCount < 2)
            {
                pvmystery.SetUseNavigation(false);
                _btnLeft.gameObject.SetActive(false);
                _btnRight.gameObject.SetActive(false);
                if (_mysteryCompletedCount == 0)
                {
                    CTopScene.Instance.ShowWaitSpinner(false);
                    CTopScene.Instance.setIsPopupNow(false);
                }
            }
            else
            {
                if (_mysteryCompletedPage >= 0)
                {
                    pvmystery.SetUseNavigation(true);
                    pvmystery.ScrollToPageArrow(_mysteryCompletedPage);
                    if (_mysteryCompletedCount > 1)
                    {
                        _btnLeft.gameObject.SetActive(true);
                        _btnRight.gameObject.SetActive(true);
                    }
                    else
                    {                        
                        _btnLeft.gameObject.SetActive(false);
                        _btnRight.gameObject.SetActive(false);
                    }
                }
                else
                {
                    pvmystery.SetUseNavigation(true);
                    _btnLeft.gameObject.SetActive(true);
                    _btnRight.gameObject.SetActive(true);
                    if (_mysterylastIndex > 0)
                    {
                        pvmystery.ScrollToPageArrow(_mysterylastIndex);
                    }
                }
            }
            SoundPlayer.Instance.SoundPlayByName("CommonPopup");
        }

        /// <summary>
        /// Loads the CDN title image for the current MysteryKind into the level-up panel's Mission
        /// child, if that slot's info is found.
        /// </summary>
        void MysteryTitleImage()
        {
            GameObject Mission = ObjectUtil.Find(Levelup, "Mission", true);
            Image TitleImage = ObjectUtil.Find(Mission, "TitleImage", true).GetComponent<Image>();
            if (TitleImage != null)
            {
                int kind = MysteryKind;
                SlotData info = CGameManager.Instance.GetSlotInfo(kind);
                if (info != null)
                {
                    string url = string.Format("{0}/images/slotimg/Mystery_{1}.png", CGameManager.Instance.CDN_URL, info.kind);
                    CImageManager.Instance.LoadNormalImage(url, TitleImage, LoadImageNormal);
                }
            }
        }

        /// <summary>
        /// Puts a downloaded texture on the target image as a center-pivot sprite and forces the
        /// image fully opaque, so a transparent placeholder becomes visible. A null texture or
        /// target leaves the image unchanged.
        /// </summary>
        void LoadImageNormal(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {
                if (target != null)
                {
                    Color32 originColor = target.color;
                    target.color = new Color32(originColor.r, originColor.g, originColor.b, 255);
                    target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
        
        /// <summary>
        /// Guests get the OK button and signed-in users the share button; both fields point at the
        /// same "BT" object found in Start.
        /// </summary>
        void showLevelupButton()
        {
            if(GameUser.Instance.IsGuest() == true)
            {
                LuvelupOk.SetActive(true);
            }
            else
            {
                LevelupShare.SetActive(true);
            }
        }

        /// <summary>
        /// A loaded unlock symbol replaces the slot name text, so the name remains only when the
        /// image fails to load.
        /// </summary>
        void LoadImage(string url, Image target, Texture2D texture)
        {
            if (texture != null)
            {   
                UnlockSlotText.text = string.Empty;
                target.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        /// <summary>
        /// The handler removes itself before switching to the pager, so one press opens the mystery
        /// slot pop-up once.
        /// </summary>
        void MysteryChekc()
        {
            ObjectUtil.Find(LevelupMystery, "BT", true).GetComponent<Button>().onClick.RemoveListener(MysteryChekc);

            _Show(TYPE_MYSTERYSLOT);
        }
                
        /// <summary>
        /// Closes the pop-up, then switches the game to the unlocked slot kind. It clears spin
        /// data, stops auto spin, stores the current bet index for the new slot, stops music and
        /// effects, and loads the slot's scene from its asset bundle.
        /// </summary>
        public void GotoUnLockSlot()
        {
            ObjectUtil.Find(UnlockSlot, "BT", true).GetComponent<Button>().onClick.RemoveListener(GotoUnLockSlot);
            Hide();
            int kind = UnlockKind;
            CGameManager.Instance.GameKind = kind;
            SlotData info = CGameManager.Instance.GetSlotInfo(kind);
            CGameManager.Instance.ClearSpinData();
            SingletonMonoBehaviour<CGame>.Instance.setAutoSpin(false);
            CGameManager.Instance.UnlockBetIndex = SingletonMonoBehaviour<CSlot>.Instance.getBetIndex();
            SoundPlayer.Instance.MusicStop();
            SoundPlayer.Instance.StopAllEffect();
            CSceneManager.Instance.ReplaceUnlockSlotScene(info.scene, info.assetBundle, delegate(bool b) { });
        }

        /// <summary>
        /// Wraps the page index at both ends: with two pages, 2 becomes 0 and -1 becomes 1.
        /// </summary>
        public void InfoImageShow(int index)
        {
            Page = index;
            if (Page >= pages.Count)
            {
                Page = 0;
            }
            if (Page < 0)
            {
                Page = pages.Count - 1;
            }
            UpdateUI();
        }

        /// <summary>
        /// Activates only the page at Page and deactivates every other page.
        /// </summary>
        public void UpdateUI()
        {
            for(int i = 0; i < pages.Count; i++)
            {
                if (Page == i)
                {
                    pages[i].SetActive(true);
                }
                else
                {
                    pages[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Static entry point for other code; it needs the instance assigned in Start.
        /// </summary>
        public static void Show (int type) {
            instance._Show (type);
        }
    }
}
