/*
 * Drives a slot game built on CSlot. ApplyResult takes a server spin result, queues it, gives each
 * reel its column of symbols and sets up scatter anticipation. Update then stops the reels one at
 * a time, and after the last one stops it calls CheckWin. CheckWin credits the win, flags the due
 * effects in EffectCount and resets EffectActive. Update then walks EffectActive through
 * EffectType order, cycling win-line displays at the Line stage and handing the other flagged
 * stages to EffectShowCallback. Wins that carry a multiplier use a separate display path, and the
 * jackpot counters are animated from each bet response and spin result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SytaTo.Slot
{
    public class FSSlot : CSlot
    {
        /// <summary>
        /// Kinds of win count stored in WinCountValue; CheckWin picks MulWin when any pay carries a
        /// multiplier and WinComplete otherwise.
        /// </summary>
        public enum WinCountType : int
        {
            WinComplete = 0,
            MulWin = 1,
            MulBigWin = 2
        }
        /// <summary>
        /// Effect stages in the order Update plays them; each value from Line to MoreFree indexes
        /// EffectCount, and Max is both the array size and the marker that every stage is done.
        /// </summary>
        public enum EffectType : int
        {
            None = -1,
            Line,
            BigWin,
            ReSpin,
            ReSpinPopup,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            Max
        }
        /// <summary>
        /// Cleared to 0 by CheckWin on each result.
        /// </summary>
        public ulong jackpotPay = 0;
        public List<int[]> FreeReel;
        public bool isFreeSpin = false;
        public bool skipAddSymbolSound = false;
        /// <summary>
        /// Set by ScatterCheck when two or more scatters land on the reels before the fourth reel.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;
        public int FirstReelStopCnt = 0;
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        public GameObject jackpotAni;
        public bool isMulWin = false;
        /// <summary>
        /// Holds a WinCountType value as an int.
        /// </summary>
        public int WinCountValue = (int)WinCountType.WinComplete;
        /// <summary>
        /// When true, Update shows the multiplier lines through ShowAllMulPayLine instead of the
        /// normal line display; CheckWin clears it and setMulWinAni sets it.
        /// </summary>
        public bool isMulLineWinAni = false;
        /// <summary>
        /// True only for the first ShowAllMulPayLine pass after setMulWinAni, so that pass plays
        /// the "Boom" animation and the later passes play "Win".
        /// </summary>
        public bool isOnlyMulSymWinAni = false;
        public GameObject reelDimmed;
        public GameObject[] SlotBG;
        /// <summary>
        /// Indexed by the bit position of a pay's pos mask, so it needs an entry for every symbol
        /// position on the grid.
        /// </summary>
        public GameObject[] WinBox;
        public bool skipAdd = false;

        /// <summary>
        /// Creates one jackpot counter per JackpotUI entry and binds it, so JackPotTextAnimation[i]
        /// drives JackpotUI[i]; counters are appended, not replaced.
        /// </summary>
        public override void InitSlot()
        {
            reelDimmed.SetActive(false);
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                // Counts in whole values shown with thousands separators, starting from 0.
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }

        /// <summary>
        /// Allocates EffectCount with one slot per effect stage and fills five base strips and five
        /// free-spin strips; it also resets isFreeSpin.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            isFreeSpin = false;
            
            ConstReel.Add(new int[] {512, 1, 128, 16, 8, 1, 256, 256, 256, 1, 4, 8, 2, 16, 1, 256, 2, 128, 64, 4, 32, 1, 128, 32, 256, 4, 64, 1, 2, 8, 4, 1, 2, 4});
            ConstReel.Add(new int[] {512, 4, 1, 256, 8, 16, 2, 1, 32768, 4, 1, 128, 256, 256, 256, 1, 2, 16, 4, 128, 64, 1024, 1, 2, 32, 32768, 64, 4, 8, 128, 4, 32, 8, 2});
            ConstReel.Add(new int[] {512, 2, 4, 256, 256, 256, 1, 64, 2, 32, 32768, 64, 4, 2048, 1, 16, 4096, 8, 128, 16, 8192, 2, 128, 1, 16384, 2, 8, 1024, 2, 1, 32768, 8, 16, 32768});
            ConstReel.Add(new int[] {512, 1, 64, 256, 256, 256, 16, 4, 2, 32768, 1, 128, 1024, 8, 2, 32768, 32, 128, 4, 32768, 2, 64, 8, 16, 4, 256, 8, 128, 32768, 4, 32, 1, 4, 2});
            ConstReel.Add(new int[] {512, 2, 4, 256, 256, 256, 1, 2, 32, 1, 128, 4, 32, 1, 64, 16, 8, 256, 128, 16, 2, 1, 64, 256, 2, 8, 4, 32, 1, 8, 4, 1, 8, 128});            

            FreeReel.Add(new int[]{512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64, 64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64});
            FreeReel.Add(new int[]{512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256, 64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024, 512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128});
            FreeReel.Add(new int[]{256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64, 256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512, 64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512, 64, 128});
            FreeReel.Add(new int[]{512, 128, 256, 2048, 128, 64, 128, 4096, 64, 64, 64, 512, 128, 128, 512, 512, 512, 1024, 2048, 256, 64, 1024, 256, 64, 64, 64, 128, 64, 64, 128, 128, 1024, 1024, 1024, 4096, 512, 256, 64, 256, 128, 64, 256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048});
            FreeReel.Add(new int[]{256, 512, 4096, 64, 128, 512, 128, 128, 64, 64, 64, 128, 64, 256, 1024, 64, 256, 256, 256, 128, 64, 64, 64, 128, 512, 128, 128, 128, 256, 512, 512, 512, 256, 64, 128, 1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 256, 64, 128, 64, 64});
        }

        public override void Update()
        {
            // Does nothing while a popup is open or a scene is being replaced, so timers and reel
            // stops pause.
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene) return;
            // Win-line display runs only after the reels have stopped and CheckWin has flagged a
            // line win.
            if (InSpin == false && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null) return;
                // Drawing happens only when WinShowAge is 0, at the start of each display period,
                // and not on every frame.
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0)
                    {
                        // InWinCount and InEffectPopup are set only while the effect sequence is
                        // still at the Line stage.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;
                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;  
                            }
                            else
                            {
                                InEffectPopup = false;
                            }          
                        }
                        // A single pay on the spin that starts free spins skips the line display
                        // and moves straight to the BigWin stage.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            LineEffectEnd();
                        }
                        else
                        {
                            if(isMulLineWinAni)
                            {
                                ShowAllMulPayLine();
                            }
                            else
                            {
                                // use FS line
                                ShowAllPayLine();
                            }
                        }
                    }
                    else
                    {
                        // A WinOffset of n shows pays[n-1] on its own; the pays were sorted
                        // highest first in ApplyResult.
                        if(isMulLineWinAni)
                        {
                            ShowAllMulPayLine();
                        }
                        else
                        {
                            ShowEachPayLine();
                        }                       
                    }
                }

                // WinOffset cycles 0..pays.Length: 0 shows all lines together and each later value
                // shows one pay. With 3 pays the order is all, 1st, 2nd, 3rd, all, and so on, each
                // lasting WinShowPeriod.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0;
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                    {
                        WinOffset = 0;
                    }
                }
            }
            // The effect sequencer advances only when no spin, effect, win count or popup is in
            // progress and a result is pending.
            if (InSpin == false && InResult == true
                && InEffectShow == false && InWinCount == false && InEffectPopup == false)
            {
                // Once every stage has been passed, the end callback fires on the first frame that
                // adds a positive delta time, and InResult is cleared so this runs once per
                // result.
                if(EffectActive >= (int)EffectType.Max)
                {
                    if(EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        if(FspinGap > 0)
                        {
                            InResult = false;
                            FspinGap = 0;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }                        
                    }
                }
                else
                {
                    effecetStart();
                    // Stages not flagged by CheckWin are skipped one per frame.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else if (EffectShowCallback != null)
                    {                                    
                        // InEffectShow blocks the sequencer until whoever handles the stage clears
                        // it. The Line stage is not sent to the callback, because the display code
                        // above advances it through ShowEachPayLine, ShowAllMulPayLine or
                        // LineEffectEnd.
                        InEffectShow = true;
                        if (EffectActive != (int)EffectType.Line)
                        {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    }
                    else
                    {
                        // Without a show callback a flagged stage is cleared and skipped.
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }                
            }
            // Everything below handles stopping the reels during a spin.
            if (InSpin == false)
            {                
                return;
            }            
            // ActiveReel stays -1 until a result has arrived and FirstReelStopTime has passed;
            // then reel 0 is told to stop.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if (Reels[ActiveReel].Completed())
            {
                // Each reel stops only after the one before it has completed, so the reels stop
                // left to right.
                if (ReelStopCallback != null) {
                    ReelStopCallback.Invoke(ActiveReel);
                }
                ActiveReel++;
                if (ActiveReel >= Reels.Count)
                {
                    InSpin = false;
                    // CheckWin runs only after the last reel has stopped, before SpinEndCallback.
                    CheckWin();
                    if (SpinEndCallback != null)
                    {
                        SpinEndCallback.Invoke();
                    }
                }
                else
                {
                    Reels[ActiveReel].Stop();
                }
            }
        }

        void calcPay(SpinData sd)
        {
            if (sd.pays == null) return;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if(sd.pays[i].mul > 0)
                {
                    sd.totalPay -= sd.pays[i].pay;
                }
            }
        }
        /// <summary>
        /// Resets the win display, credits the win and flags the due effects in EffectCount. It
        /// then sets InResult and resets EffectActive to 0, which makes Update start the effect
        /// sequence from Line.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0f;
            ReelEffectActive(false);
            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            isMulLineWinAni = false;
            isMulWin = false;

            float friendsTotalBet = (float)SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            // Any pay with a multiplier marks the whole spin as a multiplier win.
            for (int p = 0; sd.pays != null && p < sd.pays.Length; p++)
            {
                if (sd.pays[p].mul > 0)
                {
                    isMulWin = true;
                    break;
                }

            }
            // For a multiplier win the credited amount is oriPay, the sum of the pays' ori values
            // built in ApplyResult; otherwise it is totalPay.
            if(isMulWin)
            {
                Balance += sd.oriPay;
                GameWin += sd.oriPay;
                WinCountValue = (int)WinCountType.MulWin;
            }
            else
            {
                Balance += sd.totalPay;
                GameWin += sd.totalPay;
                WinCountValue = (int)WinCountType.WinComplete;
            }
            
            // Free-spin wins also add to FreeSpinTotalWins, using the same amount choice as above.
            if (sd.isFreeSpin)
            {
                if(isMulWin)
                {
                    FreeSpinTotalWins += sd.oriPay;
                }
                else
                {
                    FreeSpinTotalWins += sd.totalPay;
                }
                

                // The free-spin progress text reads as "freeindx/freespin", for example "3/10",
                // except on a spin that awards more free spins.
                if (sd.isReinitFreeSpin == false)
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
            }
            // The Line stage is flagged from totalPay, even when a multiplier win credited oriPay.
            if ((float)sd.totalPay > 0)
            {                
                EffectCount[(int)EffectType.Line] = 1;

            }
            if (sd.isBigwin > 0)
            {
            }
            if (sd.initFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }
            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }
            if(isJackpotAni())
            {
            }
            if(sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }
            if(sd.Levelup)
            {
            }
            if(sd.UnLockKind > 0)
            {
            }
            // isLevelUpPopup is cleared here on every result.
            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;
        }
        /// <summary>
        /// Returns true as soon as any visible symbol equals 2048.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool res = false;
            for (int i = 0; i < syms.Length; i++)
            {
                if(syms[i] == 2048)//jackpot
                {
                    res = true;
                    break;
                }
            }
            return res;
        }
        /// <summary>
        /// Stops the three reel-spin sounds and copies each reel's final symbols into its realtime
        /// values so that both match the result.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int a = 0; a < Reels[i].FinalValues.Length; a++)
                {
                    Reels[i].RealtimeValues[a] = Reels[i].FinalValues[a];
                }
            }
        }
        /// <summary>
        /// Symbol 32768 is the only value treated as a scatter.
        /// </summary>
        bool IsScatter(int sym)
        {
            return sym == 32768;
        }
        /// <summary>
        /// Turns off the animators on the first RowCount symbols of every reel.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int a = 0; a < RowCount; a++)
                {
                    stopSymbolAllAni(Reels[i].Symbols[a]);
                }
            }
        }
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> ani = new List<Animator>();
            // includeInactive is true, so animators on objects that are already hidden are also
            // found and deactivated.
            go.GetComponentsInChildren<Animator>(true, ani);
            for (int i = 0; i < ani.Count; i++)
            {
                Animator a = ani[i];
                a.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ignores results during a scene change or when no game kind is set. Otherwise it queues
        /// the result, feeds the reels, runs level and scatter checks, logs the spin and updates
        /// the jackpot counters.
        /// </summary>
        public override void ApplyResult(LitJson.JsonData data)
        {            
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
                return;

            SpinData newSpinData = new SpinData(data);
            // The spin data is rebuilt from the JSON text by JsonMapper, and then the level,
            // mystery and event parts are read from the raw data into it.
            newSpinData = JsonMapper.ToObject<SpinData>(data.ToJson());
            newSpinData.GetLevelInfo(data);
            newSpinData.GetMysteryInfo(data);
            newSpinData.GetEventStatusInfo(data);

            CGameManager.Instance.addSpinData(newSpinData);
            // From here on the method works on whatever nextSpinData returns after the new data is
            // queued.
            SpinData sd = CGameManager.Instance.nextSpinData();
            // oriPay is rebuilt as the sum of every pay's ori value; CheckWin credits it for
            // multiplier wins.
            if (sd.pays != null)
            {
                sd.oriPay = 0;
                for (int i = 0; i < sd.pays.Length; i++)
                {
                    sd.oriPay += sd.pays[i].ori;
                }
            }
            // Sorting pays by pay from highest to lowest makes ShowEachPayLine show the largest
            // win first.
            if (sd.pays != null) Array.Sort(sd.pays, (x, y) => y.pay.CompareTo(x.pay));
            for (int i = 0; i < Reels.Count; i++)
            {
                int[] final = new int[RowCount];
                for (int row = 0; row < RowCount; row++)
                {
                    // syms is stored row by row, so reel i in row r is at Reels.Count*r+i. With 5
                    // reels and 3 rows, reel 2 gets syms[2], syms[7], syms[12].
                    final[row] = sd.syms[Reels.Count * row + i];
                }
                // The column is reversed before it goes to the reel, so the last server row
                // becomes index 0. The playSymbolAni row formula matches this order.
                Array.Reverse(final);
                Reels[i].ApplyResult(final);
            }

            levelCheck();
            // ScatterCheck must run after the reels get their results and before they stop,
            // because it changes how far the later reels spin.
            ScatterCheck();
            InResult = true;

            // Spin duration is measured from spinStratTime and logged with the bet and free-spin
            // counters.
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(
                CGameManager.Instance.GameKind,
                CGameManager.Instance.BetchansIndex,
                Bet + 1,
                (long)RealBet,
                Line,
                SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin(),
                sd.totalPay,
                spinEndTime,
                sd.freegame,
                sd.freespin,
                sd.freeindx
            );


            // isFreeSpin becomes true on a free spin that is not the one starting the feature.
            if(!sd.initFreeSpin && sd.isFreeSpin)
            { 
                isFreeSpin = true;                
            }
            
            setProgressive(sd.progs);            
        }
        /// <summary>
        /// Resets symbol effects, then draws every pay that has a line index of 0 or more, together
        /// with its symbol animations. Pays with a negative line are left for ShowScatterPayLine.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni(); //show and hide
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)            
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                // pos is a bit mask of winning positions, written as a binary string for
                // playSymbolAni.
                string str = Convert.ToString(pd.pos, 2);

                if (pd.line > -1)
                {
                    (lines as FSPayLines).ShowLine2(pd.line, false, 0);
                    playSymbolAni(str);
                }
            }
        }
        /// <summary>
        /// Shows only the pays that carry a multiplier, drawing each line with its mul value. All
        /// lines are hidden first, and the sequencer moves from Line to BigWin as ShowEachPayLine
        /// does.
        /// </summary>
        public void ShowAllMulPayLine()
        {
            stopSymbolAni();
            lines.hideLine(-1); 
            if(EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive = (int)EffectType.BigWin;
            }
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string str = Convert.ToString(pd.pos, 2);

                if (pd.mul > 0)
                {
                    (lines as FSPayLines).ShowLine2(pd.line, false, pd.mul);
                    // symbol ani
                    playMulSymbolAni(str);
                }
            }
            // After the first pass, later calls play the normal "Win" animation instead of "Boom".
            isOnlyMulSymWinAni = false;
        }

        /// <summary>
        /// Switches Update to the multiplier display and resets WinShowAge and WinOffset, so the
        /// next frame starts with the "Boom" pass.
        /// </summary>
        public void setMulWinAni()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            isMulLineWinAni = true;
            isOnlyMulSymWinAni = true;
            WinShowAge = 0;
            WinOffset = 0;
        }

        /// <summary>
        /// Shows pays[WinOffset-1] alone. Update calls it only when WinOffset is 1..pays.Length, so
        /// the index stays in range.
        /// </summary>
        public override void ShowEachPayLine()
        {
            // On the first call the Line stage is marked handled and EffectActive jumps to BigWin,
            // so the next stages can run while lines keep cycling.
            if(EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive = (int)EffectType.BigWin;
            }            
            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0) return;

            PayData pd = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string str = Convert.ToString(pd.pos, 2);
            if (pd.line > -1)
            {
                stopSymbolAni();
                (lines as FSPayLines).ShowLine2(pd.line, true, pd.mul);
                playSymbolAni(str);
            }            
        }
        
        /// <summary>
        /// Fills BetTable from the server bet table, picks the starting bet, creates the pay lines
        /// and requests bet data, which okBetCallback handles.
        /// </summary>
        public override void setEnterProtocol() {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;
            
            // betchans is flattened row by row into BetTable in order.
            for (int i = 0; m_paylines.betchans.Length > i; i++){
                for (int j = 0; m_paylines.betchans[i].Length > j; j++){
                    BetTable.Add((float)m_paylines.betchans[i][j]);
                }
            }
            
            // An unlocked bet index, when one is set, takes priority over the index derived from
            // the initial total bet.
            if(CGameManager.Instance.UnlockBetIndex > -1)
                BetSet(CGameManager.Instance.UnlockBetIndex);
            else
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));

            CreateLine();
            CSlotProtocol.SlotBet().Call(okBetCallback);
        }
      
        /// <summary>
        /// Highlights every position whose bit is 1 in the binary string. It hides the symbol
        /// sprite, turns on its "Win" child if one exists and shows that position's WinBox.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int pos = 0;
            int reel = 0;
            int row = 0;

            for (int i = 0; i < index.Length; i++)
            {
                if(index.Substring(i,1) == "1")
                {
                    // The string starts with the highest bit, so character i is bit Length-(i+1).
                    pos = index.Length-(i+1);
                    reel = pos % Reels.Count;                    
                    // The bit position is split into reel and row, and the row is flipped to match
                    // the reversed columns. With 5 reels and 3 rows, bit 5 gives reel 0 and row
                    // |1-2| = 1, while bit 0 gives reel 0 and row 2.
                    row = Mathf.Abs((int)(pos / Reels.Count) - (RowCount - 1));
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                    if(ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(true);
                    WinBox[pos].SetActive(true);
                }             
            }  
        }
        /// <summary>
        /// Works like playSymbolAni but plays "Boom" on the first pass and "Win" after that. The
        /// multiplier sound uses the first pay with a multiplier.
        /// </summary>
        public void playMulSymbolAni(string index)
        {
            int pos = 0;
            int reel = 0;
            int row = 0;
            SpinData sd = m_gm.CurrentSpinData;
            int mul = 0;
            // If no pay has a multiplier, mul stays 0 and no sound plays.
            for (int m = 0; m < sd.pays.Length; m++)
            {
                if (sd.pays[m].mul > 0)
                {
                    mul = sd.pays[m].mul;
                    break;
                }
            }
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    pos = index.Length - (i + 1);
                    reel = pos % Reels.Count;
                    row = Mathf.Abs((int)(pos / Reels.Count) - (RowCount - 1));
                    WinBox[pos].SetActive(true);
                    if (isOnlyMulSymWinAni)
                    {
                        if (ObjectUtil.Find(Reels[reel].Symbols[row], "Boom", true))
                        {
                            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Boom", true).SetActive(true);
                            // The sound name is "Mul" plus the multiplier, so a mul of 3 plays
                            // "Mul3". It plays once for each symbol that has a "Boom" child.
                            if (mul > 0)
                            {
                                SoundPlayer.Instance.SoundPlayByName("Mul" + mul.ToString(), 0, false);
                            }
                        }
                    }
                    else //win
                    {
                        if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                        {
                            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Restores every symbol sprite and hides all per-symbol effect children, including
        /// "lineEff" and "JackpotWin", which stopSymbolAni leaves alone. Every WinBox is hidden
        /// too.
        /// </summary>
        public void stopAllSymbolAni()
        {
            for (int reelIndex = 0; reelIndex < Reels.Count; reelIndex++)
            {
                for (int rowIndex = 0; rowIndex < RowCount; rowIndex++)
                {
                    Reels[reelIndex].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Win", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Win", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Waiting", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Waiting", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "lineEff", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "lineEff", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Boom", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Boom", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "JackpotWin", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "JackpotWin", true).SetActive(false);
                }
            }
            for(int i=0; i < WinBox.Length; i++)
            {
                WinBox[i].SetActive(false);
            }
        }
        /// <summary>
        /// Restores the symbol sprites and hides the "Win", "Waiting" and "Boom" children and all
        /// WinBox objects.
        /// </summary>
        public override void stopSymbolAni()
        {
            for (int reelIndex = 0; reelIndex < Reels.Count; reelIndex++)
            {
                for (int rowIndex = 0; rowIndex < RowCount; rowIndex++)
                {
                    Reels[reelIndex].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Win", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Win", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Waiting", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Waiting", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Boom", true))
                        ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], "Boom", true).SetActive(false);
                }
                for (int i = 0; i < WinBox.Length; i++)
                {
                    WinBox[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Maps pos to reel and row the same way as playSymbolAni and shows that symbol's "Waiting"
        /// child. The symbol must have such a child.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int reel = pos % CSlot.Instance.Reels.Count;
            int row = Mathf.Abs((int)(pos / CSlot.Instance.Reels.Count) - (CSlot.Instance.RowCount - 1));
            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true).SetActive(true);
        }
        
        /// <summary>
        /// Counts scatters reel by reel. When two or more have landed on the reels before the
        /// fourth one, that reel gets the predicted rotate distance and is marked as the first
        /// anticipation reel.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int scatter = 0;
            
            bool setIndicate = false;
            activeScatter = false;
            activeScatter1 = false;
            for (int reelIndex = 0; reelIndex < Reels.Count; reelIndex++)
            {
                // The test runs before reel 3's own rows are counted. Scatters on reels 0 and 2
                // give a count of 2 here, which triggers the effect.
                if (scatter >= 2 && reelIndex == 3)
                {
                    Reels[reelIndex].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (setIndicate == false)
                    {
                        // bSlotIndicateFirst marks where ReelSnap stops fast-stopping reels.
                        Reels[reelIndex].bSlotIndicateFirst = true;
                        setIndicate = true;
                    }
                }

                for (int rowIndex = 0; rowIndex < RowCount; rowIndex++)
                {
                    int sym = sd.syms[Reels.Count * rowIndex + reelIndex];
                    if (IsScatter(sym))
                    {
                        scatter++;
                    }
                    else
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Returns the first row of the given reel, outside rows 0 and 4, that holds the scatter
        /// symbol, or -1 if there is none.
        /// </summary>
        public int getWildIndex(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int index = -1;

            for (int i = 0; i < RowCount; i++)
            {
                if (i == 0 || i == 4)
                    continue;
                int sym = sd.syms[Reels.Count * i + reel];
                if (IsScatter(sym))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Fast-stops the reels on player request once a result exists and no level-up effect is
        /// playing. Reels from the first anticipation reel onward keep spinning.
        /// </summary>
        public override void ReelSnap()
        {
            if (CSlot.Instance.InResult == false || InLevelUpEffect)
            {
                return;
            }
            if (InResult)
            {
                // SpinAge is pushed forward and ActiveReel is moved off -1, so Update's stop
                // sequence continues from reel 0.
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

            // endIndex is the first reel marked by ScatterCheck, or Reels.Count when none is
            // marked.
            int endIndex = Reels.Count;
            for (int i = 0; i < Reels.Count; i++)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    endIndex = i;
                    break;
                }
            }

            for (int i = ActiveReel; i < endIndex; i++)
            {
                if (Reels[i].Completed() == false)
                {
                    // A reel still holding the slot's default rotate distance has it cleared
                    // before Stop, while a predicted distance set by ScatterCheck is kept.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                    {
                        Reels[i].MinimumRotateDistance = 0;
                    }
                    Reels[i].Stop();
                }
            }
        }
        /// <summary>
        /// Type 6 uses the running free-spin total, and every other type uses GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong pay = 0;
            if (Type == 4)
                pay = GameWin;
            else if (Type == 6)
                pay = FreeSpinTotalWins;
            else
                pay = GameWin;
            return pay;
        }
        /// <summary>
        /// Returns a win tier from 0 to 3. A jackpot is always 3, and otherwise the tier depends on
        /// the win as a multiple of TotalBet. With a TotalBet of 100 and a win of 3500, the 35x win
        /// gives 2.
        /// </summary>
        public override int BigwinType(int Type)
        {

            float winMoney = 0;
            winMoney = getBigWinPay(Type);
            SpinData sd = m_gm.CurrentSpinData;
            if (sd.jackpot == 1)
                return 3;
            if (winMoney >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50))
                return 3;
            else if (winMoney >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30))
                return 2;
            else if (winMoney >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
                return 1;
            return 0;

        }
        /// <summary>
        /// After the base handling, each jackpot counter is set to 90% of its server value and then
        /// counted up to the full value, so the counter visibly rises on entry.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);
            JsonData result = obj["progs"];            
            
            long[] prog = new long[result.Count];
            prog = JsonMapper.ToObject<long[]>(result.ToJson());
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                // With a prog of 1,000,000 the counter starts at 900,000. progs needs at least one
                // entry per counter.
                JackPotTextAnimation[i].setCurrent((ulong)(prog[i] * 0.9));
            }
            setProgressive(prog);
        }
        /// <summary>
        /// Sends counter i toward progs[i] with a duration of 3000, pairing entries by index.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }
                
        /// <summary>
        /// Clears the Line flag and highlights the pays with a negative line index. The pay lines
        /// are hidden and the symbol animations are reset first.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[0] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = (PayData)m_gm.CurrentSpinData.pays[i];
                string str = Convert.ToString(pd.pos, 2);

                if (pd.line < 0)
                {
                    stopSymbolAni();
                		MatchLineHide();
                    playSymbolAni(str);
                }
            }
        }
        #region Effect
        /// <summary>
        /// Has an effect only while the sequencer is at the Line stage. It clears the Line flag,
        /// releases InEffectShow and moves on to BigWin.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0) {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                EffectActive = (int)EffectType.BigWin;
            }
        }

        /// <summary>
        /// Starts free-spin visuals only when the spin's freegame marks the free-spin feature.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();

            }
        }
        /// <summary>
        /// Shows the bottom UI animation, plays the free-game music, turns on the free-spin frame
        /// and swaps SlotBG[0] for SlotBG[1].
        /// </summary>
        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
            SlotBG[0].SetActive(false);
            SlotBG[1].SetActive(true);
        }
        /// <summary>
        /// For every pay with a prog value, the first counter restarts at 90% of it and counts up
        /// to it, so with several such pays the last one wins.
        /// </summary>
        public void initJackpotCount()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if(sd.pays[i].prog > 0){
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000);
                }
            }
        }
        public void effecetStart()
        {

        }

        
        

        #endregion
    }
}
