/*
 * Slot logic for the three-reel jewel machine. setReelStrip builds three strips that interleave
 * symbol bits with TF_BLANK. ScatterCheck gives later reels a longer predicted turn once a scatter
 * has been seen. ReelSnap then stops reels early only up to the first reel flagged for
 * anticipation. CheckWin credits the win and resets the counters that ShowEachPayLine and
 * ShowAllPayLine rely on. These two highlight wins using the dim overlay, the line renderer, the
 * marker set and symbol animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SytaTo;

namespace SytaTo.Slot
{
    public class TFSlot : CSlot
    {
        /// <summary>
        /// Text target for the jackpot amount.
        /// </summary>
        public Text jeckpotText;   
        public const int TF_BLANK = 0x8000;
        
	public GameObject Dimmed;

		public TFPayLineMarker Markers;

		public override void setReelStrip()
		{
			ConstReel = new List<int[]>();
            
			// Strip values are the symbol bits from TFGame: 16 for the WIL bit, 1, 2 and 4 for the
			// three MI bits, and 8 for HI1.
			ConstReel.Add( new int[] { 16, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 4, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 1, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 4, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 1, TF_BLANK });
			ConstReel.Add( new int[] { 16, TF_BLANK, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 4, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 2, TF_BLANK, 4, TF_BLANK, 2, TF_BLANK, TF_BLANK, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 4, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 2, TF_BLANK, 4, TF_BLANK, 2, TF_BLANK, TF_BLANK } );
			
			ConstReel.Add( new int[] { 16, TF_BLANK, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 4, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, TF_BLANK, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, 4, TF_BLANK, 8, TF_BLANK, 8, TF_BLANK, 1, TF_BLANK, 2, TF_BLANK, 1, TF_BLANK, TF_BLANK });	
		}

		public override void InitSlot()
		{
			Dimmed.SetActive(false);
		}

		public override void StartMissFreeSpin(SpinData sd)
		{
			// Only a pending free-spin game is resumed; other free-game kinds do nothing here.
			if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
				StartFreeSpin();
		}
		
		public override void StartFreeSpin()
		{
			SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1, true);
			CBottomUI.Instance.AnimationShow();
			CSlot.Instance.FreeSpinFrame.SetActive(true);
		}
		

		public void playScatterSymbolAni(int reel)
		{
			// Covers rows 1 to RowCount-2 only, hiding a symbol's sprite when it has a "Waiting"
			// child and showing that child.
			for(int i = 1; i < RowCount - 1; i++)
			{
				if ( ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true ) ) {
					Reels[reel].Symbols[i].GetComponent<SpriteRenderer> ().enabled = false;	
					ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting", true ).SetActive(true);
				}
			}
		}

		public override void ShowAllPayLine()
		{
			Dimmed.SetActive (true);
			stopSymbolAni ();
			Markers.hideLine ();
			for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++) {
				PayData pay = m_gm.CurrentSpinData.pays [i];
				// pay.pos is passed to playSymbolAni as a binary string of its bits. A line of -2
				// means a pay with no drawn line, so only its symbols animate.
				string posStr = Convert.ToString(pay.pos, 2);

				if (pay.line > -1) {
					lines.ShowLine (pay.line, false);
					Markers.ShowLine (pay.line, false);
					playSymbolAni (posStr);

				} else if (pay.line == -2) {
					playSymbolAni (posStr);
				}
			}
		}

		public override void ShowEachPayLine()
		{
			Dimmed.SetActive (true);
			if (EffectActive == 0) {
				InEffectShow = false;
				EffectActive++;
			}
			if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null) {
				return;
			}
			if (m_gm.CurrentSpinData.pays.Length == 0) {
				return;
			}
			// WinOffset is used as a 1-based index. CheckWin resets it to 0, so it must be
			// advanced to at least 1 before this runs.
			PayData pay = m_gm.CurrentSpinData.pays [WinOffset - 1];
			string posStr = Convert.ToString(pay.pos, 2);
			
			if (pay.line > -1) {
				stopSymbolAni ();
				lines.ShowLine (pay.line);
				Markers.ShowLine (pay.line);
				playSymbolAni (posStr);
			} else if (pay.line == -2) {
				stopSymbolAni ();
				MatchLineHide();
				playSymbolAni (posStr);
			}

		}
		
		public override void MatchLineHide()
		{
			if (lines) {
				lines.hideLine ();
			}
			if (Markers) {
				Markers.AllShowLine ();
			}
			stopSymbolAni ();
		}

		public override void CheckWin()
		{
			WinOffset = 0;
			WinShowAge = 0;
			
			ReelEffectActive (false);
			SpinData sd = m_gm.CurrentSpinData;
			
			// Adds the spin's total pay to both the balance and the running win. The first effect
			// slot is queued only for a positive pay.
			Balance += sd.totalPay;
			GameWin += sd.totalPay;
			
			if ((float)sd.totalPay > 0.001f) {
				EffectCount [0] = 1;
			}
			
			InResult = true;
			EffectActive = 0;
		}
		
		public override void ReelSnap()
		{
			if (!CSlot.Instance.InResult || InLevelUpEffect) {
				return;
			}
			if (InResult) {
				SpinAge = +0.51f;
				if (ActiveReel < 0) {
					ActiveReel = 0;
				}
			}
			
			// Snapping stops at the first reel flagged by ScatterCheck, so anticipation reels keep
			// their long turn. Reels before it that still carry the slot's distance have it
			// cleared before Stop.
			int ExtraReelCount = Reels.Count;
			for (int i = 0; i < Reels.Count; i++) {
				if (Reels [i].bSlotIndicateFirst) {
					ExtraReelCount = i;
					break;
				}
			}
			for (int i = ActiveReel; i < ExtraReelCount; i++) {
				if (!Reels [i].Completed ()) {
					if (MinimumRotateDistance == Reels [i].MinimumRotateDistance) {
						Reels [i].MinimumRotateDistance = 0;
					}	
					Reels [i].Stop ();
				}
			}
		}

		public override int BigwinType(int Type)
		{
			ulong BigPay = 0;
			
			BigPay = getBigWinPay(Type);

			if (CGameManager.Instance.CurrentSpinData.jackpot > 0) {
				return 3;
			}
			
			// With TotalBet 100, a pay of 3500 reaches 30× but not 50×, so the type is 2. A
			// jackpot is always type 3.
			if (BigPay >= (ulong)CSlot.Instance.TotalBet * 50) {
				return 3;
			} else if (BigPay >= (ulong)CSlot.Instance.TotalBet * 30) {
				return 2;
			} else if (BigPay >= (ulong)CSlot.Instance.TotalBet * 10) {
				return 1;
			} else {
				return 0;
			}
		}

		public override void ScatterCheck()
		{
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			int scatter = 0;
			int scatterMIN = 0;
			bool TFScatterFirst = false;
			for (int reel = 0; reel < Reels.Count; reel++) 
			{
				// The check runs before the current reel is counted, so a scatter on reel 0
				// affects reels 1 and 2. The first affected reel is flagged with
				// bSlotIndicateFirst.
				if (Math.Max (scatter, scatterMIN) >= 1) {
					Reels[reel].MinimumRotateDistance = MinimumRotateDistancePredict;	
					if (TFScatterFirst == false) {
						Reels[reel].bSlotIndicateFirst = true;
						TFScatterFirst = true;
					}
				}
				for (int i = 0; i < RowCount; i++)
				{
					if (i == 0 || i == 4) {
						continue;
					}
					// Rows 0 and 4 are skipped, and syms is indexed row by row as Reels.Count ×
					// row + reel.
					int symbol = sd.syms [Reels.Count * i + reel];

					if (symbol == GetSatterCode ()) {
						scatter++;
					}
				}
			}
		}
	}
	
}
