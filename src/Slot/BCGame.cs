/*
 * Runs this slot's game screen on top of CGame: a per-frame loop that schedules free and auto
 * spins and maps the space key, the routing of effect codes to popups, and the crediting of the
 * coin bonus. OnEffectShow opens the BCFreespin, CEffect or SlotPopup screen for a code. Closing
 * that screen comes back through OnEffectHide, which starts the SlotEffectHide coroutine after a
 * delay to credit winnings, pick a win tier and tween the counters. OnReelStop tracks codes 1024
 * and 4096 across reels in stop order to play anticipation sounds and show reelAccel, and
 * PlaySoundAcc also reads that state.
 */
using System.Collections;
using SytaTo.Common;
using SytaTo.Config;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SytaTo.Slot
{
    public class BCGame : CGame
    {
        public BCFreespin freegame;
        public GameObject banner;
        public GameObject bonusBanner;

        public GameObject slotpaylinecnt;

        public GameObject reelAccel;

        /// <summary>
        /// activeScatter and activeScatter1 record code 1024 on reels 0 and 2 of the current spin;
        /// OnReelStop clears them when reel 0 stops.
        /// </summary>
        private bool activeScatter;
        private bool activeScatter1;
        /// <summary>
        /// activeCoin to activeCoin3 record code 4096 on reels 0 to 3, each set only when the run
        /// from reel 0 is unbroken.
        /// </summary>
        private bool activeCoin;
        private bool activeCoin1;
        private bool activeCoin2;
        private bool activeCoin3;
        
        /// <summary>
        /// These per-reel counters let the coin sound play once per reel even when several cells
        /// hold the coin.
        /// </summary>
        private int activeCoinPlaySoundCnt;
        private int activeCoinPlaySoundCnt1;
        private int activeCoinPlaySoundCnt2;
        private int activeCoinPlaySoundCnt3;
        private int activeCoinPlaySoundCnt4;
        
        public override void initSlot()
        {
            base.initSlot();
            
            reelAccel.SetActive(false);

            // Replaces the base big-win effect object with this slot's subclass.
            _bigwinEffect = new BCEffect();
        }

        public override void Update()
        {
            // A frame is skipped while a popup is open during a scene replace, and while no game
            // kind is set.
            if (CTopScene.Instance != null)
            {
                if (CTopScene.Instance.IsPopupNow() && CSceneManager.Instance.ReplaceScene)
                    return;
            }

            if (CGameManager.Instance.GameKind < 1)
                return;
            
            CheckPaytable();

            CheckScreen();
            
            // When CheckUI reports true, the slot is fully reinitialised.
            if (CheckUI())
            {
                isInit = 1;
                initSlot();
            }

            // Free spins and missed spin data take the free-spin delay even when auto spin is also
            // on; nothing is scheduled until the slot reports it can spin.
            if (IsAutoSpin() || Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss)
            {
                if (Slot.Spinable())
                {
                    if (Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss)
                    {
                        FreeSpinDelayCall();
                    }
                    else
                    {
                        AutoSpinDelayCall();
                    }
                }
            }

            // While a popup is open, any held key ends the frame, so the space handling below
            // never acts through a popup.
            if (Input.anyKey && TopUI.IsPopupNow())
                return;

            // Space acts on the first state that matches: it starts a spin, snaps spinning reels,
            // skips the coin bonus animation, or skips the result display.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (Slot.Spinable())
                {
                    OnButtonSpin();
                }
                else if (Slot.InSpin)
                {
                    Slot.ReelSnap();
                }
                else if (((BCSlot)Slot).IsBonus)
                {
                    ((BCSlot)Slot).skipCoinBonusAni();
                }
                else if (Slot.InResult)
                {
                    Slot.SkipResult();
                }
            }
        }

        public override void OnEffectShow(int value)
        {
            if (value == 2 || value == 5)
            {
                CEffect.Show(value);
            }
            else if (value == 8 || value == 4 || value == 9)
            {
                if(value ==8)
                {
                    BCFreespin.Show(value);
                }
                else
                {
                    BCFreespin.Show(value);
                }     
            }
            else if (value == 6) // jackpotLevel
            {
                ((BCSlot)Slot).isLevelUpPopup = true;
                // Code 6 marks the level-up popup, which makes OnEffectHide wait longer before
                // SlotEffectHide runs.
                SlotPopup.Show(5);
            }
            else if (value == 7) // jackpotpopup
            {
                SlotPopup.Show(6);
            }
            else if (value == 1)
            {
                // Code 1 clears EffectCount[0] and the win lines before it opens the coin bonus
                // popup.
                Slot.EffectCount[0] = 0;
                Slot.MatchLineHide();
                BCFreespin.Show(value);
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // A delay of 0.01 s or less skips the wait, so the crediting below runs in the same
            // frame as StartCoroutine.
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            if (value == 1)
            {
                SpinData spinData = m_gm.CurrentSpinData;

                // The tween time comes from the bonus coin amount before it is added; when that
                // amount is 0, getTweenTime1 falls back to GameWin.
                float time = getTweenTime1(((BCSlot)Slot).bonusWinCoin);
                
                Slot.InWinCount = true;

                // In free spins the bonus also counts toward FreeSpinTotalWins, which BCFreespin
                // shows on its total win panel.
                if (spinData.isFreeSpin)
                {
                    Slot.FreeSpinTotalWins += ((BCSlot)Slot).bonusWinCoin;
                    Slot.GameWin += ((BCSlot)Slot).bonusWinCoin;
                    Slot.Balance += ((BCSlot)Slot).bonusWinCoin;
                }
                else
                {
                    Slot.Balance += ((BCSlot)Slot).bonusWinCoin;
                    Slot.GameWin += ((BCSlot)Slot).bonusWinCoin;
                }

                // Win tiers use the same multiples as getTweenTime1. For example, with TotalBet
                // 100 a GameWin of 3500 reaches 30x but not 50x and shows coin effect 2; below
                // 1000 only the looping count sound plays.
                if (spinData != null && spinData.jackpot == 1)
                {
                    Slot.InEffectPopup = true;
                    onStartEffect(1);
                    CEffect.ShowCoin(spinData.isBigwin, time, 5);
                }
                else if (Slot.GameWin >= Slot.TotalBet * 50)
                {
                    Slot.InEffectPopup = true;
                    onStartEffect(1);
                    CEffect.ShowCoin(3, time, -1);
                }
                else if (Slot.GameWin >= Slot.TotalBet * 30)
                {
                    Slot.InEffectPopup = true;
                    onStartEffect(1);
                    CEffect.ShowCoin(2, time, -1);
                }
                else if (Slot.GameWin >= Slot.TotalBet * 10)
                {
                    Slot.InEffectPopup = true;
                    onStartEffect(1);
                    CEffect.ShowCoin(1, time, -1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
                }

                // After the first free spin, the win counter shows the running free-spin total
                // instead of this spin's GameWin.
                if (spinData.isFreeSpin && spinData.initFreeSpin == false)
                {
                    TopUI.Balance.ChangeTo(Slot.Balance, time);
                    Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                }
                else
                {
                    TopUI.Balance.ChangeTo(Slot.Balance, time);
                    Win.ChangeTo(Slot.GameWin, time);
                }

                // Effect slot 1 is released right away while the counters are still tweening.
                BonusCoinlEnd();

            }
            else
            {
                // Other effects are released the same way: their count is zeroed, EffectActive
                // goes up and InEffectShow clears.
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }

        /// <summary>
        /// Returns the counter tween duration in seconds from a win amount and its tier. num is the
        /// win in units of TotalBet/25, the log10 term grows slowly with num, and each tier adds 5
        /// s, plus 5 s more for any tier above 0. Example with TotalBet 100 and amnt 1000: num is
        /// 250 and 10x gives step 1, so 2.398 * 0.86 + 5 + 5 ≈ 12.06 s. An amnt of 200 gives num
        /// 50, step 0 and about 1.46 s.
        /// </summary>
        public float getTweenTime1(float amnt = 0f)
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;
            int step = 0;
            if (data == null)
            {
                // Without spin data there is no tween at all.
                return 0f;
            }
            
            float tweenTime = 0f;
            
            if (amnt == 0)
                amnt = Slot.GameWin;
                
            int num = (int)(amnt / ((float)Slot.TotalBet / 25f));
            float bet = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            
            if (data.jackpot == 1)
            {
                step = 4;
                // 큰상금
            }
            else if (amnt >= bet * 50)
            {
                step = 3;
                // 메가판빵
            }
            else if (amnt >= bet * 30)
            {
                step = 2;
                // 빅판빵
            }
            else if (amnt >= bet * 10)
            {
                step = 1;
                // 스몰판빵
            }
            else
            {
                // 일반 판빵
                step = 0;
            }
            
            tweenTime = (float)System.Math.Log10(num) * 0.43f * 2f 
                + (float)step * 5 + (step > 0 ? 5 : 0);

            // The 0.3 s floor also covers num 0, where Log10 returns negative infinity and the sum
            // falls below 0.3.
            if (tweenTime < 0.3f) tweenTime = 0.3f;
                return tweenTime;
        }

        public void BonusCoinlEnd()
        {
            Slot.EffectCount[1] = 0;
            Slot.EffectActive++;
            Slot.InEffectShow = false;
        }

        public override void PlaySoundAcc(int value)
        {
            // Only reel 3's cue is handled, and only when code 1024 landed on reels 0 and 2, which
            // is the same condition under which OnReelStop shows reelAccel.
            if (value != 3)
                return;

            if (activeScatter1)
            {
                // The looping reel sound named by the spin callbacks is muted, leaving the
                // acceleration sound on its own.
                if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
                    SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, false);
            }
        }
        
        public void bannerOnOff(bool val)
        {
            // The two banners are always opposite: one is on and the other is off.
            banner.SetActive(val);
            bonusBanner.SetActive(!val);
        }
        
        public void onStopBannerAni()
        {
            bonusBanner.GetComponent<Animator>().enabled = false;
        }
        
        public void onPlayBannerAni()
        {
            bonusBanner.GetComponent<Animator>().enabled = true;
        }
        
        public override void okBetCallback(LitJson.JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;
                
            // Measures the time from _startTime to this bet reply, which the bet level event below
            // reports.
            _endTime = Time.realtimeSinceStartup - _startTime;
            
            // AFLOG 
            AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Slot.Bet + 1,
                (long)Slot.RealBet, Slot.Line, _endTime);

            ButtonEnable(true);

            UpdateUI(false);

            // progs is a JSON array of longs read into an array; it needs at least as many entries
            // as there are jackpot text animations.
            LitJson.JsonData bobj = obj["progs"];
            long[] progs = new long[bobj.Count];
            progs = LitJson.JsonMapper.ToObject<long[]>(bobj.ToJson());
            
            // Each jackpot text is set to 90 percent of its progressive value, truncated (e.g.
            // 1,000,000 gives 900,000), before setProgressive receives the full values.
            for (int i =0; i < ((BCSlot)Slot).JackPotTextAnimation.Count; i++)
            {
                ((BCSlot)Slot).JackPotTextAnimation[i].setCurrent((ulong)(progs[i]*0.9));
            }

            ((BCSlot)Slot).setProgressive(progs);
        }

        public override void OnButtonPayTable()
        {
            base.OnButtonPayTable();

            // The pay line count stays hidden while the pay table is open; closePayTables shows it
            // again.
            slotpaylinecnt.SetActive(false);
        }
        
        public override void closePayTables()
        {
            slotpaylinecnt.SetActive(true);
        }
        
        public override void OnReelStop(int value)
        {
            SpinData spinData = m_gm.CurrentSpinData;

            // A stop of reel 0 begins a new spin's checks, so all chain flags and per-reel sound
            // counters are cleared.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeCoin = false;
                activeCoin1 = false;
                activeCoin2 = false;
                activeCoin3 = false;
                activeCoinPlaySoundCnt = 0;
                activeCoinPlaySoundCnt1 = 0;
                activeCoinPlaySoundCnt2 = 0;
                activeCoinPlaySoundCnt3 = 0;
                activeCoinPlaySoundCnt4 = 0;
            }
            
            // Hidden at every stop; it is shown again only at reel 3 below.
            reelAccel.SetActive(false);

            // Cell i belongs to reel i % 5, so syms is read as rows five reels wide, and only the
            // cells of the reel that just stopped are checked.
            for (int i = 0; i < spinData.symn; i++)
            {
                if (i % 5 == value)
                {
                    // The 1024 chain counts only reels 0, 2 and 4: reel 2 needs reel 0, and reel 4
                    // needs both. Each hit plays its own sound and starts the waiting animation.
                    if (spinData.syms[i] == 1024)
                    {
                        if (value == 0)
                        {
                            activeScatter = true;
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol1");
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (activeScatter && value == 2)
                        {
                            activeScatter1 = true;
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol3");
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (activeScatter && activeScatter1 && value == 4)
                        {
                            SoundPlayer.Instance.SoundPlayByName("Scatter_symbol5");
                            Slot.playWaitingSymbolPos(i);
                        }
                    }
                    // The 4096 chain must run unbroken from reel 0. If reel 1 has no such cell,
                    // activeCoin1 stays false and reels 2 to 4 add nothing. The sound plays once
                    // per reel, while every matching cell starts its waiting animation.
                    if (spinData.syms[i] == 4096)
                    {
                        if (value == 0)
                        {
                            activeCoin = true;
                            if (activeCoinPlaySoundCnt == 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("CoinSymbol");
                            }
                            activeCoinPlaySoundCnt = activeCoinPlaySoundCnt + 1;
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (value == 1 && activeCoin)
                        {
                            activeCoin1 = true;
                            if (activeCoinPlaySoundCnt1 == 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("CoinSymbol");
                            }
                            activeCoinPlaySoundCnt1 = activeCoinPlaySoundCnt1 + 1;
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (value == 2 && activeCoin1)
                        {
                            activeCoin2 = true;
                            if (activeCoinPlaySoundCnt2 == 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("CoinSymbol");
                            }
                            activeCoinPlaySoundCnt2 = activeCoinPlaySoundCnt2 + 1;
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (value == 3 && activeCoin2)
                        {
                            activeCoin3 = true;
                            if (activeCoinPlaySoundCnt3 == 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("CoinSymbol");
                            }
                            activeCoinPlaySoundCnt3 = activeCoinPlaySoundCnt3 + 1;
                            Slot.playWaitingSymbolPos(i);
                        }
                        
                        if (value == 4 && activeCoin3)
                        {
                            if (activeCoinPlaySoundCnt4 == 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("CoinSymbol");
                            }
                            activeCoinPlaySoundCnt4 = activeCoinPlaySoundCnt4 + 1;
                            Slot.playWaitingSymbolPos(i);
                        }
                    }
                }
            }

            // With 1024 on reels 0 and 2, reelAccel appears when reel 3 stops, ahead of the last
            // reel.
            if (value == 3 && activeScatter && activeScatter1)
            {
                reelAccel.SetActive(true);
            }

            // The base handling runs after the flags and sounds for this reel are updated.
            base.OnReelStop(value);
        }

        public override void OnEffectHide(int value)
        {
            // After a level-up popup, the release waits 1.5 s when UnLockKind is above 0 and 3.5 s
            // otherwise; all other effects wait 0.5 s.
            if (((BCSlot)Slot).isLevelUpPopup)
            {
                float delay = 0f;

                SpinData data = CGameManager.Instance.CurrentSpinData;
                if (data.UnLockKind > 0)
                {
                    delay = 1.5f;
                }
                else
                {
                    delay = 3.5f;
                }

                StartCoroutine(SlotEffectHide(value, delay));
            }
            else
            {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }

        public override void onEndEffect(int Type)
        {
            Slot.InEffectPopup = false;
            SpinData data = CGameManager.Instance.CurrentSpinData;

            // Each background music flag restarts its track once and is then cleared.
            if (IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                IsFreeGameBG = false;
            }
            if (IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                IsMainGmaeBG = false;
            }

            if (data.jackpot == 1)
            {
                ((BCSlot)Slot).initJackpotCount();
            }
        }

    }
}
