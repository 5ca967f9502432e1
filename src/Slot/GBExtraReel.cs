/*
 * Animates one reel frame by frame. Spin resets the reel and starts the UpdateReel coroutine,
 * which scrolls the reel transform down and calls SymbolShiftDown each time it passes one symbol
 * height. Once InStop is set and MinimumRotateDistance is used up, the loop feeds in FinalValues.
 * It then lets the reel overshoot and spring back using BreakY, and calls ReelBounceDN, which ends
 * the loop and plays the final bounce tween.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class GBExtraReel : CReel
    {
        /// <summary>
        /// Rows 0 to RowCount - 1 each take the sprite of the row above, and slot RowCount receives
        /// the new value; the copy runs upward before slot RowCount is overwritten, so row RowCount
        /// - 1 gets the old top sprite rather than the new one.
        /// </summary>
        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            for (int i = 0; i < game.RowCount + 1; i++)
            {
                if (i == game.RowCount)
                {
                    // Unforced shifts alternate: a blank top slot gets addedValue and a non-blank
                    // one gets a blank, so free scrolling shows symbol, blank, symbol.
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
                        // Forced shifts place addedValue as given, which is how the stop sequence
                        // lands FinalValues without inserted blanks.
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
        /// <summary>
        /// The UpdateReel enumerator is created once and stored, so BounceComplete can start it and
        /// ReelBounceDN can stop it.
        /// </summary>
        public override void Awake()
        {
            useGUILayout = false;
            tr = transform;
            game = SingletonMonoBehaviour<CSlot>.Instance;
            updateReel = UpdateReel();
            TmpSymbols = new GameObject[Symbols.Length - 1];
        }
        public override void ReelBounceDN()
        {
            SoundPlayer.Instance.SoundPlayByName("ReelStop");
            // Only the background animator of the frame now shown is stopped: the default frame
            // when it exists and is active, otherwise the free-spin frame, indexed by this reel's
            // ID.
            if (game.DefaultFrame && game.DefaultFrame.activeSelf)
            {
                if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG[ID])
                {
                    game.DefaultReelBG[ID].SetBool("IsMove", false);
                }
            }
            else
            {
                if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG[ID])
                {
                    game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false);
                }
            }

            // This state ends the UpdateReel while-loop.
            State = REEL_STATE_BOUNCE_DN;

            StopCoroutine(updateReel);
            tr.DOLocalMoveY(UpBounceY * -0.6f, 0.1f).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
        }
        /// <summary>
        /// Goes from BOUNCE_UP straight to SPIN by calling BounceComplete directly, so no upward
        /// bounce is animated.
        /// </summary>
        public override void Spin()
        {
            ChangeReel(true);
            this.BreakY = 0.0f;
            this.Speed = 0.0f;

            this.MinimumRotateDistance = game.MinimumRotateDistance;

            this.bSlotIndicateFirst = false;
            this.StopOffset = 0;
            
            UnityEngine.Vector3 src = tr.localPosition;
            src.y = 0.0f;
            tr.localPosition = src;

            SetSymbol(game.RowCount, GetReelStripSymbol());
            InSpin = true;
            InStop = false;

            State = REEL_STATE_BOUNCE_UP;
            BounceComplete();
        }
        protected void BounceComplete()
        {
            State = REEL_STATE_SPIN;
            StartCoroutine(updateReel);
        }

        public override IEnumerator UpdateReel()
        {
            float symSize = game.SymbolSizePlusMargin / 100.0f;
            while (State != REEL_STATE_BOUNCE_DN)
            {
                // Caps the step at 0.03 s so a long frame cannot move the reel farther than 0.03 *
                // SpeedMax at once.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);
                float yPos = tr.localPosition.y;

                // Stopping phase: entered only after a stop is requested and
                // MinimumRotateDistance, decremented in the branch below, reaches zero.
                if (InStop && MinimumRotateDistance <= 0.0f)
                {
                    Speed = (float)SpeedMax;

                    float delta = Speed * dt;
                    yPos -= delta;
                    BreakY -= delta;

                    // With RowCount 3, StopOffset 0, 1 and 2 shift in FinalValues[0..2] forced,
                    // StopOffset 3 shifts in one unforced strip symbol, and at 4 the landing
                    // begins.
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
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            }
                            StopOffset += 1;
                        }

                    }
                    else
                    {
                        // With DampingHeight D, the reel follows BreakY down to -D, then mirrors
                        // it back up (D = 0.2, BreakY = -0.3 gives yPos = -0.1), and past -2D
                        // hands off to ReelBounceDN.
                        if (BreakY < -game.DampingHeight * 2.0f)
                        {
                            yPos -= UpBounceY;
                            InStop = false;
                            ReelBounceDN();
                        }
                        else if (BreakY < -game.DampingHeight)
                        {
                            yPos = 2.0f * -game.DampingHeight - BreakY;
                        }
                        else
                        {
                            yPos = BreakY;
                        }
                    }
                }
                else
                {
                    Speed = (float)SpeedMax;

                    float delta = Speed * dt;
                    yPos -= delta;
                    if (InStop)
                    {
                        MinimumRotateDistance -= delta;
                    }

                    // Moves the reel back up one symbol height while shifting symbols down, so the
                    // reel scrolls in place.
                    if (yPos < -symSize)
                    {
                        yPos += symSize;
                        SymbolShiftDown(GetReelStripSymbol(), false);
                    }
                }

                // yPos holds the target absolute y; subtracting the current y gives the relative
                // offset Translate expects.
                yPos -= tr.localPosition.y;
                tr.Translate(0.0f, yPos, 0.0f);

                yield return null;
            }
        }

    }
}
