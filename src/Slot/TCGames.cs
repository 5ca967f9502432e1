/*
 * Extends the base game with this slot's effect routing, reel-stop anticipation, wheel and jackpot
 * win counting, and background-music handling. OnEffectShow and SlotEffectHide map integer effect
 * types to popups and to the slot's effect bookkeeping, and TCFreespin calls back into
 * OnEffectHide when its popups close. OnReelStop tracks scatter and wild symbols across reels 0, 1
 * and 2 in step flags that reset on reel 0, and lights an acceleration overlay when a chain
 * carries into reel 1. onStartEffect stops whichever background track is playing and remembers it
 * in flags that onEndEffect reads to restart it. Wins count up over durations from
 * getTotalWinTweenTime or getTweenTime, with tiers at 10, 30 and 50 times the total bet.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo.Slot
{
    public class TCGames : CGame
    {
        public FPFreespin freegame;
        /// <summary>
        /// Step flags for the scatter chain, set when a scatter lands on reel 0, then 1, then 2,
        /// each only if the previous step is set. OnReelStop clears them when reel 0 stops.
        /// </summary>
        bool activeScatter;
        bool activeScatter1;
        bool activeScatter2;

        /// <summary>
        /// The same chain for wilds; OnReelStop sets only activeWild and activeWild1.
        /// </summary>
        bool activeWild;
        bool activeWild1;
        bool activeWild2;

        /// <summary>
        /// Indexed by TCSlot.jackpotType; TCFreespin.Hide turns the matching entry off.
        /// </summary>
        public GameObject[] jackpotAni;

        /// <summary>
        /// reelAccel[0] is the overlay that showAceel toggles. showAceel tints only drums 0 and 1,
        /// while setReelDimed tints every drum.
        /// </summary>
        public GameObject[] reelAccel;
        public GameObject[] reelDrum;

        /// <summary>
        /// Types 1, 2, 4, 5 and 6 open their popups, and any other type shows nothing. Type 5 also
        /// sets isLevelUpPopup, which makes OnEffectHide use longer delays.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            if (value == 2)
            {
                TCFreespin.Show(value);
            }
            else if (value == 1 ||
                    value == 4)
            {
                CEffect.Show(value);
            }
            else if (value == 5)
            {
                (Slot as TCSlot).isLevelUpPopup = true;
                SlotPopup.Show(5);
            }
            else if (value == 6)
            {
                SlotPopup.Show(6);
            }
        }

        public override void initSlot()
        {
            base.initSlot();
            SpinData sd = m_gm.CurrentSpinData;
            if (sd == null)
            {
                DOVirtual.DelayedCall(2.5f, () =>
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                });
            }
            else
            {
                // Spin data whose freegame is non-zero schedules no main music here.
                if (sd.freegame == 0)
                {
                    DOVirtual.DelayedCall(2.5f, () =>
                    {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });
                }
            }

            CEffect.setPopupDelay(3.5f);
            // Starts with the acceleration overlay off and drums 0 and 1 untinted.
            showAceel();
        }

        /// <summary>
        /// value is the index of the reel that just stopped. Every stop first clears the overlay
        /// and stops Reel_Acc, so an overlay lit at reel 1 lasts only until reel 2 stops.
        /// </summary>
        public override void OnReelStop(int value)
        {
            SpinData sd = m_gm.CurrentSpinData;
            showAceel();
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeWild = false;
                activeWild1 = false;
            }
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            // Symbols are laid out three per row: i % 3 is the reel and i / 3 the row, and rows 0
            // and 4 are skipped. Example: i = 7 is reel 1, row 2, while i = 13 is reel 1, row 4
            // and is skipped.
            for (int i = 0; i < sd.symn; i++)
            {
                if (i % 3 == value)
                {
                    if (i / 3 == 0 || i / 3 == 4)
                        continue;
                    if (IsWild(sd.syms[i]) || IsScatter(sd.syms[i]))
                    {
                        if (value == 0)
                        {
                            if (IsScatter(sd.syms[i]))
                            {
                                activeScatter = true;
                            }
                            else if(IsWild(sd.syms[i])){
                                activeWild = true;
                            }
                            
                            SoundPlayer.Instance.SoundPlayByName("Bonus0");
                            (Slot as TCSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                        }

                        // On reel 1 a scatter continues the chain only if reel 0 had one. The
                        // scatter test comes first, so a wild is considered only when it fails.
                        if (value == 1)
                        {
                            if (activeScatter && IsScatter(sd.syms[i]))
                            {
                                activeScatter1 = true;
                                SoundPlayer.Instance.SoundPlayByName("Reel_Acc");
                                SoundPlayer.Instance.SoundPlayByName("Bonus0");
                                (Slot as TCSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                                showAceel(true);
                            }
                            else if(activeWild && IsWild(sd.syms[i]))
                            {
                                activeWild1 = true;
                                SoundPlayer.Instance.SoundPlayByName("Reel_Acc");
                                SoundPlayer.Instance.SoundPlayByName("Bonus0");
                                (Slot as TCSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                                showAceel(true);
                            }

                        }

                        // Reel 2 completes only the scatter chain; wilds are not followed past
                        // reel 1.
                        if (value == 2)
                        {
                            if (activeScatter1 && IsScatter(sd.syms[i]))
                            {
                                activeScatter2 = true;
                                SoundPlayer.Instance.SoundPlayByName("Bonus1");
                                (Slot as TCSlot).playWaitingSymbolPos2(i, sd.syms[i]);
                            }
                        }
                    }
                }
            }

            // A chain started on reel 0 but not carried by reel 1, or a scatter chain not finished
            // on reel 2, stops the waiting symbol animations. Example: a scatter on reel 0 alone
            // leaves activeScatter true and activeScatter1 false at value 1, so the animations
            // stop.
            if (activeScatter && !activeScatter1 && value == 1)
            {
                Slot.stopSymbolAni();
            }else if (activeWild && !activeWild1 && value == 1)
            {
                Slot.stopSymbolAni();
            }
            else if (activeScatter && activeScatter1 && !activeScatter2 && value == 2)
            {
                Slot.stopSymbolAni();
            }
            base.OnReelStop(value);
        }

        /// <summary>
        /// Reading material gives each SpriteRenderer its own material instance, so the 0.4 grey
        /// tint changes only these two drums.
        /// </summary>
        void showAceel(bool val = false)
        {
            if (val)
            {
                reelAccel[0].SetActive(true);
                reelDrum[0].GetComponent<SpriteRenderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
                reelDrum[1].GetComponent<SpriteRenderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
            }
            else
            {
                reelAccel[0].SetActive(false);
                reelDrum[0].GetComponent<SpriteRenderer>().material.color = Color.white;
                reelDrum[1].GetComponent<SpriteRenderer>().material.color = Color.white;
            }
        }

        public void setReelDimed(bool val = false)
        {
            if (val == true)
            {
                for (int i = 0; i < reelDrum.Length; i++)
                {
                    reelDrum[i].GetComponent<SpriteRenderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
                }
            }
            else
            {
                for (int i = 0; i < reelDrum.Length; i++)
                {
                    reelDrum[i].GetComponent<SpriteRenderer>().material.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Scatter and wild are recognised by these fixed symbol codes alone.
        /// </summary>
        public bool IsScatter(int sym)
        {
            return sym == 64;
        }

        public bool IsWild(int sym)
        {
            return sym == 32;
        }

        /// <summary>
        /// Restarts whichever track onStartEffect stopped. When the free spins have ended and
        /// EffectCount[3] is 0, Main_BGM is played as well.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            Slot.InEffectPopup = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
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

            if (sd.isEndFreeSpin && Slot.EffectCount[3] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }

            if (sd.jackpot == 1)
            {
                (Slot as TCSlot).initJackpotAni();
            }
                
        }
        /// <summary>
        /// Pays on line -2 carry a jackpot. bucks maps to a display index as 3 - bucks, and that
        /// counter is set to 90% of prog. Example: bucks 1 and prog 2000 set
        /// JackPotTextAnimation[2] to 1800.
        /// </summary>
        public void closeJackpotPopup()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    int val = 3 - sd.pays[i].bucks;
                    (Slot as TCSlot).JackPotTextAnimation[val].setCurrent((ulong)((double)sd.pays[i].prog * 0.9));
                }
            }
        }

        /// <summary>
        /// Stops whichever background track is playing and records it in IsFreeGameBG or
        /// IsMainGmaeBG for onEndEffect.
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
        /// After a level-up popup the hide waits 1.5s when UnLockKind is above 0 and 3.5s
        /// otherwise; any other hide waits 0.5s.
        /// </summary>
        public override void OnEffectHide(int value)
        {
            if ((Slot as TCSlot).isLevelUpPopup)
            {
                float delay = 0;
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                if (sd.UnLockKind > 0)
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

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01s or less skip the wait entirely.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            // Type 7 ends by forcing EffectActive to 9 and starting the next spin through
            // OnButtonSpin("next").
            if (value == 7)
            {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
                Slot.EffectActive = 9;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else if (value == 3)
            {
                TCWheel.EndWheel();
                setReelDimed();
                Slot.InWinCount = true;
                WheelTotalWinCount();
                CSlot.Instance.FreeSpinTotalWins = 0;
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
            else if (value == 8)
            {
                TCFreespin.Show(3);
            }
            else
            {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }

        /// <summary>
        /// Each jackpot counter is set to 90% of the matching progs value (5000 shows as 4500),
        /// while setProgressive gets the raw values. progs must have at least as many entries as
        /// JackPotTextAnimation.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);
            JsonData jackpotProgsJsonData = obj["progs"];
            Int64[] progValArr = new Int64[jackpotProgsJsonData.Count];
            progValArr = JsonMapper.ToObject<Int64[]>(jackpotProgsJsonData.ToJson());
            
            for (int i = 0; i < (Slot as TCSlot).JackPotTextAnimation.Count; i++)
            {
                (Slot as TCSlot).JackPotTextAnimation[i].setCurrent((ulong)(progValArr[i] * 0.9));
            }
            (Slot as TCSlot).setProgressive(progValArr);
        }

        /// <summary>
        /// Deactivates the GameObject of every Animator under go, including ones already inactive.
        /// </summary>
        void stopAllAni(GameObject go)
        {
            List<Animator> mAnimator = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, mAnimator);
            for (int j = 0; j < mAnimator.Count; j++)
            {
                Animator ani = mAnimator[j];
                ani.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces FreeSpinTotalWins with wheelPay rather than adding to it. On the last pay of a
        /// jackpot spin, the win meter and jackpot popup count up over the same duration, and the
        /// popup opens after TCFreespin's 1.5s delay. Otherwise the meter counts over 1s.
        /// </summary>
        public void WheelWinCount(UInt64 wheelPay, bool lastpay = false)
        {
            Slot.FreeSpinTotalWins = wheelPay;

            float time = getTotalWinTweenTime(Slot.FreeSpinTotalWins);

            if (lastpay && (Slot as TCSlot).isJackpot)
            {
                (Slot as TCSlot).InJackpotCount = true;
                onStartEffect(1);
                Win.ChangeTo(Slot.FreeSpinTotalWins, time);
                TCFreespin.SetText(time, Slot.FreeSpinTotalWins);
                TCFreespin.Show(8);
            }
            else
            {
                Win.ChangeTo(Slot.FreeSpinTotalWins, 1f);
            }
        }

        /// <summary>
        /// Adds the jackpot pay to both balance and win, then counts up. A win of 50x the bet or
        /// more gives state 3, 30x gives 2 and 10x gives 1. Example: bet 100 and win 3500 is 35x,
        /// so state 2. Below 10x only the looping WinCount sound plays.
        /// </summary>
        void WheelTotalWinCount()
        {
            Slot.Balance += (Slot as TCSlot).jackpotPay;
            Slot.GameWin += (Slot as TCSlot).jackpotPay;

            float time = getTotalWinTweenTime(Slot.GameWin);
            if (Slot.GameWin > 0)
            {
                Win.FastHideText();
                TopUI.SetCoinBalance(Slot.Balance, 0, time, false, "Default");
                Win.ChangeTo(Slot.GameWin, time);
                if (Slot.GameWin >= Slot.TotalBet * 10)
                {
                    int gameState = 0;
                    CSlot.Instance.InEffectPopup = true;
                    if (Slot.GameWin >= Slot.TotalBet * 50)
                    {
                        gameState = 3;
                    }
                    else if (Slot.GameWin >= Slot.TotalBet * 30)
                    {
                        gameState = 2;
                    }
                    else if (Slot.GameWin >= Slot.TotalBet * 10)
                    {
                        gameState = 1;
                    }

                    CEffect.ShowCoin(gameState, time);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }
        }

        /// <summary>
        /// Count-up length grows with the log of the win in 1/25-bet units, plus 10s for 10x and
        /// 15s for 30x. Example: bet 25 and win 1000 (40x) give log10(1000)*0.86 ≈ 2.58, plus 15
        /// ≈ 17.58s. A unit count under 1 gives log10 of 0 or less, so the 0.3s floor catches it.
        /// </summary>
        public float getTotalWinTweenTime(float amnt)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            // Without current spin data the count-up takes no time.
            if (sd == null)
                return 0;

            float time = 0;
            int effType = 0;

            // Uses only the 10x and 30x tiers, not the 50x tier that WheelTotalWinCount has.
            if (amnt >= Slot.TotalBet * 30)
            {
                effType = 2;
            }
            else if (amnt >= Slot.TotalBet * 10)
            {
                effType = 1;
            }
            else
            {
                effType = 0;
            }

            int convertAmnt = (int)(amnt / ((float)Slot.TotalBet / 25f));

            time = (float)((System.Math.Log10(convertAmnt) * 0.43f) * 2) + (effType * 5) + ((effType > 0) ? 5 : 0);
            if (time < 0.3f)
                time = 0.3f;
            return time;
        }

        /// <summary>
        /// Lets the slot finish its own spin-end work first. Any positive isBigwin shows the coin
        /// effect at that tier and pauses the background music, while a smaller win only loops
        /// WinCount. The debug string is cleared on normal spins and on the last free spin, so it
        /// persists through a free-spin run.
        /// </summary>
        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            if (Slot.GameWin > 0)
            {
                UpdateUI(false);
                float time = getTweenTime();

                TopUI.SetCoinBalance(Slot.Balance, 0, time, false, "Default");

                if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, time);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, time);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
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

            if (sd != null && sd.isFreeSpin == false)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
    }
}
