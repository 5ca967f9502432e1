/*
 * Game controller for this slot that turns reel, effect and win events into popups, music and
 * animated win counting. OnReelStop tracks wild symbols reel by reel to cue scatter sounds and the
 * reel acceleration object. Effects run in pairs: onStartEffect stops whichever background track
 * is playing and remembers it, and onEndEffect resumes it. OnEffectHide waits before
 * SlotEffectHide clears the effect count and, after the free-spin intro, spins again. OnSpinEnd
 * counts the win through a plain path or a multiplier path, where WinOnComplete and setMulWinCount
 * step WinCountValue down to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    using Debug = UnityEngine.Debug;

	public class FSGame : CGame {
        public FPFreespin freegame;
        bool activeScatter = false;
        bool activeScatter1 = false;
        bool activeScatter2 = false;
        bool activeScatter3 = false;

        public GameObject[] reelAccel;
        /// <summary>
        /// Routes effect codes: 8, 4 and 9 go to the free-spin popup, 1 and 5 to CEffect, and 6 and
        /// 7 to slot popups 5 and 6; any other code is ignored. Code 6 also sets isLevelUpPopup,
        /// which OnEffectHide reads to choose a longer hide delay.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value.ToString());
            if (value == 8 || value == 4 || value == 9)  //Scatter
            {
                FSFreespin.Show(value);
            }
            else if (value == 1 || value == 5) //3k
            {
                CEffect.Show(value);
            }

            else if (value == 6) //level up
            {
                ((FSSlot)Slot).isLevelUpPopup = true;
                
                SlotPopup.Show(5);
            }
            else if (value == 7)    //next popup
            {
                SlotPopup.Show(6);
            }
        }

        public override void initSlot()
        {
            base.initSlot();

            // Main_BGM starts after 1.5s when there is no spin data or freegame is 0; otherwise no
            // track is started here.
            SpinData m_SpinData = m_gm.CurrentSpinData;
            if (m_SpinData == null)
            {
                DOVirtual.DelayedCall(1.5f, () =>
                {
					SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
				});
            }
            else
            {
                if (m_SpinData.freegame == 0)
                {
                    DOVirtual.DelayedCall(1.5f, () =>
                    {
						SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
					});
                }
            }

            reelAccel[0].SetActive(false);
        }

        /// <summary>
        /// value is the index of the reel that just stopped; each stop first hides the acceleration
        /// object and stops Reel_Acc, so acceleration started at reel 2 lasts only until the next
        /// reel stops.
        /// </summary>
        public override void OnReelStop(int value)
        {
            SpinData m_SpinData = m_gm.CurrentSpinData;

            reelAccel[0].SetActive(false);
            // Reel 0 begins a new spin's chain, so the flags from the last spin are cleared.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
            }
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

            // Symbols are laid out five per row, so i % 5 is the reel; for example, i = 7 falls on
            // reel 2.
            for (int i = 0; i < m_SpinData.symn; i++)
            {
                if ((i % 5) == value)
                {
                    if (IsWild(m_SpinData.syms[i]))
                    {
                        // A wild on reel 1 starts the chain. A wild on reel 2 counts only after
                        // one on reel 1 and also shows the acceleration, and reel 3 counts only
                        // after reel 2. Wilds on reel 0 or 4 play nothing here.
                        if (value == 1)
                        {
                            activeScatter = true;

                            SoundPlayer.Instance.SoundPlayByName("Scatter0", 0.0f, false);
                            ((FSSlot)Slot).playWaitingSymbolPos2(i, m_SpinData.syms[i]);

                        }

                        if (value == 2 && activeScatter)
                        {
                            activeScatter1 = true;

                            SoundPlayer.Instance.SoundPlayByName("Scatter1", 0.0f, false);
                            ((FSSlot)Slot).playWaitingSymbolPos2(i, m_SpinData.syms[i]);
                            reelAccel[0].SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0.0f, false);
                        }

                        if (value == 3 && activeScatter1)
                        {
                            SoundPlayer.Instance.SoundPlayByName("Scatter2", 0.0f, false);
                            ((FSSlot)Slot).playWaitingSymbolPos2(i, m_SpinData.syms[i]);
                        }
                    }
                }
            }
            base.OnReelStop(value);
        }

        /// <summary>
        /// True only for the one symbol code 0x8000.
        /// </summary>
        public bool IsWild(int sym)
        {
            return (sym == 0x8000);
        }


        public override void onEndEffect(int Type)
        {
            // Clears the popup flag, then resumes the track that onStartEffect stopped, using the
            // flags it set.
            Slot.InEffectPopup = false;
            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;
            if (IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
                IsFreeGameBG = false;
            }

            if (IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
                IsMainGmaeBG = false;
            }

            // On the spin that ends free spins, Main_BGM also starts when EffectCount[4] is zero,
            // even if no track was stopped before the effect.
            if (m_SpinData.isEndFreeSpin && Slot.EffectCount[4] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
                IsMainGmaeBG = false;
            }

            // During free spins the win display jumps straight to the running free-spin total.
            if (m_SpinData.isFreeSpin)
            {
                Win.UpdateImmediate((ulong)Slot.FreeSpinTotalWins);
            }

            if (m_SpinData.jackpot == 1)
            {
                ((FSSlot)Slot).initJackpotCount();
            }

        }

        public void closeJackpotPopup()
        {
            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;
            // For each pay entry with line -2, bucks selects the jackpot label from the end: bucks
            // 3 maps to index 0 and bucks 1 to index 2. The label is set to 0.9 of prog, so prog
            // 1000 shows 900.
            for (int i = 0; i < m_SpinData.pays.Length; i++)
            {
                if (m_SpinData.pays[i].line == -2)
                {
                    int idx = 3 - m_SpinData.pays[i].bucks;

                    ((FSSlot)Slot).JackPotTextAnimation[idx].setCurrent((ulong)(m_SpinData.pays[i].prog * 0.9));
                }
            }
        }


        public override void onStartEffect(int Type)
        {
            // Both flags are cleared first, so onEndEffect resumes only a track that was playing
            // when this effect began.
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
            // After a level-up popup the hide waits 1.5s if UnLockKind is above zero, otherwise
            // 3.5s; any other effect waits 0.5s.
            if (((FSSlot)Slot).isLevelUpPopup)
            {
                float fTime = 0f;
                SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;
                if(m_SpinData.UnLockKind > 0)   //UnLock popup 될때
                    fTime = 1.5f;   
                else
                    fTime = 3.5f;

                StartCoroutine(SlotEffectHide(value, fTime));
            }
            else
            {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01s or less skip the wait and run within the StartCoroutine call.
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            //프리스핀 시작
            if (value == 8)
            {
                // After the free-spin intro, the effect entry is cleared, EffectActive ends at 10
                // and InResult is dropped; then the next spin starts through OnButtonSpin with
                // "next".
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
                Slot.EffectActive = 10;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else
            {
                if (value == 4)
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
                }

                // Every other type clears its EffectCount entry and increments EffectActive.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }

        public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);

            //jacpot count
            JsonData jsonProgs = obj["progs"];
            // progs must hold at least as many entries as JackPotTextAnimation; each label shows
            // 0.9 of its value, and the full array goes to setProgressive.
            long[] progs = new long[jsonProgs.Count];
            progs = JsonMapper.ToObject<long[]>(jsonProgs.ToJson());

            for(int i = 0; i < ((FSSlot)Slot).JackPotTextAnimation.Count; i++)
            {
                ((FSSlot)Slot).JackPotTextAnimation[i].setCurrent((ulong)(progs[i] * 0.9));
            }
            ((FSSlot)Slot).setProgressive(progs);
        }

		private void stopAllAni(GameObject go) {
			List<Animator> aniList = new List<Animator>();
			// Passing true includes inactive children; each Animator's own object is then
			// deactivated.
			go.GetComponentsInChildren<Animator>(true, aniList);

			for(int i=0; i<aniList.Count; i++) {
				Animator ani = aniList[i];
				ani.gameObject.SetActive(false);
			}

		}

        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();

            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;

            // isMulWin chooses the multiplier path; otherwise normalWinCount counts the win and
            // launches any coin effect at once.
            if(((FSSlot)Slot).isMulWin)
            {
                mulWinCount();
            }
            else
            {
                normalWinCount();
            }
            

			if (m_SpinData.isChangeMultiplier) {
				SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
			}

			if (m_SpinData.isChangeMystery) {
				SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
			}



            // The debug string is cleared after ordinary spins and on the last free spin, so it is
            // kept across a running free-spin series.
            if (m_SpinData != null && !m_SpinData.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (m_SpinData != null && m_SpinData.isFreeSpin && m_SpinData.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;                
            }
           
        }

        private void mulWinCount()
        {
            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;

            if (Slot.GameWin > 0)
            {
                ((FSSlot)Slot).reelDimmed.SetActive(true);

                float fTime = 1f;

                // Both branches count the win over 1s; only a spin with neither big win nor
                // jackpot also tweens the coin balance here, and setMulWinCount updates it again
                // in its steps.
                if (m_SpinData.isBigwin > 0 || m_SpinData.jackpot == 1)
                {
                    mulUpdateUI(false, 1f);
                }
                else
                {
                    mulUpdateUI(false, 1f);
                    TopUI.SetCoinBalance(Slot.Balance, 0, fTime, false, "Default");
                }
                SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
            }
        }

        public void mulUpdateUI(bool immediate = false, float time = 1.0f, bool isBigWin = false)
        {
            _bottomUI.textTotalBet.text = Slot.TotalBet.ToString("#,##0");

            SpinData m_SpinData = m_gm.CurrentSpinData;
            // Free and choice spins count FreeSpinTotalWins. The ending spin counts it, or hides
            // it when immediate; other spins count it unless isBigWin. Ordinary spins count
            // GameWin or hide it when immediate, and isBigWin first fast-hides the text.
            if (m_SpinData != null && (m_SpinData.isFreeSpin || m_SpinData.isChoice))
            {
                if (m_SpinData.isEndFreeSpin && !immediate)
                {
                    Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                }
                else if (m_SpinData.isEndFreeSpin && immediate)
                {
                    Win.HideText();
                }
                else if (!isBigWin)
                {
                    Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                }
            }
            else
            {
                if (isBigWin)
                {
                    Win.FastHideText();
                }

                if (immediate)
                {
                    Win.HideText();
                }
                else
                {
                    Win.ChangeTo(Slot.GameWin, time);
                }
            }

            // Auto spin is turned off once AutoSpinCnt drops below 1.
            if (AutoSpinCnt < 1)
            {
                setAutoSpin(false);
            }
        }

        private void normalWinCount()
        {
            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;

            if (Slot.GameWin > 0)
            {
                ((FSSlot)Slot).reelDimmed.SetActive(true);

                UpdateUI(false);

                // One getTweenTime duration drives both the balance tween and the coin effect, so
                // both run for the same time.
                float fTime = getTweenTime(0f);

                TopUI.SetCoinBalance(Slot.Balance, 0, fTime, false, "Default");
                
                // A jackpot stops the background tracks and shows coins with last argument 5; big
                // wins show coins with -1; a plain win plays WinCount instead.
                if(m_SpinData != null && m_SpinData.jackpot == 1)
                {
					onStartEffect(1);
					CEffect.ShowCoin(m_SpinData.isBigwin, fTime, 5);
                }
                else if (m_SpinData.isBigwin > 1)
                {
                    CEffect.ShowCoin(m_SpinData.isBigwin, fTime, -1);
					onStartEffect(1);
				}
                else if(m_SpinData.isBigwin == 1)
				{
					CEffect.ShowCoin(m_SpinData.isBigwin, fTime, -1);
					onStartEffect(1);
				}
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
                }
               
            }
        }

        public override void WinOnComplete()
        {
            SpinData m_SpinData = m_gm.CurrentSpinData;

            if (Win.Current() > 0)
            {
                WinSoundStop();
            }

            // WinCountValue steers the multiplier sequence. 2 runs the big-win step after 0.5s. 1
            // first adds the extra pay, then runs the multiplier step. 0 ends the line animation
            // and calls setWinCountFalse after 0.3s.
            if (((FSSlot)Slot).WinCountValue == 2)
            {
                DOVirtual.DelayedCall(0.5f, setMulWinCount);
            }
            else if (((FSSlot)Slot).WinCountValue == 1)
            {
                // The extra pay is totalPay minus oriPay: with GameWin 100, totalPay 300 and
                // oriPay 100, GameWin becomes 300. Balance, and FreeSpinTotalWins during free
                // spins, rise by the same 200.
                Slot.GameWin = Slot.GameWin + m_SpinData.totalPay - m_SpinData.oriPay;
                Slot.Balance = Slot.Balance + m_SpinData.totalPay - m_SpinData.oriPay;
                if(m_SpinData.isFreeSpin)
                    Slot.FreeSpinTotalWins = Slot.FreeSpinTotalWins + m_SpinData.totalPay - m_SpinData.oriPay;
                DOVirtual.DelayedCall(0.5f, setMulWinCount);
            }
            else if (((FSSlot)Slot).WinCountValue == 0)
            {
                ((FSSlot)Slot).isMulLineWinAni = false;
                DOVirtual.DelayedCall(0.3f, Slot.setWinCountFalse);
            }
        }

        public void setMulWinCount()
        {
            SpinData m_SpinData = CGameManager.Instance.CurrentSpinData;

            // Step 1 plays the multiplier animation. It then moves to step 2 for a big win, or
            // tweens the balance over 1s and ends at 0; either way the win counts over 1s.
            if (((FSSlot)Slot).WinCountValue == 1)
            {
                ((FSSlot)Slot).setMulWinAni();
                if (m_SpinData.isBigwin > 0)
                {
                    ((FSSlot)Slot).WinCountValue = 2;
                }
                else
                {
                    TopUI.SetCoinBalance(Slot.Balance, 0, 1f, false, "Default");
                    ((FSSlot)Slot).WinCountValue = 0;
                }
                mulUpdateUI(false, 1f); ;
            }
            else if (((FSSlot)Slot).WinCountValue == 2)
            {
                // Step 2 counts with isBigWin set: an ordinary spin fast-hides then counts
                // GameWin, and a free spin counts only if it is the last. The balance tweens for
                // getTweenTime's duration, jackpot or big-win coins show as in normalWinCount, and
                // the step ends at 0.
                float fTime = getTweenTime(0f);

                mulUpdateUI(false, fTime, true);
                TopUI.SetCoinBalance(Slot.Balance, 0, fTime, false, "Default");

                if (m_SpinData != null && m_SpinData.jackpot == 1)
                {
                    // The jackpot animation is shown only when JackpotUI has entries.
                    if(((FSSlot)Slot).JackpotUI.Count > 0)
                    {
                        ((FSSlot)Slot).jackpotAni.SetActive(true);
                    }

					onStartEffect(1);
					CEffect.ShowCoin(m_SpinData.isBigwin,fTime, 5);
                }
                else if (m_SpinData.isBigwin > 1)
                {
                    CEffect.ShowCoin(m_SpinData.isBigwin, fTime, -1);
					onStartEffect(1);
				}
                else if (m_SpinData.isBigwin == 1)
                {
                    CEffect.ShowCoin(m_SpinData.isBigwin, fTime, -1);
					onStartEffect(1);
				}
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
                }

                ((FSSlot)Slot).WinCountValue = 0;
            }
        }

    }
}
