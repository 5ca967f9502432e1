/*
 * Reel behavior for this slot. Each spin starts on a random strip position just after a chosen
 * symbol, sets the bounce-up state and completes it immediately. On stopping it plays wild sounds
 * for this reel's symbol in row 2, updates the frame animators and tweens a downward bounce.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class ALLSReel : CReel
    {
        bool respinReel = false;

        /// <summary>
        /// Precondition: value must occur on this reel's strip. Otherwise the list stays empty and
        /// indexing it throws.
        /// </summary>
        public int GetPosReelStripSymbol1(int value)
        {
			int pos = 0;
			int new_pos = 0;

			List<int> sym = new List<int>();

			for (int i = 0; i < game.ConstReel[ID].Length; i++)
			{
				if (game.ConstReel[ID][i] == value)
				{
					sym.Add(i);
				}
			}

			pos = sym[UnityEngine.Random.Range(0, sym.Count)];

			// Returns the index after a random occurrence, wrapping to 0. Example: symbol 16 sits
			// at index 17, the end of reel 0's 18-entry strip, so the result is 0.
			if ((pos + 1) == game.ConstReel[ID].Length)
			{
				new_pos = 0;
			}
			else
			{
				new_pos = pos + 1;
			}

			
			return new_pos;
			
		}

        public override void Spin() //Over Ride
        {
			ChangeReel(true);
			BreakY = 0.0f;
			Speed = 0.0f;
			// Reel 0 gets no minimum rotation. The others get a random value from the game minimum
			// up to 3 more, because the int Random.Range excludes its upper bound.
			if (ID == 0)
				MinimumRotateDistance = 0;
			else
				MinimumRotateDistance = UnityEngine.Random.Range((int)game.MinimumRotateDistance, (int)game.MinimumRotateDistance + 4);
            bSlotIndicateFirst = false;
			StopOffset = 0;

			Vector3 v = tr.localPosition;
			v.y = 0.0f;
			tr.localPosition = v;

            // The start position is taken from the symbol held in RealtimeValues[4].
            ReelStripPos = GetPosReelStripSymbol1(RealtimeValues[4]);

			SetSymbol(game.RowCount, GetReelStripSymbol());

			InSpin = true;
            InStop = false;
			State = REEL_STATE_BOUNCE_UP;
			// The bounce-up state is completed straight away, so the spin starts without an upward
			// bounce tween.
			BounceComplete();
           
		}

        public override void ReelBounceDN() //Default
        {
			SoundPlayer.Instance.SoundPlayByName("ReelStop");

			SpinData var = CGameManager.Instance.CurrentSpinData;
			for (int i = 0; i < var.symn; i++)
			{
				// syms is read as rows of 3, so i % 3 is the reel and i / 3 the row. Only row 2 of
				// this reel is checked, for codes 32 and 64.
				if (i % 3 == ID && i / 3 == 2)
				{
					if (var.syms[i] == 32)
					{                     
                        SoundPlayer.Instance.SoundPlayByName("Wild0");
                    }

					if (var.syms[i] == 64)
					{
						SoundPlayer.Instance.SoundPlayByName("Wild2X");
					}
				}
			}

			// The animator set follows whichever frame is active, the default frame or the free
			// spin frame.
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



			State = REEL_STATE_BOUNCE_DN;
            // The update coroutine is stopped before the bounce, and DNBounceComplete runs when
            // the tween ends.
            StopCoroutine(updateReel);
            tr.DOLocalMoveY(UpBounceY * -2.0f, 0.2f).SetEase(Ease.OutBounce).OnComplete(DNBounceComplete);
        }
    }
}
