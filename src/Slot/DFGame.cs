/*
 * Adapts CGame to this slot. OnEffectShow records the effect, then opens the bonus wheel or chains
 * the jackpot event into the jackpot effect. StopBtnClick sends the stop button to the wheel while
 * it waits, and otherwise to the reels. When the wheel effect is hidden, SlotEffectHide credits
 * the win and counts balance and win up over a getTweenTimeDF duration. One of the BonusWheelEnd
 * coroutines then clears the wheel's effect count and releases the effect flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Purchasing;

namespace SytaTo.Slot
{
    public class DFGame : CGame
    {
        /// <summary>
        /// StopBtnClick reads this to tell whether the stop button belongs to the wheel.
        /// </summary>
        private int _effectType = -1;

        public override void OnEffectShow(int value)
        {
            _effectType = value;
            base.OnEffectShow(value);
            if (value == (int)CEffect.EffectID.DFWHEEL)
            {
                CBottomUI.Instance.AnimationHide();
                BonusWheel.Show();
            }
            else if (value == (int)CEffect.EffectID.JACKPOT_EVENT)
            {
                CEffect.Show((int)CEffect.EffectID.JACKPOT);
            }
        }

        public override void StopBtnClick()
        {
            // Wheel state 0 is Ready, so the button spins the wheel only while it waits for a
            // spin. Otherwise it snaps spinning reels or skips the result.
            if (_effectType == (int)CEffect.EffectID.DFWHEEL && BonusWheel.getWheelState() == 0)
            {
                BonusWheel.ClickSpin();
            }
            else if (Slot.InSpin)
            {
                Slot.ReelSnap();
            }
            else if (Slot.InResult)
            {
                Slot.SkipResult();
            }
        }

        /// <summary>
        /// Duration grows with log10 of the amount counted in 25ths of the bet, times 0.86, plus 10
        /// s at 10× the bet and 15 s at 30×. With TotalBet 100, an amount of 1500 gives status 1
        /// and times 375, so 2.21 + 5 + 5 ≈ 12.2 s. An amount of 200 gives times 50, about 1.46 s.
        /// </summary>
        public float getTweenTimeDF(float amnt)
        {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            if (spinData == null)
            {
                return 0;
            }

            float tweenTime = 0;
            int status = 0;

            if (amnt >= Slot.TotalBet * 30)
            {
                status = 2;
            }
            else if (amnt >= Slot.TotalBet * 10)
            {
                status = 1;
            }

            int times = (int)(amnt / ((float)Slot.TotalBet / 25f));
            tweenTime = (float)System.Math.Log10(times) * 0.43f * 2 + (status * 5) + (status > 0 ? 5 : 0);
            // An amount under one 25th of the bet gives times 0, and Log10(0) is negative
            // infinity, so this floor also catches that case.
            if (tweenTime < 0.3f) // minimum value
            {
                tweenTime = 0.3f;
            }

            return tweenTime;
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            if (value == (int)CEffect.EffectID.DFWHEEL)
            {
                // Balance and GameWin take FreeSpinTotalWins before spinData.totalPay is added to
                // it; the tween duration uses the sum.
                Slot.Balance += Slot.FreeSpinTotalWins;
                Slot.GameWin += Slot.FreeSpinTotalWins;
                SpinData spinData = CGameManager.Instance.CurrentSpinData;
                Slot.FreeSpinTotalWins += spinData.totalPay;

                float tweenTime = getTweenTimeDF(Slot.FreeSpinTotalWins);

                // Uses the same 30× and 10× thresholds as getTweenTimeDF, but on GameWin. Both
                // popup cases set InEffectPopup and wait in BonusWheelEndBigWin.
                if (Slot.GameWin >= Slot.TotalBet * 30)
                {
                    CSlot.Instance.InEffectPopup = true;
                    CEffect.ShowCoin((int)CEffect.EffectID.SLOTMACHINEWIN, tweenTime);
                    SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0f, true);
                    StartCoroutine(BonusWheelEndBigWin());
                }
                else if (Slot.GameWin >= Slot.TotalBet * 10)
                {
                    CSlot.Instance.InEffectPopup = true;
                    CEffect.ShowCoin((int)CEffect.EffectID.BIGWIN, tweenTime);
                    SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0f, true);
                    StartCoroutine(BonusWheelEndBigWin());
                }
                else
                {
                    // With InEffectPopup false, BonusWheelEnd's loop test fails at once, so the
                    // effect is released within this call, before the count-up sound starts.
                    CSlot.Instance.InEffectPopup = false;
                    StartCoroutine(BonusWheelEnd());
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
                CSlot.Instance.InWinCount = true;
                TopUI.Balance.ChangeTo(Slot.Balance, tweenTime);
                CGame.Win.ChangeTo(Slot.GameWin, tweenTime);
            }
            else if (value == (int)CEffect.EffectID.JACKPOT_WIN)
            {
                TopUI.SetCoinBalance(Slot.Balance);
                ++Slot.EffectActive;
                Slot.InEffectShow = false;
            }
            else
            {
                Slot.EffectCount[value] = 0;
                ++Slot.EffectActive;
                Slot.InEffectShow = false;
            }
        }

        public IEnumerator BonusWheelEnd()
        {
            // Waits only while the win count runs, a popup is up and the wheel's effect count is
            // still 1. A change in any of these ends the wait.
            while (Slot.InWinCount && Slot.InEffectPopup && Slot.EffectCount[(int)CEffect.EffectID.DFWHEEL] == 1)
            {
                yield return null;
            }
            Slot.EffectCount[(int)CEffect.EffectID.DFWHEEL] = 0;
            ++Slot.EffectActive;
            Slot.InEffectShow = false;
        }

        public IEnumerator BonusWheelEndBigWin()
        {
            while (Slot.InEffectPopup && Slot.EffectCount[(int)CEffect.EffectID.DFWHEEL] == 1)
            {
                yield return null;
            }
            Slot.EffectCount[(int)CEffect.EffectID.DFWHEEL] = 0;
            ++Slot.EffectActive;
            Slot.InEffectShow = false;
        }

        public override void OnReelStop(int value)
        {
            base.OnReelStop(value);

            SpinData spinData = m_gm.CurrentSpinData;
            if (spinData == null)
            {
                return;
            }

            // value is matched against row % 3, and positions row / 3 of 0 and 4 are skipped. For
            // value 1 that checks rows 4, 7 and 10 and skips 1 and 13.
            for (int row = 0; row < spinData.symn; row++)
            {
                if (row % 3 != value)
                {
                    continue;
                }
                if (row / 3 == 0 || row / 3 == 4)
                {
                    continue;
                }

                // Codes 64, 128 and 32 each play their own named sound and the waiting animation
                // at that row.
                if (spinData.syms[row] == 64)
                {
                    SoundPlayer.Instance.SoundPlayByName("WildSymbol");
                    Slot.playWaitingSymbolPos(row);
                }
                if (spinData.syms[row] == 128)
                {
                    SoundPlayer.Instance.SoundPlayByName("BonusSymbol");
                    Slot.playWaitingSymbolPos(row);
                }
                if (spinData.syms[row] == 32)
                {
                    SoundPlayer.Instance.SoundPlayByName("WildSymbol2");
                    Slot.playWaitingSymbolPos(row);
                }
            }
        }
    }
}
