/*
 * Moves a reel's symbols down while it spins, with a blank between every two symbols. Spin resets
 * the motion and chooses the strip position, and SymbolShiftDown feeds each new symbol in at the
 * top slot, RowCount.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class GD2Reel : CReel
    {
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Slots 0 to RowCount-1 take the sprite from the slot above them. Slot RowCount gets
            // the incoming value, and every slot then snaps back to its rest position.
            for (int i = 0; i < game.RowCount + 1; ++i)
            {
                if (i == game.RowCount)
                {
                    // When not forced, the slot swaps between a blank and addedValue on each
                    // shift, so a blank follows a symbol and a symbol follows a blank. A forced
                    // shift always puts in addedValue.
                    if (force == false)
                    {
                        if (RealtimeValues[i] == GD2Slot.GD_BLANK)
                            SetSymbol(i, addedValue, force);
                        else
                            SetSymbol(i, GD2Slot.GD_BLANK, force);
                    }
                    else
                        SetSymbol(i, addedValue, force);
                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }

                Symbols[i].transform.localPosition = SymbolPos[i];
            }
        }

        public override void Spin()
        {
            ChangeReel(true);
            BreakY = 0f;
            Speed = 0f;
            // Reel 0 has no minimum rotate distance; every other reel takes the game's value,
            // which ScatterCheck may change.
            if (ID == 0)
                MinimumRotateDistance = 0f;
            else
                MinimumRotateDistance = game.MinimumRotateDistance;

            bSlotIndicateFirst = false;

            StopOffset = 0;
            Vector3 v = tr.localPosition;
            v.y = 0;
            tr.localPosition = v;

            ReelStripPos = Random.Range(0, game.ConstReel[ID].Length);
            // In the strips from setReelStrip, even positions hold symbols and odd ones hold
            // GD_BLANK. If row RowCount-1 is blank the position is made even; otherwise it is made
            // odd. This keeps symbols and blanks alternating when the spin starts.
            if (RealtimeValues[game.RowCount - 1] == GD2Slot.GD_BLANK)
            {
                if (ReelStripPos % 2 == 1)
                    ReelStripPos++;
            }
            else
            {
                if (ReelStripPos % 2 == 0)
                    ReelStripPos++;
            }
            SetSymbol(game.RowCount, GetReelStripSymbol(), false);
            InSpin = true;
            InStop = false;

            // The state is set to bounce-up, and BounceComplete is called at once without a bounce
            // animation.
            State = REEL_STATE_BOUNCE_UP;

            BounceComplete();
        }
    }
}
