/*
 * Spins one reel whose strip alternates symbols and blanks. Spin starts from a random strip
 * position whose parity follows whether row RowCount - 1 is blank. Reel 0 skips the minimum spin
 * distance. ReelBounceDN plays a sound when code 32 lands on row 2 of reel 0 or 1.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class MFReel : CReel
    {
		public override void SymbolShiftDown(int addedValue, bool force = false)
		{
			for (int i = 0; i < game.RowCount + 1; i++)
			{
				if (i == game.RowCount)
				{
					if (!force)
					{
						if (this.RealtimeValues[i] == (int)Symbol.blank)
						{
							SetSymbol(i, addedValue, force);
						}
						else
						{
							SetSymbol(i, (int)Symbol.blank, force);
						}
					}
					else
					{
						SetSymbol(i, addedValue, force);
					}
				}
				else
				{
					
					this.Symbols[i].GetComponent<SpriteRenderer>().sprite = this.Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
				}


				this.Symbols[i].transform.localPosition = this.SymbolPos[i];
			}
		}
		public override void Spin()
		{
			ChangeReel(true);
			this.BreakY = 0.0f;
			this.Speed = 0.0f;
			// Reel 0 may stop as soon as InStop is set; the others first spin
			// game.MinimumRotateDistance.
			if (this.ID == 0)
			{
				this.MinimumRotateDistance = 0.0f;
			}
			else
			{
				this.MinimumRotateDistance = game.MinimumRotateDistance;
			}
			this.bSlotIndicateFirst = false;
			this.StopOffset = 0;
			Vector3 src = this.tr.localPosition;
			src.y = 0.0f;
			this.tr.localPosition = src;

			this.ReelStripPos = UnityEngine.Random.Range(0, game.ConstReel[ID].Length);
			// Even when row RowCount - 1 is blank, odd otherwise; in the MFSlot strips even
			// positions hold symbols and odd ones MF_BLANK.
			if (RealtimeValues[game.RowCount - 1] == (int)Symbol.blank)
			{
				if (ReelStripPos % 2 == 1)
					ReelStripPos += 1;
			}
			else
			{
				if (ReelStripPos % 2 == 0)
					ReelStripPos += 1;
			}
			

			SetSymbol(game.RowCount, GetReelStripSymbol());

			InSpin = true;
			InStop = false;

			State = REEL_STATE_BOUNCE_UP;
			BounceComplete();
		}

        public override void ReelBounceDN()
        {
            base.ReelBounceDN();
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (sd.syms == null)
                return;
            // Index i is reel i % 3, row i / 3; only row 2 of this reel is checked.
            for (int i = 0; i < sd.symn; i++)
            {
                if (i % 3 == ID)
                {
                    if (i / 3 != 2)
                        continue;
                    if (sd.syms[i] == 32 && ID<2)
                    {
                        SoundPlayer.Instance.SoundPlayByName("2xSymbol");
                    }
                }
            }
        }

    }
}
