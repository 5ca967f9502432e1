/*
 * Scrolls, stops and bounces one slot reel, and handles an expanding wild. UpdateReel scrolls
 * every frame; once stopping and the minimum rotate distance is used up, it feeds FinalValues
 * rows, then one strip symbol, and then calls ReelBounceDN. ReelBounceDN plays jackpot and scatter
 * sounds using counters kept on SCGame, swaps in final symbols through ChangeReel, and tweens a
 * bounce that ends in DNBounceComplete. When symbol code 4096 lands, ChangeReel stacks hidden wild
 * copies at the wild's row, and ShowWild later slides them out to the other rows.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace SytaTo.Slot
{
    #region NTC Reel

    public class SCReel : CReel
    {
        /// <summary>
        /// Row of symbol code 4096 in FinalValues, or -1 when there is none; ReelBounceDN resets it
        /// and ChangeReel sets it.
        /// </summary>
        public int ExpendWildPos = -1;

        public override IEnumerator UpdateReel()
        {
            // Height of one symbol plus margin, scaled by 1/100 to match the transform's movement.
            float symSize = game.SymbolSizePlusMargin / 100f;

            while (State != REEL_STATE_BOUNCE_DN)
            {
                // Frame time is capped at 0.03 s, so a slow frame moves the reel by at most Speed
                // * 0.03.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);

                float yPos = tr.localPosition.y;

                if (InStop && MinimumRotateDistance <= 0)
                {
                    Speed = SpeedMax;
                    float pos = Speed * dt;

                    yPos -= pos;
                    BreakY -= pos;

                    // StopOffset goes from 0 to RowCount. With RowCount 3, offsets 0 to 2 shift in
                    // final values, offset 3 shifts in a strip symbol, and at offset 4 the reel
                    // waits for yPos to pass -BreakY before bouncing.
                    if (StopOffset < game.RowCount + 1)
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
                                SymbolShiftDown(GetReelStripSymbol());
                            }
                            ++StopOffset;
                        }
                    }
                    else
                    {
                        if (yPos < -BreakY)
                        {
                            InStop = false;
                            ReelBounceDN();
                        }
                    }
                }
                else
                {
                    Speed = SpeedMax;
                    float speed = Speed * dt;

                    yPos -= speed;

                    // While stopping but before the minimum distance is used up, each frame's
                    // travel counts down that distance.
                    if (InStop)
                    {
                        MinimumRotateDistance -= speed;
                    }

                    if (yPos < -symSize)
                    {
                        yPos += symSize;
                        SymbolShiftDown(GetReelStripSymbol());
                    }
                }

                // Turns the target position into a delta for Translate.
                yPos -= tr.localPosition.y;
                tr.Translate(0f, yPos, 0f);

                yield return null;
            }
        }

        public override void ReelBounceDN()
        {
            ExpendWildPos = -1;
            SCGame g1 = (SCGame)SCGame.Instance;
            SoundPlayer.Instance.SoundPlayByName("ReelStop", 0.0f, false);

            SpinData cur = CGameManager.Instance.CurrentSpinData;

            for (int i = 0; i < cur.symn; i++)
            {


                if (i % 5 == ID)
                {
                    // Jackpot sounds chain across reels: a jackpot sounds only on the reel equal
                    // to JackpotCntReel, which then moves to ID+1. With the counter at 0, jackpots
                    // on reels 0 and 1 both sound, but a reel with none breaks the chain.
                    if (cur.syms[i] == (int)eSlotSymbolType.Jackpot && ID == g1.JackpotCntReel)
                    {
                        SoundPlayer.Instance.SoundPlayByName("Jackpot_symbol", 0.0f, false);
                        g1.JackpotCntReel = ID+1;
                    }

                    if (cur.syms[i] == (int)eSlotSymbolType.Scatter )
                    {
                        // Same reel 3 and 4 limits as OnReelStop; the sound name carries the
                        // running count, so the third scatter plays "Satter_symbol3".
                        if (ID < 3)
                        {
                           g1.ScatterCntReel++;
                            SoundPlayer.Instance.SoundPlayByName("Satter_symbol" + g1.ScatterCntReel, 0.0f, false);
                        }
                        else if (ID == 3 && g1.ScatterCntReel >= 1)
                        {
                            g1.ScatterCntReel++;
                            SoundPlayer.Instance.SoundPlayByName("Satter_symbol" + g1.ScatterCntReel, 0.0f, false);

                        }
                        else if (ID == 4 && g1.ScatterCntReel >= 2)
                        {
                            g1.ScatterCntReel++;
                            SoundPlayer.Instance.SoundPlayByName("Satter_symbol" + g1.ScatterCntReel, 0.0f, false);
                        }
                    }
                }
            }

            State = REEL_STATE_BOUNCE_DN;

            // Scrolling stops before symbols are swapped and the bounce tween moves the transform.
            StopCoroutine(updateReel);

            ChangeReel();
            // Drops to -0.24 over 0.05 s, then after a 0.05 s delay returns to 0 over 0.2 s with
            // OutCirc, and DNBounceComplete ends the stop.
            tr.DOLocalMoveY(-0.24f, 0.05f);

            tr.DOLocalMoveY(0f, 0.2f).SetEase(Ease.OutCirc).OnComplete(DNBounceComplete)
                .SetDelay(0.05f);
        }

        /// <summary>
        /// With start true, it restores the symbols saved in TmpSymbols. Otherwise it saves each
        /// row's symbol to TmpSymbols and spawns a fresh final symbol.
        /// </summary>
        public override void ChangeReel(bool start = false)
        {


            if (start)
            {
                for (int i = 0; i < TmpSymbols.Length; ++i)
                {
                    if (TmpSymbols[i] == null)
                    {
                        if (RealtimeValues.Length > i)
                        {
                            SetSymbol(i, RealtimeValues[i]);
                        }
                    }
                    else
                    {
                        CObjectPool.Unspawn(Symbols[i]);
                        Symbols[i] = TmpSymbols[i];
                        Symbols[i].SetActive(true);
                        SetSymbol(i, FinalValues[i]);
                        TmpSymbols[i] = null;
                    }
                }

                if (Symbols.Length == TmpSymbols.Length + 1)
                {
                    Symbols[FinalValues.Length].SetActive(true);
                }
            }
            else
            {

                // If code 4096 appears more than once, the last row found is used.
                for (int i = 0; i < FinalValues.Length; i++)
                {
                    if (FinalValues[i] == 4096)
                    {
                        ExpendWildPos = i;
                    }
                }



                for (int i = 0; i < FinalValues.Length; ++i)
                {
                    // With a wild, every row spawns a 4096 copy at the wild's row position;
                    // ChangeSymbolSC hides all but the wild row's copy. The saved originals stay
                    // visible except on the wild row.
                    if (ExpendWildPos >= 0)
                    {
                        TmpSymbols[i] = Symbols[i];
                        if (i == ExpendWildPos)
                        {
                            TmpSymbols[i].SetActive(false);
                        }
                        Symbols[i] = null;

                        ChangeSymbolSC(i, 4096, false, ExpendWildPos);
                    }
                    else
                    {
                        TmpSymbols[i] = Symbols[i];
                        TmpSymbols[i].SetActive(false);
                        Symbols[i] = null;

                        ChangeSymbolSC(i, FinalValues[i], false, i);

                    }
                }

                // The extra symbol past the visible rows is hidden after a stop and shown again on
                // restore.
                if (Symbols.Length == FinalValues.Length + 1)
                {
                    Symbols[FinalValues.Length].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Records the value, spawns its prefab at SymbolPos[posy], and hides it when it was placed
        /// at another row's position. If spawning throws, code 1 is spawned at the row's own
        /// position instead.
        /// </summary>
        public void ChangeSymbolSC(int y, int Value, bool lastSym = false, int posy = 0)
        {
            RealtimeValues[y] = Value;
            try
            {
                GameObject o = CObjectPool.Spawn(game.GetSymbolByCode(Value).prfab, tr, SymbolPos[posy]);


                Symbols[y] = o;
                if (y != posy)
                {
                    Symbols[y].SetActive(false);

                }

            }
            catch
            {
                GameObject o = CObjectPool.Spawn(game.GetSymbolByCode(1).prfab);
                o.transform.SetParent(tr);
                o.transform.localScale = Vector3.one;
                o.transform.localPosition = SymbolPos[y];
                Symbols[y] = o;
                Symbols[y].transform.localScale = Vector3.one;
            }


        }

        /// <summary>
        /// For each of rows 0 to 2 other than the wild row, it shows the stacked wild copy, turns
        /// on its "Move" child, tweens it from the wild row to its own row over 0.5 s with OutBack,
        /// and hides the saved original.
        /// </summary>
        public void ShowWild()
        {
            if (ExpendWildPos < 0)
            {
                return;
            }
            for (int i = 0; i < 3; i++)
            {
                if (i != ExpendWildPos)
                {

                    Vector3 v = SymbolPos[i];
                    Symbols[i].SetActive(true);

                    if (ObjectUtil.Find(Symbols[i], "Move", true)) ObjectUtil.Find(Symbols[i], "Move", true).SetActive(true);

                    Symbols[i].transform.DOLocalMove(v, 0.5f).SetEase(Ease.OutBack).OnComplete(MoveAniHide);
                    TmpSymbols[i].SetActive(false);
                }
            }

        }

        /// <summary>
        /// Runs when each wild tween finishes and turns off the "Move" child on all three rows.
        /// </summary>
        public void MoveAniHide()

        {
            for (int i = 0; i < 3; i++)
            {
                if (ObjectUtil.Find(Symbols[i], "Move", true)) ObjectUtil.Find(Symbols[i], "Move", true).SetActive(false);
            }

        }

        /// <summary>
        /// Only sprites move: row i takes row i+1's sprite, and the top row (RowCount) gets the new
        /// value. With RowCount 3, rows 0 to 2 copy from rows 1 to 3, and row 3 is set to
        /// addedValue.
        /// </summary>
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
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
            }
        }

        /// <summary>
        /// Marks the reel as stopped, which ends the UpdateReel loop condition.
        /// </summary>
        protected override void DNBounceComplete()
        {
            InSpin = false;
            InStop = false;
            State = REEL_STATE_STOP;
        }
    };

    #endregion NTC Reel
}
