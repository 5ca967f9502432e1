/*
 * Runs the free-game popup and its three-button selection through a static instance that Start
 * sets. Show routes to _show. For type 7, _show plays the scatter alert and pay line and calls
 * init after two seconds; type 10 maps to init(7) at once, and other types go straight to init.
 * init resets the choice and the buttons and shows either the intro panel or the total-win or fail
 * panel. ClickFreeGame records the first choice, lights that button, dims the other two and
 * schedules Hide after 1.5 seconds. Hide then starts the free spins and stores the choice in
 * CSlot.ChoiceNum.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class SPFreespin : MonoBehaviour
	{
		private static SPFreespin instance;
		
		public GameObject intro;
		public GameObject totalwin;
		public GameObject fail;
		
		private float fAge = 0;
		private ImageFont ScoreText;
		
		/// <summary>
		/// BT01 to BT03 each have Active, Normal and Dim children, found once in Start; a button's
		/// look depends on which of the three is on.
		/// </summary>
		private GameObject BtnActive01;
		private GameObject BtnActive02;
		private GameObject BtnActive03;

		private GameObject BtnNormal01;
		private GameObject BtnNormal02;
		private GameObject BtnNormal03;

		private GameObject BtnDim01;
		private GameObject BtnDim02;
		private GameObject BtnDim03;

		private int Type = -1;
		/// <summary>
		/// -1 means no choice yet; ClickFreeGame ignores clicks once this holds 1, 2 or 3.
		/// </summary>
		private int choice = -1;
		
		/// <summary>
		/// Only the type 3 popup times out here, because Update counts age just for that type; the
		/// type 7 intro stays up until a button click schedules Hide.
		/// </summary>
		private float fLife = 5;
		
		void Start()
		{
			instance = this;

			GameObject obj = ObjectUtil.Find(gameObject, "Score", true);
			ScoreText = obj.GetComponent<ImageFont> ();

			BtnActive01 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT01", true),"Active", true);
			BtnActive02 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT02", true),"Active", true);
			BtnActive03 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT03", true),"Active", true);

			BtnNormal01 =ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT01", true),"Normal", true);
			BtnNormal02 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT02", true),"Normal", true);
			BtnNormal03 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT03", true),"Normal", true);
			
			BtnDim01 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT01", true),"Dim", true);
			BtnDim02 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT02", true),"Dim", true);
			BtnDim03 = ObjectUtil.Find(ObjectUtil.Find(gameObject, "BT03", true),"Dim", true);

			BtnActive01.SetActive(false);
			BtnActive02.SetActive(false);
			BtnActive03.SetActive(false);

			SetActiveBtnNomal(true);
			
			gameObject.SetActive(false);
			intro.SetActive(false);
			totalwin.SetActive(false);
		}
		
		void Update()
		{
			if(Type == 3)
			{
				fAge += Time.deltaTime;
				if(fAge > fLife)
					Hide();
			}
		}
		
		public void init(int type)
		{
			fAge = 0;
			Type = type;
			choice = -1;
			
			gameObject.SetActive(true);
			BtnActive01.SetActive(false);
			BtnActive02.SetActive(false);
			BtnActive03.SetActive(false);
			
			SetActiveBtnNomal(true);
			SetActiveBtnDim(false);
			CBottomUI.Instance.AnimationHide ();
			if (Type == 7 )
			{
				SoundPlayer.Instance.SoundPlayByName ("FreeGame_Popup", 0);
				SoundPlayer.Instance.SoundPlayByName ("FreeGame_Select_BGM", 0, true);
				intro.SetActive(true);
				totalwin.SetActive(false);
				fail.SetActive(false);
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
				if(CSlot.Instance.FreeSpinTotalWins > 0)
				{
					// Starting the age at 1 shows the win panel for about 4 of the 5 seconds in
					// fLife, while the fail panel starts at 0 and gets all 5.
					fAge = 1;
					totalwin.SetActive(true);
					fail.SetActive(false);

					string coin = "#,##0";
					ScoreText.text = CSlot.Instance.FreeSpinTotalWins.ToString(coin);
				}
				else
				{
					fail.SetActive(true);
					totalwin.SetActive(false);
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
			else if(type == 10)
			{
				init (7);
			}
			else {
				init(type);
			}
		}
		
		public void ClickFreeGame(int val)
		{
			// Blocks further clicks during the 1.5 second wait, so Hide is scheduled once per
			// popup.
			if(choice > 0)
			{
				return;
			}
			SoundPlayer.Instance.SoundPlayByName ("FreeGame_Select", 0 );

			choice = val;
			
			// Invoke finds Hide by its name as a string, so renaming Hide stops this call from
			// reaching it.
			Invoke("Hide", 1.5f);
			
			if(val == 1)
			{
				BtnActive01.SetActive(true);
				SetActiveBtnNomal(false);
				BtnDim02.SetActive(true);
				BtnDim03.SetActive(true);
				// Writes the first spin out of the total tied to this button;
				// SPSlot.setChoicefromInfo writes the same three texts from ChoiceNum.
				CBottomUI.Instance.InfoText.text = "1/28";
			}
			else if(val == 2)
			{
				BtnActive02.SetActive(true);
				SetActiveBtnNomal(false);
				BtnDim01.SetActive(true);
				BtnDim03.SetActive(true);
				CBottomUI.Instance.InfoText.text = "1/14";
			}
			else if(val == 3)
			{
				BtnActive03.SetActive(true);
				SetActiveBtnNomal(false);
				BtnDim01.SetActive(true);
				BtnDim02.SetActive(true);
				CBottomUI.Instance.InfoText.text = "1/9";
			}
			SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 1, true);
		}
		
		private void SetActiveBtnNomal(bool active)
		{
			BtnNormal01.SetActive(active);
			BtnNormal02.SetActive(active);
			BtnNormal03.SetActive(active);
		}
		
		private void SetActiveBtnDim(bool active)
		{
			BtnDim01.SetActive(active);
			BtnDim02.SetActive(active);
			BtnDim03.SetActive(active);
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
			intro.SetActive(false);
			totalwin.SetActive(false);
			fail.SetActive(false);
			
			CGame.Instance.OnEffectHide(Type);
			
			if(Type == 7)
			{
				CSlot.Instance.StartFreeSpin();
				CSlot.Instance.ChoiceNum = choice;
			}
			else if(Type == 3)
			{
				// Swaps back to the default reel frame; SPReel.ReelBounceDN reads which frame is
				// active to choose its reel backgrounds.
				CSlot.Instance.DefaultFrame.SetActive(true);
				CSlot.Instance.FreeSpinFrame.SetActive(false);
			}
			
		}
		
		public static void Show(int type)
		{
			instance._show(type);
		}
	}
}
