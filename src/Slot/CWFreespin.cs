/*
 * Drives a timed popup for free-spin events through a static instance, so the static Show can
 * reach it. Show goes through _show. For type 7, _show first plays the scatter alert and pay line
 * and calls init after two seconds; other types go to init at once. init resets the age counter
 * and picks which child panel is visible, and Update adds frame time until the age passes fLife
 * and then calls Hide. Hide turns every panel off and reports the type to CGame.OnEffectHide; for
 * type 7 it also writes the spin counter and starts the free spins.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class CWFreespin : MonoBehaviour
	{
		/// <summary>
		/// Only Start sets this, so Show needs this component's Start to have run first, or _show
		/// is called on null.
		/// </summary>
		private static CWFreespin instance;

		public GameObject intro;
		public GameObject totalwin;
		public GameObject fail;
		public GameObject more;

		private float fAge = 0;
		private ImageFont ScoreText;

		private int Type = -1;
		private float fLife = 4;

		void Start()
		{
			instance = this;
			ScoreText = ObjectUtil.Find (totalwin, "SpinValue", true).GetComponent<ImageFont> ();

			gameObject.SetActive(false);
			intro.SetActive(false);
			totalwin.SetActive(false);
			more.SetActive(false);
		}

		void Update()
		{
			fAge += Time.deltaTime;
			if(fAge > fLife)
				Hide();
		}

		public void init(int type)
		{
			fAge = 0;
			Type = type;

			gameObject.SetActive(true);
			if(Type == 7)
			{
				SoundPlayer.Instance.SoundPlayByName ("FreeGame_Popup", 0);
				intro.SetActive(true);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(false);
			}
			else if(Type == 8)
			{
				SoundPlayer.Instance.SoundPlayByName ("More_Popup", 0);
				// Starting the age at 2 leaves this popup about 2 of the 4 seconds in fLife.
				fAge = 2;
				intro.SetActive(false);
				totalwin.SetActive(false);
				fail.SetActive(false);
				more.SetActive(true);
			}
			else 
			{
				SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
				SoundPlayer.Instance.SoundPlayByName ("TotalWin_Popup", 0 );

				if(PlayerPrefs.HasKey("FreespinIndex"))
				{
					PlayerPrefs.DeleteKey("FreespinIndex");
				}

				intro.SetActive(false);
				more.SetActive(false);

				if(CSlot.Instance.FreeSpinTotalWins > 0)
				{
					totalwin.SetActive(true);
					fail.SetActive(false);

					string coin = "#,##0";
					// The format adds group separators, so 12345 shows as 12,345 in a culture that
					// groups with commas.
					ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(coin);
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
			if(type == 7) {
				CSlot.Instance.ScatterAlertSound();
				CSlot.Instance.ShowScatterPayLine();
				DOVirtual.DelayedCall(2.0f, ()=>
					{
						init(type);
					}, true);
			}
			else {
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
			CGame.Instance.OnEffectHide(Type);
			if(Type == 7)
			{
				SpinData sd = CGameManager.Instance.CurrentSpinData;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/"+sd.freespin;
				CSlot.Instance.StartFreeSpin ();

			}	
			else if(Type == 3)
			{
				CBottomUI.Instance.AnimationHide ();
			}
		}

		public static void Show(int type)
		{
			instance._show(type);
		}
	}
}
