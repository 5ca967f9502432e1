/*
 * Extends CSlot with this game's reel strips, win settlement, free-game flow and progressive
 * jackpot display. InitSlot gives each JackpotUI text a BEImgNumber counter, and okBetCallback,
 * ApplyResult and setProgressive move those counters toward the progs values. CheckWin credits the
 * spin and queues effects 0, 7 and 3. OnSpinEnd shows the jackpot animation and amount for a
 * jackpot pay. Update cycles a banner through RollingUI every RollingTime seconds, and the banner
 * stays put while isShowJackPot is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

namespace SytaTo.Slot
{
	public class SPSlot : CSlot 
	{	
		
		public float RollingAge = 0;
		public bool isShowJackPot;
		public const int FreeSpinReInit = 10;

		public List<ImageFont> JackpotUI = new List<ImageFont>(); 
		
		public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>(); // Jackpot文字
		public List<GameObject> RollingUI = new List<GameObject>();
		/// <summary>
		/// Holds the RollingUI entry to show next, not the one on screen; it wraps to 0 after the
		/// last entry.
		/// </summary>
		public int RollingIndex = 1;
		public float RollingTime = 8;

		public override void InitSlot()
		{
			for(int i = 0; i < JackpotUI.Count; i ++)
			{
				// Counters are added in JackpotUI order, so index i in both lists refers to the
				// same display.
				JackPotTextAnimation.Add (new BEImgNumber (BEImgNumber.IncType.VALUE, "#,###", 0UL, 10000000000000UL, 0UL));
				JackPotTextAnimation [i].AddUIText (JackpotUI [i]);
			}
		}
		public override void StartMissFreeSpin (SpinData sd)
		{
			if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN) { // free spins from Bonus game
				StartFreeSpin ();
			} else if (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE) {
				// A pending choice is resumed by queuing effect 7 as if the spin had just produced
				// it, which reopens the selection popup through SPGame.OnEffectShow.
				InResult = true;
				EffectActive = 7;
				EffectCount [7] = 1;
				CBottomUI.Instance.AnimationHide ();
			}
		}

		public override void StartFreeSpin()
		{	
			CBottomUI.Instance.AnimationShow ();
			SoundPlayer.Instance.SoundPlayByName ("FreeGame_BGM", 1, true);
			SoundPlayer.Instance.SoundStopByName ("FreeGame_Select_BGM");
			// SPFreespin.Hide with type 3 reverses this swap at the end of the free game.
			CSlot.Instance.DefaultFrame.SetActive(false);
			CSlot.Instance.FreeSpinFrame.SetActive(true);
		}

		public override void okBetCallback(JsonData obj)
		{
			if(CGameManager.Instance.GameKind < 1){return;}

			base.okBetCallback (obj);
			
			JsonData progs = obj["progs"];
			long[] longs = new long[progs.Count];
			longs = JsonMapper.ToObject<long[]> (progs.ToJson ());
			
			for(int i = 0; i < JackPotTextAnimation.Count; i++)
			{
				// Uses the same reverse order and 90% starting point as SPGame.okBetCallback, so
				// setProgressive can count each counter up to the full value.
				JackPotTextAnimation[i].setCurrent((ulong)(longs[JackPotTextAnimation.Count-(i+1)] * 0.9));
			}
			setProgressive(longs);
		}

		#region Replace... 
		public override void setReelStrip()
		{	
			ConstReel = new List<int[]>();
			ConstReel.Add (new int[] {32, 1, 64, 8, 4, 2048, 4, 16, 64, 2, 2048, 1, 64, 4, 16, 128, 16, 1, 4, 64, 2, 4, 2048, 8, 4, 2048, 32, 4, 128, 16, 128, 1, 16, 256, 1, 64, 4, 256, 16, 2, 128, 16, 128, 1, 32, 64, 1, 16, 2048, 8, 1, 2048, 8, 1, 256, 2, 8, 64, 32, 2, 256, 32, 1, 4});
			ConstReel.Add (new int[] {128, 32, 8, 64, 1, 16, 128, 2, 128, 4, 16, 512, 32, 2, 8, 128, 8, 1, 256, 2, 32, 64, 8, 2, 8, 4, 128, 4, 128, 2, 16, 1, 32, 64, 8, 2, 4096, 8, 4096, 4096, 4, 2, 8, 4096, 16, 4, 1, 32, 64, 1, 16, 32, 512, 2, 32, 128, 8, 2, 32, 128, 8, 2, 32, 128, 8, 2, 32, 128, 8, 2, 32, 128, 8});
			ConstReel.Add (new int[] {64, 1, 4096, 1, 8, 128, 1, 128, 16, 64, 1, 128, 16, 4, 2048, 2, 1, 128, 8, 16, 2048, 4, 1, 64, 16, 128, 4, 2048, 32, 16, 1024, 8, 8, 64, 4, 1, 64, 4, 16, 512, 32, 4096, 32, 64, 2, 128, 4, 1, 4096, 2, 4096, 4096, 4096, 4, 32, 2048, 16, 64, 2, 32, 2048, 2, 8, 2048, 4, 8, 256, 2, 32, 1, 8, 2, 256, 32, 128, 8, 2048, 1, 64, 4, 16});
			ConstReel.Add (new int[] {32, 128, 4, 16, 512, 1, 8, 2, 64, 1, 2, 4096, 16, 2, 4096, 4, 16, 64, 4, 32, 2, 64, 32, 128, 2, 8, 4, 128, 32, 128, 8, 128, 32, 4, 256, 1, 8, 16, 8, 32, 1, 64, 1, 8, 128, 2, 32, 4096, 4096, 8, 4096, 2, 16, 1, 16, 4, 4096, 2, 32, 128, 8, 2, 32, 128, 8, 2, 32, 128, 8, 2, 32, 128, 8});
			ConstReel.Add (new int[] {2048, 32, 1, 128, 2, 128, 1, 8, 2048, 8, 256, 16, 4, 1, 64, 32, 16, 2, 64, 2, 32, 2048, 1, 2, 128, 32, 128, 1, 64, 16, 256, 4, 2, 2048, 16, 4, 128, 32, 4, 256, 4, 64, 8, 2048, 1, 16, 64, 16, 128, 8, 64, 4, 128, 1, 8, 128, 1, 4, 256, 16, 64, 2, 32, 4, 8});
		} //end createReelStrip
		#endregion

		public override void ApplyResult(JsonData data)
		{
			if(CGameManager.Instance.GameKind < 1){return;}

			base.ApplyResult (data);
			
			SpinData sd = m_gm.CurrentSpinData;
			setProgressive (sd.progs);
		}

		public void setRollingUI()
		{
			// RollingAge keeps growing during a jackpot, so the banner moves on the first frame
			// after CheckWin clears isShowJackPot.
			if(isShowJackPot){ return; }

			for(int i = 0; i < RollingUI.Count; i ++)
			{
				if(RollingIndex == i)
				{
					RollingUI[i].SetActive(true);
				}
				else
				{
					RollingUI[i].SetActive(false);
				}
			}

			RollingIndex ++;
			if(RollingIndex > RollingUI.Count - 1)
			{
				RollingIndex = 0;
			}
			RollingAge = 0;
		}

		public void setRollingUIJackPot()
		{

			int count = 0;
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if(sd.pays != null)
			{
				for (int i = 0; i < sd.pays.Length; i++) 
				{
					// Only line -2 pays count as jackpots here. bucks 5 or 6 pick banner 1, and
					// bucks 7 or 8 pick banner 0. Any other bucks value returns and leaves the
					// banner as it was.
					if (sd.pays[i].line == -2) 
					{
						if(sd.pays[i].bucks > 4 && sd.pays[i].bucks < 7)
						{
							count = 1;
						}
						else if(sd.pays[i].bucks > 6 && sd.pays[i].bucks < 9)
						{
							count = 0;
						}
						else
						{
							return;
						}
					}
				}
			}

			if(count == 0)
			{
				RollingIndex = 0;
				for(int i = 0; i < RollingUI.Count; i ++)
				{
					if(RollingIndex == i)
					{
						RollingUI[i].SetActive(true);
					}
					else
					{
						RollingUI[i].SetActive(false);
					}
				}
			}
			else
			{
				RollingIndex = 1;
				for(int i = 0; i < RollingUI.Count; i ++)
				{
					if(RollingIndex == i)
					{
						RollingUI[i].SetActive(true);
					}
					else
					{
						RollingUI[i].SetActive(false);
					}
				}
			}

			RollingIndex ++;
			if(RollingIndex > RollingUI.Count - 1)
			{
				RollingIndex = 0;
			}
			RollingAge = 0;
			
		}

		public override void Update()
		{
			RollingAge += Time.deltaTime;
			if(RollingAge > RollingTime)
			{
				setRollingUI();
			}
			base.Update ();
		}
		
		public override void CheckWin()
		{
			WinOffset = 0;
			WinShowAge = 0;
			isShowJackPot = false;
			
			SpinData sd = m_gm.CurrentSpinData;
			
			Balance += sd.totalPay;
			GameWin += sd.totalPay;
			// Free and choice spins add to FreeSpinTotalWins, which SPFreespin shows as the total
			// win; the counter reads freeindx/freespin, such as 3/14.
			if(sd.isFreeSpin || sd.isChoice)
			{
				FreeSpinTotalWins += sd.totalPay;
				CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
			}
			
			if(sd.totalPay > 0.001f)
				EffectCount[0] = 1;
			
			// Effect 7 reopens the selection popup and effect 3 shows the total-win popup, both
			// through SPGame.OnEffectShow.
			if(sd.isChoice == true)
			{
				EffectCount[7] = 1;
			}
			if(sd.isEndFreeSpin)
			{
				EffectCount[3] = 1;
			}
			InResult = true;
			EffectActive = 0;
		}

		public override void OnSpinEnd ()
		{
			CGame game = SingletonMonoBehaviour<CGame>.Instance;
			base.OnSpinEnd ();
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			if (sd.pays != null) {
				for (int i = 0; i < sd.pays.Length; i++) {
					if (sd.pays [i].line == -2) 
					{
						// bucks indexes AnyAnimation and JackpotUI from 5, so bucks 5 uses entry 0
						// and bucks 7 uses entry 2. The text stays hidden while its animation
						// plays, and SPGame.HideAnyAnimation turns it back on from OnEffectEnd.
						if (sd.pays [i].bucks >= 5) {
							((SPGame)game).AnyAnimation [sd.pays [i].bucks - 5].SetActive (true);

							JackpotUI[sd.pays [i].bucks - 5].gameObject.SetActive(false);
							JackpotUI[sd.pays [i].bucks - 5].text = sd.pays [i].prog.ToString("#,###");
							isShowJackPot = true;
							setRollingUIJackPot();
						}
					}
				}
			}
		}

		public override void OnEffectEnd ()
		{
			base.OnEffectEnd ();
			SPGame game = (SPGame)SingletonMonoBehaviour<CGame>.Instance; 
			game.HideAnyAnimation ();
		}
		public override void  ScatterCheck()
		{

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int scnt = 0; //連線的圖案數量
			int maxScnt = 0;
			bool isSlotIndicateFirst = false;

			for (int reel = 0; reel < Reels.Count; reel++) {
				if (reel == 1 || reel == 3)//第二線 第四線 不偵測
					continue;
				// Once two scatters are counted on the checked reels, each later checked reel gets
				// the predicted spin distance, and only the first of those reels is flagged;
				// scatters on reels 0 and 2 extend reel 4.
				if (Math.Max (scnt, maxScnt) >= 2) {
					Reels [reel].MinimumRotateDistance = MinimumRotateDistancePredict;
					if (!isSlotIndicateFirst) {
						Reels [reel].bSlotIndicateFirst = true;
						isSlotIndicateFirst = true;
					}
				}
				for (int line = 0; line < RowCount; line++) {
					int symbol = sd.syms [Reels.Count * line + reel];
					if (symbol == GetSatterCode ()) {         
						scnt++;
						continue;
					}
				}
			}
				
		}

		public void setProgressive(long[] progs)
		{

			for(int i = 0; i < JackPotTextAnimation.Count; i ++)
			{
				// Counter i animates to progs[Count - 1 - i] over 3000, the same reverse order as
				// okBetCallback.
				JackPotTextAnimation[i].ChangeTo ( (ulong)progs[JackPotTextAnimation.Count - (i+1)], 3000 );
			}
		}

		public override void setChoicefromInfo()
		{
			// Any ChoiceNum other than 1 or 2, including -1, falls to the 1/9 text.
			if(ChoiceNum == 1)
			{
				CBottomUI.Instance.InfoText.text = "1/28";
			}
			else if(ChoiceNum == 2)
			{
				CBottomUI.Instance.InfoText.text = "1/14";
			}
			else 
			{
				CBottomUI.Instance.InfoText.text = "1/9";
			}
			CBottomUI.Instance.AnimationShow ();
		}
	}

}
