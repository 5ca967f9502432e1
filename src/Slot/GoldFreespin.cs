/*
 * Runs one overlay for the slot's special popups: free-spin intro (type 8), extra spins (type 9),
 * jackpot (type 3), and free-spin results (any other type). It chooses which child panels,
 * counters and sounds are live for each type. Callers use the static Show. Show depends on Start
 * having stored the static instance, and it calls init either at once, after a two-second delay,
 * or after jackpotInit has started the WinText count. While the object is active, Update ages the
 * popup and calls Hide once fAge passes fLife. Hide then starts free spins, restores music or
 * reports back to CGame, depending on Type. WinText is registered to notify EffectWinOnComplete,
 * which swaps the jackpot skip button for close and share or ok.
 */
using UnityEngine;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class GoldFreespin : MonoBehaviour {
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject jackpot;
        public GameObject bonusPopup;
        public GameObject[] jackpotCnt;
        /// <summary>
        /// Seconds since the last init or jackpotInit; each of them resets it and picks its own
        /// fLife, so the popup's lifetime depends on its type.
        /// </summary>
        private float fAge = 0.0f;
        private float fLife = 5.0f;
        /// <summary>
        /// Kind of popup currently shown, which both init and Hide branch on; -1 until the first
        /// Show.
        /// </summary>
        private int Type = -1;
        /// <summary>
        /// Set in Start, and dereferenced by the static Show and Skip, so those must not run before
        /// Start.
        /// </summary>
        private static GoldFreespin instance;
        private GameObject share;
        private GameObject ok;
        private GameObject close;
        private GameObject skip;
        public ImageFont FreeSpinCnt;
        public ImageFont MoreSpinCnt;
        public ImageFont ScoreText;
        public static BEImgNumber2 WinText;
        public ImageFont CountText;
        /// <summary>
        /// True from jackpotInit until _skip or Hide, so _skip acts at most once per jackpot popup.
        /// </summary>
        private bool isJackpot = false;
        private ParticleSystem.MainModule Mainmodule;
        /// <summary>
        /// Handle to jackpotInit's two-second delayed init, kept so _skip can cancel it and call
        /// init early.
        /// </summary>
        private Tween JackpotPopupDelay;
        private int jackpotType;
        private float jackpotTime;
        /// <summary>
        /// Index into jackpotCnt, computed as bucks minus 5; -1 while no jackpot counter is chosen.
        /// </summary>
        int bucksIndex = -1;

        public GameObject coinEffect;
        public GameObject jackpotEffect;
        public GameObject jackpotBg;

        // Use this for initialization
        void Start () {
            instance = this;
            // Deactivating the object also stops Update, so the lifetime timer does not tick until
            // init or jackpotInit activates it again.
            gameObject.SetActive(false);

            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);
            fail.SetActive(false);
            bonusPopup.SetActive(false);


            // Cached MainModule of the jackpot coin particles; jackpotInit sets its loop on and
            // EffectWinOnComplete sets it off.
            Mainmodule = ObjectUtil.Find(jackpot, "CoinEFF2",true).GetComponent<ParticleSystem>().main;

            // Number display used for the jackpot amount, formatted with thousands separators and
            // shown in CountText.
            WinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);

            WinText.AddUIText(CountText);
            WinText.SetReceiver(this.gameObject, "EffectWinOnComplete");

            // Jackpot buttons are looked up under the jackpot panel. init hides share, ok and
            // close, and EffectWinOnComplete reveals them.
            share = ObjectUtil.Find(jackpot, "CollectBT",true);
            ok = ObjectUtil.Find(jackpot, "OKBT",true);
            close = ObjectUtil.Find(jackpot, "CloseBT",true);
            skip= ObjectUtil.Find(jackpot, "SkipBT",true);
        }

        // Update is called once per frame
        void Update () {
            // Runs only while the popup object is active, because Start and Hide deactivate it.
            fAge += Time.deltaTime;
            if (fAge > fLife) {
                Hide ();
            }
        }

        public static void Show(int type, float time = 0f) {
            // Type 8 plays the scatter alert and pay line first and opens the intro two seconds
            // later; type 3 starts the count right away, with time passed through _setText to
            // WinText.ChangeTo as its duration.
            if (type == 8) {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2f, () => {
                    instance.init(type, time);
                });
            }
            else if(type == 3)
            {
                instance.jackpotInit(type, time);
                instance._setText(time);
            }
            else
            {
                instance.init(type, time);
            }
        }


        /// <summary>
        /// First jackpot stage: shows the panel with only the looping coin effect and the jackpot
        /// music. After two seconds, init(3) turns on the jackpot effect and background. fLife of
        /// 60 keeps Update from hiding it meanwhile.
        /// </summary>
        private void jackpotInit(int type, float time = 0f)
        {
            fAge = 0f;
            fLife = 60.0f;
            jackpotType = type;
            jackpotTime = time;
            Type = type;

            isJackpot = true;
            gameObject.SetActive(true);
            jackpot.SetActive(true);
            coinEffect.SetActive(true);
            jackpotEffect.SetActive(false);
            jackpotBg.SetActive(false);
            Mainmodule.loop = true;


            SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0f, true);

            JackpotPopupDelay = DOVirtual.DelayedCall(2f, () => {
                instance.init(type, time);
            });
        }


        public static void Skip()
        {
            instance._skip();
        }

        /// <summary>
        /// Resets the timer and Type, shows the object, and hides bonusPopup; each branch below
        /// then turns on only the panels its type needs.
        /// </summary>
        public void init(int type, float time = 0f) {
            
            fAge = 0f;
            Type = type;

            gameObject.SetActive(true);
            bonusPopup.SetActive(false);

            bucksIndex = -1;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            
            if (Type == 8) {
                fLife = 3.5f;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");


                // The intro shows the awarded spin count from the current spin data.
                FreeSpinCnt.text = sd.freespin.ToString();

                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);

                bonusPopup.SetActive(true);
            }
            else if (Type == 9) {
                SoundPlayer.Instance.SoundPlayByName("MoreGame", 0f, false);
                fLife = 3.0f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                jackpot.SetActive(false);

                bonusPopup.SetActive(true);
                // The extra-spins panel shows rependingcnt from the spin data.
                MoreSpinCnt.text = sd.rependingcnt.ToString();
            }
            else if (Type == 3)
            {
                SoundPlayer.Instance.SoundPlayByName("Jackpot popup", 0f, false);
                fLife = 60.0f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(true);
                skip.SetActive(true);

                bonusPopup.SetActive(false);

               jackpotEffect.SetActive(true);
               jackpotBg.SetActive(true);

                    for (int i = 0; i < jackpotCnt.Length; i++)
                    {
                        jackpotCnt[i].SetActive(false);
                    }
                    // Precondition: GoldSlot.bucks must be at least 5 and below 5 plus
                    // jackpotCnt.Length. For example, bucks 7 selects jackpotCnt[2] after every
                    // counter has been hidden.
                    bucksIndex = (SingletonMonoBehaviour<CSlot>.Instance as GoldSlot).bucks - 5;

                    jackpotCnt[bucksIndex].SetActive(true);
                share.SetActive(false);
                ok.SetActive(false);
                close.SetActive(false);

            }
            else {
                // Any other type is treated as the end of free spins: the bottom UI is hidden and
                // the stored FreespinIndex key is removed.
                fLife = 3.5f;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                bonusPopup.SetActive(true);
                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }
                intro.SetActive(false);
                // A positive total win shows the total-win panel with the amount formatted with
                // separators; zero or less shows the fail panel instead.
                if(SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0) 
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    more.SetActive(false);
                    jackpot.SetActive(false);

                    var suffix = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(suffix);
                }
                else {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");


                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Forwards the skip to CSlot.SkipResult and plays the click sound.
        /// </summary>
        public void onSkip()
        {
            SingletonMonoBehaviour<CSlot>.Instance.SkipResult();
            
            SoundPlayer.Instance.SoundPlayByName("Click", 0f, false);
        }

        /// <summary>
        /// If jackpotEffect is still off, the two-second delay from jackpotInit has not fired yet,
        /// so it is killed and init runs now. The count is then skipped. isJackpot is cleared
        /// first, so repeated calls do nothing.
        /// </summary>
        public void _skip()
        {
            if (isJackpot)
            {
                isJackpot = false;
                if (!jackpotEffect.activeSelf) { 
                    JackpotPopupDelay.Kill();
                    init(jackpotType, jackpotTime);
                }
                WinText.SkipCount();
            }
        }
        public void _setText(float time)
        {
            // Type must already be 3 here. Show calls jackpotInit first, and that sets Type.
            ulong value = (SingletonMonoBehaviour<CSlot>.Instance.getBigWinPay(Type));

            WinText.ChangeTo(value, time);
        }
        /// <summary>
        /// Clears the shared panels, resets the timer to a 60-second life and clears isJackpot,
        /// then finishes according to Type. Every branch deactivates the object, so Update stops.
        /// </summary>
        public void Hide() {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            bonusPopup.SetActive(false);

            fAge = 0.0f;
            fLife = 60.0f;
            isJackpot = false;

            if (Type == 8) {
                // Ending the intro starts the free spins and shows "1/" plus the total spin count
                // in the bottom info text.
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();

                jackpot.SetActive(false);
                gameObject.SetActive(false);

                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else if (Type == 9) {
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;

                gameObject.SetActive(false);
                jackpot.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else if (Type == 3)
            {
                // Closing a jackpot swaps the jackpot music for the free-game music during an
                // ongoing free spin, and for the main music otherwise. It then calls onEndEffect,
                // not OnEffectHide.
                SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
                
                if (sd.isFreeSpin && !sd.initFreeSpin )
                {
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }
                jackpot.SetActive(false);
                gameObject.SetActive(false);
                jackpotBg.SetActive(false);
                coinEffect.SetActive(false);
                jackpotEffect.SetActive(false);
                WinText.HideText();
                SingletonMonoBehaviour<CGame>.Instance.onEndEffect(Type);

            }
            else {
                // Type 4 also hides the slot's free-spin frame before reporting the hide.
                if (Type == 4) {
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                }

                gameObject.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
        }

        /// <summary>
        /// Sends a "bigwin" request with a fresh GUID as round id and GoldSlot.GameWin as text,
        /// then hides at once without waiting for the reply.
        /// </summary>
        public void Collect() {
            int gameKind = CGameManager.Instance.GameKind;
            string roundId = System.Guid.NewGuid().ToString();
            string win = ((SingletonMonoBehaviour<CSlot>.Instance as GoldSlot).GameWin).ToString();
            
            CWebProtocol.FiveClicker("bigwin", roundId,win).Call(okWebFeedCallback, errWebCallBack);
            Hide ();
        }

        public void onClose() {
            Hide();
        }


        private void okWebFeedCallback(JsonData data) {
            string proto = JsonWrapper.GetString(data, "proto");
            string is_valid = JsonWrapper.GetString(data, "is_valid");

            // Returns only when proto is not "daily_bonus" and is_valid is not "ok", so either
            // match lets the reward data through to the Open Graph send.
            if (proto != "daily_bonus" && is_valid != "ok")
                return;

            string key = JsonWrapper.GetString(data, "reward_key");
            long rewardPay = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");
            int eventType = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);

            ulong eventGameWin = 0;
            eventGameWin = (SingletonMonoBehaviour<CSlot>.Instance as GoldSlot).GameWin;
            int gamekind = CGameManager.Instance.GameKind;


            ShareOG.SendOpenGraph("Jackpot", gamekind, eventGameWin, Type, person, rewardPay, key);
        }

        void errWebCallBack(string obj) {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        /// <summary>
        /// Reached when the WinText count finishes. Guests get the ok button and other users get
        /// share. The coin particles stop looping and close replaces skip.
        /// </summary>
        public void EffectWinOnComplete()
        {
            if (GameUser.Instance.IsGuest())
            {
                ok.SetActive(true);
            }
            else
            {
                share.SetActive(true);
            }
            Mainmodule.loop = false;
            skip.SetActive(false);
            close.SetActive(true);
        }
    }
}
