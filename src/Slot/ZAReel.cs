/*
 * Scrolls a reel's symbols downward each frame and, when stopping, feeds in the final symbols
 * before bouncing to rest. UpdateReel moves at SpeedMax and shifts in a strip symbol each time the
 * reel passes one symbol height. After a stop request it first uses up MinimumRotateDistance, then
 * shifts in FinalValues for each row plus one extra strip symbol, and calls ReelBounceDN once past
 * BreakY. ReelBounceDN plays a stop sound, stops the reel's background animation and tweens the
 * bounce.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SytaTo.Slot;

namespace SytaTo.Slot {
    /**
 * @class ZAReel
 * @brief 릴 객체를 관리하는 컴포넌트
 */
    public class ZAReel : CReel {
        public float ReelXpos;

        /**
     * @brief 릴 스핀 처리
     * @return 코루틴
     */
        public override IEnumerator UpdateReel() {
            // Symbol height in local units is SymbolSizePlusMargin divided by 100, e.g. 180 gives
            // 1.8.
            float symSize = game.SymbolSizePlusMargin / 100.0f;
            while (State != REEL_STATE_BOUNCE_DN) {
                // Frame time is capped at 0.03 s, so one slow frame moves the reel at most 0.03 ×
                // SpeedMax.
                float dt = Mathf.Min(Time.deltaTime, 0.03f);
                float yPos = tr.localPosition.y;
                if (InStop && MinimumRotateDistance <= 0) {
                    Speed = SpeedMax;
                    float moveDist = Speed * dt;
                    yPos -= moveDist;
                    // BreakY shrinks with each move and gets symSize back at each shift, keeping
                    // it in step with yPos.
                    BreakY -= moveDist;
                    // StopOffset 0 to RowCount-1 shifts in the final symbols and RowCount shifts
                    // one strip symbol; after that the reel only moves until yPos passes -BreakY.
                    if (StopOffset < game.RowCount + 1) {
                        if (yPos < -symSize) {
                            yPos += symSize;
                            BreakY += symSize;
                            if (StopOffset < game.RowCount) {
                                SymbolShiftDown(FinalValues[StopOffset]);
                            }
                            else {
                                SymbolShiftDown(GetReelStripSymbol(), false);
                            }
                            ++StopOffset;
                        }
                    }
                    else if (yPos < -BreakY) {
                        InStop = false;
                        ReelBounceDN();
                    }
                }
                else {
                    Speed = SpeedMax;
                    float moveDist = Speed * dt;
                    yPos -= moveDist;
                    if (InStop) {
                        MinimumRotateDistance -= moveDist;
                    }
                    if (yPos < -symSize) {
                        yPos += symSize;
                        SymbolShiftDown(GetReelStripSymbol(), false);
                    }
                }
                // yPos becomes the offset from the current position, because Translate moves
                // relative to it.
                yPos -= tr.localPosition.y;
                tr.Translate(0, yPos, 0);
                yield return null;
            }
        }
        
        
        public override void ReelBounceDN() {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            
            // Free spins after the first use a single stop sound; otherwise the sound comes from
            // this reel's entry in reelStopIndexArray, e.g. index 2 plays "ReelStop2".
            if (!sd.initFreeSpin && sd.isFreeSpin) {
                SoundPlayer.Instance.SoundPlayByName("ReelStop_free", 0f, false);
            }
            else {
                int stopIndex = ( ( ZASlot ) game ).reelStopIndexArray[ID].index;
                SoundPlayer.Instance.SoundPlayByName("ReelStop" + stopIndex, 0f, false);
            }

            // Whichever frame is showing gets this reel's background animator set to not moving.
            if (game.DefaultFrame != null && game.DefaultFrame.gameObject.activeSelf) {
                if (game.DefaultReelBG.Count > 0 && game.DefaultReelBG[ID] != null) {
                    game.DefaultReelBG[ID].SetBool("IsMove", false);
                }
            }
            else {
                if (game.FreeSpinFrameReelBG.Count > 0 && game.FreeSpinFrameReelBG[ID] != null) {
                    game.FreeSpinFrameReelBG[ID].SetBool("IsMove", false);
                }
            }
            
            // State is set before the coroutine is stopped, so the UpdateReel loop would also end
            // at its next check.
            State = REEL_STATE_BOUNCE_DN;
            StopCoroutine(updateReel);
            // Moves down to 0.6 × UpBounceY below zero over 0.1 s and calls DNBounceComplete when
            // done.
            tr.DOLocalMoveY(UpBounceY * -0.6f, 0.1f).OnComplete(DNBounceComplete).SetEase(Ease.OutBounce);
        }

        /**
     * @brief Reel 활성, 비활성
     * @param val true / false
     */
        public void setVisible(bool val) {
            this.gameObject.SetActive(val);
        }
    }
}
