/*
 * Drives the free-spin and jackpot popup panel. A static Show(type) reaches the single instance,
 * and _show adds sounds, scatter or jackpot animations and a delay before init turns on the child
 * panel for that type code. While the object is active, Update ages it and calls Hide after fLife
 * seconds, unless a button calls Hide sooner. Hide reports the type back to CGame.OnEffectHide,
 * resets the reel strip and, for type 7, starts the free spins. Start must have run before Show,
 * because it sets the instance and caches the score labels and jackpot buttons.
 */
using UnityEngine;
using SmartLocalization;
using System;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;
using CWebReq;

namespace SytaTo.Slot
{
	public class SSFreespin : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start; Show goes through it, so Show needs Start to have run first.
        /// </summary>
        private static SSFreespin instance;
		public GameObject intro;
		public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        /// <summary>
        /// mega, major and minor are replaced in setJackPotInit by the children found under the
        /// jackpot panel, so any Inspector value is overwritten.
        /// </summary>
        public GameObject jackpot;
        public GameObject mega;
        public GameObject major;
        public GameObject minor;
        /// <summary>
        /// Replaced in Start by the ImageFont on the jackpot panel's "Score" child.
        /// </summary>
        public ImageFont jackpotScore;

        //custom
        private int Type = -1;
        /// <summary>
        /// Seconds the panel has been active; init resets it and Update compares it with fLife.
        /// </summary>
        private float fAge;
        private float fLife = 5f;

        /// <summary>
        /// Score label on the total-win panel, found in Start.
        /// </summary>
        private ImageFont ScoreText;

        private Animator jackpotAni;
        private Button collectBtn;
        private Button OKBtn;
        private Button CloseBtn;
		// Use this for initialization
		void Start ()
		{
			instance = this;

            ScoreText = ObjectUtil.Find(totalwin, "Score").GetComponent<ImageFont>();
            jackpotScore = ObjectUtil.Find(jackpot, "Score").GetComponent<ImageFont>();

            // The whole object starts inactive, so Update does not run until init reactivates it.
            base.gameObject.SetActive( false );
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);
            fail.SetActive(false);

