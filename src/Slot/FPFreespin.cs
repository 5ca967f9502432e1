/*
 * Shows one of several popup panels (intro, more, respin, jackpot, total win or fail), chosen by
 * an integer type, and hides itself once Update has counted past that type's lifetime. Callers go
 * through the static Show and Skip, which use the instance stored in Start. Type 9 and type 2
 * panels open after a two-second delayed call, and type 2 also starts a BEImgNumber2 counter that
 * rolls up to the slot's GameWin. When that counter finishes, EffectWinOnComplete swaps the skip
 * button for share or OK plus close. Collect and onClose both end in Hide, which restores music
 * and reports the type back to CGame.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;

namespace SytaTo.Slot
{
    public class FPFreespin : MonoBehaviour
    {
        /// <summary>
        /// Type last passed to init. Hide branches on it, so init must have run before Hide.
        /// </summary>
        private int Type = -1;
        /// <summary>
        /// Seconds the popup stays up before Update calls Hide. init sets it per type and Hide
        /// resets it to 60.
        /// </summary>
        private float fLife = 5f;
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject jackpot;
        public GameObject respin;
        /// <summary>
        /// One view per bucks level. Start sizes the button and counter arrays at five, so this
        /// must hold at most five entries.
        /// </summary>
        public GameObject[] jackpotView;
        private float fAge;
        /// <summary>
        /// Set in Start and used by every static entry point.
        /// </summary>
        private static FPFreespin instance;
        private GameObject[] share;
        private GameObject[] ok;
        private GameObject[] close;
        private GameObject[] skip;
        private ImageFont ScoreText;

        private int jackpotType;
        private float jackpotTime;
        private bool isJackpot;

        /// <summary>
        /// Main module of the CoinGold particle system under coinEffect. Looping is turned on when
        /// the jackpot opens and off when its count finishes.
        /// </summary>
        private ParticleSystem.MainModule Mainmodule;
        public GameObject coinEffect;
        public GameObject jackpotEffect;
        public GameObject jackpotBg;

        /// <summary>
        /// One counter per jackpot view, indexed like jackpotView. Hide clears the text of all of
        /// them.
        /// </summary>
        public static BEImgNumber2[] JackpotWinText;

        /// <summary>
        /// Index of the jackpot view in use, taken as FPSlot.bucks minus 5, and -1 while none is.
        /// </summary>
        private int bucksIndex = -1;

        /// <summary>
        /// Delayed call that opens the full jackpot panel. _skip kills it to open the panel at
        /// once.
        /// </summary>
        private Tween JackpotPopupDelay;

        // Use this for initialization
        void Start()
        {
            // Must run before any static Show or Skip, since they go through this instance.
            instance = this;
            ScoreText = ObjectUtil.Find(totalwin, "Value", true).GetComponent<ImageFont>();
            // Deactivating the object stops Unity from calling Update, so the lifetime only counts
            // while a panel is shown.
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);
            respin.SetActive(false);
            fail.SetActive(false);

            share = new GameObject[5];
            ok = new GameObject[5];
            close = new GameObject[5];
            skip = new GameObject[5];

            JackpotWinText = new BEImgNumber2[5];

            jackpotEffect.SetActive(false);
            coinEffect.SetActive(false);
            Mainmodule = ObjectUtil.Find(coinEffect, "CoinGold", true).GetComponent<ParticleSystem>().main;
            for (int i = 0; i < jackpotView.Length; i++)
            {
                share[i] = ObjectUtil.Find(jackpotView[i], "CollectBT", true);
                ok[i] = ObjectUtil.Find(jackpotView[i], "OKBT", true);
                close[i] = ObjectUtil.Find(jackpotView[i], "CloseBT", true);
                skip[i] = ObjectUtil.Find(jackpotView[i], "SkipBT", true);

                // Each counter formats its value with thousands separators.
                JackpotWinText[i] = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);
                JackpotWinText[i].AddUIText(
                    ObjectUtil.Find(jackpotView[i], "JackpotText", true).GetComponent<ImageFont>());
                // Each counter names EffectWinOnComplete on this object as its receiver, so
                // finishing any count lands there.
                JackpotWinText[i].SetReceiver(gameObject, "EffectWinOnComplete", null);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // fAge restarts at 0 in init, jackpotInit and Hide, so the lifetime counts from the
            // latest of these.
            fAge += Time.deltaTime;
            if (fAge > fLife)
            {
                Hide();
            }
        }

        /// <summary>
        /// First stage of the type 2 popup. It shows the jackpot root with looping coins but
        /// without jackpotEffect or any view, starts the jackpot music and picks the view. It then
        /// calls init two seconds later to open the full panel.
        /// </summary>
        private void jackpotInit(int type, float time = 0)
        {
            fAge = 0;
            fLife = 60;
            jackpotType = type;
            jackpotTime = time;
            isJackpot = true;
            gameObject.SetActive(true);
            jackpot.SetActive(true);
            coinEffect.SetActive(true);
            jackpotEffect.SetActive(false);
            Mainmodule.loop = true;
            SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0f, true);
            bucksIndex = -1;

            // Example: bucks 7 gives view 2. Only bucks 5 to 9 fall inside the five-entry arrays.
            bucksIndex = (SingletonMonoBehaviour<CSlot>.Instance as FPSlot).bucks - 5;

            JackpotPopupDelay = DOVirtual.DelayedCall(2.0f, () =>
            {
                instance.init(type, time);
            });
        }

        /// <summary>
        /// Starts the chosen view's counter toward the slot's current GameWin over time seconds. It
        /// needs the bucksIndex set by jackpotInit.
        /// </summary>
        public void _setText(float time)
        {
            ulong gameWin = (SingletonMonoBehaviour<CSlot>.Instance as FPSlot).GameWin;
            JackpotWinText[bucksIndex].ChangeTo(gameWin, time);
        }

        public static void
            Show(int type, float time = 0)
        {
            // For type 9 the scatter alert and scatter pay line play first, and the intro opens
            // two seconds later.
            if (type == 9)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

                DOVirtual.DelayedCall(2.0f, () =>
                {
                    instance.init(type);
                });
            }
            else if (type == 2)
            {
                // jackpotInit must come first, since _setText reads the bucksIndex it sets.
                instance.jackpotInit(type, time);
                instance._setText(time);
            }
            else
            {
                instance.init(type);
            }
        }

        /// <summary>
        /// Activates the panel for the given type, hides the others and sets that type's lifetime.
        /// </summary>
        public void init(int type, float time = 0)
        {
            fAge = 0;
            Type = type;
            gameObject.SetActive(true);
            SpinData spin = CGameManager.Instance.CurrentSpinData;
            if (Type == 9)
            {
                fLife = 3.5f;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);
                respin.SetActive(false);
                jackpotEffect.SetActive(false);
                coinEffect.SetActive(false);
            }
            else if (Type == 10)
            {
                SoundPlayer.Instance.SoundPlayByName("MoreGame", 0f, false);
                fLife = 3;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                jackpot.SetActive(false);
                respin.SetActive(false);
                coinEffect.SetActive(false);
                jackpotEffect.SetActive(false);
            }
            else if (Type == 2)
            {
                SoundPlayer.Instance.SoundPlayByName("Jackpot_Popup", 0f, false);
                fLife = 60;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(true);
                respin.SetActive(false);

                jackpotEffect.SetActive(true);
                // Every view and its buttons are hidden first, so only the chosen view shows, with
                // just its skip button. jackpotEffect turning on here is what _skip checks to tell
                // whether this stage has run.
                for (int i = 0; i < jackpotView.Length; i++)
                {
                    jackpotView[i].SetActive(false);
                    share[i].SetActive(false);
                    ok[i].SetActive(false);
                    close[i].SetActive(false);
                    skip[i].SetActive(false);
                }

                skip[bucksIndex].SetActive(true);
                jackpotView[bucksIndex].SetActive(true);
            }
            else if (Type == 3)
            {
                fLife = 1.4f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);
                respin.SetActive(true);
                coinEffect.SetActive(false);
                jackpotEffect.SetActive(false);

                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                SoundPlayer.Instance.SoundPlayByName("Respin_Popup", 0f, false);
                // Respin music only starts when it is not already playing, so back-to-back respins
                // do not restart it.
                if (!SoundPlayer.Instance.IsSoundPlaying("Respin_BGM"))
                    SoundPlayer.Instance.SoundPlayByName("Respin_BGM", 0f, true);
            }
            else
            {
                // Any other type closes the free game. It hides the bottom UI, deletes the saved
                // FreespinIndex key, and shows the total-win panel when FreeSpinTotalWins is above
                // 0, or the fail panel otherwise.
                fLife = 3.5f;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                intro.SetActive(false);

                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                    respin.SetActive(false);
                    string preFormat = "#,##0";
                    // Grouped digits, e.g. 1234567 shows as 1,234,567.
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(preFormat);
                }
                else
                {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    more.SetActive(false);
                    jackpot.SetActive(false);
                    respin.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides every panel, clears the jackpot state and resets the lifetime to 60, then finishes
        /// according to Type. bucksIndex is reset here, so EffectWinOnComplete and _skip must not
        /// run after this for the same jackpot.
        /// </summary>
        public void Hide()
        {
            SpinData spin = CGameManager.Instance.CurrentSpinData;

            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            respin.SetActive(false);

            jackpotEffect.SetActive(false);
            coinEffect.SetActive(false);

            bucksIndex = -1;

            fAge = 0;
            fLife = 60;
            isJackpot = false;

            if (Type == 9)
            {
                jackpot.SetActive(false);
                gameObject.SetActive(false);

                // The bottom info shows the first of spin.freespin spins.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + spin.freespin;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else if (Type == 10)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = spin.freeindx + "/" + spin.freespin;
                gameObject.SetActive(false);
                jackpot.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }

            else if (Type == 2)
            {
                SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
                // The next music follows the spin state: free-game music when spin.isFreeSpin is
                // set and initFreeSpin is not, main music otherwise.
                if (spin.isFreeSpin && !spin.initFreeSpin)
                {
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }

                for (int i = 0; i < JackpotWinText.Length; i++)
                {
                    JackpotWinText[i].HideText();
                }

                gameObject.SetActive(false);
                jackpot.SetActive(false);

                // Type 2 reports back through onEndEffect, while every other type uses
                // OnEffectHide.
                SingletonMonoBehaviour<CGame>.Instance.onEndEffect(Type);
            }
            else
            {
                if (Type == 5)
                {
                    // Type 5 also hides the free-spin frame and the first nine freeReelBG entries.
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                    for (int j = 0; j < 9; j++)
                    {
                        (SingletonMonoBehaviour<CSlot>.Instance as FPSlot).freeReelBG[j].SetActive(false);
                    }
                }
                gameObject.SetActive(false);
                jackpot.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
        }

        /// <summary>
        /// Hides the share and OK buttons on every view, then posts a bigwin request with a fresh
        /// GUID nonce and the current GameWin as text. The popup closes right away, without waiting
        /// for the reply.
        /// </summary>
        public void Collect()
        {
            for (int i = 0; i < jackpotView.Length; i++)
            {
                share[i].SetActive(false);
                ok[i].SetActive(false);
            }

            int kind = CGameManager.Instance.GameKind;
            string nonce = System.Guid.NewGuid().ToString();
            string winData = (SingletonMonoBehaviour<CSlot>.Instance as FPSlot).GameWin.ToString();
            CWebProtocol.FiveClicker("bigwin", nonce, winData)
                .Call(okWebFeedCallback, errWebCallBack, false);

            Hide();
        }

        public void onClose()
        {
            Hide();
        }

        void okWebFeedCallback(JsonData data)
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string isValid = JsonWrapper.GetString(data, "is_valid");
            // Returns only when proto is not daily_bonus and is_valid is not ok at the same time.
            // Otherwise the reward fields are read and passed on.
            if (proto != "daily_bonus" && isValid != "ok")
            {
                return;
            }
            string rewardKey = JsonWrapper.GetString(data, "reward_key");
            long rewardVal = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");

            int bigwinType = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);
            ulong playWin = 0;
            playWin = (SingletonMonoBehaviour<CSlot>.Instance as FPSlot).GameWin;
            int kind = CGameManager.Instance.GameKind;

            // Forwards the reward key, reward pay and person count, together with GameWin, game
            // kind and Type, as a Jackpot post.
            ShareOG.SendOpenGraph("Jackpot", kind, playWin, Type, person, rewardVal, rewardKey);
        }

        void errWebCallBack(string obj)
        {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        /// <summary>
        /// Reached when a jackpot counter finishes. Guests get the OK button and other users the
        /// share button. Coin particles stop looping, and close replaces skip on the active view.
        /// </summary>
        public void EffectWinOnComplete()
        {
            if (!GameUser.Instance.IsGuest())
            {
                share[bucksIndex].SetActive(true);
            }
            else
            {
                ok[bucksIndex].SetActive(true);
            }

            Mainmodule.loop = false;
            skip[bucksIndex].SetActive(false);
            close[bucksIndex].SetActive(true);
        }

        public void onSkip()
        {
            // Asks the slot to skip its current result, then plays the click sound.
            SingletonMonoBehaviour<CSlot>.Instance.SkipResult();

            SoundPlayer.Instance.SoundPlayByName("Click", 0f, false);
        }

        public void _skip()
        {
            // Acts once per jackpot, because isJackpot is cleared here and only jackpotInit sets
            // it again.
            if (isJackpot)
            {
                isJackpot = false;
                // jackpotEffect is still off while the two-second delay is pending. In that case
                // the delay is killed without running and the full panel opens now with the same
                // type and time.
                if (!jackpotEffect.activeSelf)
                {
                    JackpotPopupDelay.Kill(false);

                    init(jackpotType, jackpotTime);
                }

                // The counter then jumps to its end value.
                JackpotWinText[bucksIndex].SkipCount();
            }
        }

        /// <summary>
        /// Static entry point that forwards to the stored instance's _skip.
        /// </summary>
        public static void Skip()
        {
            instance._skip();
        }
    }
}
