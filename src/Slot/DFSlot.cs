/*
 * Sets the reel strips for three reels and settles each spin result. CheckWin resets the win
 * counters and then calls calcPay, which moves any pay on line -1 out of the spin total and into
 * FreeSpinTotalWins. CheckWin then queues effects 0 and 7 from the result, credits the remaining
 * total to Balance and GameWin, and marks the result ready.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SytaTo.Slot
{
	public class DFSlot : CSlot 
	{
		public const int DFJEWEL_BLANK = 32768;
		public override void setReelStrip()
		{
			ConstReel = new List<int[]>();
			// Each strip alternates a symbol with DFJEWEL_BLANK, so every second stop is blank.
			ConstReel.Add (new int[] {1, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 8, DFJEWEL_BLANK, 64, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 16, DFJEWEL_BLANK, 16, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 32, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 8, DFJEWEL_BLANK});
			ConstReel.Add (new int[] {1, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 8, DFJEWEL_BLANK, 64, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 16, DFJEWEL_BLANK, 8, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 32, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 16, DFJEWEL_BLANK});
			ConstReel.Add (new int[] {1, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 32, DFJEWEL_BLANK, 4, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 16, DFJEWEL_BLANK, 8, DFJEWEL_BLANK, 64, DFJEWEL_BLANK, 2, DFJEWEL_BLANK, 8, DFJEWEL_BLANK, 128, DFJEWEL_BLANK});
		}

		private void calcPay(SpinData sd)
		{
			if(sd.pays == null)
				return;

			for(int i = 0; i < sd.pays.Length; i ++)
				if(sd.pays [i].line == -1)
				{
					sd.totalPay -= sd.pays [i].pay;
					// Each line -1 pay is subtracted, but this is assigned, not added; pays of 50
					// and 30 lower totalPay by 80 and leave 30 here.
					FreeSpinTotalWins = sd.pays [i].pay;
				}
		}
		public override void CheckWin()
		{
			WinOffset = 0;
			WinShowAge = 0;
			FreeSpinTotalWins = 0;

			ReelEffectActive (false);
			SpinData sd = m_gm.CurrentSpinData;
			calcPay (sd);
			if (sd.totalPay > 0.001f)
				EffectCount [0] = 1;

			if (sd.isWheel == true)
			{	
				EffectCount [7] = 1;
			}

			Balance += sd.totalPay;
			GameWin += sd.totalPay;

			InResult = true;
			EffectActive = 0;
		}
	}

}
