/*
 * Shows the free-spin popups (intro, more spins, and total win or fail) on a single scene object
 * reached through a static instance. Start must run before Show, because it stores the instance
 * and the score font and then hides the object. Once init activates the object, Update closes it
 * after fLife seconds. Hide notifies CGame.OnEffectHide and then starts free spins or restores the
 * normal frame, depending on the type.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class TRFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; Show relies on it.
        /// </summary>
        static TRFreespin instance;

        public GameObject intro;
        public GameObject totalwin;        
		public GameObject fail;
        public GameObject more;
        float fAge;

        private ImageFont ScoreText;

        int Type = -1;
        /// <summary>
        /// Popup lifetime in seconds.
        /// </summary>
        float fLife = 4f;

        void Start()
        {
            instance = this;
            ScoreText = ObjectUtil.Find(totalwin, "Font", true).GetComponent<ImageFont>();
            // While the object is inactive Update does not run, so the timer only advances after
            // init activates it.
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            more.SetActive(false);
        }

        void Update()
        {
            fAge += Time.deltaTime;
            if (fAge > fLife)
                Hide();
        }

        /// <summary>
        /// Types 8, 9 and 4 match the numeric values of FSSlot.EffectType FreeSpinInit, MoreFree
        /// and FreeSpinEnd.
        /// </summary>
        public void init(int type)
        {
            fAge = 0f;
            Type = type;
            gameObject.SetActive(true);
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Type == 8)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0, false);
                fLife = 2f;
                SoundPlayer.Instance.SoundStopByName("ScatterAlert");
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                intro.SetActive(true);
                totalwin.SetActive(false);                
                fail.SetActive(false);
                more.SetActive(false);
            }
            else if (Type == 9)
            {
                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0, false);
                fLife = 2f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);
            }
            else//4 
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0, false);
                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }
                intro.SetActive(false);
                more.SetActive(false);
                // A positive total shows the amount with separators, so 12345 reads "12,345"; zero
                // shows the fail panel.
                if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0)
                {
                    totalwin.SetActive(true);
                    fail.SetActive(false);
                    string bigNumberFormat = "#,##0";
                    ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(bigNumberFormat);
                }
                else
                {
                    totalwin.SetActive(false);
                    fail.SetActive(true);
                }
            }
        }

        public void _show(int type)
        {
            // The intro first plays the scatter alert and scatter lines, and opens the popup after
            // 2 seconds of unscaled time.
            if(type == 8)
            {
                (SingletonMonoBehaviour<CGame>.Instance as TRGames).setTitelRolling(2);
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();                
                DG.Tweening.DOVirtual.DelayedCall(2.0f, () => { init(type); }, true);
            }else
            {
                init(type);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            intro.SetActive(false);
            totalwin.SetActive(false);
            fail.SetActive(false);
            more.SetActive(false);
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
            // After the intro, the progress text starts at "1/freespin" and free spins begin;
            // after the total win, the normal frame returns.
            if(Type == 8)
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
            }else if (Type == 4)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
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
