/*
 * Builds five base and five free reel strips, turns a server spin result into per-reel stop
 * values, stops the reels one after another each frame, then cycles win-line highlights and steps
 * through a queue of effect stages. ApplyResult parses the JSON result, gives each reel its column
 * and runs ScatterCheck, which picks reels that spin longer. Once the last reel stops, Update
 * calls CheckWin, which credits the win and flags stages in EffectCount. Update then walks
 * EffectActive from Line up to Max, calling EffectShowCallback for each flagged stage and
 * EffectEndCallback at the end. Progressive jackpot totals are shown through BEImgNumber counters
 * bound to the JackpotUI labels.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace SytaTo.Slot
{
    /// <summary>
    /// Shares its spin, effect and win-display state (InSpin, InResult, EffectActive, EffectCount,
    /// WinOffset and others) with the CSlot base class, so the overrides here must keep those
    /// fields consistent for Update's state machine.
    /// </summary>
    public class GSSlot : CSlot
    {
        /// <summary>
        /// Value placed in the base strips wherever a stop shows no symbol; 1 &lt;&lt; 15 is 32768,
        /// a single bit like every other strip value.
        /// </summary>
        public const int AS_BLANK = 1 << 15;
        /// <summary>
        /// Indexes into EffectCount; Update presents flagged stages in this numeric order, from
        /// Line (0) up to MoreFree (9), and Max (10) is both the array length and the marker that
        /// all stages are done.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line,
            BigWin,
            ReSpin,
            JackpotPopup,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            Max
        };

        public int FirstReelStopCnt = 0;
        /// <summary>
        /// Each label here gets a matching BEImgNumber at the same index in JackPotTextAnimation
        /// when InitSlot runs.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        /// <summary>
        /// Set by calcPay to the pay of a jackpot entry (line -2) and cleared to 0 at the start of
        /// CheckWin.
        /// </summary>
        public UInt64 jackpotPay = 0;
        /// <summary>
        /// Five free-spin strips built in setReelStrip; unlike ConstReel they are kept in written
        /// order, not reversed.
        /// </summary>
        public List<int[]> FreeReel;
        public GameObject[] jackpotAni;
        /// <summary>
        /// Per-reel flag sized to Reels.Count in InitSlot and rewritten by ScatterCheck on each
        /// result: true when the reel matches the same scatter pattern as the reel to its left.
        /// </summary>
        public bool[] isReelAccel;
        /// <summary>
        /// Set by ScatterCheck for reels from index 1 on that are not accelerated; index 0 stays
        /// false.
        /// </summary>
        public bool[] isWaitAniStopIndex;
        /// <summary>
        /// Cleared per reel by ScatterCheck and by stopWaitingSymbolPos2.
        /// </summary>
        public bool[] isAccelBG;
        /// <summary>
        /// Set by ApplyResult for a free spin that continues a run, not for the spin that starts
        /// it; cleared when setReelStrip runs.
        /// </summary>
        public bool isFreeSpin = false;
        public bool isJackpot = false;
        /// <summary>
        /// Starts as true in CheckWin and turns false only when the jackpot pay's bucks value is
        /// even, so it is only meaningful together with isJackpot.
        /// </summary>
        public bool isGoldJackpot = false;
        public bool skipAddSymbolSound = false;
        /// <summary>
        /// One-shot guard for setReelAlpha, reset by InitSlot.
        /// </summary>
        private bool isReelAlpha = false;
        public float ReelAlpha = 0;
        public bool skipAdd = false;
        /// <summary>
        /// Per-reel pattern matches filled by accelCheck in ScatterCheck; one reel can't match gold
        /// and silver at once because the two patterns need different values in the same rows.
        /// </summary>
        public bool[] activeGoldScatter;
        public bool[] activeSilverScatter;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;

        /// <summary>
        /// Must run before ScatterCheck and the waiting-symbol helpers, because it allocates the
        /// per-reel arrays they index by reel number.
        /// </summary>
        public override void InitSlot()
        {
            //잭팟 연출 준비
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                // Appends rather than replaces, so JackPotTextAnimation[i] lines up with
                // JackpotUI[i] only when the list starts empty; okBetCallback, setProgressive and
                // initJackpotCount all rely on that index match.
                JackPotTextAnimation.Add(
                    new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            // Arrays are sized from Reels.Count, so the reel list must already be filled when this
            // runs.
            isReelAccel = new bool[Reels.Count];
            activeGoldScatter = new bool[Reels.Count];
            activeSilverScatter = new bool[Reels.Count];
            isWaitAniStopIndex = new bool[Reels.Count];
            isAccelBG = new bool[Reels.Count];

            for (int i = 0; i < Reels.Count; i++)
            {
                isReelAccel[i] = false;
                activeGoldScatter[i] = false;
                activeSilverScatter[i] = false;
                isWaitAniStopIndex[i] = false;
                isAccelBG[i] = false;
            }

            // Lets the next setReelAlpha call apply the alpha change again.
            isReelAlpha = false;
        }

        /// <summary>
        /// Resets the effect flags and rebuilds all strips; EffectCount gets Max entries, one per
        /// EffectType from Line to MoreFree, all zero.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            isFreeSpin = false;

            // The five base strips below hold the same sequence; every entry is a single-bit
            // value, with AS_BLANK filling the gaps between symbols.
            ConstReel.Add(new[]
            {
                1 << 17, AS_BLANK /*no symbol*/, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 2, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 0, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 1, AS_BLANK,
                1 << 17, AS_BLANK
            });
            ConstReel.Add(new[]
            {
                1 << 17, AS_BLANK /*no symbol*/, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 2, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 0, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 1, AS_BLANK,
                1 << 17, AS_BLANK
            });
            ConstReel.Add(new[]
            {
                1 << 17, AS_BLANK /*no symbol*/, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 2, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 0, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 1, AS_BLANK,
                1 << 17, AS_BLANK
            });
            ConstReel.Add(new[]
            {
                1 << 17, AS_BLANK /*no symbol*/, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 2, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 0, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 1, AS_BLANK,
                1 << 17, AS_BLANK
            });
            ConstReel.Add(new[]
            {
                1 << 17, AS_BLANK /*no symbol*/, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 2, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 0, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3,
                AS_BLANK, 1 << 17, AS_BLANK, 1 << 7, 1 << 8, 1 << 9, AS_BLANK, 1 << 17, AS_BLANK, 1 << 3, AS_BLANK,
                1 << 17, AS_BLANK, 1 << 4, 1 << 5, 1 << 6, AS_BLANK, 1 << 17, AS_BLANK, 1 << 1, AS_BLANK,
                1 << 17, AS_BLANK
            });

            // Each base strip is reversed in place after being built; ApplyResult likewise
            // reverses each result column before handing it to a reel.
            Array.Reverse(ConstReel[0]);
            Array.Reverse(ConstReel[1]);
            Array.Reverse(ConstReel[2]);
            Array.Reverse(ConstReel[3]);
            Array.Reverse(ConstReel[4]);

            // Free strips use values from 1 << 6 to 1 << 12 only and contain no AS_BLANK entries.
            FreeReel.Add(new[]
            {
                1 << 9, 1 << 10, 1 << 10, 1 << 10, 1 << 6, 1 << 8, 1 << 7, 1 << 12, 1 << 6, 1 << 6, 1 << 6, 1 << 9,
                1 << 8, 1 << 6, 1 << 7, 1 << 7, 1 << 7, 1 << 12, 1 << 8, 1 << 7, 1 << 7, 1 << 10, 1 << 7, 1 << 6,
                1 << 6, 1 << 6, 1 << 7, 1 << 8, 1 << 6, 1 << 7, 1 << 8, 1 << 6, 1 << 9, 1 << 9, 1 << 9, 1 << 7, 1 << 8,
                1 << 10, 1 << 7, 1 << 6, 1 << 6, 1 << 8, 1 << 8, 1 << 8, 1 << 7, 1 << 6, 1 << 9, 1 << 6
            });
            FreeReel.Add(new[]
            {
                1 << 9, 1 << 7, 1 << 8, 1 << 7, 1 << 6, 1 << 7, 1 << 12, 1 << 6, 1 << 6, 1 << 6, 1 << 7, 1 << 11, 1 << 7,
                1 << 7, 1 << 9, 1 << 9, 1 << 9, 1 << 10, 1 << 8, 1 << 11, 1 << 6, 1 << 10, 1 << 6, 1 << 8, 1 << 6,
                1 << 6, 1 << 6, 1 << 9, 1 << 6, 1 << 11, 1 << 6, 1 << 7, 1 << 7, 1 << 10, 1 << 10, 1 << 10, 1 << 9,
                1 << 8, 1 << 8, 1 << 7, 1 << 6, 1 << 8, 1 << 8, 1 << 8, 1 << 6, 1 << 8, 1 << 6, 1 << 7, 1 << 7, 1 << 7
            });
            FreeReel.Add(new[]
            {
                1 << 8, 1 << 11, 1 << 7, 1 << 8, 1 << 10, 1 << 6, 1 << 6, 1 << 8, 1 << 12, 1 << 7, 1 << 7, 1 << 7, 1 << 6,
                1 << 8, 1 << 10, 1 << 10, 1 << 10, 1 << 6, 1 << 7, 1 << 11, 1 << 6, 1 << 8, 1 << 9, 1 << 6, 1 << 8,
                1 << 8, 1 << 6, 1 << 12, 1 << 6, 1 << 10, 1 << 11, 1 << 9, 1 << 9, 1 << 9, 1 << 6, 1 << 7, 1 << 6,
                1 << 6, 1 << 7, 1 << 8, 1 << 7, 1 << 7, 1 << 6, 1 << 9, 1 << 6, 1 << 8, 1 << 7, 1 << 7, 1 << 9, 1 << 6,
                1 << 7
            });
            FreeReel.Add(new[]
            {
                1 << 9, 1 << 7, 1 << 8, 1 << 11, 1 << 7, 1 << 6, 1 << 7, 1 << 12, 1 << 6, 1 << 6, 1 << 6, 1 << 9,
                1 << 7, 1 << 7, 1 << 9, 1 << 9, 1 << 9, 1 << 10, 1 << 11, 1 << 8, 1 << 6, 1 << 10, 1 << 8, 1 << 6,
                1 << 6, 1 << 6, 1 << 7, 1 << 6, 1 << 6, 1 << 7, 1 << 7, 1 << 10, 1 << 10, 1 << 10, 1 << 12, 1 << 9,
                1 << 8, 1 << 6, 1 << 8, 1 << 7, 1 << 6, 1 << 8, 1 << 8, 1 << 8, 1 << 7, 1 << 6, 1 << 8, 1 << 6, 1 << 7,
                1 << 7, 1 << 7, 1 << 11
            });
            FreeReel.Add(new[]
            {
                1 << 8, 1 << 9, 1 << 12, 1 << 6, 1 << 7, 1 << 9, 1 << 7, 1 << 7, 1 << 6, 1 << 6, 1 << 6, 1 << 7, 1 << 6,
                1 << 8, 1 << 10, 1 << 6, 1 << 8, 1 << 8, 1 << 8, 1 << 7, 1 << 6, 1 << 6, 1 << 6, 1 << 7, 1 << 9,
                1 << 7, 1 << 7, 1 << 7, 1 << 8, 1 << 9, 1 << 9, 1 << 9, 1 << 8, 1 << 6, 1 << 7, 1 << 10, 1 << 10,
                1 << 10, 1 << 6, 1 << 7, 1 << 8, 1 << 6, 1 << 10, 1 << 7, 1 << 8, 1 << 6, 1 << 7, 1 << 6, 1 << 6
            });
        }

        /// <summary>
        /// Runs each frame in phases: a pause check, the repeating win-line display, then either
        /// the effect stage machine once a result is in, or the reel stopping sequence while
        /// spinning.
        /// </summary>
        public override void Update()
        {
            //팝업 오픈 상태에서는 동작하지 않음.
            if (((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) ||
                 CSceneManager.Instance.ReplaceScene))
                return;
            //승리 스테이지 진행중인 경우 시간에 따라 라인 승리 출력
            if (InSpin == false && EffectCount[0] == 1 /*win*/)
            {
                // With no current pay list the whole frame is skipped, including the effect and
                // spin phases below.
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                {
                    return;
                }


                // Display work happens only on the frame WinShowAge has just been reset to 0:
                // WinOffset 0 shows every paying line at once, and each later offset shows one
                // line.
                if (WinShowAge == 0)
                {
                    //약간의 지연후 라인 승리 처리
                    if (WinOffset == 0)
                    {
                        // EffectActive 0 is the Line stage; entering it starts win counting and
                        // records whether a big-win popup should hold the effect machine back.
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

                        // When the result has exactly one pay entry and also starts free spins,
                        // the Line stage ends at once instead of highlighting lines.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int) EffectType.FreeSpinInit] == 1)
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

                // Cycle example with 3 pays: offset 0 shows all lines, offsets 1, 2 and 3 show
                // pays[0], pays[1] and pays[2], then 4 exceeds 3 and wraps to 0; each step lasts
                // WinShowPeriod seconds.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0;
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                    {
                        //처음으로 돌아가기
                        WinOffset = 0;
                    }
                }
            }

            // The effect machine advances only while no effect is showing, no win count is running
            // and no popup is up, so whatever clears InEffectShow, InWinCount and InEffectPopup
            // decides when it moves on.
            if (InSpin == false && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                //1. 승리 효과 출력
                if (EffectActive >= (int) EffectType.Max)
                {
                    // With no end callback the machine stays at Max, and InResult stays true,
                    // until something else changes them.
                    if (EffectEndCallback != null)
                    {
                        // The gap check passes on the first frame with a positive deltaTime, so
                        // the end callback fires right after the last stage.
                        FspinGap = FspinGap + Time.deltaTime;
                        if (FspinGap > 0f)
                        {
                            InResult = false;
                            FspinGap = 0.0f;
                            OnEffectEnd();
                            (CGame.Instance as GSGame).spinDelay = null;
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    effecetStart();
                    //해당 항목이 없는 경우 건너 뛰기
                    if (EffectCount[EffectActive] == 0 /*none*/)
                    {
                        // Unflagged stages are skipped one per frame.
                        EffectActive++;
                    }
                    else
                    {
                        //효과 출력 요청
                        if (EffectShowCallback != null)
                        {
                            // For the Line stage no callback is made; ShowEachPayLine,
                            // LineEffectEnd or SkipResult clear InEffectShow and move past Line.
                            InEffectShow = true;
                            if (EffectActive != (int) EffectType.Line)
                            {
                                EffectShowCallback.Invoke(EffectActive);
                            }
                        }
                        else
                        {
                            // Without a show callback each flagged stage is cleared and passed
                            // over.
                            EffectCount[EffectActive] = 0;
                            EffectActive++;
                        }
                    }
                }
            }
            else if (InSpin)
            {
                // ActiveReel -1 means no reel has been told to stop yet; the first stop waits both
                // for FirstReelStopTime and for the server result (InResult).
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
                    // Reels stop strictly left to right: the next reel's Stop is issued only after
                    // the previous one reports Completed.
                    if (Reels[ActiveReel].Completed())
                    {
                        if (ReelStopCallback != null)
                        {
                            ReelStopCallback.Invoke(ActiveReel);
                        }

                        ActiveReel++;
                        // After the last reel, CheckWin fills EffectCount and sets InResult, which
                        // hands control to the effect phase on later frames.
                        if (ActiveReel >= Reels.Count)
                        {
                            InSpin = false;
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
            }
        }

        /// <summary>
        /// Removes every jackpot entry (line -2) from totalPay and keeps the pay of the last one in
        /// jackpotPay; example: totalPay 5000 with a jackpot pay of 3000 leaves 2000 and jackpotPay
        /// 3000. Does nothing when pays is null.
        /// </summary>
        private void calcPay(SpinData sd)
        {
            if (sd.pays == null)
                return;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay = sd.pays[i].pay;
                }
            }
        }

        /// <summary>
        /// Called by Update once every reel has stopped; credits the spin's totalPay to Balance and
        /// GameWin, detects a jackpot pay, flags the stages to show in EffectCount and restarts the
        /// effect machine at Line.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;
            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            // 승리금 증가
            Balance += sd.totalPay;
            // 스핀 승리금 증가
            GameWin += sd.totalPay;

            isJackpot = false;
            isGoldJackpot = true;

            //임시 처리
            float tatalBet = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            //잭팟 처리에 대한 부분 처리
            for (int i = 0; i < sd.pays.Length; i++)
            {
                // Only the first jackpot entry (line -2) is checked; its bucks parity decides
                // isGoldJackpot, odd keeping it true and even clearing it.
                if (sd.pays[i].line == -2)
                {
                    if (sd.pays[i].bucks % 2 == 0)
                    {
                        isGoldJackpot = false;
                    }

                    isJackpot = true;
                    break;
                }
            }

            // Free-spin wins also accumulate in FreeSpinTotalWins, which getBigWinPay reads for
            // type 6; the counter text reads for example 3/10 from freeindx and freespin, and is
            // left unchanged when the spin adds more free spins.
            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                if (!sd.isReinitFreeSpin)
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text =
                        sd.freeindx + "/" + sd.freespin;
            }

            // Any positive total flags the Line stage, which starts the win-line cycle in Update.
            if (sd.totalPay > 0)
            {
                EffectCount[(int) EffectType.Line] = 1;
            }

            if (sd.isBigwin > 0)
            {
            }

            if (sd.initFreeSpin)
            {
                EffectCount[(int) EffectType.FreeSpinInit] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[(int) EffectType.FreeSpinEnd] = 1;
            }

            if (isJackpotAni())
            {
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int) EffectType.MoreFree] = 1;
            }
            if (sd.Levelup)
            {
            }

            if (sd.UnLockKind > 0)
            {
            }

            // With InResult true and EffectActive at Line, Update's effect phase takes over once
            // InWinCount, InEffectShow and InEffectPopup are all false.
            InResult = true;
            isLevelUpPopup = false;
            EffectActive = (int) EffectType.Line;
        }

        /// <summary>
        /// Reports whether any value in the result grid equals 0x800; the local named Reels is the
        /// result grid, not the reel list field.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] Reels = sd.syms;
            bool jp = false;
            for (int i = 0; i < Reels.Length; i++)
            {
                if (Reels[i] == 0x800)
                {
                    jp = true;
                    break;
                }
            }

            return jp;
        }

        /// <summary>
        /// Copies each reel's FinalValues into RealtimeValues after stopping the spin sounds, so
        /// later reads see the landed values; RealtimeValues must be at least as long as
        /// FinalValues.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");

            for (int reel = 0; reel < Reels.Count; reel++)
            {
                for (int i = 0; i < Reels[reel].FinalValues.Length; i++)
                {
                    Reels[reel].RealtimeValues[i] = Reels[reel].FinalValues[i];
                }
            }
        }

        // 스캐터 in reel
        private bool IsScatter(int sym)
        {
            // Matches exactly one value, 1 << 5 (32); getWildIndex uses it to find a row.
            return (sym == 1 << 5);
        }

        /// <summary>
        /// Runs stopSymbolAllAni on rows 0 to RowCount-1 of every reel.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (int reel = 0; reel < Reels.Count; reel++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    stopSymbolAllAni(Reels[reel].Symbols[row]);
                }
            }
        }

        /// <summary>
        /// Collects Animators including those on inactive children (the true argument) and
        /// deactivates each Animator's GameObject, which hides it rather than pausing it; showing
        /// it again takes SetActive(true).
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> animators = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, animators);

            for (int index = 0; index < animators.Count; index++)
            {
                Animator a = animators[index];

                a.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns a server spin result into reel stops: parses the JSON into SpinData, queues it on
        /// the game manager, takes the next queued result, sorts its pays, gives each reel its
        /// column, then runs levelCheck and ScatterCheck before marking the result as arrived.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            // Results are dropped during a scene change or when GameKind is below 1.
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
            {
                return;
            }

            // The first SpinData is replaced by the JsonMapper copy; level, mystery and event
            // details are then read from the raw JSON onto that copy.
            SpinData spinData = new SpinData(data);
            spinData = JsonMapper.ToObject<SpinData>(data.ToJson());
            spinData.GetLevelInfo(data);
            spinData.GetMysteryInfo(data);
            spinData.GetEventStatusInfo(data);
            CGameManager.Instance.addSpinData(spinData);
            // Everything below uses the entry nextSpinData returns, which is not necessarily the
            // one just added.
            SpinData nData = CGameManager.Instance.nextSpinData();
            // Sorting by pay, largest first, sets the order ShowEachPayLine steps through; pays
            // 100, 500, 200 become 500, 200, 100.
            System.Array.Sort(nData.pays, (x, y) => y.pay.CompareTo(x.pay));

            for (int reel = 0; reel < Reels.Count; reel++)
            {
                int[] tmpdata = new int[RowCount];
                for (int row = 0; row < RowCount; row++)
                {
                    // syms is row-major with Reels.Count entries per row; with 5 reels, reel 2
                    // takes syms[2], syms[7], syms[12] and so on for RowCount rows.
                    tmpdata[row] = nData.syms[(Reels.Count * row) + reel];
                }

                // The column is reversed before the reel gets it, so the last row of syms comes
                // first.
                Array.Reverse(tmpdata);
                Reels[reel].ApplyResult(tmpdata);
            }

            levelCheck();
            ScatterCheck();
            InResult = true;

            // Elapsed seconds since spinStratTime, passed to the analytics event below.
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind,
                CGameManager.Instance.BetchansIndex, Bet + 1, (long) RealBet, Line,
                CGame.Instance.IsAutoSpin(), nData.totalPay, spinEndTime,
                nData.freegame, nData.freespin, nData.freeindx);

            // Marks a free spin that continues a run; the spin that starts free spins
            // (initFreeSpin) leaves isFreeSpin unchanged.
            if (!nData.initFreeSpin && nData.isFreeSpin)
            {
                isFreeSpin = true;
            }

            // Jackpot counters animate from their shown values to the progressive totals in this
            // result.
            setProgressive(nData.progs);
        }

        public override void ShowAllPayLine()
        {
            stopSymbolAni();
            if (isJackpot)
            {
                for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
                {
                    PayData pd = m_gm.CurrentSpinData.pays[i];
                    // pos is a bit mask of grid cells; Convert.ToString with base 2 writes it in
                    // binary, most significant bit first.
                    string index = Convert.ToString(pd.pos, 2);

                    //잭팟 라인
                    if (pd.line == -2)
                    {
                        playJackpotSymbolAni(index);
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
                {
                    PayData pd = m_gm.CurrentSpinData.pays[i];
                    string index = Convert.ToString(pd.pos, 2);

                    if (pd.line > -1)
                    {
                        playSymbolAni(index);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the single pay at WinOffset - 1 (WinOffset runs from 1 to pays.Length here) and,
        /// on its first call in the Line stage, moves the effect machine past Line so later stages
        /// can start while lines keep cycling.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == (int) EffectType.Line)
            {
                InEffectShow = false;
                EffectActive++;
            }

            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
            {
                return;
            }

            // Example: WinOffset 1 shows pays[0], the largest pay after ApplyResult's sort.
            PayData pd = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string index = Convert.ToString(pd.pos, 2);

            if (pd.line > -1)
            {
                stopSymbolAni();
                playSymbolAni(index);
            }
        }

        /// <summary>
        /// Loads the paylines table, flattens every betchans row into BetTable in order, picks the
        /// starting bet and requests bet data, whose reply arrives in okBetCallback.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;
            //라인
            for (int betOffset = 0; m_paylines.betchans.Length > betOffset; betOffset++)
            {
                // Appends to BetTable without clearing it, so an entry's index is its position
                // across all rows; rows of 3 and 4 entries give indices 0 to 6.
                for (int totalbetOffset = 0;
                    m_paylines.betchans[betOffset].Length > totalbetOffset;
                    totalbetOffset++)
                {
                    BetTable.Add(m_paylines.betchans[betOffset][totalbetOffset]);
                }
            }

            // An unlock index of 0 or more takes priority; otherwise the index comes from
            // setBetchansIndex for the configured initial total bet.
            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CSlotProtocol.SlotBet().Call(okBetCallback);
        }

        /// <summary>
        /// Clears every highlight layer, including lineEff and Jackpot, through stopAllSymbolAni.
        /// </summary>
        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Each set bit in the binary pos string names a reel directly (bit k from the right is
        /// reel k), and the jackpot highlight covers rows 1 to RowCount-2 of that reel; 101 marks
        /// reels 2 and 0.
        /// </summary>
        public void playJackpotSymbolAni(string index)
        {
            int row = 0;
            int reel = 0;
            int count = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    reel = index.Length - (i + 1);
                    for (int rowIndex = 1; rowIndex < RowCount - 1; rowIndex++)
                    {
                        Reels[reel].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[reel].Symbols[rowIndex], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each set bit of the pos mask to one grid cell: bit k from the right gives reel k %
        /// Reels.Count and row |k / Reels.Count - (RowCount - 1)|, so bits count from the last row
        /// upward. With 5 reels and RowCount 5, bit 7 lands on reel 2, row |1 - 4| = 3. The local
        /// named row holds the reel and count holds the row.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int row = 0;
            int reel = 0;
            int count = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    // Bit position from the right: in 1000, the 1 at i = 0 gives 4 - 1 = 3.
                    reel = index.Length - (i + 1);
                    row = reel % Reels.Count;
                    count = Mathf.Abs((reel / Reels.Count) - (RowCount - 1));
                    Reels[row].Symbols[count].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[row].Symbols[count], "Win", true))
                    {
                        ObjectUtil.Find(Reels[row].Symbols[count], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Restores every cell's sprite and hides the Win, Waiting, lineEff, Jackpot and JackpotWin
        /// layers; unlike stopSymbolAni it also hides lineEff and does not bring Jackpot back.
        /// </summary>
        public void stopAllSymbolAni()
        {
            for (int reel = 0; reel < Reels.Count; reel++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "lineEff", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "lineEff", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Jackpot", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Jackpot", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "JackpotWin", true).SetActive(false);
                    }
                }
            }
        }

        //승리 심볼 연출 종료
        public override void stopSymbolAni()
        {
            // Resets highlights like stopAllSymbolAni but leaves lineEff alone, and re-shows the
            // Jackpot layer on cells whose landed value passes the test below.
            for (int reel = 0; reel < Reels.Count; reel++)
            {
                for (int row = 0; row < RowCount; row++)
                {
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "JackpotWin", true).SetActive(false);
                    }

                    // Integer division selects landed values from 2000 to 3999, and the modulo
                    // then excludes 2048; 2000 passes, 2048 fails.
                    if ((Reels[reel].FinalValues[row] / 2000 == 1 && Reels[reel].FinalValues[row] % 2048 != 0))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Jackpot", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the Waiting layer on rows 1 to 3 of one reel, hiding the sprite underneath;
        /// stopWaitingSymbolPos2 undoes it.
        /// </summary>
        public void playWaitingSymbolPos2(int reel)
        {
            for (int row = 1; row < 4; row++)
            {
                Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true).SetActive(true);
            }
        }

        /// <summary>
        /// Undoes playWaitingSymbolPos2 for every reel whose index is below the argument, not the
        /// argument reel itself, and clears their isAccelBG flags; passing 3 resets reels 0, 1 and
        /// 2.
        /// </summary>
        public void stopWaitingSymbolPos2(int reel)
        {
            for (int i = 0; i < reel; i++)
            {
                for (int row = 1; row < 4; row++)
                {
                    if (ObjectUtil.Find(Reels[i].Symbols[row], "Waiting", true))
                    {
                        Reels[i].Symbols[row].GetComponent<SpriteRenderer>().enabled = true;
                        ObjectUtil.Find(Reels[i].Symbols[row], "Waiting", true).SetActive(false);
                    }
                }

                isAccelBG[i] = false;
            }
        }

        /// <summary>
        /// Decides from the result grid which reels spin longer: a reel is accelerated when it and
        /// the reel to its left both match the gold pattern or both match the silver one. Runs in
        /// ApplyResult after the reels receive their stops and needs the arrays InitSlot allocates.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            bool effSnd = false;
            //1. 왼쪽부터 스캐터 체크 스캐터 개수에 따라 가속
            for (int i = 0; i < Reels.Count; i++)
            {
                // All per-reel flags are cleared before the new checks, so no match carries over
                // from the previous spin.
                isReelAccel[i] = false;
                activeGoldScatter[i] = false;
                activeSilverScatter[i] = false;
                isWaitAniStopIndex[i] = false;

                activeGoldScatter[i] = accelCheck(i, gold: true);
                activeSilverScatter[i] = accelCheck(i, gold: false);

                isAccelBG[i] = false;
            }

            //1-1. 연속된 릴 찾아서 가속처리
            for (int i = 1; i < Reels.Count; i++)
            {
                // 가속 가능성 : 현재 인덱스가 gold or silver Scatter , 현재 인덱스와 이전 인덱스의 스캐터 종류가 같다.
                if (activeSilverScatter[i] || activeGoldScatter[i])
                {
                    // Example with 5 reels: gold on reels 1 and 2 accelerates reel 2 and gives
                    // reel 3 the predicted minimum distance; silver on reels 0 and 1 then gold on
                    // reel 2 accelerates only reel 1, since gold on reel 2 would need gold on reel
                    // 1.
                    if (
                        (activeGoldScatter[i - 1] && activeGoldScatter[i]) ||
                        (activeSilverScatter[i - 1] && activeSilverScatter[i])
                    )
                    {
                        //마지막 2개 릴 가속 방지 처리
                        if (i < Reels.Count - 1)
                        {
                            //가속되는 나의 다음 릴 인덱스를 찾아 보여줘
                            if (!effSnd)
                            {
                                // Only the first accelerated pair marks its following reel with
                                // bSlotIndicateFirst; ReelSnap stops manual snapping at that reel.
                                Reels[i + 1].bSlotIndicateFirst = true;
                                effSnd = true;
                            }

                            // The following reel, not reel i itself, gets the longer minimum spin;
                            // the last reel has no following reel, so it never sets this.
                            Reels[i + 1].MinimumRotateDistance = MinimumRotateDistancePredict;
                        }

                        // isReelAccel marks reel i itself, even when i is the last reel.
                        isReelAccel[i] = true;
                    }
                }
            }
            //2-1. 이전 릴에 가속이 있었는지에 따라 가속 할지를 결정
            for (int i = 1; i < Reels.Count; i++)
            {
                /*
                -> 2 s(0)1 s        0-0,0,1,1=> false
                -> 2 s(0)1 S(1)     0-0,0,AC=> true
                -> s(0)1 s          AC-0,0=> false
                -> s(0)1 S(1)       AC-0,AC=> true
                -> s(0)1 s          AC-0,=> false
                -> s(0)1 S(1)       AC-0,AC=> true
                */

                if (isReelAccel[i]) //현재 릴이 가속이 되어야 한다.?
                {
                    // 이전 릴은 이동을 멈춰야하는 상황이다.
                    if (activeGoldScatter[i - 1] != activeGoldScatter[i])
                    {
                        isWaitAniStopIndex[i] = true;
                    }
                    else if (activeSilverScatter[i - 1] != activeSilverScatter[i])
                    {
                        isWaitAniStopIndex[i] = true;
                    }
                }
                else
                {
                    // Every reel from index 1 that is not accelerated is marked to wait; index 0
                    // is never marked.
                    isWaitAniStopIndex[i] = true;
                }
            }
        }

        //reel column index 5,10,15
        private bool accelCheck(int reel, bool gold = true)
        {
            // Reads rows 1, 2 and 3 of the given reel from the result grid with a fixed row stride
            // of 5, which matches ApplyResult's Reels.Count stride only with five reels; gold
            // needs 128, 256, 512 in those rows and silver needs 16, 32, 64.
            bool chk = false;
            SpinData sd = m_gm.CurrentSpinData;
            if (gold == true) //gold
            {
                if (sd.syms[5 + reel] == 128 && sd.syms[10 + reel] == 256 &&
                    sd.syms[15 + reel] == 512)
                {
                    chk = true;
                }
            }
            else //silver
            {
                if (sd.syms[5 + reel] == 16 && sd.syms[10 + reel] == 32 && sd.syms[15 + reel] == 64)
                {
                    chk = true;
                }
            }

            return chk;
        }

        /// <summary>
        /// Returns the first row on this reel, skipping rows 0 and 4, whose result value passes
        /// IsScatter, or -1 if none does; with 5 reels and RowCount 5, reel 1 checks syms[6],
        /// syms[11] and syms[16].
        /// </summary>
        public int getWildIndex(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int result = -1;

            for (int row = 0; row < RowCount; row++)
            {
                if (row == 0 || row == 4)
                    continue;
                int sym = sd.syms[(Reels.Count * row) + reel];

                if (IsScatter(sym))
                {
                    result = row;
                    break;
                }
            }

            return result;
        }

        //터치로 릴을 정지시킨다
        public override void ReelSnap()
        {
            // Ignored until a result has arrived (the singleton's InResult) or while a level-up
            // effect runs.
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
                return;
            if (InResult)
            {
                // Moves the spin clock past its start and, if no reel has been told to stop yet,
                // begins the stopping sequence at reel 0 so Update continues from there.
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

            // Snapping stops at the first reel flagged by ScatterCheck's bSlotIndicateFirst, so
            // that reel and the ones after it keep their longer spin; with no flag, every reel is
            // snapped.
            int lastIndex = Reels.Count;
            for (int i = 0; i < Reels.Count; i++)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    lastIndex = i;
                    break;
                }
            }

            for (int reel = ActiveReel; reel < lastIndex; reel++)
            {
                if (!Reels[reel].Completed())
                {
                    //강제로 속도를 올려 정지한다.
                    if (MinimumRotateDistance == Reels[reel].MinimumRotateDistance)
                    {
                        // Reels still at the default minimum distance drop it to 0 to halt at
                        // once; reels given MinimumRotateDistancePredict keep it.
                        Reels[reel].MinimumRotateDistance = 0;
                    }

                    Reels[reel].Stop();
                }
            }
        }

        //빅윈 페이 가져옴
        public override UInt64 getBigWinPay(int Type)
        {
            // Type 6 reads the accumulated free-spin wins; every other type, including 4, returns
            // GameWin.
            UInt64 totalPay = 0;
            if (Type == 4)
            {
                totalPay = GameWin;
            }
            else if (Type == 6) //후렌드 게임은 따로 체크 
            {
                totalPay = FreeSpinTotalWins;
            }

            else
            {
                totalPay = GameWin;
            }

            return totalPay;
        }

        //페이에 따른 빅윈 타입
        public override int BigwinType(int Type)
        {
            // Grades the win against TotalBet: 50 times or more gives 3, 30 times gives 2, 10
            // times gives 1, less gives 0, and a result with jackpot 1 always gives 3; TotalBet
            // 1000 and a 35000 win give 2.
            float totalPay = 0;
            totalPay = getBigWinPay(Type);
            SpinData sd = m_gm.CurrentSpinData;

            if (sd.jackpot == 1)
            {
                return 3;
            }
            else
            {
                if (totalPay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50)
                {
                    return 3;
                }
                else if (totalPay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30)
                {
                    return 2;
                }
                else if (totalPay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10)
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Handles the bet-setup reply requested in setEnterProtocol: progs must have at least as
        /// many entries as JackPotTextAnimation, and each counter jumps to 90% of its value before
        /// setProgressive animates it up; 1000000 starts at 900000.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);
            JsonData r = obj["progs"];
            long[] PastData = new long[r.Count];
            PastData = JsonMapper.ToObject<long[]>(r.ToJson());

            //과거데이터 -> 현재 get
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                // The product is a double and the cast drops any fraction; 1005 shows 904.
                JackPotTextAnimation[i].setCurrent((UInt64) (PastData[i] * 0.9));
            }

            setProgressive(PastData);
        }

        //프로그레시브에 변경된 데이터 적용
        public void setProgressive(long[] progs)
        {
            //현재데이터  -> 최신(요청결과) change
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                // Counter i animates to progs[i] with a duration argument of 3000; a progs array
                // shorter than the counter list throws an index exception.
                JackPotTextAnimation[i].ChangeTo((UInt64) (progs[i]), 3000);
            }
        }

        //스캐터 심볼 라인 표시
        public override void ShowScatterPayLine()
        {
            // Clearing the Line flag stops Update's line cycle; each negative-line pay then resets
            // all highlights before playing its own, so only the last such pay stays lit.
            EffectCount[0] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string index = Convert.ToString(pd.pos, 2);

                //스캐터 라인
                if (pd.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(index);
                }
            }
        }

        /// <summary>
        /// Ends the Line stage only when it is the current one; clearing EffectCount[0] also stops
        /// the line cycle in Update.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == (int) EffectType.Line)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive++;
            }
        }

        /// <summary>
        /// Starts the free-spin presentation only when the result's freegame equals
        /// PLAYER_FREEGAME_FREESPIN.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
            }
        }

        /// <summary>
        /// Shows the bottom UI animation, starts the free-game music and turns on the free-spin
        /// frame; no spin state here is changed.
        /// </summary>
        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
        }

        /// <summary>
        /// For each jackpot pay (line -2), counter 9 - bucks jumps to 90% of prog and animates up
        /// to prog; bucks 9 maps to counter 0 and bucks 0 to counter 9, so bucks must select an
        /// existing counter.
        /// </summary>
        public void initJackpotCount()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                PayData pd = sd.pays[i];
                if (pd.line == -2)
                {
                    JackPotTextAnimation[9 - pd.bucks].setCurrent((ulong) (pd.prog * 0.9));
                    JackPotTextAnimation[9 - pd.bucks].ChangeTo(pd.prog, 1800);
                }
            }
        }

        public override void SkipResult()
        {
            // Skipping applies only while win counting runs and GSGame still holds a spinDelay;
            // Update clears spinDelay before the end callback.
            if (InWinCount && (CGame.Instance as GSGame).spinDelay != null)
            {
                CGame.Win.SkipCount();
                CTopScene.Instance.CoinAniSkip();
                CEffect.Skip();
                GSFreespin.Skip();
                // Also leaves the Line stage, as ShowEachPayLine does, so the effect machine can
                // proceed.
                if (EffectActive == (int) EffectType.Line)
                {
                    InEffectShow = false;
                    EffectActive++;
                }
            }
        }

        /// <summary>
        /// Applies GSReel's alpha change once per InitSlot; later calls do nothing, and each reel
        /// must be a GSReel for the cast.
        /// </summary>
        public void setReelAlpha()
        {
            if (!isReelAlpha)
            {
                isReelAlpha = true;
                for (int reel = 0; reel < Reels.Count; reel++)
                {
                    (Reels[reel] as GSReel).setAlphaSymbos();
                }
            }
        }

        /// <summary>
        /// Calls ChangeReel(true) on every reel.
        /// </summary>
        public void setChangeReel()
        {
            for (int reel = 0; reel < Reels.Count; reel++)
            {
                Reels[reel].ChangeReel(true);
            }
        }

        public void effecetStart()
        {
        }

        /// <summary>
        /// Greys every reel except the last to 0.4 grey, or restores it to white when clear is
        /// true, over RowCount + 1 symbol rows, so each of those reels must hold at least RowCount
        /// + 1 symbols.
        /// </summary>
        public void setDimmed(bool clear = false, bool respinAcc = false)
        {
            for (int reel = 0; reel < Reels.Count - 1; reel++)
            {
                for (int row = 0; row < RowCount + 1; row++)
                {
                    if (clear)
                    {
                        (Reels[reel].Symbols[row].GetComponent<SpriteRenderer>()).material.color = Color.white;
                    }
                    else
                    {
                        (Reels[reel].Symbols[row].GetComponent<SpriteRenderer>()).material.color =
                            new Color(0.4f, 0.4f, 0.4f, 1);
                    }
                }
            }
        }
    }
}
