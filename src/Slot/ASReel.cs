/*
 * A reel that changes how symbols shift during a spin and where the reel strip restarts.
 * SymbolShiftDown moves each sprite down one position and fills the extra top slot from the strip
 * or with the value 32768. Spin resets the reel's motion and restarts the strip just after the
 * symbol currently at position 4, then starts the bounce-up state.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot {
	public class ASReel : CReel
	{

		private int[] symbolIndex = new int[]{ 1, 2, 4, 8, 16};

		public ASReel() : base()
		{
		}

		/// <summary>
		/// Without force, the top slot alternates: if it holds 32768 it takes addedValue, and
		/// otherwise it is set to 32768.
		/// </summary>
		public override void SymbolShiftDown(int addedValue, bool force = false)
		{
			for (int i = 0; i < game.RowCount + 1; i++)
			{
				if (i == game.RowCount)
				{
					if (force == false)
					{
						if (RealtimeValues[i] == 32768)
						{
							SetSymbol(i, addedValue, force);
							continue;
						}
						else
						{
							SetSymbol(i, 32768, force);
							continue;
						}
					}
					else
					{
						SetSymbol(i, addedValue, force);
						continue;
					}
				}
				else
				{
					Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
				}

				Symbols[i].transform.localPosition = SymbolPos[i];
			}
		}

		/// <summary>
		/// Returns the index that follows the last match of value and wraps to 0 at the end. For
		/// strip [5,7,5,9], value 5 gives 3 and value 9 gives 0; no match gives 1.
		/// </summary>
		public int GetPosReelStripSymbol1(int value)
		{
			int reelStripPos = 0;
			int selectStripNum = 0;
			for (int i = 0; i < game.ConstReel[ID].Length; i++)
			{
				if (game.ConstReel[ID] [i] == value) 
				{
					reelStripPos = i;
				}
			}

			if (reelStripPos + 1 == game.ConstReel [ID].Length)
				selectStripNum = 0;
			else
				selectStripNum = reelStripPos + 1;

			return selectStripNum;
		}

		public override void Spin()
		{
			ChangeReel(true);
			BreakY = 0;
			Speed = 0;

			// Reel 0 gets no minimum rotation, so only the later reels can be held back by the
			// game's distance.
			if (ID == 0) {
				MinimumRotateDistance = 0;
			} else {
				MinimumRotateDistance = game.MinimumRotateDistance;
			}

			bSlotIndicateFirst = false;
			StopOffset = 0;
			Vector3 pos = tr.localPosition;
			pos.y = 0;
			tr.localPosition = pos;

			ReelStripPos = GetPosReelStripSymbol1(RealtimeValues[4]);
			SetSymbol(game.RowCount, GetReelStripSymbol());

			InSpin = true;
			InStop = false;
			State = REEL_STATE_BOUNCE_UP;

			// BounceComplete is called directly, without waiting for a bounce animation.
			BounceComplete();
		}
	}
}
