/*
 * Shows the popup that opens or closes a run of free spins, then hides it after a fixed time. The
 * static Show uses the instance stored in Start. Starting a run first plays the scatter alert and
 * waits two seconds before calling init. init picks the panel and sound for the run's start or
 * end. After fLife seconds, Update calls Hide, which reports the effect to CGame and then either
 * starts the free spins or removes the free-spin frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class GD2Freespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start and used by the static Show, so Show works only after Start has run.
        /// </summary>
        static GD2Freespin instance;

        public GameObject intro;
        public GameObject more;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject freereelbg;

        /// <summary>
        /// The effect code passed to init; Hide uses it to choose its follow-up. It stays -1 until
        /// the first init.
        /// </summary>
        private int Type = -1;

        /// <summary>
        /// Seconds the popup stays up before Update hides it.
        /// </summary>
        private float fLife = 5f;
        private float fAge;

        private ImageFont ScoreText;

        void Start()
        {
            instance = this;

            ScoreText = ObjectUtil.Find(totalwin, "SpinValue").GetComponent<ImageFont>();

            // The popup stays hidden until init turns it on. Update does not run while it is
            // inactive, so fAge only counts while the popup is shown.
            this.gameObject.SetActive(false);

            intro.SetActive(false);
            more.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            freereelbg.SetActive(false);
        }

        void Update()
        {
            this.fAge += Time.deltaTime;
            // Update calls Hide on each frame until Hide turns the object off, which normally
            // happens on the first call.
            if (this.fAge > this.fLife)
            {
                Hide();
            }
        }

        public void init(int type)
        {
            // Resetting the age restarts the timer, so every popup gets the full fLife seconds.
            this.fAge = 0;
            this.Type = type;

            this.gameObject.SetActive(true);

            CBottomUI.Instance.AnimationHide();

            if (this.Type == CGame.EFFECT_START_FREESPIN)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup");
                intro.SetActive(true);
                more.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);

                freereelbg.SetActive(true);
            }
            else
            {
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                if (PlayerPrefs.HasKey("FreespinIndex"))
                    PlayerPrefs.DeleteKey("FreespinIndex");
                
                intro.SetActive(false);
                if (CSlot.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");
                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    more.SetActive(false);

                    // With a comma group separator, 1234567 is shown as "1,234,567". A fractional
                    // part is rounded away.
                    string strFormat = "#,##0";
                    this.ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(strFormat);
                }
                else
                {
                    more.SetActive(false);
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                }

                freereelbg.SetActive(false);
                
            }

        }

        public void _show(int type) {
            if (type == CGame.EFFECT_START_FREESPIN)
            {
                // The scatter alert and pay line play first, and the popup opens two seconds
                // later. Other types open at once.
                CSlot.Instance.ScatterAlertSound();
                CSlot.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2.0f, () =>
                {
                    init(type);
                });
            }
            else
            {
                init(type);
            }
    }

        public void Hide()
        {
            this.gameObject.SetActive(false);

            intro.SetActive(false);
            more.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            // CGame is told about the hide before the follow-up starts. For a start, the counter
            // shows "1/N", where N is the number of free spins in the spin data.
            CGame.Instance.OnEffectHide(this.Type);
            if (this.Type == CGame.EFFECT_START_FREESPIN)
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                CBottomUI.Instance.InfoText.text = 1 + "/" + sd.freespin;
				CSlot.Instance.StartFreeSpin();
            }
            else if (this.Type == CGame.EFFECT_MISS)
            {
                CSlot.Instance.FreeSpinFrame.SetActive(false);
            }
        }

        public static void Show(int type)
        {
            instance._show(type);
        }
    }
}
