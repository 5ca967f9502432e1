/*
 * Moves a single reel column by translating its transform each frame, wrapping a symbol down
 * whenever it travels one symbol height. Once a stop is requested and the minimum rotation is used
 * up, it feeds the reel's final values in, then overshoots and damps back. After that it runs a
 * fixed per-frame bounce table and marks the reel as no longer spinning. The top buffer slot holds
 * the next symbol offset by 100 while the reel moves, and it gets the plain code back when the
 * reel lands.
 */
namespace SytaTo.Slot {
    using System.Collections;
    using UnityEngine;

    public class FPReel : CReel {
        /// <summary>
        /// When true, FPGame.OnReelStop skips the jackpot highlight and sound for this reel.
        /// </summary>
        public bool stick;
        /// <summary>
        /// Plain code of the symbol last fed into the top buffer slot; ReelBounceDN puts it back
        /// there when the reel lands.
        /// </summary>
        private int bonuceSymbol;
        private float[] reelDN = new float[] { 0.028614035f, 0.028614035f, -0.041017544f, -0.041017544f, 0.023210526f, 0.023210526f, -0.041017544f, 0f };

        public override IEnumerator UpdateReel()
        {
            float symSize = base.game.SymbolSizePlusMargin / 100f;
            while (base.State != REEL_STATE_BOUNCE_DN)
            {
                // Frame time is capped at 0.03 s so a slow frame cannot move the reel more than
                // one symbol in one step.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);
                float yPos = base.tr.localPosition.y;
                if (base.InStop && (base.MinimumRotateDistance <= 0f))
                {
                    base.Speed = base.SpeedMax;
                    float distance = base.Speed * dt;
                    yPos -= distance;
                    base.BreakY -= distance;
                    // While stopping, the first RowCount wraps insert FinalValues in order, and
                    // one more wrap inserts a strip symbol for the buffer slot.
                    if (base.StopOffset < (base.game.RowCount + 1))
                    {
                        if (yPos < -symSize)
                        {
                            yPos += symSize;
                            base.BreakY += symSize;
                            if (base.StopOffset < base.game.RowCount)
                            {
                                this.SymbolShiftDown(base.FinalValues[base.StopOffset], true);
                            }
                            else
                            {
                                this.SymbolShiftDown(this.GetReelStripSymbol(), false);
                            }
                            base.StopOffset++;
                        }
                    }
                    else if (base.BreakY < (-base.game.DampingHeight * 2f))
                    {
                        yPos = 0f;
                        base.InStop = false;
                        this.ReelBounceDN();
                    }
                    else if (base.BreakY < -base.game.DampingHeight)
                    {
                        yPos = (2f * -base.game.DampingHeight) - base.BreakY;
                    }
                    else
                    {
                        yPos = base.BreakY;
                    }
                }
                else
                {
                    base.Speed = base.SpeedMax;
                    float distance = base.Speed * dt;
                    yPos -= distance;
                    if (base.InStop)
                    {
                        // The stop phase begins only after the requested minimum distance has been
                        // travelled at full speed.
                        base.MinimumRotateDistance -= distance;
                    }
                    if (yPos < -symSize)
                    {
                        yPos += symSize;
                        this.SymbolShiftDown(this.GetReelStripSymbol(), false);
                    }
                }
                // Converted to a delta, because Translate moves the reel relative to where it is.
                yPos -= base.tr.localPosition.y;
                base.tr.Translate(0f, yPos, 0f);
                yield return null;
            }
            yield break;
        }

        public override void ChangeSymbol(int y, int Value, bool lastSym = false)
        {
            base.RealtimeValues[y] = Value;
            try
            {
                // The new symbol comes from the object pool, with a white material and the same
                // 1.035 vertical scale that FPGame uses for jackpot copies.
                GameObject symbol = CObjectPool.Spawn(base.game.GetSymbolByCode(Value).prfab, base.tr, base.SymbolPos[y]);
                symbol.GetComponent<SpriteRenderer>().material.color = Color.white;
                base.Symbols[y] = symbol;
                base.Symbols[y].transform.localScale = new Vector3(1f, 1.035f, 1f);
            }
            catch
            {
                // If spawning fails for any reason, symbol code 1 is placed instead at unit scale,
                // so the slot is never left empty.
                GameObject symbol = CObjectPool.Spawn(base.game.GetSymbolByCode(1).prfab);
                symbol.transform.SetParent(base.tr);
                symbol.transform.localScale = Vector3.one;
                symbol.transform.localPosition = base.SymbolPos[y];
                base.Symbols[y] = symbol;
                base.Symbols[y].transform.localScale = Vector3.one;
            }
        }

        public override void ReelBounceDN()
        {
            SoundPlayer.Instance.SoundPlayByName("ReelStop", 0f, false);
            if (base.game.DefaultFrame && base.game.DefaultFrame.activeSelf)
            {
                if ((base.game.DefaultReelBG.Count > 0) && base.game.DefaultReelBG[base.ID])
                {
                    base.game.DefaultReelBG[base.ID].SetBool("IsMove", false);
                }
            }
            else if ((base.game.FreeSpinFrameReelBG.Count > 0) && base.game.FreeSpinFrameReelBG[base.ID])
            {
                base.game.FreeSpinFrameReelBG[base.ID].SetBool("IsMove", false);
            }
            // The buffer slot gets back the plain code stored by SymbolShiftDown, replacing the
            // offset value shown while the reel moved.
            this.SetSymbol(base.game.RowCount, this.bonuceSymbol, false);
            base.State = REEL_STATE_BOUNCE_DN;
            base.tr.localPosition = new Vector3(0f, 0f, 0f);
            base.StopCoroutine(base.updateReel);
            base.StartCoroutine(this.DNBounce());
        }

        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Only sprites are copied down one row; the GameObjects stay put, and only the top
            // slot gets a new symbol.
            for (int i = 0; i < (base.game.RowCount + 1); i++)
            {
                if (i == base.game.RowCount)
                {
                    // Forced shifts place the exact final value; unforced ones store the plain
                    // code and show the code offset by 100.
                    if (force)
                    {
                        this.SetSymbol(i, addedValue, force);
                    }
                    else
                    {
                        this.bonuceSymbol = addedValue;
                        this.SetSymbol(i, addedValue + 100, force);
                    }
                }
                else
                {
                    base.Symbols[i].GetComponent<SpriteRenderer>().sprite = base.Symbols[i + 1].GetComponent<SpriteRenderer>().sprite;
                }
            }
        }

        private IEnumerator DNBounce()
        {
            // One offset is applied per frame; the reel is then snapped to the origin, so the
            // table's offsets cannot leave it out of place.
            for (int i = 0; i < this.reelDN.Length; i++)
            {
                base.tr.Translate(0f, this.reelDN[i], 0f);
                yield return null;
            }
            base.tr.localPosition = new Vector3(0f, 0f, 0f);
            // InSpin is cleared only after the bounce-complete handling has run.
            this.DNBounceComplete();
            base.InSpin = false;
            yield break;
        }
    }
}
