/*
 * Reel for this slot, built on CReel. It picks a random starting point on the reel strip and can
 * dim the symbols. It swaps between parked symbols and final-value symbols, so ChangeReel(false)
 * must come before ChangeReel(true). It resolves sprites with a fallback and resets its state at
 * the start of each spin.
 */
using UnityEngine;
using LitJson;

namespace SytaTo.Slot
{
	public class GSReel : CReel
	{
		public override void SetSymbolRandom ()
		{
			// Fills RowCount + 1 rows, wrapping around the strip; with a length of 20, a start of
			// 19 and RowCount 3, the indices are 19, 0, 1, 2.
			int redTmpSym = Random.Range (0, game.ConstReel [ID].Length);
			ReelStripPos = redTmpSym;
			for (int i = 0; i < game.RowCount + 1; i++) {

				int y = (int)game.ConstReel [ID] [(i + redTmpSym) % game.ConstReel [ID].Length];
				SetSymbol (i, y, true);
				RealtimeValues [i] = y;
			}
		}

		public void setAlphaSymbos(bool isAlpha = true) {
			float a = 1.0f;
			float c = 1.0f;
			// Dimming halves RGB and keeps alpha at 1; the extra row is then redrawn from the
			// strip.
			if (isAlpha) {	
				c = 0.5f;	
			}

			for (int i = 0; i < Symbols.Length; ++i)
				Symbols [i].GetComponent<SpriteRenderer> ().color = new Color(c, c, c, a);

			SetSymbol (game.RowCount, GetReelStripSymbol (), false);
		}

		public override void ChangeReel (bool start)
		{
			// The replacement symbols made by the false branch are unspawned and the parked ones
			// are put back with their final values.
			if (start) {
				for (int i = 0; i < TmpSymbols.Length; i++)
				{
					if (TmpSymbols [i] != null)
					{
						CObjectPool.Unspawn (Symbols [i]);
						Symbols [i] = TmpSymbols [i];
						Symbols [i].SetActive (true);
						SetSymbol (i, FinalValues [i], true);
					}
				}
				// The extra row is reactivated only when Symbols holds exactly one more entry than
				// TmpSymbols.
				if (Symbols.Length == TmpSymbols.Length + 1)
				{
					Symbols[FinalValues.Length].SetActive(true);
				}
			}
			else {
				// The current symbols are parked hidden and ChangeSymbol fills each slot with its
				// final value.
				for (int i = 0; i < FinalValues.Length; i++) {
					TmpSymbols [i] = Symbols [i];
					TmpSymbols [i].SetActive (false);
					Symbols [i] = null;
					ChangeSymbol (i, FinalValues [i], false);
				}
				if (Symbols.Length == FinalValues.Length + 1)
				{
					Symbols[FinalValues.Length].SetActive(false);
				}
			}
		}

		public override void SetSymbol (int y, int Value, bool lastSym = false)
		{
			if (Value == 131072)
				Value = (int)Mathf.Pow (2.0f, Random.Range (0, 4));
			
			RealtimeValues [y] = Value;
			try {
				if (game.isBlurReel && !lastSym) {
					Symbols [y].GetComponent<SpriteRenderer> ().sprite = CObjectPool.getSprite (game.GetBlurSymbolByCode (Value).prfab);
				} else {
					Symbols [y].GetComponent<SpriteRenderer> ().sprite = CObjectPool.getSprite (game.GetSymbolByCode (Value).prfab);
				}
			} catch {
				
				// Any exception from the lookup falls back to the sprite for code 1.
				Symbols [y].GetComponent<SpriteRenderer> ().sprite = CObjectPool.getSprite (game.GetSymbolByCode (1).prfab);
			}
		}

		public override void Spin ()
		{
			BreakY = 0;
			Speed = 0;
			for (int i = 0; i < TmpSymbols.Length; i++) {

				// Slots with no parked symbol are redrawn blurred from their current values, while
				// parked references are simply cleared.
				if (TmpSymbols [i] == null)
				{
					if (RealtimeValues.Length > i)
					{
						SetSymbol(i, RealtimeValues[i], false);
					}
				}
				else {
					TmpSymbols[i] = null;
				}
			}
			if (ID == 0) {
				// Reel 0 has no minimum rotation distance; the other reels use the game's.
				MinimumRotateDistance = 0;
			} else {
				MinimumRotateDistance = game.MinimumRotateDistance;
			}
			bSlotIndicateFirst = false;
			StopOffset = 0;
			Vector3 localPosition = tr.localPosition;
			localPosition.y = 0;
			tr.localPosition = localPosition;
			InSpin = true;
			InStop = false;
			State = REEL_STATE_BOUNCE_UP;
			BounceComplete ();
		}
	}
}
