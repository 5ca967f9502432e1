/*
 * Shows the free-spin popups (an intro, a "more" popup, and a total-win or fail panel), then times
 * itself out and hands control back to the game. Start stores the single instance used by the
 * static Show and hides everything, so Show works only after Start has run. Show leads to _show,
 * which for type 8 first plays the scatter alert and pay line and waits two seconds. init then
 * picks the panel, its sound and its lifetime. Update ages the popup and calls Hide after fLife
 * seconds; Hide reports the type to CGame.OnEffectHide, then starts free spins for type 8 or
 * restores the normal frame for type 4.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class FSFreespin : MonoBehaviour {

        static FSFreespin instance;
        public GameObject intro;
		public GameObject totalwin;
		public GameObject fail;
        public GameObject more;
		float fAge;
		private ImageFont ScoreText;
		private float fLife = 4.0f;
        private int Type = -1;

		void Start() {
            instance = this;

			// ScoreText is looked up once, under totalwin, and reused by every total-win display.
			ScoreText = ObjectUtil.Find(totalwin, "Score", true).GetComponent<ImageFont>();

            gameObject.SetActive (false);
			intro.SetActive (false);
			totalwin.SetActive (false);
            more.SetActive(false);

        }

		void Update () {

            // Update runs only while the object is active, and Hide deactivates it, so Hide is
            // called once per showing.
            fAge += Time.deltaTime;
            if (fAge > fLife) {
                Hide();
            }
        }


        public void init(int type)
        {
            // Resetting fAge restarts the countdown for each new popup.
            fAge = 0.0f;
            Type = type;
            gameObject.SetActive(true);

            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;

            if (Type == 8)
            {
                //free game intro
                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0.0f, false);
                SoundPlayer.Instance.SoundStopByName("ScatterAlert");

                // The intro lasts 3.5s and the more popup 2s; the total-win branch sets no fLife
                // and keeps the last value, which is 4s before any other popup.
                fLife = 3.5f;
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                intro.SetActive(true);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(false);
            }
            else if(Type == 9)
            {
                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0.0f, false);
                fLife = 2f;
                intro.SetActive(false);
                totalwin.SetActive(false);
                fail.SetActive(false);
                more.SetActive(true);

            }
            else
            {
                //total win
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0.0f, false);

                if (PlayerPrefs.HasKey("FreespinIndex"))
                {
                    PlayerPrefs.DeleteKey("FreespinIndex");
                }

                intro.SetActive(false);
                more.SetActive(false);

                // A zero total shows the fail panel instead; a win such as 1234567 is shown as
                // "1,234,567" through the "#,##0" format.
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

        public void _show(int type)
        {
            if (type == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DOVirtual.DelayedCall(2f, () =>
                {
                    init(type);
                });
                return;
            }
            init(type);
        }

		public void Hide() {

            gameObject.SetActive (false);
			intro.SetActive (false);
			totalwin.SetActive (false);
			fail.SetActive(false);
            more.SetActive(false);

			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);
			if (Type == 8)
            {
				SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;
				// Shows the free-spin counter starting at one, for example "1/10" when the spin
				// data holds 10 free spins.
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + m_SpinData.freespin;

                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
                SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
			}
            else if(Type == 4)
            {
                //멈추면 기본 배경
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
                ((FSSlot)SingletonMonoBehaviour<CSlot>.Instance).SlotBG[0].SetActive(true);
                ((FSSlot)SingletonMonoBehaviour<CSlot>.Instance).SlotBG[1].SetActive(false);
            }
        }

        public static void Show(int type)
        {
            instance._show(type);
        }
    }
}
