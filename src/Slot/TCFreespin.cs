/*
 * Drives a single popup with three modes chosen by an integer type: 2 shows a wheel intro, 8 shows
 * a jackpot panel with a counting win figure, and any other value shows the free-spin total win.
 * Callers use the static Show, SetText and Skip, which forward to the instance stored in Start, so
 * Start must run before any of them. _show records the type and may delay init through a DOTween
 * call. init turns the panels on and sets a lifetime that Update counts down before Hide runs.
 * Hide then passes control on by type, either to the wheel or to the game's OnEffectHide.
 */
using Facebook.Unity;
using LitJson;
using DG.Tweening;
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace SytaTo.Slot
{
    public class TCFreespin : MonoBehaviour
    {
        public GameObject intro;
        public GameObject totalwin;
        public GameObject jackpot;
        public GameObject[] jackpokType;
        /// <summary>
        /// Static, so all instances share it. Start rebuilds it each time it runs, and SetText,
        /// Hide and _skip all drive it.
        /// </summary>
        public static BEImgNumber2 jackpotWinText;
        public ImageFont jackpotCountText = null;
        public GameObject skip;
        public GameObject share;
        public GameObject close;
        public GameObject ok;

        /// <summary>
        /// Set in Start. The static Show, SetText and Skip dereference it, so calling them before
        /// Start throws a NullReferenceException.
        /// </summary>
        private static TCFreespin instance;
        /// <summary>
        /// fAge counts the seconds the popup has been visible and fLife is its limit. init picks
        /// fLife per type (3.5, 60 or 3), and Hide resets both.
        /// </summary>
        private float fAge;
        private float fLife = 4f;
        private ImageFont ScoreText;

        /// <summary>
        /// The pending delayed init for type 8, kept so _skip can kill it and show the jackpot at
        /// once.
        /// </summary>
        private Tween JackpotPopupDelay;

        private bool isJackpot;
        /// <summary>
        /// The type passed to the last _show, and -1 until then; init and Hide branch on it.
        /// </summary>
        private int Type = -1;

        void Start()
        {
            instance = this;
            ScoreText = ObjectUtil.Find(totalwin, "CountValue").GetComponent<ImageFont>();
            // Everything starts hidden. Because the GameObject is inactive, Update does not run
            // and the lifetime timer stays idle until init activates it.
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            jackpot.SetActive(false);

            jackpotWinText = new BEImgNumber2(BEImgNumber2.IncType.VALUE, "#,##0", 0, 10000000000000, 0);

            jackpotWinText.AddUIText(jackpotCountText);
            // Names TCEffectWinOnComplete, which reveals the ok or share button plus close.
            jackpotWinText.SetReceiver(gameObject, "TCEffectWinOnComplete");
        }

        void Update()
        {
            fAge += Time.deltaTime;
            // Hide deactivates the GameObject, so Update stops and Hide runs once per timeout.
            // Example: a type 3 popup gets fLife 3 and closes about 3 seconds after init.
            if (fAge > fLife)
            {
                Hide();
            }
        }

        /// <summary>
        /// Branches on the Type field stored by _show, so _show must have run first.
        /// </summary>
        public void init(int type)
        {
            fAge = 0;
            gameObject.SetActive(true);
            fLife = 60f;
            if (Type == 2)
            {
                SoundPlayer.Instance.SoundPlayByName("WheelPopup");
                SoundPlayer.Instance.SoundStopByName("ScatterAlert");
                fLife = 3.5f;
                intro.SetActive(true);
                totalwin.SetActive(false);
            }
            else if (Type == 8)
            {
                fLife = 60f;
                SoundPlayer.Instance.SoundPlayByName("Jackpot popup");
                SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0f, true);
                intro.SetActive(false);
                totalwin.SetActive(false);
                jackpot.SetActive(true);
                skip.SetActive(true);
                share.SetActive(false);
                ok.SetActive(false);
                close.SetActive(false);
                // Only the variant matching TCSlot.jackpotType stays visible, so jackpotType must
                // be a valid index into jackpokType.
                for(int i=0; i< jackpokType.Length; i++)
                {
                    jackpokType[i].SetActive(false);
                }
                jackpokType[(CSlot.Instance as TCSlot).jackpotType].SetActive(true);
            }
            else
            {
                fLife = 3f;
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");
                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }
                intro.SetActive(false);
                // With a zero total, only the frame shows with no count panel, and it still closes
                // after 3 seconds.
                if (CSlot.Instance.FreeSpinTotalWins > 0)
                {
                    totalwin.SetActive(true);
                    ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString("#,##0");
                }
                else
                {
                    totalwin.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Type 2 waits 2s after the scatter and wheel effects start, and type 8 waits 1.5s before
        /// init. The type 8 delay is stored so _skip can cut it short.
        /// </summary>
        public void _show(int type)
        {
            Type = type;
            isJackpot = false;
            if (type == 2)
            {
                CSlot.Instance.ScatterAlertSound();
                CSlot.Instance.ShowScatterPayLine();
                TCWheel.onWheelEffect();

                DOVirtual.DelayedCall(2.0f, () =>
                {
                    init(type);
                });
            }
            else if (type == 8)
            {
                isJackpot = true;
                JackpotPopupDelay = DOVirtual.DelayedCall(1.5f, () =>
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
        /// Resets the timer and hides every panel, then routes on Type. Type 2 opens the wheel.
        /// Type 8 clears the jackpot animation and reports 8 to OnEffectHide, whose handler shows
        /// this popup again as type 3. Other types report straight to OnEffectHide.
        /// </summary>
        public void Hide()
        {
            isJackpot = false;
            fAge = 0;
            fLife = 60f;

            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            jackpot.SetActive(false);
            jackpotWinText.HideText();
            CSlot.Instance.stopSymbolAni();
            if (Type == 2)
            {
                TCWheel.Show();
            }
            else if (Type == 8)
            {
                (CGame.Instance as TCGames).jackpotAni[(CSlot.Instance as TCSlot).jackpotType].SetActive(false);
                SoundPlayer.Instance.SoundStopByName("Jackpot BGM");
                CGame.Instance.OnEffectHide(Type);
                CBottomUI.Instance.AnimationHide();
            }
            else
            {
                CBottomUI.Instance.AnimationHide();
                CGame.Instance.OnEffectHide(Type);
            }
        }

        public void TCEffectWinOnComplete()
        {
            // Guests get the ok button and other users the share button; close appears either way.
            if(GameUser.Instance.IsGuest())
            {
                ok.SetActive(true);
            }
            else
            {
                share.SetActive(true);
            }
            close.SetActive(true);
        }

        public void _setText(float time, UInt64 pay = 0)
        {
            jackpotWinText.ChangeTo(pay, time);
        }

        public static void SetText(float time = 0, UInt64 pay = 0)
        {
            instance._setText(time, pay);
        }

        /// <summary>
        /// If the jackpot delay has not fired, the panel is still inactive, so the delay is killed
        /// and init runs now before the count is skipped. Once the panel is shown, only the count
        /// is skipped. Non-jackpot types ignore skip.
        /// </summary>
        public void _skip()
        {
            if(isJackpot && jackpot.activeSelf == false)
            {
                JackpotPopupDelay.Kill();
                init(Type);
                jackpotWinText.SkipCount();
            }
            else if (isJackpot && jackpot.activeSelf)
            {
                jackpotWinText.SkipCount();
            }
        }

        public static void Skip()
        {
            instance._skip();
        }

        public static void Show(int type)
        {
            instance._show(type);
        }

        public void onSkip()
        {
            CSlot.Instance.SkipResult();
        }

        public void onClose()
        {
            Hide();
        }

        /// <summary>
        /// Reports the win with a fresh GUID as id and the current GameWin as amount, then hides at
        /// once without waiting for the reply.
        /// </summary>
        public void Collect()
        {
            var id = System.Guid.NewGuid().ToString();
            var amount = (CSlot.Instance as TCSlot).GameWin.ToString();

            CWebProtocol.FiveClicker("bigwin", id, amount)
                .Call(okWebFeedCallback, errWebCallBack, false);

            Hide();
        }

        void okWebFeedCallback(JsonData data)
        {
            string proto = JsonWrapper.GetString(data, "proto");
            string is_valid = JsonWrapper.GetString(data, "is_valid");

            // Returns only when proto is not daily_bonus and is_valid is not ok; either one
            // matching lets the share go on.
            if (proto != "daily_bonus" && is_valid != "ok")
                return;

            string reward_key = JsonWrapper.GetString(data, "reward_key");
            long reward_pay = JsonWrapper.GetLong(data, "reward_pay");
            int person = JsonWrapper.GetInt(data, "person");

            UInt64 win = 0;
            win = (CSlot.Instance as TCSlot).GameWin;

            int gameKind = CGameManager.Instance.GameKind;

            // Type here is whatever _show last stored when the reply arrives.
            ShareOG.SendOpenGraph("Jackpot", gameKind, win, Type, person, reward_pay, reward_key);
        }

        void errWebCallBack(string obj)
        {
            CProtocolManager.Instance.CheckProtocolStatus(obj);
        }
    }
}
