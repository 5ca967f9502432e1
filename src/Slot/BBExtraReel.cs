/*
 * Reel that scrolls symbols downward each frame until it lands on the result and bounces. Spin
 * resets position and counters and picks how far the reel must turn before stopping. UpdateReel
 * then moves the reel down by Speed each frame, shifting in a symbol each time it travels one
 * symbol height. After stopping starts, it shifts in the final values, then one strip symbol, then
 * runs a damped overshoot. ReelBounceDN ends the loop by setting the bounce-down state and
 * tweening the settle.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SytaTo;

namespace SytaTo.Slot {
	public class BBExtraReel : CReel {
		/// <summary>
		/// Symbol height in hundredths of a unit, divided by 100 in UpdateReel; a value of 150
		/// gives 1.5 units.
		/// </summary>
		public float extraSymSize;

		#region REEL 액션 관련 Mathod

		// Reel Update 함수
		public override System.Collections.IEnumerator UpdateReel() {
			float symSize = extraSymSize/100;
			while (State != REEL_STATE_BOUNCE_DN ) {
				// Caps the frame step at 0.03 s, so a long frame moves the reel at most Speed ×
				// 0.03 and cannot skip several symbols at once.
				float dt = Mathf.Min (Time.deltaTime, 0.03f);
				float yPos = tr.localPosition.y;

				if (InStop && MinimumRotateDistance <= 0) {
					Speed = SpeedMax;
					float d = Speed * dt;
					yPos -= d;
					BreakY -= d;

					// StopOffset 0..RowCount-1 shifts in the result values in order, and RowCount
					// adds one strip symbol above them. Past that, BreakY alone drives the
					// overshoot.
					if (StopOffset < (game.RowCount + 1)) {
						if (yPos < -symSize) {
							yPos += symSize;
							BreakY += symSize;
							if (StopOffset < game.RowCount) {
								SymbolShiftDown (FinalValues [StopOffset], true);
							} else {
								SymbolShiftDown (GetReelStripSymbol(), false);
							}
							StopOffset++;
						}
					} else if (BreakY < -game.DampingHeight*2) {
						yPos -= UpBounceY;
						InStop = false;
						ReelBounceDN ();
					} else if(BreakY < -game.DampingHeight) {
						yPos = -game.DampingHeight*2 - BreakY;
					} else {
						yPos = BreakY;
					}
				} else {
					Speed = SpeedMax;
					float d = Speed * dt;
					yPos -= d;
					if (InStop) {
						MinimumRotateDistance -= d;
					}
					if (yPos < -symSize) {
						yPos += symSize;
						SymbolShiftDown (GetReelStripSymbol(), false);
					}
				}

				// Turns the absolute target y into a delta, because Translate moves relative to
				// the current position.
				yPos -= tr.localPosition.y;

				tr.Translate(0, yPos, 0);
				yield return null;
			}
		}

		#region Need On Frame
		#region For Anticipation
		
		// reel이 하나 돌아갈때마다 반영...
		public override void ReelBounceDN()
		{
			SoundPlayer.Instance.SoundPlayByName ("ReelStop");
	
			if (game.DefaultFrame && game.DefaultFrame.activeSelf) {
				if (game.DefaultReelBG.Count > 0) {
					if (game.DefaultReelBG [ID]) {
						game.DefaultReelBG [ID].SetBool ("IsMove", false);
					}
				}
			} else {
				if (game.FreeSpinFrameReelBG.Count > 0) {
					if (game.FreeSpinFrameReelBG [ID]) {
						game.FreeSpinFrameReelBG [ID].SetBool ("IsMove", false);
					}
				}
			}
		
			// Setting the bounce-down state also ends the while loop in UpdateReel.
			State = REEL_STATE_BOUNCE_DN;

			(CGame.Instance as BBGame).onPreReelStop (ID);

			StopCoroutine(updateReel);

			tr.DOLocalMoveY(UpBounceY * -0.8f , 0.3f, false).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
		}
		#endregion

		#endregion

		#endregion

		#region SLOT Action 관련 Mathods
		public override void Spin ()
		{
			ChangeReel (true);
			BreakY = 0;
			Speed = 0;

			if (ID == 0) {
				MinimumRotateDistance = 0;
			} else {
				// Reels after the first each have a 50% chance of stopping at once. Otherwise they
				// turn an extra whole-number distance from game.MinimumRotateDistance up to 4
				// more.
				int rndSpeed = UnityEngine.Random.Range(0,2);

				if (rndSpeed > 0) {
					MinimumRotateDistance = 0;
				} else {
					MinimumRotateDistance = UnityEngine.Random.Range((int)game.MinimumRotateDistance, (int)game.MinimumRotateDistance+5);
				}
			}

			bSlotIndicateFirst = false;
			StopOffset = 0;
			
			Vector3 pos = tr.localPosition;
			pos.y = 0;
			tr.localPosition = pos;
			
			SetSymbol(game.RowCount, GetReelStripSymbol(), false);	
			InSpin = true;
			InStop = false;
			
			State = REEL_STATE_BOUNCE_UP;
			BounceComplete ();
		}
		#endregion
	}
}
