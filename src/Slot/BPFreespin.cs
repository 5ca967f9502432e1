/*
 * Runs the free-spin popup, which switches between the intro, extra-spins, total-win and no-win
 * panels and closes itself on a timer. Start stores the object as the static instance and hides
 * every panel. _show hides the game's extra animations. For a free-game win it also plays the
 * scatter alert and payline, then calls init two seconds later. init picks a panel and a starting
 * age. Update adds frame time, and once the age passes fLife, Hide closes the popup and reports
 * the type through OnEffectHide.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot {
	public class BPFreespin : MonoBehaviour {

		private static BPFreespin instance;

		public GameObject intro;
		public GameObject totalwin;
		public GameObject fail;
		public GameObject more;
    
		/// <summary>
		/// Seconds the popup has been shown. init sets a starting value so that some types close
		/// sooner than fLife.
		/// </summary>
		float fAge = 0;
		int Type = -1;

		float fLife = 5;
		ImageFont ScoreText;
		// Use this for initialization
		void Start() {
			instance = this;

			GameObject obj = ObjectUtil.Find(this.gameObject, "Score", true);
			ScoreText = obj.GetComponent<ImageFont>();
			this.gameObject.SetActive(false);

			intro.SetActive(false);
			totalwin.SetActive(false);

			more.SetActive(false);
		}

		// Update is called once per frame
		void Update() {
			fAge += Time.deltaTime;

			if (fAge > fLife) {
				Hide();
			}
		}

		public void _show(int type) {
			(SingletonMonoBehaviour<CGame>.Instance as BPGame).HideAnyAnimation();
			if (type == SpinData.WIN_FREE_GAME) {
				SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
				SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
				DOVirtual.DelayedCall(2.0f, () => {
					init(type);

				});
			} else {
				init(type);
			}
		}

		public void init(int type) {
			fAge = 0;
			Type = type;

			this.gameObject.SetActive(true);

			if (Type == SpinData.WIN_FREE_GAME) {
        // Starting the age at 1 keeps the intro up for about 4 of the 5 seconds.
        fAge = 1;
        SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0);
        SoundPlayer.Instance.SoundPlayByName("FreeGame_Select_BGM", 0, true);
				intro.SetActive(true);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(false);

				SpinData data = CGameManager.Instance.CurrentSpinData;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;
			} else if (Type == SpinData.BONUS_MORE_FREE_GAME) {
        SoundPlayer.Instance.SoundPlayByName("More_Popup", 0);
        // Starting the age at 2 closes this panel after about 3 seconds.
        fAge = 2;
        intro.SetActive(false);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(true);
			} else {
        SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
        SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
        SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0);
        intro.SetActive(false);
				// If the free spins won nothing, the fail panel shows instead of a score.
				if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0) {
					totalwin.SetActive(true);
					fail.SetActive(false);
					more.SetActive(false);

					// Uses thousands grouping, so 1234567 prints as 1,234,567 under a
					// comma-grouping culture.
					string strFormat = "#,##0";
					ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(strFormat);
				} else {
					fail.SetActive(true);
					totalwin.SetActive(false);
					more.SetActive(false);
				}
			}
		}

		public void Hide() {
			this.gameObject.SetActive(false);

			intro.SetActive(false);
			totalwin.SetActive(false);
			fail.SetActive(false);
			
			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

			// Closing the intro is what starts the free spins. Closing any type other than extra
			// spins brings the default reel frame back.
			if (Type == SpinData.WIN_FREE_GAME) {
				SpinData data = CGameManager.Instance.CurrentSpinData;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;
				SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
			} else if (Type != SpinData.BONUS_MORE_FREE_GAME) {
				SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(true);
				SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
			}
		}

		public static void Show(int type) {
			instance._show(type);
		}
	}
}
