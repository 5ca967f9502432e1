/*
 * Shows the free-spin popups: intro, extra spins, respin, and the closing total-win or no-win
 * panel. Start registers the single instance used by the static Show, caches the count and score
 * children and hides everything, so Show only works after Start has run. init picks one panel and
 * a display time from the type code. Update counts time while the object is active and calls Hide
 * once that time passes. Hide closes all panels, reports the type to CGame.OnEffectHide, and then
 * starts free spins for type 7 or restores the main game frame and music for type 3.
 */
using SytaTo.Slot;
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class LFFreespin : MonoBehaviour
    {
        private static LFFreespin instance;

        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject respin;

        /// <summary>
        /// Seconds since the current popup opened; init resets it and Update adds frame time.
        /// </summary>
        private float fAge;
        /// <summary>
        /// Display time in seconds; every init branch overwrites it before the popup shows.
        /// </summary>
        private float fLife = 4.0f;
        /// <summary>
        /// Type code of the current popup, read by Hide to pick its follow-up.
        /// </summary>
        private int Type = -1;

        private ImageFont ScoreText;

        /// <summary>
        /// Children named "08", "15" and "20" under intro and more; init activates exactly one of
        /// them per popup.
        /// </summary>
        GameObject[] FreeSpinCount;
        GameObject[] MoreSpinCount;

        private void Start()
        {
            instance = this;

            ScoreText = ObjectUtil.Find(this.totalwin, "ScoreNum").GetComponent<ImageFont>();

            FreeSpinCount = new GameObject[3];
            MoreSpinCount = new GameObject[3];

            FreeSpinCount[0] = ObjectUtil.Find(this.intro, "08");
            FreeSpinCount[1] = ObjectUtil.Find(this.intro, "15");
            FreeSpinCount[2] = ObjectUtil.Find(this.intro, "20");

            MoreSpinCount[0] = ObjectUtil.Find(this.more, "08");
            MoreSpinCount[1] = ObjectUtil.Find(this.more, "15");
            MoreSpinCount[2] = ObjectUtil.Find(this.more, "20");

            gameObject.SetActive(false);

            intro.SetActive(false);
            totalwin.SetActive(false);

            more.SetActive(false);
            respin.SetActive(false);

            fail.SetActive(false);
        }

        /// <summary>
        /// Runs only while the object is active, so the timer advances only while a popup is up.
        /// Hide deactivates the object and so stops further calls.
        /// </summary>
        private void Update()
        {
            fAge += Time.deltaTime;
            if (fAge > this.fLife)
            {
                Hide();
            }
        }

        /// <summary>
        /// Requires CurrentSpinData for types 7 and 8. Codes other than 7, 8 and 9 all fall through
        /// to the total-win branch.
        /// </summary>
        public void init(int type)
        {
            fAge = 0.0f;

            Type = type;

            gameObject.SetActive(true);

            SpinData data = CGameManager.Instance.CurrentSpinData;

            if (Type == 7)  //프리3
            {

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0f, false);

                SoundPlayer.Instance.SoundStopByName("ScatterAlert");

                fLife = 3.5f;

                FreeSpinCount[0].SetActive(false);
                FreeSpinCount[1].SetActive(false);
                FreeSpinCount[2].SetActive(false);

                // Spin count 8 picks the "08" child, 15 picks "15", and any other value picks
                // "20".
                if (data.freespin == 8)
                {
                    FreeSpinCount[0].SetActive(true);
                }
                else if (data.freespin == 15)
                {
                    FreeSpinCount[1].SetActive(true);
                }
                else
                {
                    FreeSpinCount[2].SetActive(true);
                }

                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                respin.SetActive(false);
            }
            else if (Type == 9)     // respin
            {
                fLife = 1.5f;
                SoundPlayer.Instance.SoundPlayByName("ReSpinPopup", 0f, false);

                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                respin.SetActive(true);
            }
            else if (Type == 8)
            {
                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0f, false);

                fLife = 2.0f;

                MoreSpinCount[0].SetActive(false);
                MoreSpinCount[1].SetActive(false);
                MoreSpinCount[2].SetActive(false);

                // Same mapping as the intro, keyed on rependingcnt.
                if (data.rependingcnt == 8)
                {
                    MoreSpinCount[0].SetActive(true);
                }
                else if (data.rependingcnt == 15)
                {
                    MoreSpinCount[1].SetActive(true);
                }
                else
                {
                    MoreSpinCount[2].SetActive(true);
                }

                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                respin.SetActive(false);
            }
            else  //Total 보여주기
            {
                fLife = 3.5f;        //원래 팝업 수치임.

                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);

                // Clears the saved free-spin index once the run's total is shown.
                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                intro.SetActive(false);
                more.SetActive(false);
                respin.SetActive(false);

                // A zero total shows the fail panel instead. Otherwise the total is formatted with
                // group separators, so 1234567 shows as 1,234,567.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    totalwin.SetActive(true);
                    fail.SetActive(false);

                    string format = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(format);
                }
                else
                {
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Type 7 first plays the scatter alert and scatter payline, then opens the intro after a 2
        /// s DOTween delay; init stops the ScatterAlert sound at that point. Other types open at
        /// once.
        /// </summary>
        public void _show(int type)
        {
            if (type == 7) //ScatterAlert 표시
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

                DOVirtual.DelayedCall(2.0f, delegate
                {
                    this.init(type);
                });
            }
            else
            {
                this.init(type);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            respin.SetActive(false);

            // CGame is told about the hide before the type-specific follow-up below runs.
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

            if (Type == 7)
            {
                SpinData data = CGameManager.Instance.CurrentSpinData;
                // The counter restarts at the first spin, e.g. freespin 15 shows "1/15".
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();

            }
            else if (Type == 3) //Free Spin Total Wins
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);

                SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
            }
        }

        public static void Show(int type)
        {
            instance._show(type);
        }
    }
}
