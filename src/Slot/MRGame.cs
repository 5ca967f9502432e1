/*
 * Game controller for this slot. It sends spins, routes effect codes to the matching popup and
 * finishes each effect in SlotEffectHide by updating the shared CSlot state: EffectCount,
 * EffectActive and the In* flags. The free-spin flow runs through MRFreespin. Code 7 with
 * ChoiceNum other than 3 starts a choice spin, while ChoiceNum 3 credits the server's earn and
 * arms the code 3 total-win step. OnReelStop follows matching symbols across columns to start
 * waiting animations. onStartEffect and onEndEffect pause and resume whichever background music
 * was playing around win effects.
 */
using UnityEngine;
using System.Collections;
using System;
using DG;
using DG.Tweening;
using LitJson;
namespace SytaTo.Slot
{
	public class MRGame : CGame
    {
        
        public MRFreespin freegame;
        
        /// <summary>
        /// Length of the run of columns, from column 0, holding code 1024 or 2048, as advanced by
        /// OnReelStop.
        /// </summary>
        public int ScatterCnt;
        
        /// <summary>
        /// The same chain as ScatterCnt, counted by MRReel.ReelBounceDN to decide on its symbol
        /// sound.
        /// </summary>
        public int ScatterCntReel;
        
        public UnityEngine.GameObject[] reelAccel;
        
        public UnityEngine.GameObject[] AnyAnimation;
        
        public MRGame()
        {        
        }
        
        /// <summary>
        /// Main music starts 3 s after setup only when there is no current spin or its freegame is
        /// 0, so resuming into a free game starts without it.
        /// </summary>
        public override void initSlot()
        {
            base.initSlot();
            MRSlot mrslot = (MRSlot)SingletonMonoBehaviour<CSlot>.Instance;
            mrslot.InitFreeCount();
            SpinData currentSpinData = this.m_gm.CurrentSpinData;
            if (currentSpinData == null)
            {
                DG.Tweening.DOVirtual.DelayedCall(3f, delegate() {
                            SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                        }, true);
            }
            else
            {
                if (currentSpinData.freegame == 0)
                {
                    DG.Tweening.DOVirtual.DelayedCall(3f, delegate() {
                                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                            }, true);
                }
            }
        }
        
        public override void OnButtonSpin()
        {
            base.OnButtonSpin("spin");
        }
        