            setJackPotInit();
		}
        /// <summary>
        /// Resets the jackpot animator and hides the three tier objects. It then wires the buttons
        /// once: Close and OK both just hide the panel, while Collect also posts the win.
        /// </summary>
        private void setJackPotInit()
        {
            jackpotAni = jackpot.GetComponent<Animator>();
            if (jackpotAni.isInitialized) {
                jackpotAni.SetInteger("state", -1);
            }
            mega = ObjectUtil.Find(jackpot, "Mega");
            major = ObjectUtil.Find(jackpot, "Major");
            minor = ObjectUtil.Find(jackpot, "Minor");

            mega.SetActive(false);
            major.SetActive(false);
            minor.SetActive(false);

            collectBtn = ObjectUtil.Find(jackpot, "CollectBT").GetComponent<Button>();
            collectBtn.onClick.AddListener(Collect);

            CloseBtn = ObjectUtil.Find(jackpot, "CloseBT").GetComponent<Button>();
            CloseBtn.onClick.AddListener(Close);

            OKBtn = ObjectUtil.Find(jackpot, "OKBT").GetComponent<Button>();
            OKBtn.onClick.AddListener(Close);
        }

		// Update is called once per frame
		void Update ()
		{
            // Update only runs while the object is active, so the timer counts from the last init.
            fAge += Time.deltaTime;
            if (fAge > fLife)
                Hide();
		}

        /// <summary>
        /// Resets the auto-hide timer to 5 seconds, activates the object and switches child panels
        /// on the type: 7 shows the intro, 8 the more-spins panel, 1 the jackpot panel, and any
        /// other value the total-win or fail panel.
        /// </summary>
        public void init(int type)
        {
            fAge = 0.0f;
            fLife = 5;

            Type = type;
            gameObject.SetActive(true);

            if (Type == 7)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup");
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);
            }
            else if (Type == 8)
            {
                SoundPlayer.Instance.SoundPlayByName("More_Popup");
                // Starting the age at 2 leaves 3 seconds (5 - 2) before Update hides the
                // more-spins panel.
                fAge = 2;
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                // Shows progress as freeindx/freespin, e.g. 3/10.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                jackpot.SetActive(false);
            }
            else if(Type == 1)
            {
                // All three buttons stay hidden until ShowJackpotBtn runs one second later.
                collectBtn.gameObject.SetActive(false);
                CloseBtn.gameObject.SetActive(false);
                OKBtn.gameObject.SetActive(false);

                DOVirtual.DelayedCall(1f, delegate ()
                {
                    ShowJackpotBtn();
                });

                jackpot.SetActive(true);
                string strFormat = "#,##0";
                // JackPotPay also sets the jackpot animator state; the format groups thousands,
                // e.g. 1234567 becomes 1,234,567.
                jackpotScore.text = JackPotPay().ToString(strFormat);
            }
            else
            {
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
				SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");

                PlayerPrefs.DeleteKey ("FreespinIndex");
                intro.SetActive(false);
                more.SetActive(false);
                jackpot.SetActive(false);
                // A total of 0 or less shows the fail panel instead of a score.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    string strFormat = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(strFormat);
                }
                else
                {
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Adds the lead-in before init. Type 7 plays the scatter alert and pay line and waits 2
        /// seconds. Type 1 plays jackpot sounds and the reel win animation, stops the free-game
        /// music and waits 3 seconds. Every other type calls init at once.
        /// </summary>
        public void _show(int type)
        {
            if (type == 7)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

                DOVirtual.DelayedCall(2, delegate ()
                {
                    init(type);
                });
            }
            else if (type == 1)
            { // jackpot win
                SoundPlayer.Instance.SoundPlayByName("BounceWin");
                SoundPlayer.Instance.SoundPlayByName("BonusPopup");

                SSGame game = SingletonMonoBehaviour<CGame>.Instance as SSGame;
                game.setJackPotWinAni();

                if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM")) {
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                }

                // Both 3-second calls fire together, so the reel win animation is hidden as the
                // jackpot panel opens.
                DOVirtual.DelayedCall(3, delegate ()
                {
                    game.setJackPotWinAniHide();
                });

                DOVirtual.DelayedCall(3, delegate ()
                {
                    init(type);
                });
            }
            else
            {
                init(type);
            }
        }
        /// <summary>
        /// Called on Update's timeout and by Close, OK and Collect. Hides every panel, passes the
        /// last type to CGame.OnEffectHide and resets the reel strip. Type 7 then sets the info
        /// text to 1/N and starts free spins, type 3 swaps back to the default reel frame, and type
        /// 1 resets the jackpot animator.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive( false );
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            jackpot.SetActive(false);
			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide (Type);
			SingletonMonoBehaviour<CSlot>.Instance.setReelStrip();

            if (Type == 7)
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
            }
            else if (Type == 3)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
            }
            else if(Type == 1)
            {
                jackpotAni.SetInteger("state", -1);
            }
        }

        /// <summary>
        /// Guests get only OK; other users get Collect and Close.
        /// </summary>
        void ShowJackpotBtn()
        {
            if (GameUser.Instance.IsGuest())
            {
                collectBtn.gameObject.SetActive(false);
                CloseBtn.gameObject.SetActive(false);
                OKBtn.gameObject.SetActive(true);
            }
            else
            {
                collectBtn.gameObject.SetActive(true);
                CloseBtn.gameObject.SetActive(true);
                OKBtn.gameObject.SetActive(false);
            }
        }

        private void Close()
        {
            Hide();
        }

        private void Collect()
        {
            fLife = 100f;
            int gameKind = CGameManager.Instance.GameKind;
            // Each collect request carries a fresh GUID token, and the tail carries the jackpot
            // pay as plain digits.
            string stoken = Guid.NewGuid().ToString();
            string tail = JackPotPay().ToString();

            // The panel is hidden right away; the reply arrives later through okWebFeedCallback or
            // errWebCallBack.
            CWebProtocol.FiveClicker("bigwin", stoken, tail).Call(okWebFeedCallback, errWebCallBack);
            Hide();
        }


        /// <summary>
        /// Leaves early only when proto is not "daily_bonus" and is_valid is not "ok" at once.
        /// Otherwise it shares the jackpot with the reward fields, recomputing Prize from the spin
        /// data current when the reply arrives.
        /// </summary>
        private void okWebFeedCallback(JsonData data)
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string isvalid = JsonWrapper.GetString(data, "is_valid");
            if (proto != "daily_bonus" && isvalid != "ok")
                return;

            string reward_key = JsonWrapper.GetString(data, "reward_key");
            long reward_pay = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");

            int bigwinType = SingletonMonoBehaviour<CSlot>.Instance.BigwinType(Type);
            ulong Prize = 0; 
            Prize = JackPotPay ();
            int gameKind = CGameManager.Instance.GameKind;
            ShareOG.SendOpenGraph("Jackpot", gameKind, Prize, bigwinType, person, reward_pay, reward_key);
        }

        private void errWebCallBack(string obj)
        {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }

        /// <summary>
        /// Scans the current spin's pays for entries with line -2. The last such entry gives the
        /// result, and its bucks value becomes the jackpot animator's state. Returns 0 when none
        /// match, leaving the animator untouched.
        /// </summary>
        public ulong JackPotPay()
        {
            ulong result = 0;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    jackpotAni.SetInteger("state", sd.pays[i].bucks);
                    result = sd.pays[i].pay;
                }
            }
            return result;
        }

        /// <summary>
        /// Called by SSGame.OnEffectShow for types 7, 8, 3 and 1.
        /// </summary>
        public static void Show(int type)
        {
            instance._show(type);
        }
    }
}
