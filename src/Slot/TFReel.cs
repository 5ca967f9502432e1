/*
 * Reel for the jewel machine whose strips alternate symbols with blanks. Spin resumes the strip
 * just after the symbol at RealtimeValues[4]. During free movement, SymbolShiftDown keeps symbols
 * and blanks alternating. ReelBounceDN plays a wild sound for each wild the result puts in this
 * reel's middle rows, then tweens the landing bounce.
 */
using UnityEngine;
using DG.Tweening;
using SytaTo;

namespace SytaTo.Slot {
	public class TFReel : CReel {
		bool respinReel;

		public override void SymbolShiftDown (int addedValue, bool force = false)
		{
			for (int i = 0; i < game.RowCount + 1; i++) {
				if (i == game.RowCount) {
					// Unforced shifts alternate: a blank on top is followed by the strip symbol,
					// and anything else by a blank. Forced shifts, used for the result, place the
					// given value.
					if (!force) {
						if (RealtimeValues [i] == TFSlot.TF_BLANK) {
							SetSymbol (i, addedValue, force);
						} else {
							SetSymbol (i, TFSlot.TF_BLANK, force);
						}
					} else {
						SetSymbol (i, addedValue, force);
					}
				} else {
					// Rows below the top copy the sprite from the row above and snap back to their
					// fixed position, which moves the visible column down one row.
					Symbols [i].GetComponent<SpriteRenderer>().sprite = Symbols [i + 1].GetComponent<SpriteRenderer>().sprite;
				}
				Symbols [i].transform.localPosition = SymbolPos [i];
			}
		}

		/// <summary>
		/// Returns the index after the last occurrence of value in this reel's strip, wrapping to
		/// 0. On strip 0, which ends with TF_BLANK, a blank gives 0. A value not in the strip gives
		/// 1.
		/// </summary>
		public int GetPosReelStripSymbol1(int value)
		{
			int currentPos = 0;
			int nextPos = 0;

			for (int i = 0; i < game.ConstReel [ID].Length; i++) {
				if (game.ConstReel [ID] [i] == value) {
					currentPos = i;
				}
			}

			if (currentPos + 1 == game.ConstReel [ID].Length) {
				nextPos = 0;
			} else {
				nextPos = currentPos + 1;
			}
			
			return nextPos;
		}
		
		public override void Spin ()
		{
			ChangeReel (true);
			
			BreakY = 0;
			Speed = 0;
			
			int rndSpeed = Random.Range(0,1);
			if(rndSpeed > 0)
			{
				MinimumRotateDistance = game.MinimumRotateDistance;
			}
			else
			{
				MinimumRotateDistance = (game.MinimumRotateDistance -  6);
			}

			SpinData sd = CGameManager.Instance.CurrentSpinData;
			respinReel = false;
			// A respin adds 30 to the distance, so the reel turns well past the normal minimum.
			if (sd != null && sd.extras != null && sd.respin > 0) {
				respinReel = true;
			}

			if (respinReel) {
				MinimumRotateDistance = game.MinimumRotateDistance + 30;
			}

			bSlotIndicateFirst = false;
			StopOffset = 0;
			
			Vector3 pos = tr.localPosition;
			pos.y = 0;
			tr.localPosition = pos;

			ReelStripPos = GetPosReelStripSymbol1(RealtimeValues[4]);
			
			SetSymbol(game.RowCount, GetReelStripSymbol(), false);
			InSpin = true;
			InStop = false;
			
			State = REEL_STATE_BOUNCE_UP;
			BounceComplete ();
		}
		
		public override void ReelBounceDN()
		{
			SoundPlayer.Instance.SoundPlayByName ("ReelStop");

			SpinData sd = CGameManager.Instance.CurrentSpinData;

			// syms is laid out row by row over three reels, so i % 3 is the reel and i / 3 the
			// row. Rows 0 and 4 are skipped.
			for (int i = 0; i < sd.symn; i++) {
				if (i % 3 == ID && i / 3 != 0 && i / 3 != 4 && sd.syms[i] == TFGame.TRIPLEJEWEL_WIL) {
					SoundPlayer.Instance.SoundPlayByName("Wild0");
				}
			}
			
			if (game.DefaultFrame && game.DefaultFrame.activeSelf) {
				if (game.DefaultReelBG.Count > 0) {
					if (game.DefaultReelBG [ID]) {
						game.DefaultReelBG [ID].SetBool ("IsMove", false);
					}
				}
			} else {
				if (game.FreeSpinFrameReelBG.Count > 0) {
					if (game.FreeSpinFrameReelBG [ID]) {
						game.FreeSpinFrameReelBG [ID].SetBool ("IsMove", false);
					}
				}
			}
			

			State = REEL_STATE_BOUNCE_DN;
			StopCoroutine(updateReel);

			tr.DOLocalMoveY(UpBounceY * -2.0f, 0.3f, false).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
		}

		protected override void DNBounceComplete()
		{
			base.DNBounceComplete();
		}
	}
}
