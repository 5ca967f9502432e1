/*
 * Reel that spins under its own speed cap, SpeedMax2, so a reel flagged with bSlotIndicateFirst
 * can be slowed in two steps while it is made to rotate longer. Spin resets the position, stop
 * state and slowdown flags, then calls BounceComplete. Each frame UpdateReel moves the reel down
 * and shifts in a strip symbol for every symbol height it passes. Once a stop is requested and
 * MinimumRotateDistance is used up, it shifts in the final symbols, overshoots, springs back and
 * hands over to ReelBounceDN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SytaTo;
using SytaTo.OBTARO.Constant;

namespace SytaTo.Slot {
	public class BPReel : CReel {
		private int speedIndex;
		private bool isSlow;
		private bool isSlow2;
		private int slowIndex;
		private int slowIndex2;
		private float SpeedMax2;
    public BPReel()
      : base() {

    }

		public void ReelAcc() {
		}

		public override void Spin() {
			ChangeReel(true);
			BreakY = 0;
			Speed = 0;

			// Reel 0 has no extra distance to run once told to stop. Every other reel uses the
			// game's minimum distance.
			if (ID == 0) {
				MinimumRotateDistance = 0;
			} else {
				MinimumRotateDistance = game.MinimumRotateDistance;
			}
			bSlotIndicateFirst = false;

			StopOffset = 0;
			
			Vector3 pos = tr.localPosition;
			pos.y = 0;
			tr.localPosition = pos;

			SetSymbol(game.RowCount, GetReelStripSymbol());

			InSpin = true;
			InStop = false;
			State = REEL_STATE_BOUNCE_UP;
			isSlow = false;
			isSlow2 = false;
			// Slowdown thresholds: the first step fires when less than 20 of the remaining
			// distance is left, the second when less than 1 is left.
			slowIndex = 20;
			slowIndex2 = 1;
			SpeedMax2 = SpeedMax;
			speedIndex = 0;
			BounceComplete();
		}

		override public IEnumerator UpdateReel() {
			float symSize = game.SymbolSizePlusMargin / 100.0f;

			while (State != REEL_STATE_BOUNCE_DN) {

				//Time.deltaTime이 spin을 하지 않을 때와 하고 나서의 속도 차이가 난다.
				float dt = Mathf.Min(Time.deltaTime, 0.03f);//프레임당 최대 속도 0.03
				float yPos = tr.localPosition.y;

				if (InStop && MinimumRotateDistance <= 0) {
					Speed = SpeedMax2;

					float SpeedDt = Speed * dt;
					yPos -= SpeedDt;
					BreakY -= SpeedDt;

					// The first RowCount symbol passes shift in the final results and one more
					// pass shifts in a strip symbol. StopOffset then holds at RowCount + 1 and the
					// overshoot phase takes over.
					if (StopOffset < game.RowCount + 1) {
						if (yPos < -symSize) {
							yPos += symSize;
							BreakY += symSize;

							if (StopOffset < game.RowCount) {
								SymbolShiftDown(FinalValues[StopOffset], true);
							} else {
								SymbolShiftDown(GetReelStripSymbol());
							}

							StopOffset++;
						}
					} else if (BreakY < -game.DampingHeight * 2) {
						yPos -= UpBounceY;
						InStop = false;
						ReelBounceDN();
					} else if (BreakY < -game.DampingHeight) {
						yPos = -game.DampingHeight * 2 - BreakY;
					} else {
						yPos = BreakY;
					}
				} else {
					Speed = SpeedMax2;

					float SpeedDt = Speed * dt;
					yPos -= SpeedDt;

					if (InStop) {
						reelSlowStart();
						MinimumRotateDistance -= SpeedDt;
					}

					if (yPos < -symSize) {
						yPos += symSize;
						SymbolShiftDown(GetReelStripSymbol());
					}
				}

				// Translate takes an offset, so the target height is turned into a difference from
				// the current height.
				yPos -= tr.localPosition.y;
				tr.Translate(0, yPos, 0);
				yield return null;
			}
		}

		void reelSlowStart() {
			if (bSlotIndicateFirst) {
				chekcRotateDistance();
			}
		}

		void chekcRotateDistance() {
			// The first call below 20 tweens the cap to 4 and bumps speedIndex, so the later call
			// below 1 tweens it to 1.
			if (MinimumRotateDistance < slowIndex && isSlow == false) {
				isSlow = true;
				speedDown();
				speedIndex++;
			} else if (MinimumRotateDistance < slowIndex2 && isSlow2 == false) {
				isSlow2 = true;
				speedDown();
			}
		}

		/// <summary>
		/// Blurred sprites are used only while lastSym is false and no slowdown step has begun. Any
		/// failure in the lookup falls back to symbol code 1.
		/// </summary>
		public override void SetSymbol(int y, int Value, bool lastSym = false) {
			RealtimeValues[y] = Value;
			try {
				if (game.isBlurReel && lastSym == false && isSlow2 == false && isSlow == false) {
					Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetBlurSymbolByCode(Value).prfab);
				} else {
					Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(Value).prfab);
				}
			} catch {
				Symbols[y].GetComponent<SpriteRenderer>().sprite = CObjectPool.getSprite(game.GetSymbolByCode(1).prfab);
			}
		}

		void speedDown(){
			float max = SpeedMax2;
			if(speedIndex == 0){
				// Tweens a local copy of the cap over one second and writes each step into
				// SpeedMax2 through setCoinCount.
				DOTween.To (()=> max, x=> max = x,4f ,1)
					.OnUpdate (()=> {
						setCoinCount(max);
					})
					.OnComplete (()=> {
						endCoinCount();
                });
			}else {
				DOTween.To (()=> max, x=> max = x,1f ,1)
					.OnUpdate (()=> {
						setCoinCount(max);
					})
					.OnComplete (()=> {
						endCoinCount();
                });
			}
		}

		public void setCoinCount(float value){
			SpeedMax2 = value;
		}

		public void endCoinCount(){

		}

    public override void ReelBounceDN() {
      SoundPlayer.Instance.SoundPlayByName("ReelStop" + ID, 0);
      SpinData sd = CGameManager.Instance.CurrentSpinData;
      if (sd != null) {

      // Checks only this reel's column, where i % 3 equals ID, and plays a sound for each matching
      // symbol code.
      for (int i = 0; i < sd.symn; ++i) {
        if (i % 3 == ID) {
          if (sd.syms[i] == 256) {
            SoundPlayer.Instance.SoundPlayByName("Pearl1", 0);
          }
          if (sd.syms[i] == 512) {
            SoundPlayer.Instance.SoundPlayByName("Pearl2", 0);
          }
          if (sd.syms[i] == 1024) {
            SoundPlayer.Instance.SoundPlayByName("Pearl3", 0);
          }
        }
      }
      }

      // Whichever frame is showing decides which background animator stops moving.
      if (game.DefaultFrame && game.DefaultFrame.activeSelf) {
        if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG[ID]) {
          game.DefaultReelBG[ID].SetBool("IsMove", false);
        }
      } else {
        if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG[ID]) {
          game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false);
        }
      }
      State = REEL_STATE_BOUNCE_DN;
      // Halts the update coroutine, then eases the reel to 0.6 of UpBounceY below rest in 0.1
      // seconds before DNBounceComplete runs.
      StopCoroutine(updateReel);
      tr.DOLocalMoveY(UpBounceY * -0.6f, 0.1f).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
    }
	}
}
