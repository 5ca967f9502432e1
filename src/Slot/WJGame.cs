/*
 * Game controller for this slot that routes numbered effect events. OnEffectShow opens the
 * matching free-spin, pick, coin or popup screen. OnEffectHide waits a delay and runs
 * SlotEffectHide, which settles balances and advances the slot's effect counters. Reel stops light
 * acceleration overlays when scatters land on reel 1 and then reel 2. jackpotSymMove flies marked
 * symbols to a fixed point and reports effect 1 hidden, and win totals are tweened with durations
 * from getTweenTime1. onStartEffect pauses the background music and onEndEffect resumes it through
 * the IsFreeGameBG and IsMainGmaeBG flags, while isPickEnd carries the end of a pick round from
 * SlotEffectHide to onEndEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using LitJson;

namespace SytaTo.Slot
{
    public class WJGame : CGame {
        public WJFreespin freegame;
        /// <summary>
        /// Chain flags for OnReelStop: the first is set by a scatter on reel 1, the second by a
        /// scatter on reel 2 only while the first is set, and both reset when reel 0 stops.
        /// </summary>
        bool activeScatter = false;
        bool activeScatter1 = false;


        public GameObject moonSymbol;
        public GameObject freegamewild;
        /// <summary>
        /// Children "Reel0" and "Reel4" of moonSymbol, looked up again on each jackpotSymMove call.
        /// </summary>
        GameObject moonReel1, moonReel2;

        /// <summary>
        /// Acceleration overlays shown after scatters on reel 1 and on reel 2; every reel stop
        /// hides both before checking again.
        /// </summary>
        public GameObject reelAccel1, reelAccel2;

        public GameObject topMoonAni;

        public GameObject[] jackpotAni;

        /// <summary>
        /// Local-space target of the moon tweens in jackpotSymMove; its x is negated for moons from
        /// column 0, so those move to the mirrored side.
        /// </summary>
        public Vector3 ENDPOINT = new Vector3(-3.18f, 2.94f);

        /// <summary>
        /// Set when a pick round is settled in SlotEffectHide(2) and cleared by onEndEffect, which
        /// then restarts free-game or main music.
        /// </summary>
        public bool isPickEnd = false;




        public WJGame() : base()
        {
        }


        /// <summary>
        /// Dispatches an effect number to its screen, and numbers not listed here do nothing. Value
        /// 2 marks the slot as in a pick before the pick screen opens. Value 7 sets isLevelUpPopup,
        /// which OnEffectHide reads to choose a longer delay.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            if (value == 1)
            {
                wolfAni();
            }
            else if (value == 2)
            {
                (Slot as WJSlot).InPick = true;
                WJFreespin.Show(value);
            }
            else if (value == 9 || value == 5 || value == 10)
            {
                WJFreespin.Show(value);
            }
            else if (value == 4 || value == 6 || value == 3)
            {
                // Jackpot meters are refreshed and jackpot animations hidden before effects 3, 4
                // and 6 appear.
                closeJackpotPopup();
                CEffect.Show(value);
            }
            else if (value == 7)
            {
                (Slot as WJSlot).isLevelUpPopup = true;
                SlotPopup.Show(5);
            }
            else if (value == 8)
            {
                SlotPopup.Show(6);
            }
        }

        override public void initSlot()
        {
            base.initSlot();
            reelAccel1.SetActive(false);
            reelAccel2.SetActive(false);
            moonSymbol.SetActive(false);
            freegamewild.SetActive(false);
            topMoonAni.SetActive(false);


            // Main music starts after 3 seconds unless the restored spin is a free game, where
            // sd.freegame is nonzero.
            SpinData sd = m_gm.CurrentSpinData;
            if (sd == null)
            {
                DOVirtual.DelayedCall(3f, () => {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                });
            }
            else
            {
                if (sd.freegame == 0)
                {
                    DOVirtual.DelayedCall(3f, () => {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });

                }
            }

            // Clears each reel's overlay symbols and then points its tr2 at the matching child of
            // freegamewild. Because initAddSymbols also writes tr2, this order leaves the
            // freegamewild child as the parent for overlays added later. Five reels are assumed.
            for (int i = 0; i < 5; i++)
            {
                (Slot.Reels[i] as WJReel).initAddSymbols();
                (Slot.Reels[i] as WJReel).tr2 = ObjectUtil.Find(freegamewild, "Reel" + i, true).transform;
            }


                initJackpotAni();
        }

        public void initJackpotAni()
        {
            for(int i = 0; i < jackpotAni.Length; i++)
            {
                jackpotAni[i].SetActive(false);
            }
        }

        public void wolfAni()
        {
            (Slot as WJSlot).playJackpotSymbolAni();
        }
        
        /// <summary>
        /// Scans the spin's symbol codes for those whose integer quotient by 2000 is 1. For each,
        /// it restores the shown symbol to the code minus 2048 and tweens a moon toward ENDPOINT
        /// over one second.
        /// </summary>
        public void jackpotSymMove()
        {
            GameObject go;
            moonSymbol.SetActive(true);

            moonReel1 = ObjectUtil.Find(moonSymbol, "Reel0", true);
            moonReel2 = ObjectUtil.Find(moonSymbol, "Reel4", true);

            int i = 0;
            int j = 0;
            int k = 0;
            float lx = 0;
            Vector3 orgPos = new Vector2();

            
            // Hides all three moon rows in both groups so that only this spin's matches become
            // visible.
            for(i = 0; i< 3; i++)
            {
                ObjectUtil.Find(moonReel1, "Moon" + i, true).SetActive(false);
                ObjectUtil.Find(moonReel2, "Moon" + i, true).SetActive(false);
            }

            SpinData sd = m_gm.CurrentSpinData;
            for (i = 0; i < sd.syms.Length; i++)
            {
                if (sd.syms[i] / 2000 == 1)
                {
                    // Cells are stored row by row, five per row, and k flips the row: index 7
                    // gives column 2 and row 2 - 1 = 1. A code of 2050 passes the test (2050 /
                    // 2000 = 1) and becomes 2.
                    j = i % 5;
                    k = (2 - (i / 5));
                    (Slot as WJSlot).ChangeOrgSym(j, k, sd.syms[i] - (2048));
                    // Column 0 uses the Reel0 moons and a negated x; any other column uses the
                    // Reel4 moons.
                    if (j == 0) {
                        lx = ENDPOINT.x * -1;
                        go = ObjectUtil.Find(moonReel1, "Moon" + k, true);
                    }
                    else{
                        lx = ENDPOINT.x;
                        go = ObjectUtil.Find(moonReel2, "Moon" + k, true);
                    }
                    orgPos = go.transform.position;
                    go.SetActive(true);
                    // Copies into loop-local variables so each completion callback keeps its own
                    // moon and start position; go and orgPos are shared across iterations.
                    var moveGo = go;
                    var movePos = orgPos;
                    go.transform.DOLocalMove(new Vector3(lx, ENDPOINT.y, 1), 1).SetEase(Ease.OutCubic).OnComplete(() =>
                    {
                        EndMove(moveGo, movePos);
                    });
                }
            }
        }

        /// <summary>
        /// Puts the moon back at its saved world position, hides it, shows the top moon animation
        /// and reports effect 1 hidden; this runs once per moved moon.
        /// </summary>
        void EndMove(GameObject go, Vector3 pos)
        {
            go.transform.position = pos;
            go.SetActive(false);
            topMoonAni.SetActive(true);
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide(1);
        }


        /// <summary>
        /// After a level-up popup the hide waits 1.5 s when sd.UnLockKind is positive, else 3.5 s;
        /// otherwise it waits 0.5 s. The flag is not cleared here.
        /// </summary>
        public override void OnEffectHide(int value)
        {
            if ((Slot as WJSlot).isLevelUpPopup) {
                float safeTime = 0;

                SpinData sd = CGameManager.Instance.CurrentSpinData;

                if (sd.UnLockKind > 0)
                {
                    safeTime = 1.5f;
                }
                else
                {
                    safeTime = 3.5f;
                }

                StartCoroutine( SlotEffectHide(value, safeTime));
            }
            else {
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

            if (value == 1)
            {
                // Effect 1 finishes one second later through EndJackpotEnd; the last argument
                // makes the delay ignore Unity's time scale.
                DOVirtual.DelayedCall(1f, () =>
                {
                   EndJackpotEnd(value);
                }, true);
            }
            else if (value == 2)
            {
                // Ends the pick round: queues the total line win as the next effect, clears the
                // pick bonus count and leaves effect mode.
                Slot.InWinCount = true;
                Slot.EffectCount[(int)SLOT_EFFECT_TYPE.TOTAL_LINE_WIN] = 1;
                Slot.EffectActive = 0;
                Slot.EffectCount[(int)SLOT_EFFECT_TYPE.PICK_BONUS_COUNT] = 0;
                Slot.InEffectShow = false;
                (Slot as WJSlot).InPick = false;

                SpinData sd = m_gm.CurrentSpinData;
                var tweenTime = this.getTweenTime1((Slot as WJSlot).jackpotPay);
                // The jackpot pay goes into balance and game win, and also into the free-spin
                // total during free spins.
                if (sd.isFreeSpin)
                {
                    Slot.FreeSpinTotalWins += (Slot as WJSlot).jackpotPay;
                    Slot.Balance += (Slot as WJSlot).jackpotPay;
                    Slot.GameWin += (Slot as WJSlot).jackpotPay;
                }
                else
                {
                    Slot.Balance += (Slot as WJSlot).jackpotPay;
                    Slot.GameWin += (Slot as WJSlot).jackpotPay;
                }

                var nSlotBet = (float)SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
                // Coin tier follows the win as a multiple of the bet. With a bet of 100 and a game
                // win of 3500, the win is below 5000 but at least 3000, so tier 2 shows. A jackpot
                // always shows tier 3 with 5 as the last argument, and wins under 10x show no
                // coins.
                if (sd.jackpot== 1)
                {
                    CEffect.ShowCoin(3, tweenTime, 5);
                    onStartEffect(1);
                }
                else if ((float)Slot.GameWin >= nSlotBet * 50.0f)
                {
                    CEffect.ShowCoin(3, tweenTime, -1);
                    onStartEffect(1);
                }
                else if ((float)Slot.GameWin >= nSlotBet * 30.0f)
                {
                    CEffect.ShowCoin(2, tweenTime, -1);
                    onStartEffect(1);
                }
                else if ((float)Slot.GameWin >= nSlotBet * 10.0f)
                {
                    CEffect.ShowCoin(1, tweenTime, -1);
                    onStartEffect(1);
                }

                isPickEnd = true;

                // Balance and win counters roll to their new totals over the same duration as the
                // coins.
                TopUI.Balance.ChangeTo(Slot.Balance, tweenTime);
                Win.ChangeTo(Slot.GameWin, tweenTime);
            }
            else if (value == 9)
            {
                // Effect 9 leaves EffectActive at 11, clears the result state and starts the next
                // spin.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
                Slot.EffectActive = 11;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else if (value == 5)
            {
                // Effect 5 resumes main music before moving on to the next effect.
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
            else
            {
                // Any other value clears its own count and advances EffectActive to the next
                // effect.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
        }

        /// <summary>
        /// Duration for win roll-ups. With both bets at 25 and amnt at 1000, mulNum = 1000 / (25 /
        /// 25) = 1000, and log10 gives 3, so 3 * 0.86 = 2.58. Since 1000 is at least 750 (30x) but
        /// below 1250 (50x), vBigWin is 2 and the total is 2.58 + 10 + 5 = 17.58 seconds.
        /// </summary>
        public float getTweenTime1(float amnt = 0)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int vBigWin = 0;
            // Without spin data there is nothing to animate.
            if (sd == null)
                return 0.0f;
            float totalTime = 0.0f;
            // Zero means use the current game win.
            if (amnt == 0)
            { amnt = (float)Slot.GameWin; }
            // mulNum is the win in units of one twenty-fifth of Slot.TotalBet, truncated toward
            // zero.
            int mulNum = (int)(amnt / ((float)Slot.TotalBet / 25f));
            var nSlotBet = (float)SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            if (sd.jackpot == 1)
            {
                vBigWin = 4;
            }
            else if (amnt >= nSlotBet * 50.0f)
            {
                vBigWin = 3;
            }
            else if (amnt >= nSlotBet * 30.0f)
            {
                vBigWin = 2;
            }
            else if (amnt >= nSlotBet * 10.0f)
            {
                vBigWin = 1;
            }
            else
            {
                // Wins below 10x also get level 1, so any non-jackpot win with mulNum of 1 or more
                // lasts at least 10 seconds.
                vBigWin = 1;
            }
            // When mulNum is 0, Math.Log10 returns negative infinity, so the total falls to the
            // 0.3 s floor below.
            totalTime = ((float)Math.Log10(mulNum) * 0.43f) * 2.0f + (vBigWin * 5) + (vBigWin > 0 ? 5 : 0);
            if (totalTime < 0.3f)
            {
                totalTime = 0.3f;
            }
            return totalTime;
        }

        /// <summary>
        /// Finishes effect 1. When no pick bonus is pending and the spin paid, it updates the UI
        /// and rolls the balance. It then shows coins by sd.isBigwin, or plays the win-count sound
        /// otherwise, and makes the total line win the active effect. If those conditions fail it
        /// just leaves effect mode. Effect 1's count is cleared either way.
        /// </summary>
        public void EndJackpotEnd(int value)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (Slot.EffectCount[(int)SLOT_EFFECT_TYPE.PICK_BONUS_COUNT] != 1 &&
                sd.totalPay > 0)
            {
                UpdateUI(false);
                if (Slot.GameWin > 0)
                {
                    var tweenTime = getTweenTime(0.0f);
                    TopUI.SetCoinBalance((double)Slot.Balance, 0, tweenTime);
                    if (sd.isBigwin > 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
                        onStartEffect(1);
                    }
                    else if (sd.isBigwin == 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
                        onStartEffect(1);
                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                    }
                }
                Slot.EffectCount[(int)SLOT_EFFECT_TYPE.TOTAL_LINE_WIN] = 1;
                Slot.EffectActive = (int)SLOT_EFFECT_TYPE.TOTAL_LINE_WIN;
            }
            else
            {
                Slot.InEffectShow = false;
            }
            Slot.EffectCount[value] = 0;
        }

        /// <summary>
        /// Called as each reel stops, with value as the reel index, and checks only cells in that
        /// column (index % 5 == value). A scatter on reel 1 starts the chain, one on reel 2
        /// continues it only if reel 1 had one, and one on reel 3 plays the last sound only if both
        /// did. Each stop first hides the overlays and stops the acceleration sound, so reel 1's
        /// overlay stays up only until reel 2 stops.
        /// </summary>
        public override void OnReelStop(int value)
        {
            SpinData sd = m_gm.CurrentSpinData;

            reelAccel1.SetActive(false);
            reelAccel2.SetActive(false);


            // Reaching reel 0 starts a new scatter chain.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
            }

            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

            for (int i = 0; i < sd.symn; i++)
            {
                if (i % 5 == value)
                {
                    if (IsScatter(sd.syms[i]))
                    {
                        if (value == 1)
                        {
                            activeScatter = true;

                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol2", 0f, false);
                            Slot.playWaitingSymbolPos(i);
                            reelAccel1.SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                        }
                        if (activeScatter)
                        {
                            if (value == 2)
                            {
                                activeScatter1 = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter_symbol3", 0f, false);
                                Slot.playWaitingSymbolPos(i);
                                reelAccel2.SetActive(true);
                                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                            }
                            if (activeScatter1)
                            {
                                if (value == 3)
                                {
                                    SoundPlayer.Instance.SoundPlayByName("Scatter_symbol4", 0f, false);
                                    Slot.playWaitingSymbolPos(i);
                                }
                            }
                        }
                    }
                    else if (sd.syms[i] > 2048 && sd.syms[i] < 4096)
                    {
                        SoundPlayer.Instance.SoundPlayByName("JackpotSymbol", 0f, false);
                    }
                }
            }
            // The base handling runs after this reel's sounds and overlays are set.
            base.OnReelStop(value);
        }

        public bool IsScatter(int sym)
        {
            return sym == (int)WJEnum.WJSymbol.SC;
        }

        /// <summary>
        /// Undoes onStartEffect by restarting whichever background track it stopped and clearing
        /// that flag. When free spins end with no free-spin effect pending, main music resumes.
        /// After a pick round, free-game music plays when sd.isFreeSpin is set and sd.initFreeSpin
        /// is not; otherwise main music plays.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            closeJackpotPopup();

            SpinData sd = CGameManager.Instance.CurrentSpinData;
            Slot.InEffectPopup = false;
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
            if (sd.isEndFreeSpin && Slot.EffectCount[(int)SLOT_EFFECT_TYPE.FREE_SPIN] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            if (isPickEnd)
            {
                isPickEnd = false;
                if (sd.isFreeSpin && !sd.initFreeSpin)
                {
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                } 
            } 
        }

        /// <summary>
        /// Refreshes the jackpot meter chosen by sd.extras[0] and hides all jackpot animations. The
        /// meter index is 3 - extras[0], so an extras[0] of 1 selects index 2. For each pay with
        /// line -2, that meter jumps to 90% of pay.prog and then counts up to prog, with 1800 as
        /// the duration argument.
        /// </summary>
        public void closeJackpotPopup()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (sd.extras.Length > 0)
            {
                var lavel = 3 - sd.extras[0];
                for (var i = 0; i < sd.pays.Length; i++)
                {
                    if (sd.pays[i].line == -2)
                    {
                        (Slot as WJSlot).JackPotTextAnimation[(int)lavel].setCurrent((ulong)((double)sd.pays[i].prog * 0.9));
                        (Slot as WJSlot).JackPotTextAnimation[(int)lavel].ChangeTo(sd.pays[i].prog, (long)1800);
                    }
                }
            }
            initJackpotAni();
        }

        public void mainTitleOnOff(bool val = true)
        {
        }


        /// <summary>
        /// Stops whichever background track is playing before an effect and records it in
        /// IsFreeGameBG or IsMainGmaeBG so that onEndEffect can restart it. Both flags are cleared
        /// first so a stale one is not replayed.
        /// </summary>
        public override void onStartEffect(int Type)
        {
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

        /// <summary>
        /// Ignored while GameKind is below 1. The "progs" array is read as longs and fills the
        /// meters from its end: with four meters, meter 0 takes progs[3] and meter 3 takes
        /// progs[0]. Each meter is set to 90% of its value before setProgressive receives the whole
        /// array.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;
            ButtonEnable(true);
            UpdateUI(false);

            JsonData progs = obj["progs"];
            long[] tnArray = new long[progs.Count];
            tnArray = JsonMapper.ToObject<long[]>(progs.ToJson());

            for(int i = 0; i < (Slot as WJSlot).JackPotTextAnimation.Count; i++) {
                (Slot as WJSlot).JackPotTextAnimation[i].setCurrent((ulong)((double)tnArray[(Slot as WJSlot).JackPotTextAnimation.Count - (i + 1)] * 0.9));
            }
            (Slot as WJSlot).setProgressive(tnArray);
        }

        /// <summary>
        /// Runs the slot's own spin end first. Unless the total win effect is already marked, it
        /// updates the UI and rolls the balance with coins chosen by sd.isBigwin, or with the
        /// win-count sound. Multiplier and mystery changes each open their own notice popup.
        /// </summary>
        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            if (Slot.EffectCount[(int)SLOT_EFFECT_TYPE.TOTAL_WIN] != 1)
            {
                UpdateUI(false);
                if (Slot.GameWin > 0)
                {
                    var tweenTime = getTweenTime(0.0f);
                    TopUI.SetCoinBalance((double)Slot.Balance, 0, tweenTime);
                    if (sd.isBigwin > 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
                        onStartEffect(1);
                    }
                    else if (sd.isBigwin == 1)
                    {
                        CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
                        onStartEffect(1);
                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                    }
                }
            }

            if (sd.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if (sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            if (sd != null && !sd.isFreeSpin) // 베이스게임시 상태바 치트내용 제거 
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin) // 프리스핀 종료시 상태바 치트내용 제거 
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
    }
}
