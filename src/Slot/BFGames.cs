/*
 * The game-specific controller for this slot, built on CGame. It routes numbered effects to the
 * free-spin popup, slot popups and coin effects, and raises scatter counts and reel acceleration
 * as reels stop. It pauses and resumes background music around effects. It also runs a multi-stage
 * win count for multiplied wins through the WinCountValue steps on BFSlot. The free-spin start
 * runs in order: OnEffectShow(8), then after 2 s the intro object, then an animation callback that
 * opens BFFreespin type 8. Its Hide then leads through OnEffectHide and SlotEffectHide to
 * OnButtonSpin("next").
 */
using System.Collections;
using ProtocolPacket;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo.Slot
{
    public class BFGames : CGame
    {

        /// <summary>
        /// Per-spin scatter flags, cleared when reel 0 stops.
        /// </summary>
        bool activeScatter;
        bool activeScatter1;
        bool activeScatter2;
        bool activeScatter3;
        public GameObject[] reelAccel;
        public GameObject freeIntro;

        /// <summary>
        /// Number of wild-code symbols counted so far on the current spin; reset when reel 0 stops.
        /// </summary>
        int ScatterCnt = 0;
        static DG.Tweening.TweenCallback akk;
        static DG.Tweening.TweenCallback akl;
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            // Effect 8 plays the scatter alert and highlights the scatter payline, then shows the
            // intro 2 seconds later.
            if (value == 8)
            {
                SingletonMonoBehaviour<CSlot>.Instance.ScatterAlertSound();
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                DG.Tweening.DOVirtual.DelayedCall(2f, showStartFreeEffect);
            }
            else if (value == 9)
            {
                // Effect 9 (extra spins) opens the popup at once without the intro delay.
                SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();
                BFFreespin.Show(value);
            }
            else if (value == 4)
            {
                (Slot as BFSlot).isFreeSpin = false;
                (Slot as BFSlot).paylineOn();
                // Effect 4 ends free-spin mode on the slot before showing the result popup.
                BFFreespin.Show(value);
            }
            else if (value == 1 || value == 5)
            {
                CEffect.Show(value);
            }
            else if (value == 6)
            {
                (Slot as BFSlot).isLevelUpPopup = true;
                // Effects 6 and 7 map to slot popup types 5 and 6; the level-up flag set for 6
                // later lengthens the effect-hide delay.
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
            // After base setup the effect popup delay is set to 3.5 s.
            CEffect.setPopupDelay(3.5f);
            SpinData mdata = m_gm.CurrentSpinData;
            // The main music starts after 2.5 s unless saved spin data shows a free game in
            // progress.
            if (mdata == null)
            {
                DG.Tweening.DOVirtual.DelayedCall(2.5f, delegate
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                });
            }
            else
            {
                if (mdata.freegame == 0)
                {
                    DG.Tweening.DOVirtual.DelayedCall(2.5f, delegate
                    {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });
                }
            }
        }


        public override void OnReelStop(int value)
        {
            SpinData mdata = m_gm.CurrentSpinData;
            // All acceleration overlays are hidden on every stop, and showAccel re-enables one
            // below if still warranted.
            for (int i = 0; i < reelAccel.Length; i++)
            {
                reelAccel[i].SetActive(false);
            }

            // Reel 0 is the first to stop, so the per-spin scatter state is reset there.
            if (value == 0)
            {
                ScatterCnt = 0;
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
            }
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

            if ((Slot as BFSlot).isWildSpin)
            {
                (Slot as BFSlot).onWildSpin(value);
            }

            // Symbols are laid out so that index modulo 5 gives the reel; e.g. on a 3-row grid
            // reel 1 holds indices 1, 6 and 11.
            for (int i = 0; i < mdata.symn; i++)
            {
                if (i % 5 == value && IsWild(mdata.syms[i]))
                {
                    if (value == 0)
                    {
                        ScatterCnt += 1;
                        (Slot as BFSlot).playWaitingSymbolPos2(i, mdata.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 1)
                    {
                        ScatterCnt += 1;
                        (Slot as BFSlot).playWaitingSymbolPos2(i, mdata.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 2)
                    {
                        ScatterCnt += 1;
                        (Slot as BFSlot).playWaitingSymbolPos2(i, mdata.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 3 && ScatterCnt > 0)
                    {
                        ScatterCnt += 1;
                        (Slot as BFSlot).playWaitingSymbolPos2(i, mdata.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 4 && ScatterCnt > 1)
                    {
                        (Slot as BFSlot).playWaitingSymbolPos2(i, mdata.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                }
            }

            // Two or more counted symbols after reel 1, 2 or 3 stops light overlay value-1 and
            // make reel value+1 spin at acceleration speed. E.g. hits on reels 0 and 1 give count
            // 2 at reel 1, so overlay 0 and reel 2 accelerate.
            if (value == 1 && ScatterCnt >= 2)
            {
                showAccel(0);
                (Slot.Reels[value + 1] as BFReel).isAcce = true;
            }
            else if (value == 2 && ScatterCnt >= 2)
            {
                showAccel(1);
                (Slot.Reels[value + 1] as BFReel).isAcce = true;
            }
            else if (value == 3 && ScatterCnt >= 2)
            {
                showAccel(2);
                (Slot.Reels[value + 1] as BFReel).isAcce = true;
            }


            // The waiting animation is stopped once reel 3 stops with fewer than 2, or reel 4 with
            // fewer than 3, because a feature can no longer follow.
            if (value == 3 && ScatterCnt < 2)
            {
                (Slot as BFSlot).StopWaitingAni(value);
            }
            else if (value == 4 && ScatterCnt < 3)
            {
                (Slot as BFSlot).StopWaitingAni(value);
            }

            // The base handler runs last, after this game's scatter and acceleration state is
            // updated.
            base.OnReelStop(value);
        }

        private void showAccel(int index)
        {
            // Acceleration also starts the Reel_Acc sound, which each following OnReelStop stops
            // again.
            SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
            (Slot as BFSlot).setlightingEffect(3);
            reelAccel[index].SetActive(true);
        }

        private void showStartFreeEffect()
        {
            (Slot as BFSlot).setlightingEffect(-1);
            Slot.stopSymbolAni();
            freeIntro.SetActive(true);
            SoundPlayer.Instance.SoundPlayByName("FreeGame_Intor", 0f, false);
            SoundPlayer.Instance.SoundStopByName("ScatterAlert");
        }

        public bool IsWild(int sym)
        {
            // Symbol code 2048 is the one treated as wild and counted as a scatter in OnReelStop.
            return (sym == 2048);
        }

        public override void onEndEffect(int Type)
        {
            // Clears the popup flag first, then restores whichever music onStartEffect stopped.
            Slot.InEffectPopup = false;

            SpinData mdata = CGameManager.Instance.CurrentSpinData;

            if (IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                IsFreeGameBG = false;
            }
            if (IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            // When free spins end and no type 4 effect is pending, the main music is started
            // directly.
            if (mdata.isEndFreeSpin)
            {
                if (Slot.EffectCount[4] == 0)
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    IsMainGmaeBG = false;
                }
            }

            if (mdata.isFreeSpin)
            {
                // During free spins the win display is set at once to the accumulated free-spin
                // total.
                Win.UpdateImmediate(Slot.FreeSpinTotalWins);
            }

            if (mdata.jackpot == 1)
            {
                (Slot as BFSlot).initJackpotAni();
                if ((Slot as BFSlot).JackpotUI.Count > 0)
                    (Slot as BFSlot).jackpotAni.SetActive(false);
            }
        }



        public void closeJackpotPopup()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            for (int i = 0; i < mdata.pays.Length; i++)
            {
                // Pay entries with line -2 are jackpot payouts; bucks selects the display as 3 -
                // bucks, e.g. bucks 1 updates display 2.
                if (mdata.pays[i].line == -2)
                {
                    int idx = 3 - mdata.pays[i].bucks;
                    (Slot as BFSlot).JackPotTextAnimation[idx].setCurrent((ulong)(mdata.pays[i].prog * 0.9));
                }
            }
        }

        public override void onStartEffect(int Type)
        {
            // Remembers which background track was playing and stops it, so onEndEffect can resume
            // the same one after the effect.
            IsFreeGameBG = false;
            IsMainGmaeBG = false;
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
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


        public override void OnButtonSpin(string type)
        {
            // A spin request always clears auto-sleep before Slot.Spin decides whether the spin
            // may start.
            Slot.InAutoSleep = false;

            // Spin data is read before Slot.Spin, so the free-spin checks below use the data that
            // was current when the button was pressed.
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            SlotReturnCode ret = Slot.Spin(type);

            if (ret == SlotReturnCode.OK)
            {
                // Accepted spin: buttons lock and the balance is redrawn with the bet already
                // taken.
                ButtonEnable(false);

                UpdateUI(true);
                TopUI.SetCoinBalance(Slot.Balance, 0f, 0f, false, "Default");

                if (type == "choice")
                {
                    Slot.setChoicefromInfo();
                }
                else
                {
                    // The free-spin counter advances only on a regular free spin: not the first
                    // one, not a missed-spin replay and not a respin.
                    if (mdata != null && mdata.isFreeSpin && !mdata.initFreeSpin && !CGameManager.Instance.MissSpindata.IsMiss && mdata.respin == 0)
                    {
                        SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = mdata.freeindx + 1 + "/" + mdata.freespin;
                        BFFreespin.SetFreeSpinCount();
                    }
                }
            }
            else if (ret == SlotReturnCode.InSpin)
            {
                return;
            }
            else if (ret == SlotReturnCode.NoGold)
            {
                // Out of coins: auto spin stops and a deal popup opens if the user has any offer,
                // otherwise the coin shop.
                TopUI.setIsPopupNow(true);
                setAutoSpin(false);

                if (GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer || GameUser.Instance.IsFirstPurchase)
                {
                    TopUI.OnButtonDeal();
                }
                else
                {
                    TopUI.OnButtonBuyCoin();
                }
                ButtonEnable(true);
                
                // _isAllIn limits the all-in analytics to the first shortage; Bet is sent
                // one-based.
                if (!_isAllIn)
                {
                    _isAllIn = true;
                    AppLogEvent.Instance.SlotAllInEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, IsAutoSpin());
                    Hashtable logParam = new Hashtable();
                    logParam.Add("allin", "Y");
                    AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "popup", "coinshop", "open", logParam);

                }
            }
            else if (ret == SlotReturnCode.InResult)
            {
                return;
            }

        }

        public override void OnEffectHide(int value)
        {
            // After a level-up popup, the hide waits 1.5 s if something was unlocked, otherwise
            // 3.5 s; every other effect waits 0.5 s.
            if ((Slot as BFSlot).isLevelUpPopup)
            {
                float hideTime = 0f;
                SpinData mdata = CGameManager.Instance.CurrentSpinData;
                if (mdata.UnLockKind > 0)
                {
                    hideTime = 1.5f;
                }
                else
                {
                    hideTime = 3.5f;
                }
                StartCoroutine(SlotEffectHide(value, hideTime));
            }
            else
                StartCoroutine(SlotEffectHide(value, 0.5f));
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 s or less skip the wait, so the state changes happen in the first
            // step of the coroutine.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            if (value == 8)
            {

                // Clearing EffectCount for this value and leaving InEffectShow lets the slot carry
                // on with its effect sequence.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;

                // For the free-spin start (8), EffectActive is forced to 10 and InResult cleared
                // so the follow-up OnButtonSpin("next") is not refused and the first free spin
                // starts.
                Slot.EffectActive = 10;
                Slot.InResult = false;
                OnButtonSpin("next");

            }
            else
            {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }
        public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);
            // "progs" holds one progressive value per jackpot display; it must have at least as
            // many entries as JackPotTextAnimation, or indexing jacpot fails.
            JsonData json = obj["progs"];
            long[] jacpot = new long[json.Count];
            jacpot = JsonMapper.ToObject<long[]>(json.ToJson());
            for (int i = 0; i < (Slot as BFSlot).JackPotTextAnimation.Count; i++)
            {
                (Slot as BFSlot).JackPotTextAnimation[i].setCurrent((ulong)(jacpot[i] * 0.9));
            }
            (Slot as BFSlot).setProgressive(jacpot);
        }

        private void stopAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            // The true argument also collects animators on inactive children, so every one gets
            // deactivated.
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator ani = list[i];
                ani.gameObject.SetActive(false);
            }
        }

        public override void OnSpinEnd()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            (Slot as BFSlot).initReelAcc();
            // A pending wild spin takes over the end of the spin; the usual win counting and
            // notices run only when there is none.
            if ((Slot as BFSlot).isWildSpin)
            {
                (Slot as BFSlot).InWildSpin = true;
                (Slot as BFSlot).onStopWildSpin();
            }
            else
            {
                Slot.OnSpinEnd();
                Slot.stopSymbolAni();
                // Multiplied wins use the staged mulWinCount path; ordinary wins count up in one
                // pass.
                if ((Slot as BFSlot).isMulWin)
                {
                    mulWinCount();
                }
                else
                {
                    normalWinCount();
                }


                if (mdata.isChangeMultiplier)
                {
                    SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
                }

                if (mdata.isChangeMystery)
                {
                    SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
                }

                // The debug string is cleared after a base-game spin or on the spin that ends free
                // spins.
                if (mdata != null && !mdata.isFreeSpin)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
                else if (mdata != null && mdata.isFreeSpin && mdata.isEndFreeSpin)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
            }


        }

        #region normalWin & mulWinSetting
        private void normalWinCount()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            if (Slot.GameWin > 0)
            {
                (Slot as BFSlot).setlightingEffect(1);
                UpdateUI(false);
                float _wintime = getTweenTime();
                TopUI.SetCoinBalance(Slot.Balance, 0f, _wintime, false, "Default");
                // A jackpot shows coin effect 5, a big win shows -1; ordinary wins only loop the
                // count sound.
                if (mdata != null && mdata.jackpot == 1)
                {
                    onStartEffect(1);
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, 5);
                }
                else if (mdata.isBigwin > 1)
                {
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, -1);
                    onStartEffect(1);
                }
                else if (mdata.isBigwin == 1)
                {
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, -1);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }
            else if (!mdata.isFreeSpin && !IsAutoSpin())
            {
                (Slot as BFSlot).setlightingEffect(0);
            }
        }

        public void mulWinCount()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            Slot.OnSpinEnd();
            Slot.stopSymbolAni();
            if (Slot.GameWin > 0)
            {

                (Slot as BFSlot).setlightingEffect(1);
                // The multiplied win's first stage counts for a fixed 1 s; on a big win or jackpot
                // the balance is left for setMulWinCount's second stage.
                float _wintime = 1f;
                if (mdata.isBigwin > 0 || mdata.jackpot == 1)
                {
                    mulUpdateUI(false);
                }
                else
                {
                    mulUpdateUI(false);
                    TopUI.SetCoinBalance(Slot.Balance, 0f, _wintime, false, "Default");
                }
                SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
            }
        }

        public void mulUpdateUI(bool immediate = false, float time = 1f, bool isBigWin = false)
        {
            // The total-bet text is refreshed on every call, before the win text.
            _bottomUI.textTotalBet.text = Slot.TotalBet.ToString("#,##0");
            SpinData mdata = m_gm.CurrentSpinData;
            // In free or choice spins the win field shows the running free-spin total; on the
            // final free spin it counts up, or hides when immediate.
            if (mdata != null && (mdata.isFreeSpin || mdata.isChoice))
            {
                if (mdata.isEndFreeSpin && !immediate)
                    Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                else if (mdata.isEndFreeSpin && immediate)
                    Win.HideText();
                else if (!isBigWin)
                    Win.ChangeTo(Slot.FreeSpinTotalWins, time);
            }
            else
            {
                // Big wins hide the win text quickly first, since the coin effect presents the
                // amount.
                if (isBigWin)
                {
                    Win.FastHideText();
                }

                if (immediate)
                    Win.HideText();
                else
                    Win.ChangeTo(Slot.GameWin, time);
            }

            // Auto spin is switched off once no auto spins remain.
            if (AutoSpinCnt < 1)
            {
                setAutoSpin(false);
            }
        }

        public override void WinOnComplete()
        {
            SpinData mdata = m_gm.CurrentSpinData;

            if (Win.Current() > 0)
            {
                WinSoundStop();
            }

            // WinCountValue is a stage counter: 2 runs the big-win stage, 1 first adds the
            // multiplier bonus, and 0 ends win counting.
            if ((Slot as BFSlot).WinCountValue == 2)
            {
                DG.Tweening.DOVirtual.DelayedCall(0.5f, delegate
                {
                    setMulWinCount();
                });
            }
            else if ((Slot as BFSlot).WinCountValue == 1)
            {
                // The bonus is the difference between the multiplied and base pay, e.g. oriPay 100
                // and totalPay 300 add 200 to the game win and balance, and to the free-spin total
                // during free spins.
                Slot.GameWin += (mdata.totalPay - mdata.oriPay);
                Slot.Balance += (mdata.totalPay - mdata.oriPay);
                if (mdata.isFreeSpin)
                {
                    Slot.FreeSpinTotalWins += (mdata.totalPay - mdata.oriPay);
                }
                DG.Tweening.DOVirtual.DelayedCall(0.5f, delegate
                {
                    setMulWinCount();
                });
            }
            else if ((Slot as BFSlot).WinCountValue == 0)
            {
                DG.Tweening.DOVirtual.DelayedCall(0.3f, delegate
                {
                    Slot.setWinCountFalse();
                });
            }
        }

        public void setMulWinCount()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            // Stage 1 shows the multiplied payline; with a big win it moves to stage 2, otherwise
            // the balance counts for 1 s and the sequence ends at 0.
            if ((Slot as BFSlot).WinCountValue == 1)
            {
                (Slot as BFSlot).ShowMulPayLine();
                if (mdata.isBigwin > 0)
                {
                    (Slot as BFSlot).WinCountValue = 2;
                }
                else
                {
                    TopUI.SetCoinBalance(Slot.Balance, 0f, 1f, false, "Default");
                    (Slot as BFSlot).WinCountValue = 0;
                }
                mulUpdateUI();
            }
            else if ((Slot as BFSlot).WinCountValue == 2)
            {
                // Stage 2 counts for the full tween time, shows the jackpot (effect 5) or big-win
                // coins with the payline, then resets the stage to 0.
                float _wintime = getTweenTime();
                mulUpdateUI(false, _wintime, true);
                TopUI.SetCoinBalance(Slot.Balance, 0f, _wintime, false, "Default");

                if (mdata != null && mdata.jackpot == 1)
                {
                    if ((Slot as BFSlot).JackpotUI.Count > 0)
                        (Slot as BFSlot).jackpotAni.SetActive(true);
                    (SingletonMonoBehaviour<CSlot>.Instance as BFSlot).paylineOn();
                    onStartEffect(1);
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, 5);
                }
                else if (mdata.isBigwin > 1)
                {
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, -1);
                    onStartEffect(1);
                    (SingletonMonoBehaviour<CSlot>.Instance as BFSlot).paylineOn();
                }
                else if (mdata.isBigwin == 1)
                {
                    CEffect.ShowCoin(mdata.isBigwin, _wintime, -1);
                    onStartEffect(1);
                    (SingletonMonoBehaviour<CSlot>.Instance as BFSlot).paylineOn();
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
                (Slot as BFSlot).WinCountValue = 0;
            }
        }
        #endregion

        #region Calc Tween Time
        public override float getTweenTime(float amnt = 0f)
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            // No spin data gives 0 s; an amount of 0 means the current GameWin is used.
            if (mdata == null)
                return 0f;
            float timeOut = 0f;
            if (amnt == 0f)
                amnt = Slot.GameWin;

            // nRatio is the win per 1/25 of the total bet, e.g. win 250 at bet 100 gives 250 / 4 =
            // 62.
            int nRatio = (int)(amnt / (Slot.TotalBet / 25f));
            if (mdata.isBigwin > 0)
            {
                // Big wins add 5 s per isBigwin level plus 5 s, e.g. nRatio 1000 and isBigwin 2
                // give 3 * 0.43 * 2 + 10 + 5 = 17.58 s.
                timeOut = (float)(System.Math.Log10(nRatio) * 0.43f) * 2f + mdata.isBigwin * 5 + (mdata.isBigwin > 0 ? 5 : 0);
            }
            else
            {
                // Ordinary wins get only the log term, e.g. nRatio 62 gives about 1.54 s; smaller
                // results, including Log10(0) as negative infinity, are raised to 1 s.
                timeOut = (float)(System.Math.Log10(nRatio) * 0.43f) * 2f + mdata.isBigwin * 5 + (mdata.isBigwin > 0 ? 5 : 0);
                if (timeOut < 1f)
                {
                    timeOut = 1f;
                }
            }

            return timeOut;
        }
        #endregion
    }
}
