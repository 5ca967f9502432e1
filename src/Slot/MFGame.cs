/*
 * Extends the game screen with a free-game flow and a sized win count-up. OnEffectShow opens the
 * bonus game for the free-game effect. SlotEffectHide later credits the bonus payout and picks a
 * big-win or plain count-up from multiples of TotalBet. It then starts a coroutine that waits for
 * that display before advancing Slot.EffectActive. OnReelStop and the pay-table overrides add
 * per-reel sounds and hide or restore decorations.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SytaTo.Slot
{
    public class MFGame : CGame
    {
        public MFBonusGame freegame;


        public override void OnEffectShow(int value)
        {
            base.OnEffectShow(value);
            if (value == (int)Symbol.freegame)
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                MFBonusGame.Show(value);
            }
            else if (value == (int)Symbol.jackpot)
            {
                CEffect.Show(4);
            }
        }

        /// <summary>
        /// While the free-game effect is active a press goes to the bonus game; otherwise it snaps
        /// spinning reels or skips the result.
        /// </summary>
        public override void StopBtnClick()
        {
            if (Slot.EffectActive == (int)Symbol.freegame)
            {
                MFBonusGame.ClickSpinBtn();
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
        /// 탄생석 슬롯 프리스핀 전용
        /// </summary>
        public float getTweenTimeMF(float amnt)
        {
            // Time grows with log10 of the win counted in units of TotalBet / 25, plus 10 s from
            // 10x TotalBet and 15 s from 30x; TotalBet 100 and amnt 1000 give multi 250 and about
            // 2.06 + 5 + 5 = 12.06 s.
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (sd == null)
                return 0f;

            float tweenTime = 0;
            int winType = 0;
            if (amnt >= Slot.TotalBet * (ulong)30)
                winType = 2;
            else if (amnt >= Slot.TotalBet * (ulong)10)
                winType = 1;



            int multi = (int)(amnt / (Slot.TotalBet / 25f));

            tweenTime = (float)Math.Log10(multi) * 0.43f * 2f + winType * 5 + (winType > 0 ? 5 : 0);



            // amnt 0 gives multi 0 and Log10(0) is negative infinity, so such results become 0.3
            // s.
            if (tweenTime < 0.3f) tweenTime = 0.3f;


            return tweenTime;
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // The bonus payout is the last element of sd.extras, added to balance, game win and
            // free-spin total before the tier check.
            if (value == (int)Symbol.freegame)
            {
                this.Slot.Balance += (ulong)sd.extras[sd.extras.Length - 1];
                this.Slot.GameWin += (ulong)sd.extras[sd.extras.Length - 1];
                this.Slot.FreeSpinTotalWins += (ulong)sd.extras[sd.extras.Length - 1];
                float tweenTime = getTweenTimeMF(Slot.FreeSpinTotalWins);


                // At 30x and 10x TotalBet the coin effect shows and the wait is on InEffectPopup;
                // smaller totals play the count sound and wait on InWinCount.
                if (Slot.FreeSpinTotalWins >= Slot.TotalBet * (ulong)30)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.InEffectPopup = true;
                    CEffect.ShowCoin(2, tweenTime);
                    StartCoroutine(BonusWheelEndBigWin());
                }
                else if (Slot.FreeSpinTotalWins >= Slot.TotalBet * (ulong)10)
                {
                    SingletonMonoBehaviour<CSlot>.Instance.InEffectPopup = true;
                    CEffect.ShowCoin(1, tweenTime);
                    StartCoroutine(BonusWheelEndBigWin());
                }
                else
                {

                    SingletonMonoBehaviour<CSlot>.Instance.InEffectPopup = false;
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
                    StartCoroutine(BonusGameEnd());
                }
                SingletonMonoBehaviour<CSlot>.Instance.InWinCount = true;

                CTopScene.Instance.Balance.ChangeTo(this.Slot.Balance, tweenTime);
                CGame.Win.ChangeTo(this.Slot.GameWin, tweenTime);


            }
            else
            {
                // Other effects are cleared and EffectActive moves to the next effect value.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }


        public IEnumerator BonusGameEnd()
        {
            // Ends when the count-up finishes or the free-game count is cleared elsewhere.
            while (Slot.InWinCount && Slot.EffectCount[(int)Symbol.freegame] == 1)
            {
                yield return null;
            }
            Slot.EffectCount[(int)Symbol.freegame] = 0;
            Slot.EffectActive++;
            Slot.InEffectShow = false;
        }

        public IEnumerator BonusWheelEndBigWin()
        {
            while (Slot.InEffectPopup && Slot.EffectCount[(int)Symbol.freegame] == 1)
            {
                yield return null;
            }
            Slot.EffectCount[(int)Symbol.freegame] = 0;
            Slot.EffectActive++;
            Slot.InEffectShow = false;
        }

        public override void OnReelStop(int value)
        {
            base.OnReelStop(value);
            SpinData sd = m_gm.CurrentSpinData;
            if (sd.syms == null)
                return;
            // syms is read three wide: index i is reel i % 3, row i / 3, and only row 2 is
            // checked, so reel 1 checks index 7.
            for (int i = 0; i < sd.symn; i++)
            {
                if (i % 3 == value)
                {
                    if (i / 3 != 2)
                        continue;
                    if (sd.syms[i] == 64)
                    {
                        SoundPlayer.Instance.SoundPlayByName("ScatterSymbol");
                    }
                    if (sd.syms[i] == 32 && value < 2)
                    {
                        Slot.playWaitingSymbolPos(i);
                    }
                }
            }
        }


        /// <summary>
        /// Hides 1Line and Deco/Line while the pay table is open; closePayTables shows them again.
        /// </summary>
        public override void OnButtonPayTable()
        {
            base.OnButtonPayTable();
            ObjectUtil.Find(this.gameObject, "1Line").SetActive(false);
            ObjectUtil.Find(ObjectUtil.Find(this.gameObject, "Deco"), "Line").SetActive(false);

        }
        public override void closePayTables()
        {
            
            base.closePayTables();
            ObjectUtil.Find(this.gameObject, "1Line").SetActive(true);
            ObjectUtil.Find(ObjectUtil.Find(this.gameObject, "Deco"), "Line").SetActive(true);
        }
    }
}
