/*
 * Reel that scrolls its symbols down each frame in a coroutine and lands on the final values. It
 * can be switched to acceleration speed through isAcce, which BFGames sets when enough scatters
 * have landed. It also picks blurred or sharp symbol sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class BFReel : CReel
    {
        public bool isAcce;
        public override IEnumerator UpdateReel()
        {
            // One symbol step in scene units, from a size kept in hundredths.
            float symSize = (float)game.SymbolSizePlusMargin / 100f;
            // Runs once per frame until the reel reaches its bounce-down state.
            while (State != CReel.REEL_STATE_BOUNCE_DN)
            {

                // A long frame advances at most 0.03 s of motion, so a hitch cannot skip several
                // symbols at once.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);
                float yPos = tr.localPosition.y;
                // Stopping begins only after a stop request and after the minimum spin distance is
                // used up.
                if (InStop && MinimumRotateDistance <= 0f)
                {
                    // An accelerated reel moves at Acceleration instead of SpeedMax, in both the
                    // stopping and free-spinning phases.
                    if (isAcce)
                    {
                        Speed = Acceleration;
                    }
                    else
                    {
                        Speed = SpeedMax;
                    }
                    float distance = Speed * dt;
                    yPos -= distance;
                    BreakY -= distance;
                    // The first RowCount shifts feed the result symbols in order; one more strip
                    // symbol follows, then the reel starts damping.
                    if (StopOffset < game.RowCount + 1)
                    {
                        if (yPos < -symSize)
                        {
                            yPos += symSize;
                            BreakY += symSize;
                            if (StopOffset < game.RowCount)
                                SymbolShiftDown(FinalValues[StopOffset], true);
                            else
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            StopOffset++;
                        }
                    }
                    else if (BreakY < (-game.DampingHeight * 2f))
                    {
                        yPos -= UpBounceY;
                        InStop = false;
                        ReelBounceDN();
                    }
                    else if (BreakY < -game.DampingHeight)
                    {
                        yPos = 2f * -game.DampingHeight - BreakY;
                    }
                    else
                    {
                        yPos = BreakY;
                    }
                }
                else
                {
                    if (isAcce)
                    {
                        Speed = Acceleration;
                    }
                    else
                    {
                        Speed = SpeedMax;
                    }
                    float distance = Speed * dt;
                    yPos -= distance;
                    // Distance counts toward the minimum rotation only after a stop has been
                    // requested.
                    if (InStop)
                        MinimumRotateDistance -= distance;
                    // When a whole symbol has scrolled off, the reel moves up one step and a new
                    // strip symbol enters, keeping the reel within one symbol.
                    if (yPos < -symSize)
                    {
                        yPos += symSize;
                        SymbolShiftDown(GetReelStripSymbol(), false);
                    }

                }
                // yPos is the target height, so subtracting the current height turns it into the
                // offset for Translate.
                yPos -= tr.localPosition.y;
                tr.Translate(0, yPos, 0);
                yield return null;
            }
        }

        public override void SetSymbol(int y, int Value, bool lastSym = false)
        {
            // The logical value is stored before the sprite lookup, so it is kept even if the
            // lookup throws.
            RealtimeValues[y] = Value;
            try
            {
                // Blurred sprites are used while spinning; lastSym forces the sharp one for a
                // landing symbol.
                if (game.isBlurReel && !lastSym)
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetBlurSymbolByCode(Value).prfab);
                else
                    Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
            }
            catch
            {
                // Any lookup failure falls back to symbol code 1's sprite so the slot is not left
                // showing a stale image.
                Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(1).prfab);
            }

        }



    }
}