        /// <summary>
        /// Codes 2 and 4 go to CEffect; 7, 3 and 8 to MRFreespin; 5 and 6 to SlotPopup; and 1 to
        /// MRSlot.FreeCount. Any other code does nothing.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            if (value == 2 || value == 4)
            {
                CEffect.Show(value);
            }
            else
            {
                if (value == 7 || value == 3 || value == 8)
                {
                    MRFreespin.Show(value);
                }
                else
                {
                    if (value == 5)
                    {
                        SlotPopup.Show(5);
                    }
                    else
                    {
                        if (value == 6)
                        {
                            SlotPopup.Show(6);
                        }
                        else
                        {
                            if (value == 1)
                            {
                                MRSlot mrslot = (MRSlot)SingletonMonoBehaviour<CSlot>.Instance;
                                mrslot.FreeCount();
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Coroutine that waits fDelay seconds, skipping delays of 0.01 or less, then closes effect
        /// value by updating CSlot state. Codes 7 and 3 branch on ChoiceNum, where 3 is the option
        /// MRFreespin resolves through a choice request.
        /// </summary>
        public override System.Collections.IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
            {
                yield return new UnityEngine.WaitForSeconds(fDelay);
            }
            if (value == 1)
            {
                // Clearing EffectCount[1] releases DelayCallOnSpinEnd, which waits on it.
                this.Slot.EffectCount[value] = 0;
                this.Slot.InEffectShow = false;
            }
            else
            {
                if (value == 7 && this.Slot.ChoiceNum != 3)
                {
                    // Options 1 and 2 set EffectActive to 9, clear both flags and start a spin
                    // with the choice protocol.
                    this.Slot.EffectActive = 9;
                    this.Slot.InEffectShow = false;
                    this.Slot.InResult = false;
                    this.OnButtonSpin("choice");
                }
                else
                {
                    if (value == 7 && this.Slot.ChoiceNum == 3)
                    {
                        SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
                        // ulong.Parse throws on empty, non-integer or out-of-range text; the same
                        // string is parsed three times, so a bad value throws here before any
                        // total changes.
                        this.Slot.Balance += ulong.Parse(currentSpinData.earn);
                        this.Slot.GameWin += ulong.Parse(currentSpinData.earn);
                        this.Slot.FreeSpinTotalWins += ulong.Parse(currentSpinData.earn);
                        // BonusGameEnd closes effect 7, arms EffectCount[3] and sets EffectActive
                        // to 2.
                        this.Invoke("BonusGameEnd", 0f);
                        CGameManager.Instance.SlotDebugStr = string.Empty;
                    }
                    else
                    {
                        if (value == 3 && this.Slot.ChoiceNum == 3)
                        {
                            // Win size picks the effect. With TotalBet 100, totals of 3000 or more
                            // use coin effect 2, totals from 1000 to 2999 use effect 1, and
                            // smaller totals only play the count sound.
                            float tweenTime = this.getTweenTime((float)this.Slot.FreeSpinTotalWins);
                            if (this.Slot.FreeSpinTotalWins >= this.Slot.TotalBet * 30uL)
                            {
                                this.Slot.InEffectPopup = true;
                                CEffect.ShowCoin(2, tweenTime, -1);
                                this.onStartEffect(1);
                            }
                            else
                            {
                                if (this.Slot.FreeSpinTotalWins >= this.Slot.TotalBet * 10uL)
                                {
                                    this.Slot.InEffectPopup = true;
                                    CEffect.ShowCoin(1, tweenTime, -1);
                                    this.onStartEffect(1);
                                }
                                else
                                {
                                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                                }
                            }
                            // InWinCount keeps BonusGameEnd2 waiting while balance and win tween
                            // over tweenTime.
                            SingletonMonoBehaviour<CSlot>.Instance.InWinCount = true;
                            base.StartCoroutine(this.BonusGameEnd2());
                            CTopScene.Instance.Balance.ChangeTo(this.Slot.Balance, tweenTime);
                            CGame.Win.ChangeTo(this.Slot.GameWin, tweenTime);
                        }
                        else
                        {
                            // Any other code clears its own count and moves EffectActive to the
                            // next effect.
                            this.Slot.EffectCount[value] = 0;
                            this.Slot.EffectActive++;
                            this.Slot.InEffectShow = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Checks once per frame and stops waiting when the win count ends, EffectCount[3] is
        /// cleared or ChoiceNum is no longer 3. It then closes effect 3 and advances EffectActive.
        /// </summary>
        public System.Collections.IEnumerator BonusGameEnd2()
        {
            while (this.Slot.InWinCount && this.Slot.EffectCount[3] == 1 && this.Slot.ChoiceNum == 3)
            {
                yield return null;
            }
            this.Slot.EffectCount[3] = 0;
            this.Slot.EffectActive++;
            this.Slot.InEffectShow = false;
            yield break;
        }
        
        public void BonusGameEnd()
        {
            this.Slot.EffectCount[7] = 0;
            this.Slot.EffectCount[3] = 1;
            this.Slot.EffectActive = 2;
            this.Slot.InEffectShow = false;
        }
        
        /// <summary>
        /// Ignores replies when GameKind is below 1. Otherwise it logs the time since _startTime
        /// with the bet settings and re-enables the buttons.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
            {
                return;
            }
            this._endTime = UnityEngine.Time.realtimeSinceStartup - this._startTime;
            AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, this.Slot.Bet + 1, (long)((ulong)this.Slot.RealBet), this.Slot.Line, this._endTime);
            this.ButtonEnable(true);
            this.UpdateUI(false);
        }
        
        public override void OnSpinEnd()
        {
            this.Slot.OnSpinEnd();
            base.StartCoroutine(this.DelayCallOnSpinEnd());
        }
        
        /// <summary>
        /// Waits until SlotEffectHide closes effect 1, then plays the win presentation chosen by
        /// jackpot and isBigwin and shows any notices.
        /// </summary>
        private System.Collections.IEnumerator DelayCallOnSpinEnd()
        {
            while (this.Slot.EffectCount[1] == 1)
            {
                yield return null;
            }
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (this.Slot.GameWin > 0uL)
            {
                this.UpdateUI(false);
                float time = this.getTweenTime(0f);
                this.TopUI.SetCoinBalance((double)this.Slot.Balance, 0.0, time, false, "Default");
                // A jackpot passes 5 as ShowCoin's last argument where other wins pass -1, and
                // jackpotAni shows only when JackpotUI has entries.
                if (sd != null && sd.jackpot == 1)
                {
                    if ((this.Slot as MRSlot).JackpotUI.Count > 0)
                    {
                        (this.Slot as MRSlot).jackpotAni.SetActive(true);
                    }
                    this.onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, time, 5);
                }
                else
                {
                    if (sd.isBigwin > 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, time, -1);
                        this.onStartEffect(1);
                    }
                    else if (sd.isBigwin == 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, time, -1);
                        this.onStartEffect(1);
                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                    }
                }
            }
            // The multiplier and mystery notices are shown after the win handling, whether or not
            // there was a win.
            if (sd.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if (sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }
            // The debug string is cleared after a normal spin and after the last free spin, but
            // kept during a free-spin run.
            if (sd != null && !sd.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
        
        /// <summary>
        /// Only stops the reel acceleration sound, and only for values of 1 or more.
        /// </summary>
        public override void PlaySoundAcc(int value)
        {
            if (value < 1)
            {
                return;
            }
            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Acc"))
            {
                SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            }
        }
        
        /// <summary>
        /// Called per stopped reel. Position i is in column i % 5, so value 2 checks positions 2,
        /// 7, 12 and so on.
        /// </summary>
        public override void OnReelStop(int value)
        {
            if (this.m_gm == null || this.m_gm.CurrentSpinData == null)
            {
                return;
            }
            SpinData currentSpinData = this.m_gm.CurrentSpinData;
            for (int i = 0; i < currentSpinData.symn; i++)
            {
                if (i % 5 == value)
                {
                    // A column continues the chain only if the previous column reached it;
                    // accepting the column's own count too lets a second hit in the same column
                    // animate. E.g. hits in columns 0, 1 and 3 animate the first two only, because
                    // the count is still 2 at column 3.
                    if (currentSpinData.syms[i] == 1024 || currentSpinData.syms[i] == 2048)
                    {
                        if (i % 5 == 0)
                        {
                            this.Slot.playWaitingSymbolPos(i);
                            this.ScatterCnt = 1;
                        }
                        if (i % 5 == 1)
                        {
                            if (this.ScatterCnt == 1 || this.ScatterCnt == 2)
                            {
                                this.Slot.playWaitingSymbolPos(i);
                                this.ScatterCnt = 2;
                            }
                        }
                        if (i % 5 == 2)
                        {
                            if (this.ScatterCnt == 2 || this.ScatterCnt == 3)
                            {
                                this.Slot.playWaitingSymbolPos(i);
                                this.ScatterCnt = 3;
                            }
                        }
                        if (i % 5 == 3)
                        {
                            if (this.ScatterCnt == 3 || this.ScatterCnt == 4)
                            {
                                this.Slot.playWaitingSymbolPos(i);
                                this.ScatterCnt = 4;
                            }
                        }
                        // Column 4 animates only a full chain and leaves the count at 4.
                        if (i % 5 == 4 && this.ScatterCnt == 4)
                        {
                            this.Slot.playWaitingSymbolPos(i);
                            this.ScatterCnt = 4;
                        }
                    }
                }
            }
            // Base handling runs after the waiting animations have been started.
            base.OnReelStop(value);
        }
        
        /// <summary>
        /// Restarts the music that onStartEffect stopped and clears its flag; at the end of free
        /// spins, with effect 3 closed, main music starts.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            this.Slot.InEffectPopup = false;
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (base.IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                base.IsFreeGameBG = false;
            }
            if (base.IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                base.IsMainGmaeBG = false;
            }
            if (currentSpinData.isEndFreeSpin && this.Slot.EffectCount[3] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                base.IsMainGmaeBG = false;
            }
        }
        
        /// <summary>
        /// Stops whichever background music is playing and records it in IsFreeGameBG or
        /// IsMainGmaeBG so that onEndEffect can restart it.
        /// </summary>
        public override void onStartEffect(int Type)
        {
            base.IsFreeGameBG = false;
            base.IsMainGmaeBG = false;
            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                base.IsFreeGameBG = true;
            }
            if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                base.IsMainGmaeBG = true;
            }
        }
        
        /// <summary>
        /// Starts main music after the last free spin without starting a second copy.
        /// </summary>
        public override void OnEffectEnd()
        {
            base.OnEffectEnd();
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (currentSpinData.isEndFreeSpin && !SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                base.IsMainGmaeBG = false;
            }
        }
    }
}
