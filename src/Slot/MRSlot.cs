/*
 * Reel controller for this slot. It supplies five fixed reel strips, stops the reels one by one in
 * a per-frame state machine, computes the win in CheckWin and then walks EffectCount flags to show
 * each effect in order. CheckWin raises those flags from the spin data, and Update reads them,
 * with flag 1 handled ahead of the others. During the count effect, FreeCount gathers the pays
 * that carry a multiplier and FreeCountPayLine shows them one every two seconds, adding each to an
 * on-screen count while setDimmed greys all but the paying cells. ScatterCheck marks a first reel
 * with bSlotIndicateFirst, and ReelSnap stops only the reels before it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
	public class MRSlot : CSlot
	{
		/// <summary>
		/// Popup type passed to MRFreespin.Show when a choice-stage free game is resumed.
		/// </summary>
		public const int FreeSpinReInit = 10;

		public GameObject		FreeAccount;
		public ImageFont		FreeAcountText;
		public List<ImageFont>	JackpotUI = new List<ImageFont>(); // none in MR's scene: MRGame read these through a cast to ASSlot (null here)
		public GameObject		jackpotAni;

		/// <summary>
		/// Position in muls and running sum of the multipliers shown so far. CheckWin resets both
		/// to 0, and SkipClick jumps the index to the end.
		/// </summary>
		public int				mulAniIndex;
		public int				mulAniCount;

		/// <summary>
		/// Pays from the current spin whose multiplier is above 0, refilled by FreeCount.
		/// </summary>
		List<PayData> muls = new List<PayData>();

		public MRSlot()
		{
		}

		/// <summary>
		/// Must run before FreeCount or FreeCountPayLine, since both write FreeAcountText.
		/// </summary>
		public void InitFreeCount()
		{
			FreeAcountText = ObjectUtil.Find(FreeAccount, "Value", true).GetComponent<ImageFont>();
			FreeAcountText.text = "0";
			FreeAccount.SetActive(false);
		}

		/// <summary>
		/// Resumes an unfinished free game. A free-spin stage takes the stored free kind as
		/// ChoiceNum and starts spinning. A choice stage reopens the popup and sets InEffectShow
		/// and InResult, so Update treats an effect as already showing.
		/// </summary>
		public override void StartMissFreeSpin(SpinData sd)
		{
			if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
			{
				this.ChoiceNum = sd.freekind;
				StartFreeSpin();
			}
			else if (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE)
			{
				SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
				MRFreespin.Show(FreeSpinReInit);
				InEffectShow = true;
				InResult = true;
			}
		}

		public override void StartFreeSpin()
		{
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
			// Free-game music only starts when it is not already playing, and the selection music
			// is stopped.
			if(!SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
			{
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1f, true);
			}
			SoundPlayer.Instance.SoundStopByName("FreeGame_Select_BGM");

			// Choice 2 swaps the default frame for the free-spin frame.
			if (ChoiceNum == 2)
			{
				SingletonMonoBehaviour<CSlot>.Instance.DefaultFrame.SetActive(false);
				SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
			}

			FreeAccount.SetActive(false);
		}

		public override void okBetCallback(JsonData obj)
		{
			// Bet replies are ignored while GameKind is below 1, and Update stops under the same
			// condition.
			if (CGameManager.Instance.GameKind < 1)
				return;

			base.okBetCallback(obj);
		}

		public override void setReelStrip()
		{
			// Builds a fresh list of five strips with 27 symbol values each on every call.
			ConstReel = new List<int[]>();
			// strip 0.
			ConstReel.Add(new int[] {
				16, 256, 8, 512, 1, 8, 512, 64, 32,
				16, 256, 128, 4, 2, 512, 1, 64, 4,
				2, 4096, 4096, 4096, 128, 32, 2048, 2048, 2048
			}); 

			// strip 1.
			ConstReel.Add(new int[] {
				4, 512, 16, 8192, 8192, 8192, 512, 128, 8,
				64, 1024, 32, 256, 512, 16, 2, 64, 128,
				1, 4096, 4096, 4096, 256, 32, 2048, 2048, 2048
			}); 

			// strip 2.
			ConstReel.Add(new int[] {
				8, 128, 64, 8192, 8192, 8192, 128, 512, 16,
				1024, 512, 1, 4, 512, 2, 256, 64, 32,
				256, 4096, 4096, 4096, 128, 16, 2048, 2048, 2048
			}); 

			// strip 3.
			ConstReel.Add(new int[] {
				4, 64, 512, 8192, 8192, 8192, 64, 2, 512,
				32, 256, 32, 16, 128, 8, 256, 128, 1,
				1024, 4096, 4096, 4096, 512, 16, 2048, 2048, 2048
			}); 

			// strip 4.
			ConstReel.Add(new int[] {
				4, 512, 2, 8, 256, 512, 4, 8, 512,
				32, 64, 256, 16, 512, 32, 64, 8, 128,
				1, 4096, 4096, 4096, 32, 16, 2048, 2048, 2048
			}); 
		}


		public void FreeCount()
		{
			// The scatter alert is left out when flag 8 is set, which CheckWin does for a re-init
			// spin.
			if (EffectCount[8] != 1)
			{
				SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
			}
			SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

			muls.Clear();
			FreeAccount.SetActive(true);
			SingletonMonoBehaviour<CBottomUI>.Instance.SkipBtnShow();
			FreeAcountText.text = "0";
			SpinData spin = CGameManager.Instance.CurrentSpinData;
			for (int i = 0; i < spin.pays.Length; i++)
			{
				if (spin.pays[i].mul > 0)
				{
					muls.Add(spin.pays[i]);
				}
			}

			// The first pay shows two seconds later. The index and count start from the values
			// CheckWin reset.
			DOVirtual.DelayedCall(2.0f, FreeCountPayLine);
		}

		public void FreeCountPayLine()
		{
			if (m_gm.CurrentSpinData == null
				&& m_gm.CurrentSpinData.pays == null
				&& m_gm.CurrentSpinData.pays.Length == 0)
			{
				return;
			}

			// Each call shows one pay and adds its multiplier. For example, multipliers 3 and 5
			// make the count read 3, then 8 two seconds later.
			if (mulAniIndex < muls.Count)
			{
				PayData pay = muls[mulAniIndex];
				mulAniCount += pay.mul;
				FreeAcountText.text = mulAniCount.ToString();

				stopSymbolAni();
				MatchLineHide();
				// pos is a bitmask of symbol cells. Its binary string, e.g. 5 as "101", drives
				// both the symbol animation and the dimming.
				string bit = Convert.ToString(pay.pos, 2);
				playSymbolAni(bit);

				lines.ShowLine(pay.line, false);
				setDimmed(pay.line, bit);
				mulAniIndex++;
				SoundPlayer.Instance.SoundPlayByName("Bonus_symbol", 0f, false);

				// Schedules itself again until every collected pay has been shown.
				DOVirtual.DelayedCall(2.0f, FreeCountPayLine);
			}
			else
			{
				// After the last pay, flag 1 ends: symbols return to white, CGame is told effect 1
				// is hidden and the skip button goes.
				if (EffectCount[1] == 1)
				{
					setDimmed(-1, string.Empty);
					CGame.Instance.OnEffectHide(1);
					SingletonMonoBehaviour<CBottomUI>.Instance.SkipBtnHide();
				}
			}
		}

		/// <summary>
		/// Moves the index past the last pay so the next call takes the finishing branch at once.
		/// The counter then shows spin.freespin instead of the summed multipliers.
		/// </summary>
		public override void SkipClick()
		{
			SpinData spin = CGameManager.Instance.CurrentSpinData;
			mulAniIndex = muls.Count;
			FreeCountPayLine();
			FreeAcountText.text = spin.freespin.ToString();
		}

		/// <summary>
		/// A non-negative index greys every symbol, including the row past RowCount, to 40%
		/// brightness and then restores the cells marked in position. A negative index sets all
		/// symbols back to white. index only picks the branch.
		/// </summary>
		public void setDimmed(int index, string position)
		{
			if (index >= 0)
			{
				for (int i = 0; i < Reels.Count; i++)
				{
					for (int j = 0; j < RowCount + 1; j++)
					{
						Reels[i].Symbols[j].GetComponent<SpriteRenderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1);
					}
				}
				setDimmedSatter(position);
			}
			else
			{
				for (int h = 0; h < Reels.Count; h++)
				{
					for (int l = 0; l < RowCount + 1; l++)
					{
						Reels[h].Symbols[l].GetComponent<SpriteRenderer>().material.color = Color.white;
					}
				}
			}
		}

		/// <summary>
		/// Reads the string with its last character as bit 0. Bit b maps to reel b mod reel count,
		/// with rows counted up from the bottom. Example with five reels and RowCount 3: bit 0
		/// gives reel 0, row 2, and bit 12 gives reel 2, row 0.
		/// </summary>
		public void setDimmedSatter(string index)
		{
			int setBits = 0;
			int x = 0;
			int y = 0;
			for (int i = 0; i < index.Length; i++)
			{
				if (index.Substring(i, 1) == "1")
				{
					setBits = index.Length - (i + 1);
					x = setBits % Reels.Count;
					y = Mathf.Abs(setBits / Reels.Count - (RowCount - 1));
					Reels[x].Symbols[y].GetComponent<SpriteRenderer>().material.color = Color.white;
				}
			}
		}

		public override void Update()
		{
			// The whole state machine pauses while a top popup is open or the scene is being
			// replaced.
			if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() ||
				CSceneManager.Instance.ReplaceScene)
			{
				return;
			}

			if(CGameManager.Instance.GameKind < 1)
				return;
			
			// Effect 1 comes before everything else and is invoked directly. While it shows, the
			// rest of the frame is skipped.
			if (!InSpin && !InEffectShow && InResult && EffectCount[1] == 1)
			{
				InEffectShow = true;
				EffectShowCallback.Invoke(1);
				return;
			}
			else if (InEffectShow && EffectCount[1] == 1)
			{
				return;
			}
			else if (!InSpin && EffectCount[0] == 1)
			{
				if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
				{
					return;
				}

				// Win display cycle. Offset 0 shows all pay lines, or calls LineEffectEnd when
				// there is one pay and flag 7 is set. Offsets 1 to pays.Length show one line each.
				// On the first pass with EffectActive 0, InWinCount is set and InEffectPopup
				// follows isBigwin.
				if (WinShowAge == 0f)
				{
					if (WinOffset == 0)
					{
						if (EffectActive == 0)
						{
							InWinCount = true;
							if (m_gm.CurrentSpinData.isBigwin > 0)
							{
								InEffectPopup = true;
							}
							else
							{
								InEffectPopup = false;
							}
						}

						if (m_gm.CurrentSpinData.pays.Length == 1
							&& EffectCount[7] == 1)
						{
							LineEffectEnd();
						}
						else
						{
							ShowAllPayLine();	
						}
					}
					else
					{
						ShowEachPayLine();
					}
				}
				WinShowAge += Time.deltaTime;
				// Example: with two pays the offsets run 0, 1, 2 and then back to 0, one step per
				// WinShowPeriod.
				if (WinShowAge > WinShowPeriod)
				{
					WinShowAge = 0f;
					WinOffset++;
					if (m_gm != null && m_gm.CurrentSpinData != null && WinOffset > m_gm.CurrentSpinData.pays.Length)
					{
						WinOffset = 0;
					}
				}
			}

			// Once nothing is showing, EffectActive walks the flags upward. Zero flags are
			// skipped, and a set flag opens its effect through EffectShowCallback. Flag 0 only
			// sets InEffectShow, since its lines are shown above. At 9 the end callbacks run.
			if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
			{
				if (EffectActive >= 9)
				{
					if (EffectEndCallback != null)
					{
						FspinGap += Time.deltaTime;
						// Any positive frame time passes this test, so the end runs on the first
						// such frame, with InResult cleared first so it runs once.
						if (FspinGap > 0f)
						{
							InResult = false;
							FspinGap = 0;

							OnEffectEnd();
							EffectEndCallback.Invoke();
						}
					}
				}
				else if (EffectCount[EffectActive] == 0)
				{
					EffectActive++;
				}
				else
				{
					if (EffectShowCallback != null)
					{
						InEffectShow = true;

						if (EffectActive != 0)
						{
							EffectShowCallback.Invoke(EffectActive);
						}
					}
					else
					{
						// With no show callback, a set flag is cleared and passed over.
						EffectCount[EffectActive] = 0;
						EffectActive++;
					}
				}
			}
			else if (InSpin)
			{
				// Reels stop in order. The first stops once FirstReelStopTime has passed and the
				// result has arrived, and each next one once the previous reports Completed. After
				// the last reel, InSpin is cleared and CheckWin runs before SpinEndCallback.
				if (ActiveReel == -1)
				{
					SpinAge += Time.deltaTime;
					if (SpinAge > FirstReelStopTime && InResult)
					{
						ActiveReel = 0;
						Reels[ActiveReel].Stop();
					}
				}
				else
				{
					if (Reels[ActiveReel].Completed())
					{
						if (ReelStopCallback != null)
						{
							ReelStopCallback.Invoke(ActiveReel);
						}

						ActiveReel++;
						
						if (ActiveReel >= Reels.Count)
						{
							InSpin = false;
							CheckWin();

							if (SpinEndCallback != null)
							{
								SpinEndCallback.Invoke();
							}
						}
						else
						{
							Reels[ActiveReel].Stop();
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets the win display and multiplier count, adds totalPay to Balance and GameWin, and
		/// adds it to FreeSpinTotalWins in a free or choice spin. It then raises flags: 0 for any
		/// pay, 1 and 7 for a choice spin, 1 and 8 for a re-init, 3 for the end of the free game.
		/// Setting EffectActive to 0 with InResult on starts Update's walk.
		/// </summary>
		public override void CheckWin()
		{
			mulAniIndex = 0;
			mulAniCount = 0;
			WinOffset = 0;
			WinShowAge = 0f;

			SpinData spin = m_gm.CurrentSpinData;
			Balance += spin.totalPay;
			GameWin += spin.totalPay;

			if (spin.isFreeSpin)
			{
				FreeSpinTotalWins += spin.totalPay;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = spin.freeindx + "/" + spin.freespin;
			}

			if (spin.isChoice)
			{
				FreeSpinTotalWins += spin.totalPay;
			}

			// A total pay of 0 raises no flag 0, so no win lines cycle.
			if ((float)spin.totalPay > 0.001f)
			{
				EffectCount[0] = 1;
			}

			if (spin.isChoice)
			{
				EffectCount[1] = 1;
				EffectCount[7] = 1;
			}

			if (spin.isReinitFreeSpin)
			{
				EffectCount[1] = 1;
				EffectCount[8] = 1;
			}

			if (spin.isEndFreeSpin)
			{
				EffectCount[3] = 1;
			}

			InResult = true;
			EffectActive = 0;
		}

		public override void OnSpinEnd()
		{
			base.OnSpinEnd();
		}

		public override void OnEffectEnd()
		{
			base.OnEffectEnd();
		}

		public override void ReelSnap()
		{
			// Ignored until the result is in, or while a level-up effect runs.
			if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
			{
				return;
			}

			if (InResult)
			{
				// Moves SpinAge forward and makes sure ActiveReel is at least 0 before reels are
				// stopped from it.
				SpinAge = 0.51f;
				if (ActiveReel < 0)
				{
					ActiveReel = 0;
				}
			}

			// Only reels before the first one ScatterCheck marked are stopped, so the marked reel
			// and those after it keep their longer spin.
			int stopCount = Reels.Count;

			for (int k = 0; k < Reels.Count; k++)
			{
				if (Reels[k].bSlotIndicateFirst)
				{
					stopCount = k;
					break;
				}
			}

			for (int i = ActiveReel; i < stopCount; i++)
			{
				if (!Reels[i].Completed())
				{
					// A reel still at the slot's default minimum distance has it zeroed, so no
					// minimum distance holds back its stop.
					if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
					{
						Reels[i].MinimumRotateDistance = 0f;
					}
					Reels[i].Stop();
				}
			}
		}

		/// <summary>
		/// Resets the scatter counters and sets a longer rotation on the reels after two that hold
		/// scatters unbroken from reel 0, marking the first such reel.
		/// </summary>
		public override void ScatterCheck()
		{
			MRGame mrgame = (MRGame)CGame.Instance;
			mrgame.ScatterCnt = 0;
			mrgame.ScatterCntReel = 0;
			SpinData spin = CGameManager.Instance.CurrentSpinData;

			int counter = 0;
			int hitReels = 0;
			bool check = false;
			for (int n = 0; n < Reels.Count; n++)
			{
				// Tested before reel n's own rows are read, so only reels after the second hitting
				// reel get the predicted distance. Example on five reels: scatters on reels 0 and
				// 1 give hitReels 2 at n = 2, so reels 2 to 4 spin longer and reel 2 is marked
				// first.
				if (Math.Max(counter, hitReels) >= 2)
				{
					Reels[n].MinimumRotateDistance = MinimumRotateDistancePredict;
					if (!check)
					{
						Reels[n].bSlotIndicateFirst = true;
						check = true;
					}
				}
				// A reel counts while the scatters (1024, 2048) run unbroken from reel 0, as in
				// MRGame.OnReelStop.
				for (int row = 0; row < RowCount; row++)
				{
					// syms is laid out by row, so row r of reel n sits at r times reel count plus
					// n. The n == hitReels test counts a reel once even with several scatters, and
					// stops counting after a reel without one.
					int sym = spin.syms[Reels.Count * row + n];
					if ((sym == 1024 || sym == 2048) && n == hitReels)
					{
						hitReels++;
					}
				}
			}
		}

		public override void setChoicefromInfo()
		{
			SpinData spin = CGameManager.Instance.CurrentSpinData;
			// The info text shows the first spin of the free game, and its total depends on
			// ChoiceNum.
			if (ChoiceNum == 1)
			{
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + spin.freespin;
			}
			else if (ChoiceNum == 2)
			{
				// Choice 2 shows a third of the free spins, rounded up. For example, 10 spins show
				// as 1/4.
				double mnum = (double)spin.freespin / 3.0;
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + Math.Ceiling(mnum);
			}
			else
			{
				SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/9";
			}
			SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
		}


	}
}
