/*
 * Runs the free-game popup: the pick screen with three buttons, the "more spins" notice, and the
 * final total-win or fail screen. Show, a static method, reaches the one live instance that Start
 * registers, and passes an integer type to init, which turns on the panel for that type. Type 8
 * waits for a button press, while types 9 and 4 close themselves in Update after fLife seconds.
 * Hide writes the pick or the spin counter back to the slot and bottom UI, then reports the closed
 * type to CGame.OnEffectHide.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class FWFreespin : MonoBehaviour
    {
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject totalwin1X;

        /// <summary>
        /// Seconds since init, counted only for the self-closing types.
        /// </summary>
        float fAge;

        /// <summary>
        /// Seconds a self-closing popup stays up; init sets it per type.
        /// </summary>
        float fLife = 5;

        /// <summary>
        /// Button number from the last pick (1..3); Hide passes it to CSlot.ChoiceNum.
        /// </summary>
        int choice = -1;

        /// <summary>
        /// Set in Start, so Show works only after this object's Start has run.
        /// </summary>
        private static FWFreespin instance;

        /// <summary>
        /// Popup type from the last init; Update and Hide branch on it.
        /// </summary>
        int Type = -1;


        Button BT01;
        Button BT02;
        Button BT03;

        ImageFont ScoreText;
        ImageFont ScoreText1;

        GameObject particleBG;
        GameObject particleBtn1;
        GameObject particleBtn2;
        GameObject particleBtn3;

        /// <summary>
        /// Looks up the child objects and buttons once, then hides the popup and all its panels
        /// until Show is called.
        /// </summary>
        void Start()
        {
            instance = this;

            ScoreText = ObjectUtil.Find(totalwin, "ImageFont", true).GetComponent<ImageFont>();
            ScoreText1 = ObjectUtil.Find(totalwin1X, "ImageFont", true).GetComponent<ImageFont>();


            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            fail.SetActive(false);
            this.totalwin1X.SetActive(false);

            this.particleBG = ObjectUtil.Find(gameObject, "Particle System", true);

            GameObject buttonOne = ObjectUtil.Find(intro, "Free24", true);
            GameObject buttonTwo = ObjectUtil.Find(intro, "Free12", true);
            GameObject buttonThree = ObjectUtil.Find(intro, "Free5", true);

            this.BT01 = ObjectUtil.Find(intro, "Free24", true).GetComponent<Button>();
            this.BT02 = ObjectUtil.Find(intro, "Free12", true).GetComponent<Button>();
            this.BT03 = ObjectUtil.Find(intro, "Free5", true).GetComponent<Button>();

            this.particleBtn1 = ObjectUtil.Find(buttonOne, "Particle", true);
            this.particleBtn2 = ObjectUtil.Find(buttonTwo, "Particle", true);
            this.particleBtn3 = ObjectUtil.Find(buttonThree, "Particle", true);
        }

        /// <summary>
        /// Only types 9 and 4 close on a timer; type 8 closes through ClickFreeGame.
        /// </summary>
        void Update()
        {
            if (Type == 9 || Type == 4)
            {
                fAge += Time.deltaTime;

                if (fAge > fLife)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Type 8 first plays the scatter alert and pay line, and opens the pick screen 2 seconds
        /// later. Type 11 opens the same pick screen at once, without the scatter cue.
        /// </summary>
        public static void Show(int type)
        {

            if (type == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

                DOVirtual.DelayedCall(2f, () =>
                {
                    instance.init(type);
                });
                
            }
            else if (type == 11)
            {
                instance.init(8);
            }
            else
            {
                instance.init(type);
            }
        }

        /// <summary>
        /// Resets the timer and all particles, then shows only the panel for the given type.
        /// </summary>
        public void init(int type)
        {
            fAge = 0;
            this.Type = type;

            gameObject.SetActive(true);

            this.particleBtn1.SetActive(false);
            this.particleBtn2.SetActive(false);
            this.particleBtn3.SetActive(false);
            this.particleBG.SetActive(false);

            if (this.Type == 8)
            {
                fLife = 5;

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup");
                SoundPlayer.Instance.SoundStopByName("Main_BGM");

                this.BT01.interactable = true;
                this.BT02.interactable = true;
                this.BT03.interactable = true;

                // ClickFreeGame removes these listeners, so each opening of the pick screen adds
                // exactly one listener per button.
                this.BT01.onClick.AddListener(() =>
                {
                    ClickFreeGame(1);
                });

                this.BT02.onClick.AddListener(() =>
                {
                    ClickFreeGame(2);
                });

                this.BT03.onClick.AddListener(() =>
                {
                    ClickFreeGame(3);
                });

                SoundPlayer.Instance.SoundPlayByName("PickBGM", 0f, true);

                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
                this.totalwin1X.SetActive(false);

                // The background particles start 1.1 seconds after the pick screen opens.
                DOVirtual.DelayedCall(1.1f, this.OnpaticleBG);
            }
            else if (this.Type == 9)
            {
                // The "more spins" notice stays up for 3 seconds, and Hide then refreshes the spin
                // counter text.
                SoundPlayer.Instance.SoundPlayByName("MoreGame");

                SpinData sd = CGameManager.Instance.CurrentSpinData;

                fLife = 3;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                this.totalwin1X.SetActive(false);
                this.particleBG.SetActive(true);
            }
            else
            {
                // Any other type is the end of the free game: hide the bottom UI, clear the saved
                // free-spin index and show either the win total or the fail screen.
                fLife = 5;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                intro.SetActive(false);
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup");
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                    SpinData sd = CGameManager.Instance.CurrentSpinData;

                    string strPattern = "#,##0";

                    // The threshold is bet times lines. int.Parse throws if bet is not an integer
                    // string.
                    ulong betLightingMin = (ulong)(int.Parse(sd.bet) * sd.line);

                    // For example, bet "100" on 20 lines gives 2000: a total of 5000 shows
                    // totalwin as "5,000", and a total of 1500 shows totalwin1X instead.
                    if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > betLightingMin)
                    {
                        totalwin.SetActive(true);
                        this.totalwin1X.SetActive(false);
                        ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(strPattern);
                    }
                    else
                    {
                        this.totalwin1X.SetActive(true);
                        totalwin.SetActive(false);
                        ScoreText1.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(strPattern);
                    }

                    fail.SetActive(false);
                    more.SetActive(false);
                    this.particleBG.SetActive(true);
                }
                else
                {
                    // With no winnings, the fail screen shows for only 2 seconds.
                    fLife = 2;
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    more.SetActive(false);
                    this.particleBG.SetActive(false);
                }
            }
        }

        public void OnpaticleBG()
        {
            this.particleBG.SetActive(true);
        }

        /// <summary>
        /// Locks the pick to one button, sets the free-spin count for it, starts the free-game
        /// music and closes the popup 1.5 seconds later.
        /// </summary>
        public void ClickFreeGame(int val)
        {
            // Removing the listeners first ignores any further clicks during the 1.5-second delay.
            this.BT01.onClick.RemoveAllListeners();
            this.BT02.onClick.RemoveAllListeners();
            this.BT03.onClick.RemoveAllListeners();

            SoundPlayer.Instance.SoundStopByName("PickBGM");
            SoundPlayer.Instance.SoundPlayByName("PickSelect");

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            this.choice = val;

            // Button 1 gives 15 spins, button 2 gives 8, and any other value gives 5. The counter
            // text starts at "1/n" to match.
            if (val == 1)
            {
                this.particleBtn1.SetActive(true);
                this.BT02.interactable = false;
                this.BT03.interactable = false;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/15";
                sd.freespin = 15;
            }
            else if (val == 2)
            {
                this.particleBtn2.SetActive(true);
                this.BT01.interactable = false;
                this.BT03.interactable = false;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/8";
                sd.freespin = 8;
            }
            else
            {
                this.particleBtn3.SetActive(true);
                this.BT01.interactable = false;
                this.BT02.interactable = false;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/5";
                sd.freespin = 5;
            }

            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            // Invoke calls Hide by its string name, so renaming Hide breaks this delayed close.
            Invoke("Hide", 1.5f);
        }

        /// <summary>
        /// Hides every panel and particle, finishes the work for the current type, deactivates the
        /// popup and tells CGame which effect ended.
        /// </summary>
        public void Hide()
        {
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);

            this.particleBG.SetActive(false);

            if (this.Type == 8)
            {
                // Passes the chosen button number to the slot.
                SingletonMonoBehaviour<CSlot>.Instance.ChoiceNum = this.choice;

                this.particleBtn1.SetActive(false);
                this.particleBtn2.SetActive(false);
                this.particleBtn3.SetActive(false);

                gameObject.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            }
            else if (this.Type == 9)
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                // Shows the updated counter, e.g. freeindx 3 and freespin 15 give "3/15".
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                gameObject.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);

            }
            else
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;

                // Only type 4 removes the free-spin frame and brings back the main music.
                if (this.Type == 4)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }

                gameObject.SetActive(false);

                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(this.Type);
            }
        }
    }
}
