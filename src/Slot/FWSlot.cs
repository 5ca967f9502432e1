/*
 * Drives one five-reel slot machine on top of CSlot: it builds the base and free-spin reel strips,
 * times the reel stops, credits each spin's result and then walks a fixed list of post-spin
 * effects before handing control back through the base callbacks. Update is the engine;
 * ScatterCheck and its chanceCheck run at spin start to pick a chance popup and set how long the
 * first reel waits, CheckWin runs when the last reel stops, and the pay-line methods then cycle
 * the winning lines. Positions in a spin's syms array run row by row, syms[Reels.Count * row +
 * reel], and each pay's pos is a bitmask over those same indices. The flags InMulWild and InChance
 * hold back spinning, line display and reel snapping while the stacked-wild and chance sequences
 * play out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;

namespace SytaTo.Slot
{
    public class FWSlot : CSlot
    {
        /// <summary>
        /// The order of members is the order in which Update shows post-spin effects: EffectActive
        /// counts up from Line to Max, and EffectCount, sized by Max, holds one flag per member.
        /// None lies below that walk and is never reached by it.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line = 0,
            BigWin,
            ReSpin,
            ReSpinPopup,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            Max,
        }

        /// <summary>
        /// Filled from the server's progressive values by setProgressive, in reverse order.
        /// </summary>
        public List<UnityEngine.UI.Text> JackpotUI = new List<UnityEngine.UI.Text>();
        /// <summary>
        /// Set by calcPay from a pay whose line is -2, and reset to zero by CheckWin.
        /// </summary>
        public UInt64 jackpotPay = 0;
        public List<int[]> FreeReel;    //무료게임용 릴스트립

        public bool isFreeSpin = false;
        public bool skipAddSymbolSound;

        bool activeScatter = false;
        bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;

        /// <summary>
        /// Passed to FWFreespin.Show when StartMissFreeSpin resumes a pending choice.
        /// </summary>
        public const int FreeSpinReInit = 11;

        /// <summary>
        /// -1 means no chance this spin; 0, 1 and 2 index ChancePopup and end the sound name played
        /// by playChanceSound, and 2 also triggers the stacked multiplier wilds.
        /// </summary>
        public int ChanceType = -1;
        public int startOnSoundIndex = 0;
        /// <summary>
        /// Time accumulated after the last reel stops on a choice spin; CheckWin waits until it
        /// passes 0.8 seconds.
        /// </summary>
        public float lastScatterDelayTime;
        /// <summary>
        /// Set once a choice spin's last reel has stopped, so Update does not fire ReelStopCallback
        /// again on each frame while it waits out the delay.
        /// </summary>
        public bool isSpinEnd = false;
        public bool[] isReelWild;
        public GameObject[] ChancePopup;
        public bool isReelChange = false;
        /// <summary>
        /// One entry per reel, set by checkWinWildPay when a fully wild reel also lies on a winning
        /// line; read by showReelEffect and showMulWild.
        /// </summary>
        public bool[] isStackedWildReel;
        public GameObject[] ReelChangeEff;
        public GameObject[] StackedMulWildSym;
        /// <summary>
        /// True from the start of showMulWild until endMulWild finishes; it blocks line display in
        /// Update and makes Spinable false.
        /// </summary>
        bool InMulWild = false;
        /// <summary>
        /// True while a chance popup is up; ReelSnap refuses to stop the reels until
        /// closeChacePopup or endReelEffect clears it.
        /// </summary>
        bool InChance = false;
        Tween delayMulWild;
        /// <summary>
        /// Rebuilds the five base reel strips, one int array per reel in reel order, and gives
        /// isReelWild one entry per reel.
        /// </summary>
        public override void setReelStrip()
        {
            ConstReel = new List<int[]>();
            isReelWild = new bool[5];

            ConstReel.Add(new int[] {
                256, 4, 128, 32, 32, 32, 64, 32, 16, 512, 512, 512, 32, 16, 128, 32768, 64, 256, 8, 32, 128, 8, 256, 16, 2, 1, 32, 2, 1, 512, 512, 512, 2, 2, 128, 32768, 1, 4, 256, 32, 32, 32, 1, 32, 16, 8, 64, 4, 64, 256, 4, 128, 64, 64, 64, 64, 32, 16, 512, 512, 512, 32, 16, 128, 32768, 64, 256, 8, 64, 128, 8, 256, 16, 2, 1, 32, 2, 1, 512, 512, 512, 2, 2, 128, 32768, 1, 4, 256, 64, 64, 64, 1, 32, 16, 8, 64, 4, 64, 256, 4, 128, 128, 128, 128, 64, 32, 16, 512, 512, 512, 32, 16, 128, 32768, 64, 256, 8, 128, 128, 8, 256, 16, 2, 1, 32, 2, 1, 512, 512, 512, 2, 2, 128, 32768, 1, 4, 256, 128, 128, 128, 1, 32, 16, 8, 64, 4, 64, 256, 4, 128, 256, 256, 256, 64, 32, 16, 512, 512, 512, 32, 16, 128, 32768, 64, 256, 8, 256, 128, 8, 256, 16, 2, 1, 32, 2, 1, 512, 512, 512, 2, 2, 128, 32768, 1, 4, 256, 256, 256, 256, 1, 32, 16, 8, 64, 4, 64, 256, 4, 128, 512, 512, 512, 64, 32, 16, 512, 512, 512, 32, 16, 128, 32768, 64, 256, 8, 512, 128, 8, 256, 16, 2, 1, 32, 2, 1, 512, 512, 512, 2, 2, 128, 32768, 1, 4, 256, 512, 512, 512, 1, 32, 16, 8, 64, 4, 64});

            ConstReel.Add(new int[] {
                256, 1, 8, 32, 32, 32, 2, 64, 8, 512, 512, 512, 32, 128, 16, 32, 64, 16, 32, 32, 8, 4, 128, 1024, 1024, 1024, 64, 16, 1, 512, 512, 512, 256, 2, 32, 16, 256, 16, 128, 32, 32, 32, 256, 64, 1, 4, 2, 4, 128, 256, 1, 8, 64, 64, 64, 2, 64, 8, 512, 512, 512, 32, 128, 16, 32, 64, 16, 32, 64, 8, 4, 128, 1024, 1024, 1024, 64, 16, 1, 512, 512, 512, 256, 2, 32, 16, 256, 16, 128, 64, 64, 64, 256, 64, 1, 4, 2, 4, 128, 256, 1, 8, 128, 128, 128, 2, 64, 8, 512, 512, 512, 32, 128, 16, 32, 64, 16, 32, 128, 8, 4, 128, 1024, 1024, 1024, 64, 16, 1, 512, 512, 512, 256, 2, 32, 16, 256, 16, 128, 128, 128, 128, 256, 64, 1, 4, 2, 4, 128, 256, 1, 8, 256, 256, 256, 2, 64, 8, 512, 512, 512, 32, 128, 16, 32, 64, 16, 32, 256, 8, 4, 128, 1024, 1024, 1024, 64, 16, 1, 512, 512, 512, 256, 2, 32, 16, 256, 16, 128, 256, 256, 256, 256, 64, 1, 4, 2, 4, 128, 256, 1, 8, 512, 512, 512, 2, 64, 8, 512, 512, 512, 32, 128, 16, 32, 64, 16, 32, 512, 8, 4, 128, 1024, 1024, 1024, 64, 16, 1, 512, 512, 512, 256, 2, 32, 16, 256, 16, 128, 512, 512, 512, 256, 64, 1, 4, 2, 4, 128});

            ConstReel.Add(new int[] {
                256, 1, 256, 32, 32, 32, 4, 1, 8, 512, 512, 512, 8, 64, 16, 32768, 8, 256, 32, 32, 32, 16, 256, 1024, 1024, 1024, 4, 1, 4, 512, 512, 512, 64, 2, 64, 32768, 32, 128, 32, 32, 32, 32, 16, 128, 128, 128, 2, 64, 2, 256, 1, 256, 64, 64, 64, 4, 1, 8, 512, 512, 512, 8, 64, 16, 32768, 8, 256, 32, 64, 32, 16, 256, 1024, 1024, 1024, 4, 1, 4, 512, 512, 512, 64, 2, 64, 32768, 32, 128, 32, 64, 64, 64, 16, 128, 128, 128, 2, 64, 2, 256, 1, 256, 128, 128, 128, 4, 1, 8, 512, 512, 512, 8, 64, 16, 32768, 8, 256, 32, 128, 32, 16, 256, 1024, 1024, 1024, 4, 1, 4, 512, 512, 512, 64, 2, 64, 32768, 32, 128, 32, 128, 128, 128, 16, 128, 128, 128, 2, 64, 2, 256, 1, 256, 256, 256, 256, 4, 1, 8, 512, 512, 512, 8, 64, 16, 32768, 8, 256, 32, 256, 32, 16, 256, 1024, 1024, 1024, 4, 1, 4, 512, 512, 512, 64, 2, 64, 32768, 32, 128, 32, 256, 256, 256, 16, 128, 128, 128, 2, 64, 2, 256, 1, 256, 512, 512, 512, 4, 1, 8, 512, 512, 512, 8, 64, 16, 32768, 8, 256, 32, 512, 32, 16, 256, 1024, 1024, 1024, 4, 1, 4, 512, 512, 512, 64, 2, 64, 32768, 32, 128, 32, 512, 512, 512, 16, 128, 128, 128, 2, 64, 2});

            ConstReel.Add(new int[] {
                256, 8, 32, 32, 32, 32, 4, 1, 4, 512, 512, 512, 128, 8, 256, 16, 2, 1, 8, 32, 64, 64, 32, 1024, 1024, 1024, 16, 64, 128, 512, 512, 512, 32, 128, 16, 16, 64, 2, 32, 32, 32, 32, 1, 2, 16, 128, 4, 256, 256, 256, 8, 32, 64, 64, 64, 4, 1, 4, 512, 512, 512, 128, 8, 256, 16, 2, 1, 8, 64, 64, 64, 32, 1024, 1024, 1024, 16, 64, 128, 512, 512, 512, 32, 128, 16, 16, 64, 2, 32, 64, 64, 64, 1, 2, 16, 128, 4, 256, 256, 256, 8, 32, 128, 128, 128, 4, 1, 4, 512, 512, 512, 128, 8, 256, 16, 2, 1, 8, 128, 64, 64, 32, 1024, 1024, 1024, 16, 64, 128, 512, 512, 512, 32, 128, 16, 16, 64, 2, 32, 128, 128, 128, 1, 2, 16, 128, 4, 256, 256, 256, 8, 32, 256, 256, 256, 4, 1, 4, 512, 512, 512, 128, 8, 256, 16, 2, 1, 8, 256, 64, 64, 32, 1024, 1024, 1024, 16, 64, 128, 512, 512, 512, 32, 128, 16, 16, 64, 2, 32, 256, 256, 256, 1, 2, 16, 128, 4, 256, 256, 256, 8, 32, 512, 512, 512, 4, 1, 4, 512, 512, 512, 128, 8, 256, 16, 2, 1, 8, 512, 64, 64, 32, 1024, 1024, 1024, 16, 64, 128, 512, 512, 512, 32, 128, 16, 16, 64, 2, 32, 512, 512, 512, 1, 2, 16, 128, 4, 256, 256});

            ConstReel.Add(new int[] {
                256, 4, 128, 32, 32, 32, 1, 16, 8, 512, 512, 512, 4, 2, 32, 32768, 1, 16, 2, 32, 1, 128, 128, 16, 4, 8, 64, 32, 256, 512, 512, 512, 16, 64, 2, 32768, 64, 8, 32, 32, 32, 32, 128, 256, 64, 256, 8, 32, 4, 256, 4, 128, 64, 64, 64, 1, 16, 8, 512, 512, 512, 4, 2, 32, 32768, 1, 16, 2, 64, 1, 128, 128, 16, 4, 8, 64, 32, 256, 512, 512, 512, 16, 64, 2, 32768, 64, 8, 32, 64, 64, 64, 128, 256, 64, 256, 8, 32, 4, 256, 4, 128, 128, 128, 128, 1, 16, 8, 512, 512, 512, 4, 2, 32, 32768, 1, 16, 2, 128, 1, 128, 128, 16, 4, 8, 64, 32, 256, 512, 512, 512, 16, 64, 2, 32768, 64, 8, 32, 128, 128, 128, 128, 256, 64, 256, 8, 32, 4, 256, 4, 128, 256, 256, 256, 1, 16, 8, 512, 512, 512, 4, 2, 32, 32768, 1, 16, 2, 256, 1, 128, 128, 16, 4, 8, 64, 32, 256, 512, 512, 512, 16, 64, 2, 32768, 64, 8, 32, 256, 256, 256, 128, 256, 64, 256, 8, 32, 4, 256, 4, 128, 512, 512, 512, 1, 16, 8, 512, 512, 512, 4, 2, 32, 32768, 1, 16, 2, 512, 1, 128, 128, 16, 4, 8, 64, 32, 256, 512, 512, 512, 16, 64, 2, 32768, 64, 8, 32, 512, 512, 512, 128, 256, 64, 256, 8, 32, 4});
        }

        // Different by Choice
        public void setFreeSpinReelStrip()
        {
            // Picks one of three free-spin strip sets. ChoiceNum 1 or 2 selects the first two
            // sets, but only when the current spin is a choice or free spin; any other case,
            // including missing spin data, falls to the third. All three sets share the same first
            // and last reel and differ only on reels two to four.
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if(ConstReel == null)
            {
                ConstReel = new List<int[]>();
            }
            else
            {
                // Clearing rather than appending keeps exactly five strips after repeated calls.
                ConstReel.Clear();
            }

            if (sd != null && (sd.isChoice || sd.isFreeSpin) && ChoiceNum == 1)
            {
                // "Free Spin Game 1"
                ConstReel.Add(new int[] {
                    256, 16, 64, 64, 64, 32, 128, 4, 512, 8, 2, 32768, 16, 256, 8, 64, 512, 2, 1, 32, 128, 4, 16, 64, 32, 8, 64, 1, 2, 16, 32768, 32});

                ConstReel.Add(new int[] {
                    128, 64, 64, 64, 64, 4, 512, 32, 1, 16, 128, 1024, 4, 16, 64, 32, 32, 32, 8, 512, 32, 16, 2, 64, 2048, 32, 256, 16, 32, 64, 2, 4096, 256, 8});

                ConstReel.Add(new int[] {
                    4, 512, 64, 64, 64, 8, 64, 2, 8, 16384, 16384, 16384, 2, 64, 16, 32, 32, 32, 256, 64, 1, 8192, 8192, 8192, 8, 128, 32, 16, 4, 512, 16, 32, 32768, 1, 16, 1024, 32});

                ConstReel.Add(new int[] {
                    4, 128, 64, 64, 64, 4, 8, 512, 64, 16, 1, 1024, 2, 8, 256, 32, 32, 32, 16, 4, 512, 8, 64, 32, 16, 256, 32, 1, 2048, 8, 16, 256, 4, 4096, 2, 128});

                ConstReel.Add(new int[] {
                    4, 8, 64, 64, 64, 32, 16, 256, 64, 2, 1, 32768, 128, 4, 32, 512, 8, 128, 16, 64, 512, 8, 256, 2, 32, 64, 16, 2, 4, 8, 32});
            }
            else if (sd != null && (sd.isChoice || sd.isFreeSpin) && ChoiceNum == 2)
            {
                ConstReel.Add(new int[] {
                    256, 16, 64, 64, 64, 32, 128, 4, 512, 8, 2, 32768, 16, 256, 8, 64, 512, 2, 1, 32, 128, 4, 16, 64, 32, 8, 64, 1, 2, 16, 32768, 32});

                ConstReel.Add(new int[] {
                    128, 64, 64, 64, 64, 4, 512, 32, 1, 16, 128, 4096, 4, 16, 64, 4096, 4096, 4096, 8, 512, 32, 16, 2, 64, 4096, 32, 256, 16, 32, 64, 2, 4096, 256, 8});

                ConstReel.Add(new int[] {
                    4, 512, 64, 64, 64, 8, 64, 2, 8, 16384, 16384, 16384, 2, 64, 16, 4096, 4096, 4096, 256, 64, 1, 8192, 8192, 8192, 8, 128, 32, 16, 4, 512, 16, 32, 32768, 1, 16, 4096, 32});

                ConstReel.Add(new int[] {
                    4, 128, 64, 64, 64, 4, 8, 512, 64, 16, 1, 4096, 2, 8, 256, 4096, 4096, 4096, 16, 4, 512, 8, 64, 32, 16, 256, 32, 1, 4096, 8, 16, 256, 4, 4096, 2, 128});

                ConstReel.Add(new int[] {
                    4, 8, 64, 64, 64, 32, 16, 256, 64, 2, 1, 32768, 128, 4, 32, 512, 8, 128, 16, 64, 512, 8, 256, 2, 32, 64, 16, 2, 4, 8, 32});
            }
            else
            {
                ConstReel.Add(new int[] {
                    256, 16, 64, 64, 64, 32, 128, 4, 512, 8, 2, 32768, 16, 256, 8, 64, 512, 2, 1, 32, 128, 4, 16, 64, 32, 8, 64, 1, 2, 16, 32768, 32});

                ConstReel.Add(new int[] {
                    128, 64, 64, 64, 64, 4, 512, 32, 1, 16, 128, 16384, 4, 16, 64, 16384, 16384, 16384, 8, 512, 32, 16, 2, 64, 16384, 32, 256, 16, 32, 64, 2, 16384, 256, 8});

                ConstReel.Add(new int[] {
                    4, 512, 64, 64, 64, 8, 64, 2, 8, 16384, 16384, 16384, 2, 64, 16, 16384, 16384, 16384, 256, 64, 1, 16384, 16384, 16384, 8, 128, 32, 16, 4, 512, 16, 32, 32768, 1, 16, 16384, 32});

                ConstReel.Add(new int[] {
                    4, 128, 64, 64, 64, 4, 8, 512, 64, 16, 1, 16384, 2, 8, 256, 16384, 16384, 16384, 16, 4, 512, 8, 64, 32, 16, 256, 32, 1, 16384, 8, 16, 256, 4, 16384, 2, 128});

                ConstReel.Add(new int[] {
                    4, 8, 64, 64, 64, 32, 16, 256, 64, 2, 1, 32768, 128, 4, 32, 512, 8, 128, 16, 64, 512, 8, 256, 2, 32, 64, 16, 2, 4, 8, 32});
            }
        }

        public override void InitSlot()
        {
            // EffectCount gets one slot per EffectType member below Max, all zero, so no effect is
            // pending after init.
            EffectCount = new int[(int)EffectType.Max];
            isReelChange = false;
            ChanceType = -1;
            // Sized for five reels, matching the fixed offsets i + 5 and i + 10 used by the
            // stacked-wild checks.
            isStackedWildReel = new bool[5];
            InMulWild = false;
            InChance = false;
            delayMulWild = null;
        }

        public override void Update()
        {
            // While a popup is open or the scene is being replaced, the whole state machine
            // freezes, including reel stops and effect timing.
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
                return;
            // Line display runs whenever no spin or multiplier-wild sequence is active and
            // CheckWin flagged a line win; it keeps cycling even after the effect walk below has
            // moved past Line.
            if ((!InSpin) & (!InMulWild) && (EffectCount[(int)EffectType.Line] == 1))
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;

                // WinShowAge is zero only at the start of each display period, so each line, or
                // the full set, is drawn once per period rather than on every frame.
                if (WinShowAge == 0f)
                {
                    // WinOffset 0 shows all lines together; offset n shows pay n - 1. With three
                    // pays the cycle is all, pay 0, pay 1, pay 2, then all again.
                    if (WinOffset == 0)
                    {
                        // While Line is the active effect the win count is marked busy, and a big
                        // win also sets the effect popup flag, so the effect walk below waits.
                        if (EffectActive == (int)EffectType.Line)
                        {
                            InWinCount = true;
                            if(m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup = false;
                            }
                        }

                        // On a choice spin with a single pay, the line effect is ended at once
                        // instead of drawing lines.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            
                            LineEffectEnd();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        ShowEachPayLine();
                    }
                }

                WinShowAge += Time.deltaTime;
                // When the period passes, the offset advances and wraps to 0 once it exceeds the
                // pay count, so WinOffset stays in 0..pays.Length and pays[WinOffset - 1] in
                // ShowEachPayLine stays in range.
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0f;
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                        WinOffset = 0;
                }
            }

            // Effect walk: after CheckWin sets InResult and resets EffectActive to 0, each frame
            // with nothing showing and no win count or popup looks at one EffectType.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                // At Max every effect is done; FspinGap exceeds zero after any frame with positive
                // deltaTime, and then the result is closed and EffectEndCallback hands control
                // back.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        if (FspinGap > 0f)
                        {
                            InResult = false;
                            FspinGap = 0f;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    // Effects with a zero count are skipped, one per frame. A pending effect sets
                    // InEffectShow, which holds the walk until whatever handles it clears the flag
                    // and advances EffectActive.
                    effecetStart();
                    if (EffectCount[(int)EffectActive] == 0)
                        EffectActive++;
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;

                        //line은 control코드에서 진행함
                        if (EffectActive != (int)EffectType.Line)
                            EffectShowCallback.Invoke(EffectActive);
                    }
                    else
                    {
                        // With no show callback a pending effect is dropped and the walk moves on.
                        EffectCount[(int)EffectActive] = 0;
                        EffectActive++;
                    }
                }
            }
            else if (InSpin)
            {
                
                // ActiveReel -1 means no reel has been told to stop. Reel 0 stops only after
                // FirstReelStopTime, set by chanceCheck, and only once InResult shows the result
                // has arrived.
                if (ActiveReel == -1)
                {
                    SpinAge += Time.deltaTime;
                    if (SpinAge > FirstReelStopTime && InResult)
                    {
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
                else
                {
                    // Reels stop one at a time: each stop request waits until the previous reel
                    // reports Completed.
                    if (Reels[ActiveReel].Completed())
                    {
                        if (ReelStopCallback != null && !isSpinEnd)
                            ReelStopCallback.Invoke(ActiveReel);

                        ActiveReel++;
                        if (ActiveReel >= Reels.Count)
                        {
                            // Choice spins keep ActiveReel on the last reel so this branch runs
                            // again each frame until 0.8 seconds have accumulated, and only then
                            // settle the result.
                            SpinData sd = m_gm.CurrentSpinData;
                            if (sd.isChoice)
                            {
                                isSpinEnd = true;
                                ActiveReel = Reels.Count - 1;
                                lastScatterDelayTime += Time.deltaTime;
                                if(lastScatterDelayTime > 0.8f)
                                {
                                    CheckWin();
                                    InSpin = false;
                                    if (SpinEndCallback != null)
                                        SpinEndCallback.Invoke();
                                }
                            }
                            else
                            {
                                CheckWin();
                                InSpin = false;
                                // A free spin with ChanceType 2 defers SpinEndCallback to
                                // endMulWild, which fires it after the multiplier wilds have
                                // shown.
                                if (ChanceType == 2 && !sd.isChoice && sd.isFreeSpin)
                                {
                                    InMulWild = true;
                                    showMulWild();
                                }
                                else if (SpinEndCallback != null)
                                    SpinEndCallback.Invoke();
                            }
                        }
                        else
                        {
                            Reels[ActiveReel].Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each pay with line -2, removes its amount from totalPay and stores it in jackpotPay;
        /// with several such pays jackpotPay keeps the last one. For example, totalPay 500 with a
        /// -2 pay of 200 leaves totalPay 300 and jackpotPay 200.
        /// </summary>
        void calcPay(SpinData sd)
        {
            if (sd.pays == null)
                return;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                
                if(sd.pays[i].line == -2)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay = sd.pays[i].pay;
                }
            }
        }

		/// <summary>
		/// Settles a spin once the reels have stopped. It credits totalPay to Balance and GameWin,
		/// and also to FreeSpinTotalWins during free or choice spins, then flags which effects the
		/// Update walk should show. Setting InResult and resetting EffectActive to 0 at the end
		/// starts that walk.
		/// </summary>
		public override void CheckWin()
		{
			WinOffset = 0;
			WinShowAge = 0f;

            ReelEffectActive(false);

			SpinData sd = m_gm.CurrentSpinData;

            jackpotPay = 0;

			Balance += sd.totalPay;
			GameWin += sd.totalPay;

            if (sd.isFreeSpin || sd.isChoice)
            {
                FreeSpinTotalWins += sd.totalPay;
                // A re-initialized free spin keeps the previous counter text; otherwise the bottom
                // text shows the current index over the total, such as 3/10.
                if (!sd.isReinitFreeSpin)
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
            }
			
            // Only a positive total pay turns on line display. This method only sets EffectCount
            // flags; they are cleared elsewhere in this class, by Update, LineEffectEnd,
            // ShowScatterPayLine and InitSlot.
            if(sd.totalPay > 0)
                EffectCount[(int)EffectType.Line] = 1;

            if(sd.isChoice)
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
			if (sd.isEndFreeSpin)
				EffectCount[(int)EffectType.FreeSpinEnd] = 1;
	
            if(sd.isReinitFreeSpin)
                EffectCount[(int)EffectType.MoreFree] = 1;
		
			InResult = true;
            isLevelUpPopup = false;
			EffectActive = 0;
		}

        /// <summary>
        /// True when any position holds the value 2048.
        /// </summary>
        bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool bJackpotShow = false;

            for (int i = 0; i < syms.Length; i++)
            {
                if(syms[i] == 2048)
                {
                    bJackpotShow = true;
                    break;
                }
            }

            return bJackpotShow;
        }

        /// <summary>
        /// Fades out the four spin loop sounds, clears the chance state for the next spin and
        /// copies each reel's final symbols into its realtime values so both agree once the spin is
        /// over.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On4", 0.1f);

            isReelChange = false;
            ChanceType = -1;

            startOnSoundIndex++;

            for (int i = 0; i < Reels.Count; i++)
            { 
                 for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
            }
        }
        /// <summary>
        /// Only the value 32768 counts as a scatter; ScatterCheck uses this to count scatters per
        /// reel.
        /// </summary>
        bool IsScatter(int sym) 
        {
			if (sym == 32768)
				return true;
			return false;
        }

        /// <summary>
        /// Deactivates every Animator object under every visible symbol; unlike stopSymbolAni it
        /// leaves the SpriteRenderers as they are.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    stopSymbolAllAni(Reels[i].Symbols[j]);
                }
            }
        }

        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> components = new List<Animator>();
            // Passing true includes inactive children, and GetComponentsInChildren also returns an
            // Animator on go itself, which would then be deactivated too.
            go.GetComponentsInChildren<Animator>(true, components);

            for (int i = 0; i < components.Count; i++)
            {
                Animator obj = components[i];
                obj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draws every line pay at once and starts the win animation on each of its positions; pays
        /// with a negative line are left to ShowScatterPayLine.
        /// </summary>
        public override void ShowAllPayLine() {
            stopSymbolAni();
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                
                // pos is a bitmask over syms indices; its base-2 string is decoded by
                // playSymbolAni.
                String sIndex = Convert.ToString(pd.pos, 2);
                if (pd.line > -1)
                {
                    lines.ShowLine(pd.line, false);
                    playSymbolAni(sIndex);
                }
            }
        }

        /// <summary>
        /// Shows one pay at a time, chosen by WinOffset - 1. The first call also moves the effect
        /// walk past Line, so later effects can play while the lines keep cycling in Update.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == (int)EffectType.Line)
            {
                InEffectShow = false;
                EffectActive++;
            }
            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
                return;

            int i = WinOffset - 1;
            PayData pd = m_gm.CurrentSpinData.pays[i];

            String sIndex = Convert.ToString(pd.pos, 2);
            if (pd.line > -1)
            {
                stopSymbolAni();
                lines.ShowLine(pd.line);
                playSymbolAni(sIndex);
            }
        }

        /// <summary>
        /// Sets up paylines and bets on entering the slot. BetTable is filled with every betchans
        /// entry, row by row, before BetSet picks an index: the unlocked index when one is set,
        /// otherwise the index matched to the initial total bet. The bet request goes out last, and
        /// okBetCallback then fills the jackpot labels.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;

            Line = m_paylines.payline;

            for (int i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; j++)
                {
                    BetTable.Add((float)(m_paylines.betchans[i][j]));
                }
            }
            
            if(CGameManager.Instance.UnlockBetIndex > -1)
                BetSet(CGameManager.Instance.UnlockBetIndex);
            else
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));

            CreateLine();
            CSlotProtocol.SlotBet().Call(okBetCallback);
        }

        /// <summary>
        /// Hides the lines only when the line object exists, then restores every symbol's sprite
        /// and stops its animators.
        /// </summary>
        public override void MatchLineHide()
        {
            if (lines)
            {
                lines.hideLine(-1);
            }

            stopAllSymbolAni();
        }

        /// <summary>
        /// Decodes a pay's pos bitmask into symbol positions and switches each one from its sprite
        /// to its Win child.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int x = 0; int v = 0; int z = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    // Character i of the base-2 string is bit x = Length - (i + 1), which is the
                    // syms index; reel = x % Reels.Count and z = |x / Reels.Count - (RowCount -
                    // 1)|, which flips rows. With 5 reels and 3 rows, bit 7 gives reel 2 and z 1,
                    // and bit 0 gives reel 0 and z 2.
                    x = index.Length - (i + 1);

                    v = x % Reels.Count;
                    z = Mathf.Abs((x / Reels.Count) - (this.RowCount - 1));

                    // Hiding the sprite lets the Win child stand in for it; stopSymbolAni and
                    // stopAllSymbolAni turn the sprite back on.
                    Reels[v].Symbols[z].GetComponent<SpriteRenderer>().enabled = false;

                    if (((GameObject)ObjectUtil.Find(Reels[v].Symbols[z], "Win", true)))
                    {
                        ((GameObject)ObjectUtil.Find(Reels[v].Symbols[z], "Win", true)).SetActive(true);
                    }
                }
            }
        }

		/// <summary>
		/// Same work as stopSymbolAni: re-enables each sprite hidden by playSymbolAni and
		/// deactivates the symbol's animators.
		/// </summary>
		public void stopAllSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
					stopAllAni(Reels[i].Symbols[j]);

                }
            }
		}

        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    stopAllAni(Reels[i].Symbols[j]);

                }
            }
        } 

        /// <summary>
        /// Same work as stopSymbolAllAni, used by the two restore methods above.
        /// </summary>
        void stopAllAni(GameObject go)
        {
            List<Animator> components = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, components);

            for (int i = 0; i < components.Count; i++)
            {
                Animator obj = components[i];
                obj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Maps a syms index to reel and row as playSymbolAni does, hides the sprite, and shows the
        /// Win child for value 2048 or the Waiting child for any other value. Reel and row counts
        /// come from the CSlot singleton while the symbols come from this instance's Reels.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int v = pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
            int z = Mathf.Abs((pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count) - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));
            
            if (value == 2048)
            {
                Reels[v].Symbols[z].GetComponent<SpriteRenderer>().enabled = false;
                ((GameObject)ObjectUtil.Find(Reels[v].Symbols[z], "Win", true)).SetActive(true);
            }
            else
            {
                Reels[v].Symbols[z].GetComponent<SpriteRenderer>().enabled = false;
                ((GameObject)ObjectUtil.Find(Reels[v].Symbols[z], "Waiting", true)).SetActive(true);
            }
        }

        /// <summary>
        /// Runs at spin start on the incoming result. After chanceCheck, it counts scatters reel by
        /// reel; because reel 4 is tested before its own rows are counted, two or more scatters on
        /// reels 0 to 3 give reel 4 the predicted longer spin and mark it to show the first
        /// indicator.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int nScatterCount = 0;
            bool bFirst = false;

            activeScatter = false;
            activeScatter1 = false;

            chanceCheck();

            for (int nReel = 0; nReel < Reels.Count; nReel++)
            {
                if (nScatterCount >= 2 && nReel == 4)
                {
                    // ReelSnap zeroes a reel's distance only when it equals the normal
                    // MinimumRotateDistance, so this longer value survives a snap.
                    Reels[nReel].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (!bFirst)
                    {
                        Reels[nReel].bSlotIndicateFirst = true;
                        bFirst = true;
                    }
                }

                for (int nRow = 0; nRow < RowCount; nRow++)
                {
                    // Row-major index: with 5 reels, row 2 of reel 3 is 5 * 2 + 3 = 13.
                    int Symbol = sd.syms[Reels.Count * nRow + nReel];

                    if (IsScatter(Symbol))
                    {
                        nScatterCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Decides at most one chance per spin, in priority order: a choice spin (a roll of 0 to 9
        /// where 0 to 5 gives type 0, six in ten), a re-initialized free spin (type 0), a winning
        /// stacked-wild reel (type 2), then an all-high-symbol big win (type 1). The branches are
        /// exclusive, so a choice spin that loses the roll gets no chance at all.
        /// </summary>
        void chanceCheck()
        {
            ChanceType = -1;
            SpinData sd = m_gm.CurrentSpinData;
            int random = 0;
            if(sd.isChoice){
                random = UnityEngine.Random.Range(0, 10);
                if (random <= 5)
                    ChanceType = 0;
                             }
                            else if (sd.isReinitFreeSpin)
                            {
				                ChanceType = 0;
                            }
			                else if (isStackedWild())
			                {
				                ChanceType = 2;
			                }
			                else if (isH1SymbolBigWin())
			                {
				                ChanceType = 1;
                }

                // A chance shows its popup, plays its sound after 1.5 s, closes after 4 s and
                // delays the first reel stop to 5 s, or 6.5 s for type 2 so the reel effect can
                // finish; with no chance the first reel stops after 0.8 s.
                if (ChanceType > -1)
                {
                    InChance = true;
                    ChancePopup[ChanceType].SetActive(true);
                    DOVirtual.DelayedCall(4f, closeChacePopup);
                    DOVirtual.DelayedCall(1.5f, playChanceSound);
                    if (ChanceType == 2)
                    {
                        FirstReelStopTime = 6.5f;
                    }
                    else
                    {
                        FirstReelStopTime = 5f;
                    }
		}
		else
		{
                    FirstReelStopTime = 0.8f;
                }
            }

            /// <summary>
            /// The sound name ends in the ChanceType digit, read when the delayed call fires.
            /// </summary>
            void playChanceSound()
            {
            SoundPlayer.Instance.SoundPlayByName("Chance" + ChanceType.ToString());
            }

            /// <summary>
            /// Shows the reel-change effect only on reels flagged in isStackedWildReel and hides it
            /// on the rest; ReelChangeEff must be no longer than isStackedWildReel.
            /// </summary>
            void showReelEffect()
            {
                for (int i = 0; i < ReelChangeEff.Length; i++)
                {
                    ReelChangeEff[i].SetActive(false);
                    if (isStackedWildReel[i])
                    {
                        ReelChangeEff[i].SetActive(true);
                    }
                }
            }
            void endReelEffect()
            {
                isReelChange = true;
                InChance = false;
            }
            /// <summary>
            /// Ends the chance popup. Type 2 plays the wild sound and reel effects and releases
            /// InChance one second later; other types release it at once. Either way isReelChange
            /// becomes true.
            /// </summary>
            void closeChacePopup()
		{
                for (int i = 0; i < ChancePopup.Length; i++)
                {
                    ChancePopup[i].SetActive(false);
                }
                if (ChanceType == 2)
		{
                    SoundPlayer.Instance.SoundPlayByName("WildInit");
                showReelEffect();
                    DOVirtual.DelayedCall(1f, endReelEffect);
		}
		else
		{
                    isReelChange = true;
                    InChance = false;

                }
            }

            /// <summary>
            /// Clears every flag in isStackedWildReel first, so only reels that qualify on this
            /// spin stay flagged after checkWinWildPay.
            /// </summary>
            bool isStackedWild()
            {
                for (int i = 0; i < isStackedWildReel.Length; i++)
                {
                    isStackedWildReel[i] = false;
                }
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                bool temp = false;
                for (int i = 0; i < Reels.Count; i++)
                {
                    // Symbols above 512 and below 32768 count as wild kinds. All three rows of
                    // reel i must hold one, at indices i, i+5 and i+10, which assumes 5 reels and
                    // 3 rows. temp is true if any such reel is on a winning line.
                    if(sd.syms[i] > 512 && sd.syms[i] < 32768
                            && sd.syms[i + 5] > 512 && sd.syms[i + 5] < 32768
                            && sd.syms[i + 10] > 512 && sd.syms[i + 10] < 32768)
                    {
                        temp |= checkWinWildPay(i);
                    }
                }
                return temp;
            }

            /// <summary>
            /// True when the given reel's three rows all hold values above 512 and below 32768;
            /// unlike isStackedWild it ignores pays. A reel outside 0 to Reels.Count - 1 gives
            /// false.
            /// </summary>
            public bool checkStackedWild(int reel)
            {
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                bool temp = false;
                for (int i = 0; i < Reels.Count; i++)
                {
                    if (reel == i && sd.syms[i] > 512 && sd.syms[i] < 32768
                            && sd.syms[i + 5] > 512 && sd.syms[i + 5] < 32768
                            && sd.syms[i + 10] > 512 && sd.syms[i + 10] < 32768)
                    {
                        temp = true;
                    }
                }
                return temp;
            }

            /// <summary>
            /// For each line pay, decodes pos as playSymbolAni does but keeps only the reel, x %
            /// Reels.Count; if any bit falls on the given reel, that reel is flagged in
            /// isStackedWildReel. Returns whether any line pay touched it.
            /// </summary>
            bool checkWinWildPay(int reel)
			        {
				        SpinData sd = CGameManager.Instance.CurrentSpinData;
				        int x = 0; int reelCol = -1; bool isReel=false;
				        for (int i = 0; i < sd.pays.Length; i++)
				        {
					        PayData pd = m_gm.CurrentSpinData.pays[i];

					        String sIndex = Convert.ToString(pd.pos, 2);
					        if (pd.line > -1)
					        {
						        for (int j = 0; j < sIndex.Length; j++)
						        {
							        if (sIndex.Substring(j, 1) == "1")
							        {
								        x = sIndex.Length - (j + 1);
								        reelCol = x % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
								        if(reelCol == reel)
								        {
									        isReel = true;
									        isStackedWildReel[reelCol] = true;
								        }
							        }
						        }
					        }
				        }
		        return isReel;
            }

            /// <summary>
            /// True when the spin is a big win and every position of every line pay holds a value
            /// of 512 or more; one lower symbol returns false at once. A big win whose pays have no
            /// line positions also returns true.
            /// </summary>
            bool isH1SymbolBigWin()
			        {
				        SpinData sd = CGameManager.Instance.CurrentSpinData;
				        if (sd.isBigwin > 0)
				        {
					        for (int i = 0; i < sd.pays.Length; i++)
					        {
						        PayData pd = m_gm.CurrentSpinData.pays[i];

						        String sIndex = Convert.ToString(pd.pos, 2);
						        int x = 0;
						        if (pd.line > -1)
						        {
							        for (int j = 0; j < sIndex.Length; j++)
							        {
								        if (sIndex.Substring(j, 1) == "1")
								        {
									        x = sIndex.Length - (j + 1);
									        if (sd.syms[x] < 512)
									        {
										        return false;
									        }
								        }
							        }
						        }
					        }
					        return true;
				        }
				        return false;
			        }

            /// <summary>
            /// Replaces each flagged reel except reel 0 with a stacked multiplier wild. The top-row
            /// value syms[j] picks the StackedMulWildSym group, 1024 through 16384 mapping to
            /// indices 0 to 4, and within it the child named after the reel. Any other value leaves
            /// the reel's symbols hidden with nothing in their place. endMulWild finishes two
            /// seconds later.
            /// </summary>
            void showMulWild()
			        {
				        SpinData sd = m_gm.CurrentSpinData;
                SoundPlayer.Instance.SoundPlayByName("WildMul");
				        for (int j = 0; j < isStackedWildReel.Length; j++)
				        {
					        if (isStackedWildReel[j] && j != 0)
					        {

                                    // Hides four symbol objects per reel, one more than the three
                                    // rows the stacked-wild checks read.
                                    Reels[j].Symbols[0].SetActive(false);
                                    Reels[j].Symbols[1].SetActive(false);
                                    Reels[j].Symbols[2].SetActive(false);
                                    Reels[j].Symbols[3].SetActive(false);

                            int WildType = sd.syms[j];
                            if (WildType == 1024)
                            {
                                        ((GameObject)ObjectUtil.Find(StackedMulWildSym[0], "Reel" + j.ToString(), true)).SetActive(true);
                            }
                            else if (WildType == 2048)
                            {
                                        ((GameObject)ObjectUtil.Find(StackedMulWildSym[1], "Reel" + j.ToString(), true)).SetActive(true);
                            }
                            else if (WildType == 4096)
                            {
                                        ((GameObject)ObjectUtil.Find(StackedMulWildSym[2], "Reel" + j.ToString(), true)).SetActive(true);
                            }
                            else if (WildType == 8192)
                            {
                                        ((GameObject)ObjectUtil.Find(StackedMulWildSym[3], "Reel" + j.ToString(), true)).SetActive(true);
                            }
                            else if (WildType == 16384)
                            {
                                        ((GameObject)ObjectUtil.Find(StackedMulWildSym[4], "Reel" + j.ToString(), true)).SetActive(true);
					        }
                                }
				        }

				        StartCoroutine(endMulWild(2f));
			        }


		        /// <summary>
		        /// Waits the given delay, then keeps waiting while a popup or scene change is
		        /// active, then clears InMulWild and fires the SpinEndCallback that Update
		        /// deferred.
		        /// </summary>
		        IEnumerator endMulWild(float fDelay)
		        {
			        if (fDelay > 0.01f)
				        yield return new WaitForSeconds(fDelay);
            while ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) 
				        || CSceneManager.Instance.ReplaceScene)
			        {
				        yield return null;
			        }
                InMulWild = false;

                if (SpinEndCallback != null)
                    SpinEndCallback.Invoke();
            }

            /// <summary>
            /// Hides the per-reel child of every multiplier group for reels 1 onward, matching the
            /// reels showMulWild can use.
            /// </summary>
            public void reMoveMulWild()
            {
                    for (int j = 0; j < this.StackedMulWildSym.Length; j++)
                    {
                        for (int i = 1; i < Reels.Count; i++)
                        {
                            ((GameObject)ObjectUtil.Find(StackedMulWildSym[j], "Reel" + i.ToString(), true)).SetActive(false);
				        }
                }
            }
            /// <summary>
            /// Type 5 reports FreeSpinTotalWins; every other type reports GameWin.
            /// </summary>
            public override UInt64 getBigWinPay(int Type)
			        {
				        UInt64 pay = 0;
				        if (Type == 3)
				        {
					        pay = GameWin;
				        }
				        else if (Type == 5)
				        {
					        pay = FreeSpinTotalWins;
				        }
				        else
				        {
					        pay = GameWin;
				        }
				        return pay;
			        }

            /// <summary>
            /// Type 3 always maps to 4. Otherwise the tier follows the pay as a multiple of
            /// TotalBet: 50x or more gives 3, 30x gives 2, 10x gives 1, anything less gives 0. With
            /// TotalBet 100 and pay 3500 the result is 2.
            /// </summary>
            public override int BigwinType(int Type)
			        {
				        UInt64 pay = 0;
				        pay = getBigWinPay(Type);
				        SpinData sd = m_gm.CurrentSpinData;
					        if (Type == 3)
					        {
						        return 4;
					        }
					        else if (pay >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50))
					        {
						        return 3;
					        }
					        else if (pay >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30))
					        {
						        return 2;
					        }
					        else if (pay >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
					        {
						        return 1;
					        }
					        return 0;
			        }
            /// <summary>
            /// Reads the progs array from the bet reply and shows it in the jackpot labels after
            /// the base handling.
            /// </summary>
            public override void okBetCallback(JsonData obj)
            {
                base.okBetCallback(obj);

                JsonData prog = obj["progs"];
                long[] progs = new long[prog.Count];
                progs = JsonMapper.ToObject<long[]>(prog.ToJson());

                setProgressive(progs);
            }

            /// <summary>
            /// Fills the labels in reverse: with four labels, JackpotUI[0] shows progs[3] and
            /// JackpotUI[3] shows progs[0]. progs needs at least JackpotUI.Count entries. Values
            /// get thousands separators, so 1234567 shows as 1,234,567.
            /// </summary>
            public void setProgressive(long[] progs)
            {
                for (int i = 0; i < JackpotUI.Count; i++)
                {
                    JackpotUI[i].text = progs[JackpotUI.Count - (i + 1)].ToString("#,##0");
                }
            }

            /// <summary>
            /// Switches from line display to the non-line pays: clearing the Line count stops
            /// Update's line cycle, and each pay with a negative line hides the lines and animates
            /// its positions. Each such pay clears the previous animation first, so only the last
            /// one stays shown.
            /// </summary>
            public override void ShowScatterPayLine()
            {
                EffectCount[(int)EffectType.Line] = 0;
                for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
                {
                    PayData pd = m_gm.CurrentSpinData.pays[i];
                    String sIndex = Convert.ToString(pd.pos, 2);
                    if (pd.line < 0)
                    {
                        stopSymbolAni();
                        MatchLineHide();
                        playSymbolAni(sIndex);
                    }
                }
            }

            /// <summary>
            /// Advances the effect walk past Line only when Line is active, and clearing its count
            /// also ends the line cycle in Update.
            /// </summary>
            public override void LineEffectEnd()
            {
            if (EffectActive == (int)EffectType.Line)
            {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                EffectActive++;
            }
            }

            public override void StartFreeSpin()
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);               
            }

            /// <summary>
            /// Resumes an unfinished free game. A pending free spin takes its kind into ChoiceNum,
            /// reloads strips through setReelStrip and starts the free-spin presentation. A pending
            /// choice opens the choice screen, and setting InEffectShow and InResult holds Update's
            /// effect walk until that screen moves it on.
            /// </summary>
            public override void StartMissFreeSpin(SpinData sd)
            {

                if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
                {
                    ChoiceNum = sd.freekind;
                    setReelStrip();
                    StartFreeSpin();
                }
                else if (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                    FWFreespin.Show(FreeSpinReInit);

                    InEffectShow = true;
                    InResult = true;
                }
            }

            public override void setChoicefromInfo()
            {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
        }

        /// <summary>
        /// Called by Update before each effect step; it has no body.
        /// </summary>
        public void effecetStart()
        {
        }

        /// <summary>
        /// Stops all remaining reels at once when the player snaps. It does nothing before the
        /// result is known or during a chance or level-up effect. Setting SpinAge to 0.51 and
        /// ActiveReel to 0 starts the stop sequence if no reel had been stopped yet.
        /// </summary>
        public override void ReelSnap()
        {
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InChance || InLevelUpEffect)
                return;

            if (InResult)
            {
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

			for (int i = ActiveReel; i < Reels.Count; i++)
			{
				if (!Reels[i].Completed())
				{
					if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
					{
						Reels[i].MinimumRotateDistance = 0f;
					}
					Reels[i].Stop();
				}
			}
		}
		/// <summary>
		/// A new spin needs no multiplier wilds, spin, pending result, win count or auto sleep, and
		/// the slot must already be initialized.
		/// </summary>
		public override bool Spinable()
		{
			return (!InMulWild) && (!InSpin) && (!InResult) && (InInit) && (!InWinCount) && (!InAutoSleep) ? true : false;
		}
    }
}
