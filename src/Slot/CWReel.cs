/*
 * Reel behaviour for strips that interleave blank entries. Each shift down moves the sprites one
 * slot and feeds a new value into the top slot. A spin restarts the strip just after the symbol
 * currently in slot 4.
 */
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class CWReel : CReel
    {
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Ascending order matters: slot i copies from slot i + 1 before that slot is
            // rewritten, so sprites move down one place without loss.
            for (int i = 0; i < game.RowCount + 1; ++i)
            {
                if (i == game.RowCount)
                {
                    // Unforced feeds alternate: a blank in the top slot is replaced by addedValue,
                    // and anything else is replaced by a blank.
                    if(!force)
                    {
                        if (RealtimeValues[i] == CWSlot.CW_BLANK)
                            SetSymbol(i, addedValue, force);                      
                        else
                            SetSymbol(i, CWSlot.CW_BLANK, force);
                    }
                    else
                    {
                        SetSymbol(i, addedValue, force);
                    }
                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }

                Symbols[i].transform.localPosition = SymbolPos[i];
                Symbols[i].name = "Symbol" + i;
            }
        }

        /// <summary>
        /// Returns the index after the last match of value, wrapping to 0 at the end; with no match
        /// it returns 1. On reel 0, 520 matches at 0 and 12, giving 13, and CW_BLANK last matches
        /// at 21, giving 0.
        /// </summary>
        public int GetPosReelStripSymbol1(int value)
        {
            int pos = 0, startReelStripPos = 0;
            for(int i=0; i<game.ConstReel[ID].Length; ++i)
            {
                if(game.ConstReel[ID][i] == value)
                {
                    pos = i;
                }
            }

            if(pos+1 == game.ConstReel[ID].Length)
            {
                startReelStripPos = 0;
            }
            else
            {
                startReelStripPos = pos + 1;
            }

            return startReelStripPos;
        }

        public override void Spin()
        {
            ChangeReel(true);
            BreakY = 0f;
            Speed = 0f;
            // The first reel gets no minimum rotation distance.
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
            Vector3 vec = tr.localPosition;
            vec.y = 0;
            tr.localPosition = vec;

            ReelStripPos = GetPosReelStripSymbol1(RealtimeValues[4]);
            SetSymbol(game.RowCount, GetReelStripSymbol(), false);

            InSpin = true;
            InStop = false;
            State = CReel.REEL_STATE_BOUNCE_UP;
            BounceComplete();
        }

        public override void ReelBounceDN()
        {
            base.ReelBounceDN();
            
            // The acceleration loop started in CWGame.PlaySoundAcc stops once the third reel
            // bounces down.
            if (ID == (int)CWSlot.REEL_ID.THIRD)
            {
                if(SoundPlayer.Instance.IsSoundPlaying("Reel_Acc"))
                    SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            }
        }
    }
}
