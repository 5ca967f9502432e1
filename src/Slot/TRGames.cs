/*
 * Drives this slot's game-specific reactions. It routes effect codes to free-spin, coin and popup
 * displays. It watches each reel stop for wilds to light an acceleration effect, and it pauses and
 * resumes background music around effects. After a spin it counts up wins either in one pass or
 * through a staged multiplier path, where WinCountValue moves from 1 to 2 to 0 across
 * WinOnComplete and setMulWinCount. onStartEffect and onEndEffect share two music flags, so each
 * end call resumes what the matching start call stopped.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class TRGames : CGame
    {
        public FPFreespin freegame;
		/// <summary>
		/// activeScatter, activeScatter1 and activeScatter2 form a chain for wilds on reels 0, 1
		/// and 2. Each later flag is set only when the one before it is set, and all are cleared
		/// when reel 0 stops.
		/// </summary>
		bool activeScatter = false;
		bool activeScatter1 = false;
		bool activeScatter2 = false;
		bool activeScatter3 = false;
        /// <summary>
        /// Only the first entry is used here: an effect shown from the stop of reel 1, after wilds
        /// on reels 0 and 1, until the next reel stops.
        /// </summary>
        public GameObject[] reelAccel;
        /// <summary>
        /// setTitelRolling keeps exactly one of these active, indexed by TitleType values.
        /// </summary>
        public GameObject[] titleRolling;
        public GameObject[] FreeSpinMul;
        public GameObject DefaultMul;
		public GameObject FreeSpinEffect;

        /// <summary>
        /// Codes 8, 4 and 9 go to TRFreespin, codes 1 and 5 go to CEffect, and codes 6 and 7 go to
        /// SlotPopup; any other code is only logged.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            if(value == 8 || value == 4 || value == 9)
            {
                TRFreespin.Show(value);
            }
            else if(value == 1 || value == 5)
            {
                CEffect.Show(value);
            }
            else if(value == 6)
            {                
                (this.Slot as TRSlot).isLevelUpPopup = true;
                // The level-up flag set just above makes OnEffectHide wait longer before hiding
                // this popup.
                SlotPopup.Show(5);              
            }
            else if (value == 7)
            {
                SlotPopup.Show(6);
            }
        }

        public override void initSlot()
        {
            base.initSlot();
            CEffect.setPopupDelay(4.0f);
            for (int i = 0; i < FreeSpinMul.Length; i++)
            {
                FreeSpinMul[i].SetActive(false);
            }
            
            // Main BGM starts after 1.5 s, on unscaled time, when there is no spin data or the
            // spin is not a free game; in a free game nothing is started here.
            SpinData sd = m_gm.CurrentSpinData;
            if (sd == null)
            {
                DOVirtual.DelayedCall(1.5f, () =>
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }, true);
            }
            else
            {
                if (sd.freegame == 0)
                {
                    DOVirtual.DelayedCall(1.5f, () =>
                    {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    }, true);
                }
            }
            reelAccel[0].SetActive(false);
        }

        public override void OnReelStop(int value)
        {
            SpinData sd = m_gm.CurrentSpinData;
            // Any acceleration from an earlier stop ends as soon as the next reel stops, and its
            // sound is stopped below for the same reason.
            reelAccel[0].SetActive(false);
            // Reel 0 stopping begins a new chain, so all flags are cleared before this stop's
            // symbols are checked.
            if (value == 0)
            {
				activeScatter = false;
				activeScatter1 = false;
				activeScatter2 = false;
				activeScatter3 = false;
            }

            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

			// i % 3 is matched against the stopped reel's index and i / 3 gives the row, so value
			// 1 checks i = 1, 4, 7, 10, 13.
			for (int i = 0; i < sd.symn; i++)
			{
				if (i % 3 == value)
				{
					// Rows 0 and 4 are skipped, so with symn 15 and value 1 only i = 4, 7 and 10
					// are checked.
					if(i/3 == 0 || i/3 == 4)
					{
						continue;
					}
					if (IsWild(sd.syms[i]))
					{
						if(value == 0)
						{
							activeScatter = true;
							SoundPlayer.Instance.SoundPlayByName("Wild0", 0f, false);
                            (Slot as TRSlot).playWaitingSymbolPos2(i, sd.syms[i]);
						}
						// A wild on reel 1 counts only if reel 0 had one, and it starts the
						// acceleration effect and its sound.
						if (value == 1 && activeScatter)
						{                            
							activeScatter1 = true;
                            SoundPlayer.Instance.SoundPlayByName("Wild1", 0f, false);
                            (Slot as TRSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                            reelAccel[0].SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
							// The Fire child is hidden during an ongoing free spin and shown
							// otherwise, including the spin that starts free spins.
							if(!sd.initFreeSpin && sd.isFreeSpin)
							{
								ObjectUtil.Find(reelAccel[0], "Fire", true).SetActive(false);
							}
							else
							{
								ObjectUtil.Find(reelAccel[0], "Fire", true).SetActive(true);
							}
						}
						// Reel 2 completes the chain only when reel 1 also had a wild.
						if (value == 2 && activeScatter1)
						{
							activeScatter2 = true;
                            SoundPlayer.Instance.SoundPlayByName("Wild2", 0f, false);
                            (Slot as TRSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                        }
					}	
				}
			}
			// If the chain breaks at reel 1 or reel 2, the symbol animations started for earlier
			// wilds are stopped.
			if(activeScatter && !activeScatter1 && value == 1)
			{
				Slot.stopSymbolAni();
			}
			else if(activeScatter && activeScatter1 && !activeScatter2 && value == 2)
			{
				Slot.stopSymbolAni();
			}
			// Base stop handling runs last, after this reel's wild checks.
			base.OnReelStop(value);
		}

        public bool IsWild(int sym)
        {
            // Only symbol code 64 is treated as wild here.
            return sym == 64;
        }

        /// <summary>
        /// Resumes whichever background track onStartEffect stopped, then clears that flag so a
        /// repeat call does not restart it.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            Slot.InEffectPopup = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            if(IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                IsFreeGameBG = false;
            }
			if (IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            // At the end of free spins, with EffectCount[4] at zero, main BGM is played even if
            // onStartEffect did not record it.
            if (sd.isEndFreeSpin && Slot.EffectCount[4] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            

            // During free spins the win display is set straight to the running free-spin total.
            if (sd.isFreeSpin)
            {
                Win.UpdateImmediate(Slot.FreeSpinTotalWins);
            }
            // On a jackpot spin the jackpot animation is reset and, when any JackpotUI entry
            // exists, hidden.
            if (sd.jackpot == 1)
            {
                (this.Slot as TRSlot).initJackpotAni();
                if((Slot as TRSlot).JackpotUI.Count > 0)
                {
                    (Slot as TRSlot).jackpotAni.SetActive(false);
                }
                
            }

        }

        public void closeJackpotPopup()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            // A spin may carry several jackpot entries, and each entry updates its own display.
            for (int j = 0; j < sd.pays.Length; j++)
            {
                if (sd.pays[j].line == -2) // jackpot
                {
                    // The display index is 3 minus bucks, so bucks 3 updates index 0 and bucks 1
                    // updates index 2. The shown amount is 90% of prog truncated to ulong; for
                    // example, prog 1000 shows 900.
                    int numberOfOccur = 3 - sd.pays[j].bucks;
                    (Slot as TRSlot).JackPotTextAnimation[numberOfOccur].setCurrent((ulong)(sd.pays[j].prog * 0.9));
                }
            }
        }

        public override void onStartEffect(int Type)
        {
            // Both flags are cleared first so they record only what this call stops; onEndEffect
            // reads them to restart the same track.
            IsFreeGameBG = false;
			IsMainGmaeBG = false;

			if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                IsFreeGameBG = true;
            }
			if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                IsMainGmaeBG = true;
            }
        }

        public override void OnEffectHide(int value)
        {
            // A level-up popup is hidden after 1.5 s when UnLockKind is positive and after 3.5 s
            // otherwise; any other effect is hidden after 0.5 s.
            if ((this.Slot as TRSlot).isLevelUpPopup)
            {
                float time = 0.0f;
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                if (sd.UnLockKind > 0)
                {
                    time = 1.5f;
                }
                else
                {
                    time = 3.5f;
                }

                StartCoroutine(SlotEffectHide(value, time));
            }
            else
            {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }       
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {            
            // Delays of 0.01 s or less skip the wait entirely.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            // Code 8 also returns EffectActive to the LOGO position, leaves the result state and
            // requests the next spin through OnButtonSpin.
            if (value == 8)
            {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;

                Slot.EffectActive = (int)(CSlot.EffectPosFromType.LOGO);
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else if(value == 4)
            {
                // Code 4 restores the main game look: main BGM, the normal title, no free-spin
                // effect, the multiplier reset through changeMul(-1) and DefaultMul hidden.
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                setTitelRolling((int)TitleType.NORMAL);

				FreeSpinEffect.SetActive(false);
				(Slot as TRSlot).changeMul(-1);
				DefaultMul.SetActive(false);
				
				Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
            else
            {
                // Every other code only clears its EffectCount slot, advances EffectActive and
                // ends InEffectShow.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
        }
        

        public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);

            // progs must hold at least as many values as there are JackPotTextAnimation entries,
            // because entry i reads progsL[i].
            JsonData progs = obj["progs"];
            long[] progsL = new long[progs.Count];
            progsL = JsonMapper.ToObject<long[]>(progs.ToJson());

            // Each display shows 90% of its progressive value, so 5000 shows 4500, while
            // setProgressive receives the full array.
            for (int i = 0; i < (Slot as TRSlot).JackPotTextAnimation.Count; i++)
            {
                (Slot as TRSlot).JackPotTextAnimation[i].setCurrent((ulong)(progsL[i]* 0.9));
            }
            (Slot as TRSlot).setProgressive(progsL);
        }

        private void stopAllAni(GameObject go)
        {
            // Deactivates the object of every Animator under go, including inactive children and
            // go itself when it has an Animator.
            List<Animator> ret = new List<Animator>();
            go.GetComponentsInChildren(true, ret);
            for (int i = 0; i < ret.Count; i++)
            {
                Animator anim = ret[i];
                anim.gameObject.SetActive(false);
            }
        }

        public override void OnSpinEnd()
        {
            base.Slot.OnSpinEnd();
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // isMulWin selects the staged multiplier count; otherwise the win is counted in one
            // pass.
            if ((this.Slot as TRSlot).isMulWin)
            {
                mulWinCount();
            }
            else
            {
                normalWinCount();
            }

            if (sd.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if(sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            //Slot debug info
            if (sd != null && sd.isFreeSpin == false)
            {
                // The debug string is kept across free spins and cleared on normal spins or on the
                // last free spin.
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin == true && sd.isEndFreeSpin == true)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        private void mulWinCount()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Slot.GameWin > 0)
            {
                float duration = 1.0f;
                // Both branches update the win display the same way; only a spin without a big win
                // or jackpot also counts the balance up here, over 1 s.
                if (sd.isBigwin > 0 || sd.jackpot == 1)
                {
                    mulUpdateUI(false, 1f, false);
                }
                else
                {
                    mulUpdateUI(false, 1f, false);
                    TopUI.SetCoinBalance(Slot.Balance, 0f, duration, false);
                }
                SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
            }
        }

        public void mulUpdateUI(bool immediate = false, float time = 1.0f, bool isBigWin = false)
        {
            _bottomUI.textTotalBet.text = Slot.TotalBet.ToString("#,##0");

            SpinData sd = m_gm.CurrentSpinData;
            if (sd != null)
            {
                // In free spins or choice rounds the display tracks FreeSpinTotalWins. On the last
                // free spin it counts up, or hides when immediate is set; otherwise it counts up
                // unless isBigWin is set.
                if (sd.isFreeSpin || sd.isChoice)
                {
                    if (sd.isEndFreeSpin && !immediate)
                    {
                        CGame.Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                    }
                    else if (sd.isEndFreeSpin && immediate == true)
                    {
                        CGame.Win.HideText();
                    }
                    else
                    {
                        if (!isBigWin)
                            CGame.Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                    }                    
                }
                else
                {
                    // Outside free spins a big win first hides the text quickly; then immediate
                    // hides it, or else GameWin is counted over time.
                    if (isBigWin)
                        CGame.Win.FastHideText();
                    if (immediate)
                        CGame.Win.HideText();
                    else
                        CGame.Win.ChangeTo(Slot.GameWin, time);
                }
            }
            else
            {
                if (isBigWin)
                    CGame.Win.FastHideText();
                if (immediate)
                    CGame.Win.HideText();
                else
                    CGame.Win.ChangeTo(Slot.GameWin, time);
            }

            // Auto spin is switched off once no auto spins remain.
            if (AutoSpinCnt < 1)
                setAutoSpin(false);
        }

        private void normalWinCount()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Slot.GameWin > 0)
            {
                UpdateUI(false);
                // The duration from getTweenTime is passed to both the balance count and any coin
                // effect, so both run for the same time.
                float duration = getTweenTime();
                TopUI.SetCoinBalance(Slot.Balance, 0f, duration, false);
                // The jackpot check comes first and passes 5 to ShowCoin. Big wins of any level
                // also pause music through onStartEffect, while plain wins only play the count
                // sound.
                if (sd != null && sd.jackpot == 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, duration, 5);
                }
                else if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, duration);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, duration);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }
        }

        public override void WinOnComplete()
        {
            SpinData sd = m_gm.CurrentSpinData;

            if (Win.Current() > 0)
            {
                WinSoundStop();
            }
            if((Slot as TRSlot).WinCountValue == 2) // Bigwin or Jackpot
            {
                // The delay runs 0.5 s on unscaled time before setMulWinCount shows the big win or
                // jackpot.
                DOVirtual.DelayedCall(0.5f, new TweenCallback(setMulWinCount), true);
            }
            else if((Slot as TRSlot).WinCountValue == 1) // multiwin
            {
                // Adds the multiplier's extra pay once. For example, oriPay 100 and totalPay 300
                // add 200 to GameWin and Balance, and also to FreeSpinTotalWins during free spins.
                this.Slot.GameWin += (sd.totalPay - sd.oriPay);
                this.Slot.Balance += (sd.totalPay - sd.oriPay);
                if (sd.isFreeSpin)
                {
                    this.Slot.FreeSpinTotalWins += (sd.totalPay - sd.oriPay);
                }
                
                DOVirtual.DelayedCall(0.5f, new TweenCallback(setMulWinCount), true);
            }
            else if ((Slot as TRSlot).WinCountValue == 0) // linewin
            {
                (Slot as TRSlot).isMulLineWinAni = false;
                // A plain line win clears the multiplier line flag and ends the win count after
                // 0.3 s.
                DOVirtual.DelayedCall(0.3f, new TweenCallback(Slot.setWinCountFalse), true);
            }
        }

        public void setMulWinCount()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            // After the multiplier is applied, a big win or jackpot moves the state to stage 2.
            // Otherwise the count finishes at stage 0.
            if ((Slot as TRSlot).WinCountValue == 1)
            {
				(Slot as TRSlot).setMulWinAni();
                if(sd.isBigwin > 0 || sd.jackpot == 1)
                {
                    (Slot as TRSlot).WinCountValue = 2;
                }
                else
                {
                    TopUI.SetCoinBalance(Slot.Balance, 0f, 1.0f, false);
                    (Slot as TRSlot).WinCountValue = 0;
                }
                // The count sound and a 1 s count of the updated win follow in both cases. When
                // stage 2 was set, the next WinOnComplete schedules this method again.
                SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                mulUpdateUI(false, 1.0f);
            }
            else if((Slot as TRSlot).WinCountValue == 2)
            {
                // Stage 2 counts the win and balance over getTweenTime, shows the jackpot
                // animation when JackpotUI has entries, starts the coin effect, and then returns
                // to stage 0.
                float duration = getTweenTime();
                mulUpdateUI(false, duration, true);
                TopUI.SetCoinBalance(Slot.Balance, 0f, duration, false);
                if (sd != null && sd.jackpot == 1)
                {
                    if ((Slot as TRSlot).JackpotUI.Count > 0)
                    {
                        (Slot as TRSlot).jackpotAni.SetActive(true);
                    }
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, duration, 5);
                }
                else if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, duration);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, duration);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }                
                (Slot as TRSlot).WinCountValue = 0;
            }
            
        }

        public void setTitelRolling(int index)
        {
            // Hides every title, then shows the one at index, which must lie within titleRolling.
            for(int i=0; i< titleRolling.Length; i++)
            {
                titleRolling[i].SetActive(false);
            }
            titleRolling[index].SetActive(true);
        }
    }
}
