/*
 * Shows this game's free-spin popup panels and closes them after fLife seconds. Start stores the
 * static instance and hides every panel. Show forwards to _show, which for a free-game win plays
 * the scatter alert and payline and calls init two seconds later. init hides the bottom UI, picks
 * the intro or a result panel, and toggles the free-spin reel background. Update ages the popup,
 * and Hide reports the type through OnEffectHide before it starts free spins or hides the
 * free-spin frame.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot {
	public class GDFreespin : MonoBehaviour {

		private static GDFreespin instance;

		public GameObject intro;
		public GameObject more;
		public GameObject totalwin;
		public GameObject fail;

		public GameObject freereelbg;

		float fAge = 0;
		int Type = -1;
		float fLife = 5;
		ImageFont ScoreText;
		void Start() {
			instance = this;
			// The score text sits under the total-win panel.
			var spinValue = ObjectUtil.Find(totalwin, "SpinValue", true);
			ScoreText = spinValue.GetComponent<ImageFont>();

			this.gameObject.SetActive(false);

			intro.SetActive(false);
			more.SetActive(false);
			totalwin.SetActive(false);
			fail.SetActive(false);

			freereelbg.SetActive(false);
		}

		// Update is called once per frame
		void Update() {
			fAge += Time.deltaTime;

			if (fAge > fLife) {
				Hide();
			}
		}

		public void init(int type) {
			fAge = 0;
			Type = type;

			this.gameObject.SetActive(true);

			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();

			if (Type == SpinData.WIN_FREE_GAME) {
				SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0);

				intro.SetActive(true);
				more.SetActive(false);
				totalwin.SetActive(false);
				fail.SetActive(false);

				freereelbg.SetActive(true);
			} else {
        SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

				// Clears the saved FreespinIndex once the free spins end.
				if (PlayerPrefs.HasKey("FreespinIndex")) {
					PlayerPrefs.DeleteKey("FreespinIndex");
				}

				intro.SetActive(false);

				// If the free spins won nothing, the fail panel shows. Otherwise the total is
				// printed with thousands grouping.
				if (SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins > 0) {
					SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0);

					totalwin.SetActive(true);
					fail.SetActive(false);
					more.SetActive(false);

					string strFormat = "#,##0";
					ScoreText.text = SingletonMonoBehaviour<CSlot>.Instance.FreeSpinTotalWins.ToString(strFormat);
				} else {
					more.SetActive(false);
					totalwin.SetActive(false);
					fail.SetActive(true);
				}

				freereelbg.SetActive(false);
			}
		}

		public void _show(int type) {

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

		public void Hide() {
			this.gameObject.SetActive(false);

			intro.SetActive(false);
			more.SetActive(false);
			totalwin.SetActive(false);
			fail.SetActive(false);

			SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(Type);

			// Only the intro starts free spins, and only the end type removes the free-spin frame.
			if (Type == SpinData.WIN_FREE_GAME) {
				SpinData data = CGameManager.Instance.CurrentSpinData;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + data.freespin;
				SingletonMonoBehaviour<CSlot>.Instance.StartFreeSpin();
			} else if (Type == SpinData.ENDOF_FREE_GAME) {
				SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(false);
			}
		}

		public static void Show(int type) {
			instance._show(type);
		}
	}
}
