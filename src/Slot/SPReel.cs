/*
 * Overrides the reel's per-frame coroutine and its stop. UpdateReel moves the reel down at
 * SpeedMax, and each time it passes one symbol height it wraps up and shifts in a new symbol. Once
 * stopping is allowed, it feeds in the final symbols and then plays a short dip and return before
 * ReelBounceDN. ReelBounceDN clears IsMove on the background for the active frame, ends the
 * coroutine and reports completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SytaTo.Slot
{
	public class SPReel : CReel 
	{
		public SPReel()
		{

		}

		public override IEnumerator UpdateReel()
		{
			float symSize = game.SymbolSizePlusMargin/100.0f;

			while (State != REEL_STATE_BOUNCE_DN)
			{
				// Capping the step at 0.03 seconds keeps one slow frame from moving the reel too
				// far.
				float dt = Mathf.Min(Time.deltaTime, 0.03f);
				float yPos = tr.localPosition.y;

				if (InStop && MinimumRotateDistance <= 0)
				{
					// Stopping
					Speed = SpeedMax;
					float move = Speed * dt;
					yPos -= move;
					BreakY -= move;

					if (StopOffset < (game.RowCount + 1))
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
					else if (BreakY < -game.DampingHeight * 2.0f)
					{
						yPos = 0;
						InStop = false;
						InSpin = false;
						ReelBounceDN();
					}
					else if (BreakY < -game.DampingHeight)
					{
						// Reflects the overshoot: with DampingHeight 0.1 and BreakY -0.15, yPos
						// becomes -0.2 + 0.15 = -0.05, rising back toward 0.
						yPos = 2.0f * -game.DampingHeight - BreakY;
					}
					else
					{
						yPos = BreakY;
					}
				}
				else
				{
					// Spinning
					Speed = SpeedMax;
					float dis = Speed * dt;
					yPos -= dis;
					if (InStop)
					{
						MinimumRotateDistance -= dis;
					}

					if (yPos < -symSize)
					{
						yPos += symSize;
						SymbolShiftDown(GetReelStripSymbol(), false);
					}
				}
				// Translate takes an offset, so the target y is turned into a change from the
				// current position.
				yPos -= tr.localPosition.y;
				tr.Translate(0.0f, yPos, 0.0f);
				yield return null;
			}
		}
		
		public override void ReelBounceDN()
		{
			SoundPlayer.Instance.SoundPlayByName ("ReelStop", 0);
			if(game.DefaultFrame && game.DefaultFrame.activeSelf)
			{
				if(game.DefaultReelBG.Count > 0)
				{
					if(game.DefaultReelBG[ID])
					{
					game.DefaultReelBG[ID].SetBool("IsMove", false);
					}
				}

			}
			else
			{
				if(game.FreeSpinFrameReelBG.Count > 0)
				{
					if(game.FreeSpinFrameReelBG[ID])
					{
					game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false);
					}
				}
			}

			State = REEL_STATE_BOUNCE_DN;
			StopCoroutine(updateReel);
			DNBounceComplete();
		}
	}
}
