/*
 * Scrolls one reel of this slot and fills it from a fixed symbol strip. UpdateReel is a per-frame
 * coroutine that moves the reel down. Each time the reel passes one symbol height, it shifts every
 * slot down and feeds a new symbol in at the top. Once a stop is requested and the minimum
 * distance is used up, it feeds the final values, overshoots, bounces back and ends in
 * ReelBounceDN. Strip code 8192 becomes a random lowSym entry each time it is read, and
 * changeZindex moves code 4096 symbols to negative z by row.
 */
using System.Collections;
using SytaTo.Common;
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class BCReel : CReel
    {
        /// <summary>
        /// Whenever strip code 8192 is read, one of these codes replaces it at random.
        /// </summary>
        private int[] lowSym = { 1, 2, 4, 8 };

        public override IEnumerator UpdateReel()
        {
            // One symbol height plus margin, scaled by 1/100, is the distance that triggers a
            // shift.
            float symSize = game.SymbolSizePlusMargin / 100f;
            while (State != REEL_STATE_BOUNCE_DN)
            {
                // For example, at 20 fps a dt of 0.05 is capped at 0.03, so one frame moves the
                // reel at most SpeedMax * 0.03.
                float dt = Mathf.Min(Time.deltaTime, 0.03f); // character jump at low frame rate (<30 fps).

                float yPos = tr.localPosition.y;

                if (InStop && MinimumRotateDistance <= 0)
                {
                    Speed = SpeedMax;
                    float moveAmount = Speed * dt;
                    yPos -= moveAmount;
                    BreakY -= moveAmount;

                    // Stop shifts feed FinalValues[0] to FinalValues[RowCount-1] and then one
                    // strip symbol into the extra slot; after RowCount + 1 shifts, the bounce
                    // branches take over.
                    if (StopOffset < game.RowCount + 1)  // Stop sequentially.
                    {
                        if (yPos < -symSize)
                        {
                            yPos += symSize;
                            BreakY += symSize;
                            if (StopOffset < game.RowCount)
                            {
                                SymbolShiftDown(FinalValues[StopOffset], true);
                            }
                            else
                            {
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            }

                            StopOffset += 1;
                        }
                    }
                    else if (BreakY < -game.DampingHeight * 2) // Stop bounce directly
                    {
                        // BreakY is the overshoot below rest. Down to -DampingHeight, yPos follows
                        // it; between -D and -2D it mirrors back up, e.g. D 0.2 and BreakY -0.3
                        // give yPos -0.1. Past -2D the reel snaps to 0 and stops.
                        yPos = 0f;
                        InStop = false;
                        InSpin = false;
                        ReelBounceDN();
                    }
                    else if (BreakY < -game.DampingHeight) // Bounce
                        yPos = -game.DampingHeight * 2 - BreakY;
                    else
                        yPos = BreakY;
                }
                else // Normal rotation.
                {
                    Speed = SpeedMax;
                    float moveAmount = Speed * dt;
                    
                    yPos -= moveAmount;
                    // MinimumRotateDistance counts down only after a stop is requested, so the
                    // reel still travels that far before the stop shifts begin.
                    if (InStop)
                        MinimumRotateDistance -= moveAmount;
                    
                    if (yPos < -symSize)
                    {
                        yPos += symSize;
                        SymbolShiftDown(GetReelStripSymbol(), false);
                    }
                }
                // yPos becomes the difference from the current local y, which Translate applies as
                // a move.
                yPos -= tr.localPosition.y;
                tr.Translate(0, yPos, 0);
                yield return null;
            }
        }

        public override int GetReelStripSymbol()
        {
            // ReelStripPos advances on every read and wraps by modulo over the strip length.
            int ret = game.ConstReel[ID][(ReelStripPos++) % game.ConstReel[ID].Length];

            if (ret == 8192)
            {
                ret = lowSym[Random.Range(0, lowSym.Length)];
            }

            return ret;
        }

        public override void SetSymbolRandom()
        {
            // Picks a random strip offset and fills slots 0 to RowCount from it, wrapping past the
            // end of the strip.
            int randPos = Random.Range(0, game.ConstReel[ID].Length);
            ReelStripPos = randPos;

            for (int i = 0; i < game.RowCount + 1; ++i)
            {
                int value = game.ConstReel[ID][((i + randPos) % game.ConstReel[ID].Length)];

                if (value == 8192)
                {
                    value = lowSym[Random.Range(0, lowSym.Length)];
                }

                SetSymbol(i, value, false);
                RealtimeValues[i] = value;
            }
        }

        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Lower slots take only the sprite of the slot above, while the top slot RowCount
            // receives the new symbol through SetSymbol.
            for (int i = 0; i < game.RowCount + 1; ++i)
            {
                if (i == game.RowCount)
                {
                    SetSymbol(i, addedValue, force);
                }
                else
                {
                    Symbols[i].GetComponent<SpriteRenderer>().sprite = Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }

                changeZindex(i, addedValue, Symbols[i]);
            }
        }

        /// <summary>
        /// Code 4096 gets z of -0.1 per row below row 3, e.g. row 0 gives -0.3, row 2 gives -0.1
        /// and row 3 gives 0. Other codes sit at z 0, and only the world z changes.
        /// </summary>
        void changeZindex(int y, int value, GameObject game)
        {
            float z = -0f;
            int idx = 3;
           Vector3 pos;
            pos = new Vector3();

            if (value == 4096)
            {
                z = -0.1f * (idx - y);
            }
            else
            {
                z = 0f;
            }

            pos = game.transform.position;
            game.transform.position = new Vector3(pos.x, pos.y, z);
        }

        public override void ChangeSymbol(int y, int Value, bool lastSym = false)
        {
            RealtimeValues[y] = Value;
            // If the spawn throws for any reason, a code 1 symbol is placed by hand at the slot
            // position instead, while RealtimeValues keeps the requested code.
            try
            {
                Symbols[y] = CObjectPool.Spawn(game.GetSymbolByCode(Value).prfab, tr, SymbolPos[y]);

                changeZindex(y, Value, Symbols[y]);
            }
            catch
            {
                var symbol = CObjectPool.Spawn(game.GetSymbolByCode(1).prfab);
                symbol.transform.SetParent(tr);
                symbol.transform.localScale = Vector3.one;
                symbol.transform.localPosition = SymbolPos[y];
                Symbols[y] = symbol;
                Symbols[y].transform.localScale = Vector3.one;
            }


        }

        public override void ReelBounceDN()
        {
            SoundPlayer.Instance.SoundPlayByName("ReelStop");

            // Setting the state also ends the UpdateReel loop; the coroutine is stopped as well
            // before DNBounceComplete runs.
            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            DNBounceComplete();
        }
    }
}
