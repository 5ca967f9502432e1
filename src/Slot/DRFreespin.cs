/*
 * Drives the free-spin popup, whose behaviour depends on an integer type passed to Show. Type 8
 * opens a choice screen with four buttons labelled with spin counts, and a click stores the chosen
 * count in the current SpinData and schedules Hide. Type 9 shows the 'more' panel. Every other
 * type shows either the total-win panel or the fail panel and restores the normal title. Update
 * closes every popup except type 8 after fLife seconds, and Hide deactivates the object and
 * reports the type back through CGame.OnEffectHide so the game can continue.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class DRFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start. The static Show method goes through it, so Show must not be called before
        /// Start has run.
        /// </summary>
        public static DRFreespin instance = null;

        public GameObject intro, totalwin, fail,more;

        private ImageFont ScoreText;

        private Button BTWidl, BTHigh1, BTHigh2, BTHigh3;
        private ImageFont WildFreeCnt, High1FreeCnt, High2FreeCnt, High3FreeCnt;

        /// <summary>
        /// Type is the popup type passed to init. ScatterCnt is copied from spinData.freespin for
        /// type 8, and it selects the row of spin counts used by both the button labels and
        /// ClickFreeGame.
        /// </summary>
        private int Type = -1, ScatterCnt = 0;
        /// <summary>
        /// Seconds a popup other than type 8 stays open before Update calls Hide. init sets it per
        /// type: 5, 3 for type 9, or 2 on the fail panel.
        /// </summary>
        private float fLife = 5f;
        private float fAge = 0f;
        /// <summary>
        /// Button value from ClickFreeGame, handed to CSlot.ChoiceNum in Hide. init does not reset
        /// it, so it keeps the last pick.
        /// </summary>
        private int choice = -1;

        private GameObject particleBG;

        private void Start()
        {
            instance = this;
            ScoreText = ObjectUtil.Find(totalwin, "Cnt").GetComponent<ImageFont>();

            // The object starts hidden. init activates it, and Update only runs while it is
            // active.
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
            fail.SetActive(false);

            particleBG = ObjectUtil.Find(gameObject, "Particle System");

            GameObject widl = ObjectUtil.Find(intro, "Wild");
            GameObject high1 = ObjectUtil.Find(intro, "High1");
            GameObject high2 = ObjectUtil.Find(intro, "High2");
            GameObject high3 = ObjectUtil.Find(intro, "High3");

            BTWidl = widl.GetComponent<Button>();
            BTHigh1 = high1.GetComponent<Button>();
            BTHigh2 = high2.GetComponent<Button>();
            BTHigh3 = high3.GetComponent<Button>();

            WildFreeCnt = ObjectUtil.Find(widl, "Font").GetComponent<ImageFont>();
            High1FreeCnt = ObjectUtil.Find(high1, "Font").GetComponent<ImageFont>();
            High2FreeCnt = ObjectUtil.Find(high2, "Font").GetComponent<ImageFont>();
            High3FreeCnt = ObjectUtil.Find(high3, "Font").GetComponent<ImageFont>();
        }

        /// <summary>
        /// Every type other than 8 closes on its own once fLife seconds pass. Type 8 waits for a
        /// button click.
        /// </summary>
        private void Update()
        {
            if (Type != 8)
            {
                // Hide deactivates the object in every branch. Once fAge passes fLife, Hide
                // therefore runs once, and Update stops until the next init.
                fAge += UnityEngine.Time.deltaTime;
                if (fAge > fLife)
                {
                    Hide();
                }
            }
        }

        public static void Show(int type)
        {
            // Type 8 first plays the scatter alert and shows the scatter pay line, then opens the
            // choice screen three seconds later. Type 4 waits one second, and other types open at
            // once.
            if (type == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(3f, () =>
                { 
                    instance.init(type);
                });
            } else if (type == 4)
            {
                DOVirtual.DelayedCall(1f, () =>
                {
                    instance.init(type);
                });
            }

            else
            {
                instance.init(type);
            }
        }

        public void init(int type)
        {
            // Resetting fAge restarts the auto-close timer for the new popup.
            fAge = 0f;
            Type = type;
            gameObject.SetActive(true);
            ScatterCnt = 0;

            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            
            particleBG.SetActive(false);

            if (Type == 8)
            {
                fLife = 5f;

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0, false);
                SoundPlayer.Instance.SoundPlayByName("FreeGameIntroBGM", 0, true);
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                SoundPlayer.Instance.SoundStopByName("ScatterAni");
                SoundPlayer.Instance.SoundStopByName("ScatterAlert");

                BTWidl.interactable = true;
                BTHigh1.interactable = true;
                BTHigh2.interactable = true;
                BTHigh3.interactable = true;

                // The Wild button passes 4 and High1 to High3 pass 1 to 3, matching the branches
                // in ClickFreeGame. These listeners are added on every type-8 popup, and
                // ClickFreeGame removes them all on the first click.
                BTWidl.onClick.AddListener(() => ClickFreeGame(4));
                BTHigh3.onClick.AddListener(() => ClickFreeGame(3));
                BTHigh2.onClick.AddListener(() => ClickFreeGame(2));
                BTHigh1.onClick.AddListener(() => ClickFreeGame(1));

                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);

                ScatterCnt = spinData.freespin;
                // Counts scale with ScatterCnt: 3 gives the base row, 4 doubles it, and any other
                // value quadruples it. For example, the wild label reads 6, 12 or 24. These
                // strings must match the counts ClickFreeGame writes.
                if (ScatterCnt == 3)
                {
                    WildFreeCnt.text = "6";
                    High1FreeCnt.text = "15";
                    High2FreeCnt.text = "12";
                    High3FreeCnt.text = "10";
                }
                else if (ScatterCnt == 4)
                {
                    WildFreeCnt.text = "12";
                    High1FreeCnt.text = "30";
                    High2FreeCnt.text = "24";
                    High3FreeCnt.text = "20";
                }
                else
                {
                    WildFreeCnt.text = "24";
                    High1FreeCnt.text = "60";
                    High2FreeCnt.text = "48";
                    High3FreeCnt.text = "40";
                }

                // animation effect
                float animationDelay = 0;

                // The particle background is switched off above and turned on 1.1 seconds later.
                // animationDelay is zero, so it only shifts that time if changed.
                DOVirtual.DelayedCall(1.1f + animationDelay, OnpaticleBG);
            }
            else if (Type == 9)
            {
                // Type 9 closes after 3 seconds and leaves the free-spin titles untouched.
                SoundPlayer.Instance.SoundPlayByName("MoreGame", 0f, false);
                fLife = 3f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
                particleBG.SetActive(true);
            }
            else
            {
                fLife = 5f;

                // Any type other than 8 and 9 ends the free-spin round. It clears EffectCount[0],
                // stops symbol animations, hides the bottom animation and switches back to the
                // normal title.
                SingletonMonoBehaviour<CSlot>.Instance.EffectCount[0] = 0;
                SingletonMonoBehaviour<CSlot>.Instance.stopSymbolAni();
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

                (SingletonMonoBehaviour<CSlot>.Instance as DRSlot).normalTitle.SetActive(true);
                (SingletonMonoBehaviour<CSlot>.Instance as DRSlot).freeSpinTitle.SetActive(false);

                if (PlayerPrefs.HasKey("FreespinIndex"))
                    PlayerPrefs.DeleteKey("FreespinIndex");

                intro.SetActive(false);
                
                // A positive FreeSpinTotalWins shows the total-win panel. Zero shows the fail
                // panel, which closes after 2 seconds instead of 5.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0f, false);
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                    string szFormat = "#,##0";
                    ulong RealBet = (ulong) (int.Parse(spinData.bet) * spinData.line);

                    totalwin.SetActive(true);
                    // The format groups thousands, so 1234567 is shown as 1,234,567.
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(szFormat);
                    
                    fail.SetActive(false);
                    more.SetActive(false);
                    particleBG.SetActive(true);
                }
                else
                {
                    fLife = 2f;
                    SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                    more.SetActive(false);
                    particleBG.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Target of the delayed call set up in init for type 8.
        /// </summary>
        public void OnpaticleBG()
        {
            particleBG.SetActive(true);
            
        }

        public void ClickFreeGame(int val)
        {
            // Clearing all four buttons makes the choice single-use, so a second click cannot
            // overwrite spinData.freespin.
            BTWidl.onClick.RemoveAllListeners();
            BTHigh1.onClick.RemoveAllListeners();
            BTHigh2.onClick.RemoveAllListeners();
            BTHigh3.onClick.RemoveAllListeners();

            SoundPlayer.Instance.SoundStopByName("FreeGameIntroBGM");
            SoundPlayer.Instance.SoundPlayByName("FreeGameSelect", 0, false);

            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            // val 1 to 3 selects High1 to High3. Any other value, including the 4 sent by the wild
            // button, takes the last branch.
            choice = val;
            // Each branch disables the other three buttons, leaving the picked one interactable.
            // It then writes the spin count for the current ScatterCnt row into spinData.freespin
            // and the bottom info text. Example: ScatterCnt 4 with val 2 gives 24 spins and
            // '1/24'.
            if (val == 1)
            {
                BTWidl.interactable = false;
                BTHigh2.interactable = false;
                BTHigh3.interactable = false;

                if (ScatterCnt == 3)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/15";
                    spinData.freespin = 15;
                }
                else if (ScatterCnt == 4)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/30";
                    spinData.freespin = 30;
                }
                else
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/60";
                    spinData.freespin = 60;
                }
            }
            else if (val == 2)
            {
                BTWidl.interactable = false;
                BTHigh1.interactable = false;
                BTHigh3.interactable = false;

                if (ScatterCnt == 3)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/12";
                    spinData.freespin = 12;
                }
                else if (ScatterCnt == 4)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/24";
                    spinData.freespin = 24;
                }
                else
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/48";
                    spinData.freespin = 48;
                }
            }
            else if (val == 3)
            {
                BTWidl.interactable = false;
                BTHigh1.interactable = false;
                BTHigh2.interactable = false;

                if (ScatterCnt == 3)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/10";
                    spinData.freespin = 10;
                }
                else if (ScatterCnt == 4)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/20";
                    spinData.freespin = 20;
                }
                else
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/40";
                    spinData.freespin = 40;
                }
            }
            else
            {
                BTHigh1.interactable = false;
                BTHigh2.interactable = false;
                BTHigh3.interactable = false;

                if (ScatterCnt == 3)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/6";
                    spinData.freespin = 6;
                }
                else if (ScatterCnt == 4)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/12";
                    spinData.freespin = 12;
                }
                else
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/24";
                    spinData.freespin = 24;
                }
            }

            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            // Update never closes type 8, so this delayed call is what ends the choice screen, 1.5
            // seconds after the click.
            Invoke("Hide", 1.5f);
        }

        public void Hide()
        {
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            particleBG.SetActive(false);

            SpinData spinData = CGameManager.Instance.CurrentSpinData;

            // Type 8 hands the choice to CSlot and switches to the free-spin title. FreeSpinCnt
            // shows freespin minus one, so 24 becomes '23'.
            if (Type == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ChoiceNum = choice;

                gameObject.SetActive(false);

                (SingletonMonoBehaviour<CSlot>.Instance as DRSlot).normalTitle.SetActive(false);
                (SingletonMonoBehaviour<CSlot>.Instance as DRSlot).freeSpinTitle.SetActive(true);
                (SingletonMonoBehaviour<CSlot>.Instance as DRSlot).FreeSpinCnt.text =
                    (spinData.freespin - 1).ToString();

                // OnEffectHide(8) in DRGames leads to a spin of type 'choice', which starts the
                // free game.
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else if (Type == 9)
            {
                // Type 9 refreshes the counter from SpinData, e.g. freeindx 5 and freespin 20 give
                // '5/20'.
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text =
                    spinData.freeindx + "/" + spinData.freespin;
                    gameObject.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
            else
            {
                // Type 4 also hides the free-spin frame and restarts the main background music.
                if (Type == 4)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                }

                gameObject.SetActive(false);
                SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            }
        }
    }
}
