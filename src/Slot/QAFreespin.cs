/*
 * Runs the free-game popup. A static Show forwards to the single instance registered in Start, and
 * that instance picks the panels to show by type. Type 7 shows the intro with two choice buttons
 * and waits for a click. Type 8 shows the extra-spins panel. Types 3 and 8 close themselves after
 * a timeout in Update. Any other type shows either the total-win panel or the fail panel. Hide
 * reports the type to CGame, stores the chosen button in CSlot and rebuilds the reel strips.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


namespace SytaTo.Slot
{
    public class QAFreespin : MonoBehaviour
    {
        private static QAFreespin instance;

        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;

        /// <summary>
        /// Popup type of the current showing, which is -1 until init runs; Hide passes it to
        /// OnEffectHide.
        /// </summary>
        private int Type = -1;
        /// <summary>
        /// The chosen button, 1 or 2, or -1 when no choice was made; Hide copies it to
        /// CSlot.ChoiceNum.
        /// </summary>
        private int choice = -1;

        /// <summary>
        /// Seconds before types 3 and 8 hide themselves; init sets it to 5, or to 3 for type 8.
        /// </summary>
        private float fLife = 5.0f;
        private float fAge;

        private ImageFont ScoreText;

        private GameObject BtnActive01;
        private GameObject BtnActive02;
        private Button BT01;
        private Button BT02;

        private void Start()
        {
            instance = this;

            GameObject sc = ObjectUtil.Find(gameObject, "ScoreNum", true);
            ScoreText = sc.GetComponent<ImageFont>();

            BtnActive01 = ObjectUtil.Find(gameObject, "BT01", true);
            BtnActive02 = ObjectUtil.Find(gameObject, "BT02", true);

            BT01 = BtnActive01.GetComponent<Button>();
            BT02 = BtnActive02.GetComponent<Button>();

            BtnActive01.SetActive(false);
            BtnActive02.SetActive(false);
            // The popup starts hidden and init reactivates it. Update only runs while the object
            // is active, so the timeout clock pauses while it is hidden.
            gameObject.SetActive(false);
            intro.SetActive(false);
            more.SetActive(false);
            totalwin.SetActive(false);
        }

        private void Update()
        {
            // Only types 3 and 8 time out; type 7 closes through ClickFreeGame.
            if (Type == 3 || Type == 8)
            {
                fAge += Time.deltaTime;
                if (fAge > fLife)
                {
                    Hide();
                }
            }
        }

        public void _show(int type)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            // Type 7 first plays the scatter alert and pay line, then opens the popup half a
            // second later, ignoring time scale.
            if (type == 7)
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");

                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(0.5f, () => {
                    init(type);
                }, true);

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            }
            else if (type == 10)
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                init(7);
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                init(type);
            }
        }

        public void init(int type)
        {
            // Resets the state of each showing so a reused popup starts with no choice and a fresh
            // timeout.
            fAge = 0;
            Type = type;
            gameObject.SetActive(true);
            choice = -1;

            fLife = 5f;

            // The buttons are hidden for every type and turned back on only for type 7.
            BtnActive01.SetActive(false);
            BtnActive02.SetActive(false);

            if (Type == 7)
            {
                BtnActive01.SetActive(true);
                BtnActive02.SetActive(true);

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0.0f, false);
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Select_BGM", 0f, true);

                BT01.interactable = true;
                BT02.interactable = true;


                // Listeners are attached only after two seconds, so clicks during the intro do
                // nothing.
                DOVirtual.DelayedCall(2f, DelayAddListener, true);

                intro.SetActive(true);
                totalwin.SetActive(false);
                more.SetActive(false);
                fail.SetActive(false);
            }
            else if (Type == 8)
            {
                fLife = 3f;
                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0.0f, false);

                // One second later the bottom info text shows the free-spin index over the total,
                // for example 3/10.
                DOVirtual.DelayedCall(1f, DelayFreeSpinCount, true);

                intro.SetActive(false);
                totalwin.SetActive(false);
                more.SetActive(true);
                fail.SetActive(false);
            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                intro.SetActive(false);
                more.SetActive(false);


                // A positive total shows the total-win panel with a grouped amount, for example
                // 1234567 as 1,234,567 under a culture that groups with commas. Zero or less shows
                // the fail panel.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0.0f, false);
                    totalwin.SetActive(true);
                    fail.SetActive(false);

                    string comma = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(comma);

                }
                else
                {
                    fail.SetActive(true);
                    totalwin.SetActive(false);
                }
            }
        }

        private void DelayAddListener()
        {
            // Each call adds new listeners, and ClickFreeGame removes them all, which stops a
            // second click from registering.
            BT01.onClick.AddListener(() => { ClickFreeGame(1); });
            BT02.onClick.AddListener(() => { ClickFreeGame(2); });
        }

        private void DelayFreeSpinCount()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
        }

        public void ClickFreeGame(int val)
        {
            SoundPlayer.Instance.SoundPlayByName("FreeGame_Select", 0f, false);

            // Hide runs 1.5 seconds after the click and reads choice at that point.
            choice = val;
            Invoke("Hide", 1.5f);


            BT01.onClick.RemoveAllListeners();
            BT02.onClick.RemoveAllListeners();

            // The button that was not picked is made non-interactable.
            if (val == 1)
            {
                BT02.interactable = false;
                BtnActive01.SetActive(true);
            }
            else if (val == 2)
            {
                BT01.interactable = false;
                BtnActive02.SetActive(true);
            }

            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1.35f, true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);

            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

            if (Type == 7)
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_Select_BGM");

                SpinData sd = CGameManager.Instance.CurrentSpinData;

                // After the choice, the count text starts at the first spin, for example 1/10.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1" + "/" + sd.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();

            }
            else if (Type == 3)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            }

            // This runs for every type; for types other than 7, choice is still -1 from init.
            SingletonMonoBehaviour<CSlot>.Instance.ChoiceNum = choice;
            SingletonMonoBehaviour<CSlot>.Instance.setReelStrip();
        }

        public static void Show(int type)
        {
            // Throws NullReferenceException if no instance has run Start yet.
            instance._show(type);
        }
    }
}
