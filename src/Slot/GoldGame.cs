/*
 * Slot-specific CGame that routes numbered effect codes to popups, runs scatter anticipation as
 * reels stop, and pauses and restores background music around effects. It also seeds jackpot
 * counters from bet replies and picks the jackpot or big-win effect at spin end. onStartEffect
 * records which music was playing into IsFreeGameBG and IsMainGmaeBG, and onEndEffect reads them
 * back. GoldFreespin's jackpot Hide ends up in onEndEffect, while other popups return through
 * OnEffectHide and SlotEffectHide. Most members reach GoldSlot by casting Slot, so Slot is
 * expected to be a GoldSlot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class GoldGame : CGame
    {

        public FPFreespin freegame;
        bool activeScatter = false;
        bool activeScatter1 = false;
        bool activeScatter2 = false;
        bool activeScatter3 = false;
        bool activeLoopAni = false;
        public GameObject[] reelAccel;

        /// <summary>
        /// Codes 8, 4 and 9 open GoldFreespin; 1 and 5 go to CEffect. Code 6 sets isLevelUpPopup,
        /// which OnEffectHide later uses to lengthen its delay.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            if (value == 8 || value == 4 || value == 9)
            {
                GoldFreespin.Show(value, 0f);
            }
            else if (value == 1 || value == 5)
            {
                CEffect.Show(value);
            }
            else if (value == 6)
            {
                (Slot as GoldSlot).isLevelUpPopup = true;
                
                SlotPopup.Show(5);
            }
            else if (value == 7)
            {

                SlotPopup.Show(6);
            }


        }
        /// <summary>
        /// Starts the main music after 1.5 seconds when there is no spin data or freegame is 0;
        /// otherwise no music is started here.
        /// </summary>
        public override void initSlot()
        {
            base.initSlot();

            SpinData sd = m_gm.CurrentSpinData;
            if(sd == null)
            {
                DOVirtual.DelayedCall(1.5f,()=>{
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });
            }
            else if(sd.freegame == 0)
            {
                DOVirtual.DelayedCall(1.5f,()=>{
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });
            }
        }

        /// <summary>
        /// value is the index of the reel that just stopped. scatterCount covers every reel, and
        /// tmp_scatterCount covers reels 0 through value. Reel 0 resets the scatter flags, and reel
        /// 8 is handled as the last reel: its stop clears every accelerator and the loop animation.
        /// </summary>
        public override void OnReelStop(int value)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;
            
            SpinData sd = m_gm.CurrentSpinData;
            int i = 0;
            int scatterCount = 0;
            int activeSetIndex = 0;
            int tmp_scatterCount=0;
            for (i =0; i< (Slot as GoldSlot).isScatterIndex.Length; i++)
            {
                if ((Slot as GoldSlot).isScatterIndex[i])
                {
                    scatterCount++;
                }
            }
            for (i = 0; i<= value; i++)
            {
                if ((Slot as GoldSlot).isScatterIndex[i])
                {
                    tmp_scatterCount++;
                }
            }
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
                activeLoopAni = false;
            }
            else if(value == 8)
            {
                for (i =0; i< reelAccel.Length; i++)
                {
                    reelAccel[i].SetActive(false);
                }
                (Slot as GoldSlot).stopLoopAni();
            }
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            // Anticipation runs only with two or more scatters in the spin, after lastScatterIndex
            // and before reel 8. Scatter reels map to reelAccel[i/2], so a scatter on reel 3
            // lights reelAccel[1] and switches that symbol from Waiting to Loop.
            if ( scatterCount >=2 && value > (Slot as GoldSlot).lastScatterIndex && value < 8 )
            {
                for (i =0 ; i < value; i++)
                {
                    if ((Slot as GoldSlot).isScatterIndex[i])
                    {
                        activeSetIndex = i/2;
                        if (!reelAccel[activeSetIndex].activeSelf) { 
                            reelAccel[activeSetIndex].SetActive(true);
                        
                        }
                        if (!ObjectUtil.Find(Slot.Reels[i].Symbols[0], "Loop", true).activeSelf)
                        {

                            ObjectUtil.Find(Slot.Reels[i].Symbols[0], "Waiting", true).SetActive(false);
                            ObjectUtil.Find(Slot.Reels[i].Symbols[0], "Loop", true).SetActive(true);
                        }

                    }
                }
                
                // The accelerator over the upcoming reels depends on the stopped reel: up to 4
                // uses reelAccel[2], 5 or 6 uses reelAccel[3], and 7 uses reelAccel[4].
                if (value <= 4)
                {
                    reelAccel[2].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                }
                else if (value <=6)
                {
                    reelAccel[3].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                }
                else
                {
                    reelAccel[4].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                }
                
                
            }
            
            
            // When reel 4 or 6 stops without a scatter, the accelerator lit for it is switched off
            // again.
            if (value == 4 && !(Slot as GoldSlot).isScatterIndex[value])
            {
                reelAccel[2].SetActive(false);
            }
            else if (value == 6 && !(Slot as GoldSlot).isScatterIndex[value])
            {
                reelAccel[3].SetActive(false);
            }
            
            
            if ((Slot as GoldSlot).isScatterIndex[value])
            {

                // The scatter sound plays on reels 0 to 4 always, on reel 6 only with at least two
                // scatters so far, and on reel 8 with at least three. Reels 5 and 7 get none here.
                if (value < 5)
                {
                    (Slot as GoldSlot).playWaitingSymbolPos2(value);
                    SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                }
                else if (value == 6 && tmp_scatterCount >= 2)
                {
                    (Slot as GoldSlot).playWaitingSymbolPos2(value);
                    SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                }
                else if (value == 8 && tmp_scatterCount >=3)
                {
                    (Slot as GoldSlot).playWaitingSymbolPos2(value);
                    SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                }
                

            }

            // Symbol code 256 on the stopped reel plays the coin sound. syms must have an entry
            // for every stopped reel index.
            if (sd.syms.Length > 0 && sd.syms[value] == 256)
            {

                SoundPlayer.Instance.SoundPlayByName("Coin", 0f, false);

                (Slot as GoldSlot).playWaitingSymbolPos2(value);
            }
            base.OnReelStop(value);
        }

        /// <summary>
        /// For each scatter on reels before value, hides the symbol's sprite and shows its Loop
        /// child.
        /// </summary>
        public void showActiveAni(int value)
        {
            int i = 0;
            int scatterIndex = (-1);
            for (i = 0; i < value; i++)
            {
                if ((Slot as GoldSlot).isScatterIndex[i])
                {
                    scatterIndex = i;
                    ((Slot.Reels[scatterIndex].Symbols[0].GetComponent<SpriteRenderer>()).enabled) = false;
                    ObjectUtil.Find(Slot.Reels[scatterIndex].Symbols[0], "Loop", true).SetActive(true);
                }
            }

        }

        

        public bool IsWild(int sym)
        {
            return sym == 32;
        }

        /// <summary>
        /// Resumes whichever music onStartEffect recorded. When the free spin has ended and effect
        /// 4 has no pending count, it plays the main music. It then resets the jackpot counts and
        /// hides every jackpot animation.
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

            if (sd.isEndFreeSpin && Slot.EffectCount[4] == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }

            (Slot as GoldSlot).initJackpotCount();

            for (int i = 0; i < (Slot as GoldSlot).jackpotAni.Length; i++)
            {
                (Slot as GoldSlot).jackpotAni[i].SetActive(false);
            }
        }

        public void closeJackpotPopup()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {

                // Line -2 marks a jackpot pay. Its prog is written with the "#,###" format, which
                // gives an empty string for 0.
                if (sd.pays[i].line == -2)
                {
                    // bucks 5 maps to JackpotUI[0], as in GoldSlot.initJackpotCount.
                    int progIndex = sd.pays[i].bucks - 5;
                    (Slot as GoldSlot).JackpotUI[progIndex].text = sd.pays[i].prog.ToString("#,###");
                }
            }
            
        }
        /// <summary>
        /// Stops the free-game and main music if they are playing, and records which one was on so
        /// onEndEffect can restart it.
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
        /// With a level-up popup pending, the hide waits 1.5 seconds if UnLockKind is positive,
        /// else 3.5; otherwise it waits 0.5 seconds.
        /// </summary>
        public override void OnEffectHide(int value)
        {
            if (((Slot as GoldSlot).isLevelUpPopup))
            {
                float delay = 0f;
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

        public override System.Collections.IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 seconds or less skip the wait entirely.
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            // Closing the intro (8) leaves EffectActive at 10, clears InResult and presses "next"
            // to begin the first free spin.
            if (value == 8)
            {
                Slot.EffectCount[value] = 0;

                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
                Slot.EffectActive = 10;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else
            {
                // Closing code 4 restarts the main music before the usual bookkeeping.
                if (value == 4)
                {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
        }
        /// <summary>
        /// Bet replies carry a progs array. Jackpot animations are seeded at 90% of each value in
        /// reverse order: with four animations, animation 0 gets progs[3], and 1000 becomes 900
        /// after the cast truncates.
        /// </summary>
        public override void okBetCallback(LitJson.JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);
            LitJson.JsonData progs = obj["progs"];

            long[] longArray = new long[progs.Count];
            longArray = LitJson.JsonMapper.ToObject<long[]>(progs.ToJson());

            for (int c = 0; c < (Slot as GoldSlot).JackPotTextAnimation.Count; c++)
            {
                (Slot as GoldSlot).JackPotTextAnimation[c].setCurrent((ulong)(longArray[((Slot as GoldSlot).JackPotTextAnimation.Count - (c + 1))] * 0.9));
            }

            (Slot as GoldSlot).setProgressive(longArray);

        }

        /// <summary>
        /// Deactivates every descendant GameObject that has an Animator, inactive ones included.
        /// </summary>
        private void stopAllAni(GameObject go)
        {
            List<Animator> allChildAni = new List<Animator>();
            go.GetComponentsInChildren(true, allChildAni);

            for (int i = 0; i < allChildAni.Count; i++)
            {
                var ani = allChildAni[i];
                ani.gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// Runs at spin end. A win updates the balance over the tween time, then picks one effect:
        /// a jackpot, a big-win coin effect, or a looping win-count sound.
        /// </summary>
        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();

            SpinData sd = CGameManager.Instance.CurrentSpinData;


            if (Slot.GameWin > 0)
            {

                UpdateUI(false);
                float delay = getTweenTime(0f);
                TopUI.SetCoinBalance(Slot.Balance, 0, delay);

                int bucks = 0;

                // bucks takes the first jackpot pay (line -2) whose bucks is above 4, and stays 0
                // if there is none.
                for (int i=0; i < sd.pays.Length; i++)
                {
                    if (sd.pays[i].line == -2 && sd.pays[i].bucks > 4)
                    {
                        bucks = sd.pays[i].bucks;
                        break;
                    }
                }
                
                // The jackpot path needs such a pay plus either the server jackpot flag or
                // GoldSlot.isBuckJackPot. The tween delay becomes the length of the GoldFreespin
                // count, and jackpotAni[bucks-5] is lit.
                if ((sd != null && sd.jackpot == 1 && bucks > 4) || ((Slot as GoldSlot).isBuckJackPot && bucks >4))
                {
                    if((Slot as GoldSlot).JackpotUI.Count>0)
                    {
                        (Slot as GoldSlot).jackpotAni[bucks-5].SetActive(true);
                    }
                    onStartEffect(1);
                    GoldFreespin.Show(3, delay);
                }
                else if (sd.isBigwin > 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, delay);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, delay);
                    onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }




            if (sd.isChangeMultiplier)
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);

            if (sd.isChangeMystery)
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);

            // The debug string is cleared after a normal spin or the last free spin.
            if (sd != null && !sd.isFreeSpin)
                CGameManager.Instance.SlotDebugStr = string.Empty;
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
                CGameManager.Instance.SlotDebugStr = string.Empty;
        }

    }

}
