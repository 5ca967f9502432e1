/*
 * Reel whose new symbol at index RowCount follows a WILD pattern. Unforced shifts alternate that
 * slot between WILD and the supplied symbol. Spin starts the strip at an even or odd position
 * depending on whether the last row shows WILD.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class DFReel : CReel
    {
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < game.RowCount + 1; i++)
            {
                // Without force, the entering slot flips: a WILD there becomes addedValue, and
                // anything else becomes WILD. With force, addedValue is always used.
                if (i == game.RowCount)
                {
                    if (!force)
                    {
                        if (RealtimeValues[i] == (int)CData.Symbols.WILD)
                        {
                            SetSymbol(i, addedValue, force);
                        }
                        else
                        {
                            SetSymbol(i, (int)CData.Symbols.WILD, force);				
                        }
                    }
                    else
                    {
                        SetSymbol(i, addedValue, force);
                    }
                }
                else
                {
                    // Each lower index takes the sprite of the next index, and every symbol is put
                    // back at its SymbolPos afterwards.
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }
                Symbols[i].transform.localPosition = SymbolPos[i];
            }
        }

        public override void Spin()
        {
            ChangeReel(true);
            BreakY = 0;
            Speed = 0;

            if (ID == 0)
            {
                MinimumRotateDistance = 0;
            }
            else
            {
                MinimumRotateDistance = game.MinimumRotateDistance;
            }
            bSlotIndicateFirst = false;
            StopOffset = 0;

            Vector3 rrpos = tr.localPosition;
            rrpos.y = 0;
            tr.localPosition = rrpos;

            ReelStripPos = UnityEngine.Random.Range(0, game.ConstReel[ID].Length);
            // Start position is even when the last row holds WILD and odd otherwise. A draw of 7
            // with WILD becomes 8; a draw of 4 without it becomes 5.
            if (RealtimeValues[game.RowCount - 1] == (int)CData.Symbols.WILD)
            {
                if (ReelStripPos % 2 == 1)
                {
                    ReelStripPos++;
                }
            }
            else
            {
                if (ReelStripPos % 2 == 0)
                {
                    ReelStripPos++;
                }
            }
            SetSymbol(game.RowCount, GetReelStripSymbol(), false);

            InSpin = true;
            InStop = false;

            State = REEL_STATE_BOUNCE_UP;
            BounceComplete();
        }	
    }
}
