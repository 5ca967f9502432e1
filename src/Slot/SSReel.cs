/*
 * Reel that scrolls its symbols downward each frame, feeds in the spin result while stopping,
 * eases into a damped stop and ends with a short fixed bounce. UpdateReel runs until ReelBounceDN
 * switches the state. ReelBounceDN plays stop sounds for this reel's column, then starts DNBounce,
 * which hands over to DNBounceComplete.
 */
using UnityEngine;
using System.Collections;
using CWebReq;
using LitJson;
using Stover.Core;
using DG.Tweening;

namespace SytaTo.Slot
{
	public class SSReel : CReel
    {
        /// <summary>
        /// Per-frame y offsets applied by DNBounce; the eight values sum to about -0.01.
        /// </summary>
        float[] reelDN = new float[] { 0.040877193f, 0.040877193f, -0.05859649f, -0.05859649f, 0.033157896f, 0.033157896f, -0.040877193f, 0.0f };

        public override IEnumerator UpdateReel()
        {
			// Symbol pitch in world units, e.g. 150 becomes 1.5.
			float symSize = game.SymbolSizePlusMargin / 100.0f;

            while (State != REEL_STATE_BOUNCE_DN)
            {
				// Clamping dt to 0.03 seconds caps how far the reel moves on a slow frame.
				float dt = Mathf.Min (UnityEngine.Time.deltaTime, 0.03f);

                float yPos = tr.localPosition.y; //이동해야 되는거리

                if (InStop && MinimumRotateDistance <= 0.0f)
                {
                    Speed = SpeedMax;
					float dY = Speed * dt;
					yPos -= dY;
					BreakY -= dY;

                    // Each symbol passed pushes the next final value. After RowCount of them one
                    // random strip symbol follows, and only then does damping begin.
                    if (StopOffset < game.RowCount + 1)
                    {
						if (yPos < -symSize)
                        {
							yPos += symSize;
							BreakY += symSize;
							// push symbol
                            if (StopOffset < game.RowCount)
                            {
                                SymbolShiftDown(FinalValues[StopOffset], true);
                            }
                            else //5번째는 랜덤으로 세팅
                            {
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            }
                            StopOffset++;
                        }
                    }
					else if(BreakY < -game.DampingHeight * 2.0f)
                    {
                        // During damping, yPos follows BreakY down to -DampingHeight, then mirrors
                        // back as -2*DampingHeight - BreakY. With DampingHeight 0.2 and BreakY
                        // -0.3, yPos is -0.1. Once BreakY passes -0.4, the reel is set to 0 and
                        // the bounce starts.
                        yPos = 0.0f;
                        InStop = false;
                        ReelBounceDN();
                    }
					else if(BreakY < -game.DampingHeight)
						yPos = game.DampingHeight * -2.0f - BreakY;
					else
						yPos = BreakY;

                }
                else
                {
                    Speed = SpeedMax;
					float dY = Speed * dt;
					yPos -= dY;
					// While stopping, this distance counts down, and the stop-phase branch above
					// takes over once it reaches 0.
					if (InStop)
						MinimumRotateDistance -= dY;

					if(yPos < -symSize)
					{
						yPos += symSize;
						SymbolShiftDown(GetReelStripSymbol(), false);
					}
                }

                // Converts the target y into an offset, because Translate moves relative to the
                // current position.
                yPos -= tr.localPosition.y;
                tr.Translate(0, yPos, 0);

                yield return null;
            }
        }

        /// <summary>
        /// Plays stop sounds for rows 1 to 3 of this reel's column, using the same scatter gating
        /// as SSGame.OnReelStop. Then it resets the active frame's reel background, ends UpdateReel
        /// and starts the bounce.
        /// </summary>
        public override void ReelBounceDN()
        {
            SSGame ssGame = SingletonMonoBehaviour<CGame>.Instance as SSGame;
            SoundPlayer.Instance.SoundPlayByName("ReelStop");

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            for (int i = 0; i < sd.symn; i++)
            {
                
                if ((i % 5) == ID)
                {
                    if ((i / 5 == 0) || (i / 5 == 4))
                        continue;

                    if (sd.syms[i] == (2 << 9))
                    {
                        if ((i % 5) < 3)
                        {
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol" + ((i % 5) + 1));
                            ssGame.ScatterCntReel++;
                        }

                        if ((i % 5) == 3 && ssGame.ScatterCntReel > 0)
                        {
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol4");
                            ssGame.ScatterCntReel++;
                        }

                        if ((i % 5) == 4 && ssGame.ScatterCntReel > 1)
                        {
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol5");
                            ssGame.ScatterCntReel++;
                        }
                    }

                    // The 1<<8 sound plays only in row 2, and only when this reel is the next one
                    // JackPotCntReel expects.
                    if (sd.syms[i] == (1 << 8) && ID == ssGame.JackPotCntReel && (i / 5 == 2))
                    {
                        SoundPlayer.Instance.SoundPlayByName("Vegas_symbol");
                        ssGame.JackPotCntReel++;
                    }
                }
            }
            if (game.DefaultFrame && game.DefaultFrame.activeSelf)
            {
                if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG[ID])
                {
                    game.DefaultReelBG[ID].SetBool("IsMove", false); //init
                }
            }
            else
            {
                if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG[ID])
                {
                    game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false); //init
                }
            }

            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            StartCoroutine(DNBounce());
        }

        /// <summary>
        /// Applies one offset per frame over eight frames, then completes the bounce and clears
        /// InSpin.
        /// </summary>
        IEnumerator DNBounce()
        {
            int i;
            for (i = 0; i < reelDN.Length; i++)
            {
                tr.Translate(0, reelDN[i], 0);
                yield return null;
            }
            DNBounceComplete();
            InSpin = false;
        }
    }
}
