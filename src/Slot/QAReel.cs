/*
 * Animates one reel. The UpdateReel coroutine scrolls the symbols down each frame, pulls new
 * symbols from the strip and, when stopping, feeds in the final results before handing over to a
 * bounce. ReelBounceDN ends the scroll, plays the stop and bonus sounds, flashes a stop effect and
 * tweens a short dip back to rest, after which DNBounceComplete marks the reel stopped.
 * SymbolShiftDown moves sprites down one slot and writes the new symbol into the top slot.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class QAReel : CReel
    {
        /// <summary>
        /// Per-frame downward steps used by DNBounce, each applied at a quarter of its value.
        /// </summary>
        private float[] reelDN = new float[]{
        .010f,.040f,.070f,.100f,.140f,
        .135f,.130f,.125f,.120f,.115f,
        .110f,.105f,.100f,.095f,.090f,
        .085f,.080f,.075f,.070f,.065f,
        .060f,.055f,.050f,.045f,.040f,
        .035f,.030f,.025f,.020f,.015f,
        .010f,.005f ,0
        };


        public override IEnumerator UpdateReel()
        {
            // Scroll distance, in local units, after which one symbol shift happens.
            float symSize = game.SymbolSizePlusMargin / 100.0F;

            while (State != REEL_STATE_BOUNCE_DN)
            {
                // Clamped so that a long frame moves the reel by at most 0.03 seconds' worth.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);
                float yPos = tr.localPosition.y;
                // The stop phase begins only after a stop is requested and the extra rotation
                // counted down in the other branch is used up.
                if (InStop == true && MinimumRotateDistance <= 0)
                {
                    Speed = SpeedMax;
                    float dy = Speed * dt;

                    yPos -= dy;
                    BreakY -= dy;

                    // With RowCount 3, offsets 0–2 shift in FinalValues[0..2] and offset 3 shifts
                    // in a strip symbol. From offset 4 on, the reel only runs until it passes
                    // BreakY.
                    if (StopOffset < game.RowCount + 1)
                    {
                        if (yPos < -symSize)
                        {
                            yPos += symSize;
                            // BreakY moves with each wrap so that it stays measured against the
                            // current position.
                            BreakY += symSize;

                            if (StopOffset < game.RowCount)
                            {
                                SymbolShiftDown(FinalValues[StopOffset], true);
                            }
                            else
                            {
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            }

                            StopOffset++;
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
                    float dy = Speed * dt;

                    yPos -= dy;

                    if (InStop == true)
                    {
                        MinimumRotateDistance -= dy;
                    }

                    if (yPos < -symSize)
                    {
                        yPos += symSize;

                        SymbolShiftDown(GetReelStripSymbol());
                    }
                }


                // Translate moves relative to the current position, so the target y is turned into
                // an offset.
                yPos -= tr.localPosition.y;

                tr.Translate(0, yPos, 0);


                yield return null;
            }
        }

        IEnumerator DNBounce()
        {
            // Moves one step per frame, then snaps y to 0 so no rounding offset remains.
            for(var i=0; i<reelDN.Length;i++)
            {
                tr.Translate(new Vector3(0, -reelDN[i]/4, 0));
                yield return null;
            }


            Vector3 pos = tr.localPosition;
            pos.y = 0;
            tr.localPosition = pos;

            DNBounceComplete();
            InSpin = false;
        }

        public override void ReelBounceDN()
        {
            QAGame game = (QAGame)SingletonMonoBehaviour<CGame>.Instance;

            SoundPlayer.Instance.SoundPlayByName("ReelStop", 0, false);
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            for (int i = 0; i < sd.symn; i++)
            {
                if (i % 5 == ID)
                {
                    if (sd.syms[i] == 4096 || sd.syms[i] == 2048)
                    {
                        // Uses the same consecutive rule as QAGame.OnReelStop, so the bonus sound
                        // plays at most once per reel and only while reels from 0 keep matching.
                        if (ID == game.ScatterCntReel)
                        {
                            SoundPlayer.Instance.SoundPlayByName("BonusSymbol", 0, false);

                            game.ScatterCntReel = ID + 1;
                        }
                    }
                }
            }

            QASlot slot = (QASlot)SingletonMonoBehaviour<CSlot>.Instance;

            slot.ReelStop[ID].SetActive(true);
            // The stop effect is turned off half a second later, ignoring time scale.
            DOVirtual.DelayedCall(0.5f, () => {
                slot.ReelStop[ID].SetActive(false);
            }, true);

            // Setting the bounce state ends the UpdateReel loop, and the coroutine is also stopped
            // directly.
            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            ChangeReel(false);

            // Dips to -0.24 in 0.05 s. The second tween starts after that same 0.05 s, eases back
            // to 0 over 0.2 s and then marks the reel stopped.
            tr.DOLocalMoveY(-0.24f, 0.05f);
            tr.DOLocalMoveY(0, 0.2f).SetDelay(0.05f).SetEase(Ease.OutCirc).OnComplete(DNBounceComplete);
      
        }


        public override void SymbolShiftDown(int addedValue, bool force = false)
        {
            // Symbols holds RowCount + 1 slots. Each lower slot takes the sprite of the slot above
            // it, and only the top slot gets the new value through SetSymbol, so the first
            // FinalValues entry fed in ends up lowest.
            for (int i = 0; i < game.RowCount + 1; i++)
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

        protected override void DNBounceComplete()
        {
            InSpin = false;
            InStop = false;
            State = REEL_STATE_STOP;
        }
    }
}
