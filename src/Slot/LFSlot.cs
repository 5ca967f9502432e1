/*
 * Runs a five-reel slot machine on top of CSlot: it holds the reel strips, takes the bet and sends
 * spin, choice or next requests to the server, loads the returned SpinData into the reels, and
 * drives a per-frame state machine in Update. Spin sets InSpin and clears EffectCount.
 * ApplyResult, the server callback, lays out the result on the reels and sets InResult so reels
 * may stop. Once the last reel stops, CheckWin credits the win, fills EffectCount and resets
 * EffectActive to 0, and Update then shows the win lines and steps through the effects. Expanding
 * wild reels are tracked per reel in isExtendWildIndex and drawn with the WildBG and WildWin
 * objects. Win positions arrive as bitmasks that are decoded into a reel and a row.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LitJson;

namespace SytaTo.Slot
{
    public class LFSlot : CSlot
    {
        /// <summary>
        /// The order of these values gives the index into EffectCount and the order in which Update
        /// visits effects. None is -1 so that Line starts at index 0, and Max (10) sizes
        /// EffectCount and marks that every effect has been visited.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line,
            BigWin,
            ReSpin,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            ReSpinPopup,   // 리스핀 팝업
            Max,
        }

        /// <summary>
        /// Equals 4096. Cells holding this value in FinalValues or RealtimeValues are treated as
        /// wild when expanding reels are animated, hidden or restored.
        /// </summary>
        public const int WildSym = 0x1000;
        /// <summary>
        /// Paired index by index with JackPotTextAnimation in InitSlot; setProgressive reads
        /// progs[i] for each of these, so the server's progs array needs at least this many
        /// entries.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        /// <summary>
        /// Set by calcPay from the pay whose line is -2, and zeroed in CheckWin before calcPay
        /// runs, so it reflects only the current spin.
        /// </summary>
        public ulong jackpotPay = 0;

        public List<int[]> FreeReel;
        /// <summary>
        /// Cleared in setReelStrip and set true by ApplyResult when a result is a free spin that is
        /// not the free-spin start; nothing in this class sets it back to false.
        /// </summary>
        public bool               isFreeSpin        = false;
        public bool               skipAddSymbolSound = false;

        /// <summary>
        /// Set by ScatterCheck when two scatters land before reel 2, 3 or 4; reset at the start of
        /// each ScatterCheck.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;


        public bool istReelMinimumRotateDistance = false;

        public bool isLevelUpPopup =false;

        public int FirstReelStopCnt = 0;


        public GameObject jackpotAni;

        /// <summary>
        /// One flag per reel, five entries, created in InitSlot and filled by checkExtendWild. A
        /// true entry keeps that reel still during a respin and sends its win animation to the
        /// WildWin overlay instead of the symbol.
        /// </summary>
        public bool[] isExtendWildIndex;

        /// <summary>
        /// Indexed by reel; InitSlot touches entries 0 to 4, so both arrays need at least five
        /// elements.
        /// </summary>
        public GameObject[] WildBG;
        public GameObject[] WildWin;


        /// <summary>
        /// InExtendWild is true while the expansion sequence plays and blocks the win display and
        /// the effects in Update until changExtendWildWin clears it; IsExtendWild records that the
        /// current result has at least one expanding reel.
        /// </summary>
        public bool InExtendWild = false;
        public bool IsExtendWild = false;

        /// <summary>
        /// Set when a restored free spin is waiting on a respin; while set, RemoveWildWin leaves
        /// the wild overlays in place. CheckWin clears it.
        /// </summary>
        private bool isMissFree = false;

        /// <summary>
        /// Indexed directly by bit number from a pay's pos mask, so it needs one entry per grid
        /// cell, up to the highest bit the server sends.
        /// </summary>
        public GameObject[] WinBox;

        /// <summary>
        /// SkipClick acts only when this handle is non-null; it kills the tween and finishes the
        /// wild expansion at once.
        /// </summary>
        public Tween ExtendWildDelay = null;

        public bool skipAdd = false;
        /// <summary>
        /// Builds one counting number display per jackpot label and hides every wild overlay. Run
        /// it before anything that reads isExtendWildIndex, since that array is created here.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; ++i)
            {
                // Each display formats with thousand separators and counts between 0 and
                // 10,000,000,000,000.
                JackPotTextAnimation.Add(new BEImgNumber( BEImgNumber.IncType.VALUE, "#,###", 0L, 10000000000000L, 0L ));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            // The fixed size of five matches the five strips in setReelStrip and the fixed loops
            // to 5 in checkExtendWild.
            isExtendWildIndex = new bool[5];
            for (int i = 0; i < isExtendWildIndex.Length; i++)
            {
                isExtendWildIndex[i] = false;
                WildWin[i].SetActive(false);
                WildBG[i].SetActive(false);
            }

            ExtendWildDelay = null; 
        }

        /// <summary>
        /// Sizes EffectCount to the ten effect slots, then loads one symbol strip per reel into
        /// ConstReel, in reel order 0 to 4.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();

            isFreeSpin = false;

            // Each strip repeats one block pattern several times with a different stacked filler
            // value (2048, 1024, 512, 64, 128, 256). Value 8192 is what IsScatter counts. WildSym
            // appears in the strips for reels 1 to 4 but not in this first strip.
            ConstReel.Add(new int[] { 256, 4, 32, 2048, 2048, 2048, 256, 16, 128, 8192, 16, 256,  2, 2048, 2048, 2048, 64, 16,  4, 2048, 64, 256,  8, 2048, 2048, 2048, 64, 32,  2, 2048, 2048, 2048, 1, 256, 128, 2048, 8, 128, 256, 2048, 2048, 2048,  1, 128,  2, 8192,  1, 64,  2, 2048, 2048, 2048, 16, 4, 128, 2048, 64,  8, 64,  2048, 128, 64,  1, 2048, 32, 256, 8, 128, 4, 32, 256,  4, 32, 1024, 1024, 1024, 256, 16, 128, 8192, 16, 256,  2, 1024, 1024, 1024, 64, 16,  4, 1024, 64, 256,  8, 1024, 1024, 1024, 64, 32,  2, 1024, 1024, 1024, 1, 256, 128, 1024, 8, 128, 256, 1024, 1024, 1024,  1, 128,  2, 8192,  1, 64,  2, 1024, 1024, 1024, 16, 4, 128, 1024, 64,  8, 64,  1024, 128, 64,  1, 1024, 32, 256, 8, 128, 4, 32, 256,  4, 32,  512,  512,  512, 256, 16, 128, 8192, 16, 256,  2,  512,  512,  512, 64, 16,  4,  512, 64, 256,  8,  512,  512,  512, 64, 32,  2,  512,  512,  512, 1, 256, 128,  512, 8, 128, 256,  512,  512,  512,  1, 128,  2, 8192,  1, 64,  2,  512,  512,  512, 16, 4, 128,  512, 64,  8, 64,   512, 128, 64,  1,  512, 32, 256, 8, 128, 4, 32, 256,  4, 32,   64,   64,   64, 256, 16, 128, 8192, 16, 256,  2,   64,   64,   64, 64, 16,  4,   64, 64, 256,  8,   64,   64,   64, 64, 32,  2,   64,   64,   64, 1, 256, 128,   64, 8, 128, 256,   64,   64,   64,  1, 128,  2, 8192,  1, 64,  2,   64,   64,   64, 16, 4, 128,   64, 64,  8, 64,   64, 128, 64,  1,   64, 32, 256, 8, 128, 4, 32, 256,  4, 32,  128,  128,  128, 256, 16, 128, 8192, 16, 256,  2,  128,  128,  128, 128, 16,  4,  128, 128, 256,  8,  128,  128,  128, 128, 32,  2,  128,  128,  128, 1, 256, 128,  128, 8, 128, 256,  128,  128,  128,  1, 128,  2, 8192,  1, 128,  2,  128,  128,  128, 16, 4, 128,  128,  128, 8, 128,  128, 128, 128,  1,  128, 32, 256, 8, 128, 4, 32, 256,  4, 32,  256,  256,  256, 256, 16, 256, 8192, 16, 256,  2,  256,  256,  256, 256, 16,  4,  256, 256,  256, 8,  256,  256,  256, 256, 32,  2,  256,  256,  256, 1, 256, 256,  256, 8, 256, 256,  256,  256,  256,  1, 256,  2, 8192,  1, 256,  2,  256,  256,  256, 16, 4, 256,  256,  256, 8, 256,  256, 256, 256,  1,  256, 32, 256, 8, 256, 4, 32 });
            ConstReel.Add(new int[] { 256, 256, 64, 2048, 2048, 2048, 2, 16, 128, 8192, 4, 2, 1, 2048, 2048, 2048, 2, 4, 64, WildSym, 128, 2, 128, 2048, 2048, 2048, 256, 8, 256, 2048, 2048, 2048, 16, 64, 8, WildSym, 64, 8, 8, 2048, 2048, 2048, 128, 64, 1, 8192, 4, 1, 256, 2048, 2048, 2048, 16, 32, 64, 2048, 1, 16, 128, 2048, 32, 32, 256, 2048, 128, 256, 32, 4, 128, 64, 256, 256, 64, 1024, 1024, 1024, 2, 16, 128, 8192, 4, 2, 1, 1024, 1024, 1024, 2, 4, 64, WildSym, 128, 2, 128, 1024, 1024, 1024, 256, 8, 256, 1024, 1024, 1024, 16, 64, 8, WildSym, 64, 8, 8, 1024, 1024, 1024, 128, 64, 1, 8192, 4, 1, 256, 1024, 1024, 1024, 16, 32, 64, 1024, 1, 16, 128, 1024, 32, 32, 256, 1024, 128, 256, 32, 4, 128, 64, 256, 256, 64, 512, 512, 512, 2, 16, 128, 8192, 4, 2, 1, 512, 512, 512, 2, 4, 64, WildSym, 128, 2, 128, 512, 512, 512, 256, 8, 256, 512, 512, 512, 16, 64, 8, WildSym, 64, 8, 8, 512, 512, 512, 128, 64, 1, 8192, 4, 1, 256, 512, 512, 512, 16, 32, 64, 512, 1, 16, 128, 512, 32, 32, 256, 512, 128, 256, 32, 4, 128, 64, 256, 256, 64, 64, 64, 64, 2, 16, 128, 8192, 4, 2, 1, 64, 64, 64, 2, 4, 64, WildSym, 128, 2, 128, 64, 64, 64, 256, 8, 256, 64, 64, 64, 16, 64, 8, WildSym, 64, 8, 8, 64, 64, 64, 128, 64, 1, 8192, 4, 1, 256, 64, 64, 64, 16, 32, 64, 64, 1, 16, 128, 64, 32, 32, 256, 64, 128, 256, 32, 4, 128, 64, 256, 256, 128, 128, 128, 128, 2, 16, 128, 8192, 4, 2, 1, 128, 128, 128, 2, 4, 128, WildSym, 128, 2, 128, 128, 128, 128, 256, 8, 256, 128, 128, 128, 16, 128, 8, WildSym, 128, 8, 8, 128, 128, 128, 128, 128, 1, 8192, 4, 1, 256, 128, 128, 128, 16, 32, 128, 128, 1, 16, 128, 128, 32, 32, 256, 128, 128, 256, 32, 4, 128, 128, 256, 256, 256, 256, 256, 256, 2, 16, 256, 8192, 4, 2, 1, 256, 256, 256, 2, 4, 256, WildSym, 256, 2, 256, 256, 256, 256, 256, 8, 256, 256, 256, 256, 16, 256, 8, WildSym, 256, 8, 8, 256, 256, 256, 256, 256, 1, 8192, 4, 1, 256, 256, 256, 256, 16, 32, 256, 256, 1, 16, 256, 256, 32, 32, 256, 256, 256, 256, 32, 4, 256, 256 });
            ConstReel.Add(new int[] { 256, 2, 128, 2048, 2048, 2048, 32, 256, 64, 8192, 16, 128, 128, 2048, 2048, 2048, 16, 2, 128, WildSym, 8, 64, 128, 2048, 2048, 2048, 256, 1, 2, 2048, 2048, 2048, 64, 256, 32, WildSym, 128, 256, 32, 2048, 2048, 2048, 4, 4, 4, 8192, 1, 256, 16, 2048, 2048, 2048, 64, 128, 2, 2048, 64, 8, 256, 2048, 4, 64, 16, 2048, 8, 1, 1, 8, 32, 64, 256, 2, 128, 1024, 1024, 1024, 32, 256, 64, 8192, 16, 128, 128, 1024, 1024, 1024, 16, 2, 128, WildSym, 8, 64, 128, 1024, 1024, 1024, 256, 1, 2, 1024, 1024, 1024, 64, 256, 32, WildSym, 128, 256, 32, 1024, 1024, 1024, 4, 4, 4, 8192, 1, 256, 16, 1024, 1024, 1024, 64, 128, 2, 1024, 64, 8, 256, 1024, 4, 64, 16, 1024, 8, 1, 1, 8, 32, 64, 256, 2, 128, 512, 512, 512, 32, 256, 64, 8192, 16, 128, 128, 512, 512, 512, 16, 2, 128, WildSym, 8, 64, 128, 512, 512, 512, 256, 1, 2, 512, 512, 512, 64, 256, 32, WildSym, 128, 256, 32, 512, 512, 512, 4, 4, 4, 8192, 1, 256, 16, 512, 512, 512, 64, 128, 2, 512, 64, 8, 256, 512, 4, 64, 16, 512, 8, 1, 1, 8, 32, 64, 256, 2, 128, 64, 64, 64, 32, 256, 64, 8192, 16, 128, 128, 64, 64, 64, 16, 2, 128, WildSym, 8, 64, 128, 64, 64, 64, 256, 1, 2, 64, 64, 64, 64, 256, 32, WildSym, 128, 256, 32, 64, 64, 64, 4, 4, 4, 8192, 1, 256, 16, 64, 64, 64, 64, 128, 2, 64, 64, 8, 256, 64, 4, 64, 16, 64, 8, 1, 1, 8, 32, 64, 256, 2, 128, 128, 128, 128, 32, 256, 128, 8192, 16, 128, 128, 128, 128, 128, 16, 2, 128, WildSym, 8, 128, 128, 128, 128, 128, 256, 1, 2, 128, 128, 128, 128, 256, 32, WildSym, 128, 256, 32, 128, 128, 128, 4, 4, 4, 8192, 1, 256, 16, 128, 128, 128, 128, 128, 2, 128, 128, 8, 256, 128, 4, 128, 16, 128, 8, 1, 1, 8, 32, 128, 256, 2, 256, 256, 256, 256, 32, 256, 256, 8192, 16, 256, 256, 256, 256, 256, 16, 2, 256, WildSym, 8, 256, 256, 256, 256, 256, 256, 1, 2, 256, 256, 256, 256, 256, 32, WildSym, 256, 256, 32, 256, 256, 256, 4, 4, 4, 8192, 1, 256, 16, 256, 256, 256, 256, 256, 2, 256, 256, 8, 256, 256, 4, 256, 16, 256, 8, 1, 1, 8, 32, 256 });
            ConstReel.Add(new int[] { 256, 2, 16, 2048, 2048, 2048, 128, 8, 2, 8192, 1, 64, 8, 2048, 2048, 2048, 16, 1, 256, WildSym, 32, 64, 1, 2048, 2048, 2048, 128, 32, 4, 2048, 2048, 2048, 256, 128, 16, WildSym, 32, 128, 256, 2048, 2048, 2048, 2, 128, 1, 8192, 16, 64, 4, 2048, 2048, 2048, 64, 32, 2, 2048, 8, 4, 8, 2048, 256, 64, 256, 2048, 4, 128, 64, 64, 256, 128, 256, 2, 16, 1024, 1024, 1024, 128, 8, 2, 8192, 1, 64, 8, 1024, 1024, 1024, 16, 1, 256, WildSym, 32, 64, 1, 1024, 1024, 1024, 128, 32, 4, 1024, 1024, 1024, 256, 128, 16, WildSym, 32, 128, 256, 1024, 1024, 1024, 2, 128, 1, 8192, 16, 64, 4, 1024, 1024, 1024, 64, 32, 2, 1024, 8, 4, 8, 1024, 256, 64, 256, 1024, 4, 128, 64, 64, 256, 128, 256, 2, 16, 512, 512, 512, 128, 8, 2, 8192, 1, 64, 8, 512, 512, 512, 16, 1, 256, WildSym, 32, 64, 1, 512, 512, 512, 128, 32, 4, 512, 512, 512, 256, 128, 16, WildSym, 32, 128, 256, 512, 512, 512, 2, 128, 1, 8192, 16, 64, 4, 512, 512, 512, 64, 32, 2, 512, 8, 4, 8, 512, 256, 64, 256, 512, 4, 128, 64, 64, 256, 128, 256, 2, 16, 64, 64, 64, 128, 8, 2, 8192, 1, 64, 8, 64, 64, 64, 16, 1, 256, WildSym, 32, 64, 1, 64, 64, 64, 128, 32, 4, 64, 64, 64, 256, 128, 16, WildSym, 32, 128, 256, 64, 64, 64, 2, 128, 1, 8192, 16, 64, 4, 64, 64, 64, 64, 32, 2, 64, 8, 4, 8, 64, 256, 64, 256, 64, 4, 128, 64, 64, 256, 128, 256, 2, 16, 128, 128, 128, 128, 8, 2, 8192, 1, 128, 8, 128, 128, 128, 16, 1, 256, WildSym, 32, 128, 1, 128, 128, 128, 128, 32, 4, 128, 128, 128, 256, 128, 16, WildSym, 32, 128, 256, 128, 128, 128, 2, 128, 1, 8192, 16, 128, 4, 128, 128, 128, 128, 32, 2, 128, 8, 4, 8, 128, 256, 128, 256, 128, 4, 128, 128, 128, 256, 128, 256, 2, 16, 256, 256, 256, 256, 8, 2, 8192, 1, 256, 8, 256, 256, 256, 16, 1, 256, WildSym, 32, 256, 1, 256, 256, 256, 256, 32, 4, 256, 256, 256, 256, 256, 16, WildSym, 32, 256, 256, 256, 256, 256, 2, 256, 1, 8192, 16, 256, 4, 256, 256, 256, 256, 32, 2, 256, 8, 4, 8, 256, 256, 256, 256, 256, 4, 256, 256, 256, 256, 256 });
            ConstReel.Add(new int[] { 256,   2, 128, 2048, 2048, 2048,   1,   8,   4, 8192, 128,   1,  16, 2048, 2048, 2048,  64,  16,  64, WildSym, 256,  32,   4, 2048, 2048, 2048, 128, 256,   2, 2048, 2048, 2048,   8, 128,   4, WildSym, 128,  16,  64, 2048, 2048, 2048,  16,  64,   4, 8192, 256,   1,  32, 2048, 2048, 2048,  64, 128,   2, 2048, 128,  32, 256, 2048,   2,  32,   8, 2048,   1,  256, 64,   64, 8, 256, 256,   2, 128, 1024, 1024, 1024,   1,   8,   4, 8192, 128,   1,  16, 1024, 1024, 1024,  64,  16,  64, WildSym, 256,  32,   4, 1024, 1024, 1024, 128, 256,   2, 1024, 1024, 1024,   8, 128,   4, WildSym, 128,  16,  64, 1024, 1024, 1024,  16,  64,   4, 8192, 256,   1,  32, 1024, 1024, 1024,  64, 128,   2, 1024, 128,  32, 256, 1024,   2,  32,   8, 1024,   1,  256, 64,   64, 8, 256, 256,   2, 128,  512,  512,  512,   1,   8,   4, 8192, 128,   1,  16,  512,  512,  512,  64,  16,  64, WildSym, 256,  32,   4,  512,  512,  512, 128, 256,   2,  512,  512,  512,   8, 128,   4, WildSym, 128,  16,  64,  512,  512,  512,  16,  64,   4, 8192, 256,   1,  32,  512,  512,  512,  64, 128,   2,  512, 128,  32, 256,  512,   2,  32,   8,  512,   1,  256, 64,   64, 8, 256, 256,   2, 128,   64,   64,   64,   1,   8,   4, 8192, 128,   1,  16,   64,   64,   64,  64,  16,  64, WildSym, 256,  32,   4,   64,   64,   64, 128, 256,   2,   64,   64,   64,   8, 128,   4, WildSym, 128,  16,  64,   64,   64,   64,  16,  64,   4, 8192, 256,   1,  32,   64,   64,   64,  64, 128,   2,   64, 128,  32, 256,   64,   2,  32,   8,   64,   1,  256, 64,   64, 8, 256, 256,   2, 128,  128,  128,  128,   1,   8,   4, 8192, 128,   1,  16,  128,  128,  128, 128,  16, 128, WildSym, 256,  32,   4,  128,  128,  128, 128, 256,   2,  128,  128,  128,   8, 128,   4, WildSym, 128,  16, 128,  128,  128,  128,  16, 128,   4, 8192, 256,   1,  32,  128,  128,  128, 128, 128,   2,  128,  128,  32, 256,  128,   2,  32,   8,  128,   1,  256, 128,  128, 8, 256, 256,   2, 256,  256,  256,  256,   1,   8,   4, 8192, 256,   1,  16,  256,  256,  256, 256,  16, 256, WildSym, 256,  32,   4,  256,  256,  256, 256, 256,   2,  256,  256,  256,   8, 256,   4, WildSym, 256,  16, 256,  256,  256,  256,  16, 256,   4, 8192, 256,   1,  32,  256,  256,  256, 256, 256,   2,  256,  256,  32, 256,  256,   2,  32,   8,  256,   1,  256, 256,  256, 8, 256 });
        }

        public override void Update()
        {
            // && binds tighter than ||, so this pauses every phase while a popup is open (when the
            // top scene exists) or whenever a scene swap is under way.
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
            {
                return;
            }

            //매치 라인 찾기
            if (!InSpin && !InExtendWild && EffectCount[(int)EffectType.Line] == 1)
            {
                // Win display phase: runs once the reels have stopped, no wild expansion is
                // playing, and CheckWin flagged a line win.
                if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
                {
                    return;
                }
                // WinShowAge counts seconds since the display last changed; the display for the
                // current WinOffset is drawn only on the frame where the age is 0. WinOffset 0
                // means all lines together, and 1 to n means pays[WinOffset - 1].
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0)
                    {
                        //전체 보여주는거 시작할때 한번만 실행
                        if (EffectActive == 0)
                        {
                            // While InWinCount or InEffectPopup is true, the effect branch below
                            // does not start.
                            InWinCount = true;

                            //빅월 팝업이 있을경우
                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup = false;
                            }
                        }

                        //스캐터가 하나고 프리스핀이 켜져 있을때
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            // With a single pay on a free-spin start, the line display is skipped
                            // and the line effect is marked done so that the free-spin effect can
                            // follow.
                            LineEffectEnd();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        //각라인을 하나씩 보여줌
                        ShowEachPayLine();
                    }
                }

                WinShowAge += Time.deltaTime;
                // Example: if WinShowPeriod were 2 and there were three pays, WinOffset would step
                // 0, 1, 2, 3 every 2 seconds and then wrap from 4 back to 0, giving a four-state
                // cycle of all lines, pay 1, pay 2 and pay 3.
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0.0f;
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                    {
                        WinOffset = 0;
                    }
                }
            }

            //연출 시작
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup && !InExtendWild)
            {
                // Effect phase: EffectActive walks from 0 up to Max. Once it reaches Max, the end
                // of the result is reported.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;

                        // FspinGap is greater than 0 after a single frame's deltaTime, so the end
                        // fires on the first frame with positive elapsed time.
                        if (FspinGap > 0.0f)
                        {
                            //effect 다 돌아가고 마지막 이펙트인 리스판 이펙트가 끝나면 호출
                            InResult = false;
                            FspinGap = 0.0f;
                            // InResult is cleared first so this block cannot run again, then
                            // OnEffectEnd runs before the external end callback.
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    //리일 이펙트 시작할때 실행
                    effecetStart();

                    // An effect with a zero count is skipped on this frame. A non-zero effect sets
                    // InEffectShow and stays current until its handler advances EffectActive.
                    // Index 0, the line effect, gets no callback because it is driven by the win
                    // display above and advanced by ShowEachPayLine, LineEffectEnd or SkipResult.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else
                    {
                        if (EffectShowCallback != null)
                        {
                            InEffectShow = true;
                            //BG, Particle Start 가 0보다 크면 콜백 실행
                            if (EffectActive != 0)
                            {
                                EffectShowCallback.Invoke(EffectActive);
                            }
                        }
                        else
                        {
                            // With no show callback, the effect is consumed at once and the next
                            // one is tried on the next frame.
                            EffectCount[EffectActive] = 0;
                            EffectActive++;
                        }
                    }
                }
                return;
            }

            // Spin phase: everything below runs only while the reels are spinning.
            if (!InSpin)
            {
                return;
            }

            // 스핀 연산
            if (ActiveReel == -1)
            {
                // ActiveReel -1 means no reel has been told to stop yet. The first stop waits for
                // both FirstReelStopTime and the server result (InResult), so a slow reply keeps
                // the reels spinning.
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if (Reels[ActiveReel].Completed())
            {
                if (ReelStopCallback != null)
                {
                    ReelStopCallback.Invoke(ActiveReel);
                }

                ActiveReel++;
                // After the last reel, CheckWin credits the win. If the result expands wilds,
                // SpinEndCallback is held back: the expansion plays, and changExtendWildWin fires
                // the callback after 3 seconds or on skip.
                if (ActiveReel >= Reels.Count)
                {
                    //스핀 끝
                    CheckWin();

                    if (IsExtendWild)
                    {
                        InExtendWild = true;

                        InSpin = false;

                        //결과도 받고 익스라인드 체크 끝나면 인빅스  트루
                        playExtendWildAni();

                        StartCoroutine(changExtendWildWin(3f));

                        SingletonMonoBehaviour<CBottomUI>.Instance.SkipBtnShow();

                    }
                    else
                    {
                        InSpin = false;
                        if (SpinEndCallback != null)
                        {
                            SpinEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    //다음 릴 정지
                    Reels[ActiveReel].Stop();
                }
            }
        }

        /// <summary>
        /// Returns at once if a spin is running. If a result is still on show, the press skips that
        /// result instead of spinning. Otherwise it takes the bet, sends the request, starts the
        /// reels and clears the effect flags. The bet is taken on the first spin, after the last
        /// free spin when no respin follows, and on normal spins; choice requests, free spins and
        /// respins take nothing.
        /// </summary>
        public override SlotReturnCode Spin(string prototype)
        {
            //이미 스핀중인지 체크
            if (InSpin)
            {
                return SlotReturnCode.InSpin;
            }

            //이펙트 보여주고 있는지 체크
            if (InResult)
            {
                SkipResult();
                return SlotReturnCode.InResult;
            }
            SpinData lastSd = m_gm.CurrentSpinData;

            //돈체크
            if (lastSd == null && Balance < TotalBet)
            {
                return SlotReturnCode.NoGold;
            }

            if (lastSd != null)
            {
                if (lastSd.isEndFreeSpin && lastSd.respin == 0)
                {
                    //마지막 프리스핀이고 리스핀이아닐때는 돈 체크하고 돈깎음
                    if (Balance < TotalBet)
                    {
                        return SlotReturnCode.NoGold;
                    }
                    else
                    {
                        Balance -= TotalBet;
                        // A new paid round after free spins starts the free-spin total from 0.
                        FreeSpinTotalWins = 0;
                    }
                }
                else if (lastSd.isChoice)
                {
                    //초이스
                    ;
                }
                else
                {
                    if (lastSd.isFreeSpin == false && lastSd.respin == 0)
                    {
                        //프리스핀이 아니고 서버에서 프리로 넘어오는게 아닐때 돈깎음
                        if (Balance < TotalBet)
                        {
                            return SlotReturnCode.NoGold;
                        }
                        else
                        {
                            Balance -= TotalBet;
                        }
                    }
                }
            }
            else
            {
                //첫게임 프리스핀으로 시작하는경우도 돈체크하고 돈깎음
                if (Balance < TotalBet)
                {
                    return SlotReturnCode.NoGold;
                }
                else
                {
                    Balance -= TotalBet;
                    FreeSpinTotalWins = 0;
                }
            }

            GameWin = 0L;
            ReelEffectActive(true);

            spinStratTime = Time.realtimeSinceStartup;

            // Common request fields: lob is the one-based bet level (Bet + 1) and autospin is sent
            // as 0 or 1.
            Hashtable tb = new Hashtable();
            tb.Add("proto", prototype);
            tb.Add("kind", CGameManager.Instance.GameKind.ToString());
            tb.Add("userid", GameUser.Instance.Id);
            tb.Add("chan", (int)CGameManager.Instance.BetchansIndex);
            tb.Add("lob", Bet + 1);
            tb.Add("bet", RealBet.ToString());
            tb.Add("line", Line.ToString());

            //오토 스핀인지 체크
            int autoSpinCheck = 0;
            if (SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin())
            {
                autoSpinCheck = 1;
            }
            tb.Add("autospin", autoSpinCheck);

            // 스핀중면 
            if (prototype == "spin")
            {
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                {
                    tb.Add("debug", CGameManager.Instance.SlotDebugStr);
                }
                tb.Add("next", 0);//if none replay set 0
                // ApplyResult receives the server reply and ErrorCallBack any failure; until
                // ApplyResult sets InResult, Update will not stop the first reel.
                CSlotProtocol.Spin(tb).Call(ApplyResult, ErrorCallBack);
            }
            else if (prototype == "choice")
            {
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                {
                    tb.Add("debug", CGameManager.Instance.SlotDebugStr);
                } 
                tb.Add("choice", ChoiceNum);
                CSlotProtocol.Choice(tb).Call(ApplyResult, ErrorCallBack);
            }
            else if (prototype == "next")
            {
                if (CGameManager.Instance.MissSpindata.IsMiss)
                {
                    tb.Add("next", CGameManager.Instance.MissSpindata.Next);
                }
                else
                {
                    // A missed spin being restored supplies its own next index; otherwise the next
                    // free spin follows the last one.
                    tb.Add("next", lastSd.freeindx + 1);//freeindex start 0, so +1 
                }
                if (CGameManager.Instance.SlotDebugStr != string.Empty)
                {
                    tb.Add("debug", CGameManager.Instance.SlotDebugStr);
                }
                CSlotProtocol.Next(tb).Call(ApplyResult, ErrorCallBack);
            }

            // Clears the previous spin's visuals. It reads CurrentSpinData to decide which wild
            // overlays to keep, so it relies on that still being the previous result.
            OnSpinBegin1();

            for (int i = 0; i < Reels.Count; ++i)
            {
                Reels[i].SymbolScaleReset();

                // When the previous result was a respin, reels flagged in isExtendWildIndex are
                // not spun, so the expanded wild stays in place for the respin.
                if (lastSd != null && lastSd.respin == 1)
                {
                    if (isExtendWildIndex[i])
                    {
                    }
                    else
                    {
                        Reels[i].Spin();
                    }
                }
                else
                {
                    Reels[i].Spin();
                }

                // Starts the background animation of the visible frame for each reel; a list that
                // is empty or missing that reel is skipped.
                if (DefaultFrame && DefaultFrame.activeSelf)
                {
                    if (DefaultReelBG.Count > 0 && DefaultReelBG[i])
					{
						DefaultReelBG[i].SetBool("IsMove", true);
					}
                }
                else
                {
                    if (FreeSpinFrameReelBG.Count > 0 && FreeSpinFrameReelBG[i])
					{
						FreeSpinFrameReelBG[i].SetBool("IsMove", true);
					}
                }
            }
            // ActiveReel -1 makes Update wait for FirstReelStopTime before stopping reel 0.
            SpinAge = 0.0f;
            ActiveReel = -1;
            InSpin = true;
            InResult = false;
            //스핀 시작
            if (lastSd != null && !lastSd.isFreeSpin && !SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin())
            {
                //오토 스핀 하고 있으면 안사라지게 && 프리스핀일때는 안사라지게
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            }
            OnSpinBeginSound1();

            // Effect counts are cleared at spin start and filled again by CheckWin once the reels
            // stop.
            Array.Clear(EffectCount, 0, EffectCount.Length);

            return SlotReturnCode.Success;
       }

        /// <summary>
        /// Order matters: the pay table check runs first, then win animations are stopped, then
        /// wild sprites on held respin reels are hidden, then stale wild overlays are removed.
        /// </summary>
        void OnSpinBegin1()
        {
            CheckPayTable();
            MatchLineHide();
            RemovieWildSym();
            RemoveWildWin();
        }
        /// <summary>
        /// Picks a random start sound among the variants that exist. Example: if ReelSpinStart2
        /// exists and ReelSpinStart3 does not, count is 2 and Random.Range(0, 2) yields 0 or 1,
        /// playing ReelSpinStart1 or ReelSpinStart2. If only ReelSpinStart3 exists, count is also 2
        /// and the choice is between 1 and 2.
        /// </summary>
        void OnSpinBeginSound1()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int count = 1;

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                count += 1;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                count += 1;
            }

            int v = UnityEngine.Random.Range(0, count);

            if (count > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (v + 1), 0, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false);
            }
        }

        //sd값에서 pay 합계를 구한다
        void calcPay( SpinData sd )
        {
			// Removes jackpot pays (line -2) from totalPay and moves them into jackpotPay.
			// Example: totalPay 1500 with a jackpot pay of 1000 leaves totalPay 500 and jackpotPay
			// 1000. It changes sd in place, so it must run only once per SpinData; with several
			// jackpot pays, all are subtracted but jackpotPay keeps the last.
			if( sd.pays == null )
			{
				return;
			}

			for( int i = 0 ; i < sd.pays.Length ; ++ i )
			{
                if (sd.pays[i].line == -2)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay = sd.pays[i].pay;
                }
            }
		}

        /// <summary>
        /// Runs after the last reel stops. It resets the win display cycle, credits the non-jackpot
        /// pay to Balance, GameWin and the free-spin total, and raises the EffectCount entries that
        /// Update will then play. Setting InResult and EffectActive to 0 at the end arms the effect
        /// phase.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;

            jackpotPay = 0;
            calcPay( sd );


            Balance += sd.totalPay;
            GameWin += sd.totalPay;

            isMissFree = false;

            float totalBet = (float)SingletonMonoBehaviour<CSlot>.Instance.TotalBet; 

            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;

				if( !sd.isReinitFreeSpin )
				{
					// Shows progress such as "3/10" for freeindx 3 of 10 free spins; a retriggered
					// free spin leaves the text alone.
					SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx+"/"+sd.freespin;
				}
			}

            if ( (float)sd.totalPay > 0 )
            {
                EffectCount[(int)EffectType.Line] = 1;
            }

            if (sd.respin == 1)
            {
                EffectCount[(int)EffectType.ReSpinPopup] = 1;
            }
            if (sd.initFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }
            if (sd.respin == 0 && sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }

            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;
        }

        /// <summary>
        /// True as soon as any cell of the result holds 8192.
        /// </summary>
        bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;

            int[] sym = sd.syms;

            bool isJackpotAni = false;
            for (int i = 0; i < sym.Length; i++)
            {
                if (sym[i] == 8192)
                {
                    isJackpotAni = true;
                    break;
                }
            }

            return isJackpotAni;
        }

        /// <summary>
        /// Stops the four spin loop sounds and copies the landed symbols into RealtimeValues, which
        /// the wild checks in playExtendWildAni, RemovieWildSym and changExtendWildWin read.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On4");

            for (int i = 0; i < Reels.Count; ++i)
            {
                for (int k = 0; k < Reels[i].FinalValues.Length; ++k)
                {
                    Reels[i].RealtimeValues[k] = Reels[i].FinalValues[k];
                }
            }
        }

        bool IsScatter(int sym)
        {
            return sym == 8192;
        }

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

        /// <summary>
        /// Deactivates the GameObject of every Animator found under go, including inactive ones;
        /// GetComponentsInChildren also returns the root, so a symbol that has its own Animator is
        /// hidden as well.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> animator = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, animator);

            for (int i = 0; i < animator.Count; ++i)
            {
                Animator anim = animator[i];

                anim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Server callback for spin, choice and next. It queues the parsed result, takes the next
        /// result to show, writes its symbols into the reels, prepares the scatter slowdown and
        /// wild expansion, and sets InResult so Update may start stopping reels.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            //로비로 이동했으면 리턴
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
            {
                return;
            }

            SpinData sd = new SpinData(data);
            // The object built from data is replaced by the JsonMapper copy; the level, mystery
            // and event details are then read from the raw reply into that copy.
            sd = JsonMapper.ToObject<SpinData>(data.ToJson());
            sd.GetLevelInfo(data);
            sd.GetMysteryInfo(data);
            sd.GetEventStatusInfo(data);

            CGameManager.Instance.addSpinData(sd);
            
            // The result that is shown comes from the manager's queue and may differ from the one
            // just added.
            SpinData resultSd = CGameManager.Instance.nextSpinData();

            //4개가 겹치는 상황이 없기때문에 넓은 라인의 값이 들어오도록 우선시켜줌
            Array.Sort(resultSd.pays, delegate (PayData x, PayData y)
            {
                return y.pay.CompareTo(x.pay);
            });

            for (int i = 0; i < Reels.Count; ++i)
            {
                CReel reel = Reels[i];
                int[] reels = new int[RowCount];
                for (int j = 0; j < RowCount; ++j)
                {
                    // syms is laid out row by row: the index is Reels.Count * row + reel. Example
                    // with five reels and three rows: reel 2 reads syms[2], syms[7] and syms[12],
                    // and the reverse hands the reel syms[12], syms[7], syms[2].
                    reels[j] = resultSd.syms[Reels.Count * j + i];
                }
                Array.Reverse(reels);

                reel.ApplyResult(reels);
            }

            levelCheck();
            //매칭 라인 없이 스캐터만 있는 상황은 ScatterCheck 에서 계산
            ScatterCheck();
            InResult = true;

            // Time from sending the request to receiving this reply, logged with the spin details.
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1,
            (long)RealBet, Line, SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin(), resultSd.totalPay, spinEndTime,
           resultSd.freegame, resultSd.freespin, resultSd.freeindx);

            if (!resultSd.initFreeSpin && resultSd.isFreeSpin)
            {
                isFreeSpin = true;
            }

            setProgressive(resultSd.progs);
        }

        /// <summary>
        /// Clears the win visuals, then lights the cells of every pay with a non-negative line;
        /// pays with a negative line are left out of this view. Convert.ToString(pos, 2) gives the
        /// most significant bit first, e.g. pos 21 becomes "10101", with bits 0, 2 and 4 set.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();

            for (int k = 0; k < m_gm.CurrentSpinData.pays.Length; k++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[k];
                string binaryPos = Convert.ToString(pay.pos, 2);

                if (pay.line > -1)
                {
                    ShowWinBox(binaryPos);

                    playSymbolAni(binaryPos);
                }
            }
        }

        /// <summary>
        /// Shows the pay at WinOffset - 1; Update calls it with WinOffset from 1 to pays.Length.
        /// The first call marks the line effect done so that the effect phase can proceed.
        /// </summary>
        public override void ShowEachPayLine()
        {

            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }

            if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0)
            {
                return;
            }

            //프리스핀이 켜졌을때는 한바퀴만 돌고 넘어가게
            if (( !m_gm.CurrentSpinData.initFreeSpin && m_gm.CurrentSpinData.isFreeSpin  && m_gm.CurrentSpinData.respin == 0 && !m_gm.CurrentSpinData.isEndFreeSpin ) || (SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin()))
            {  
                if (m_gm.CurrentSpinData.isBigwin == 0)
                {
                    return;
                }
            }

            PayData pay = m_gm.CurrentSpinData.pays[WinOffset - 1];

            string binaryPos = Convert.ToString(pay.pos, 2);

            if (pay.line > -1)
            {
                stopSymbolAni();

                playSymbolAni(binaryPos);

                ShowWinBox(binaryPos);
            }
        }

        /// <summary>
        /// Loads the paylines, flattens the bet channels into BetTable in channel order, picks the
        /// starting bet and asks the server for the bet state. Example: betchans [[1, 2], [5, 10]]
        /// gives BetTable 1, 2, 5, 10.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;

            for (int n = 0; m_paylines.betchans.Length > n; ++n)
            {
                for (int k = 0; m_paylines.betchans[n].Length > k; ++k)
                {
                    BetTable.Add((float)m_paylines.betchans[n][k]);
                }
            }

            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                // An unlocked bet index takes priority; otherwise the index is derived from the
                // initial total bet.
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }
            
            CSlotProtocol.SlotBet().Call(okBetCallback, null);
        }

        //검출된 라인의 심볼 애니메이션 정지
        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Character i of the binary string stands for bit Length - 1 - i. A bit maps to reel bit %
        /// Reels.Count and to Symbols row |bit / Reels.Count - (RowCount - 1)|. Example with five
        /// reels and three rows: bit 7 gives reel 2 and row |1 - 2| = 1, while bit 2 gives reel 2
        /// and row 2, matching the reversed order in ApplyResult.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int count = 0;
            int c1 = 0;
            int r1 = 0;

            for (int i = 0; i < index.Length; i++)
            {
                // 1일경우 해당 위치의 symbol win 애니메이션 플레이 
                if (index.Substring(i, 1) == "1")
                {
                    count = index.Length - (i + 1);
                    c1 = count % Reels.Count;
                    r1 = Mathf.Abs((count / Reels.Count) - (RowCount - 1));

                    // On an expanding reel the win animation plays on the reel's WildWin overlay,
                    // whose sprite is hidden, rather than on the symbol underneath.
                    if (isExtendWildIndex[c1])
                    {
                        WildWin[c1].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(WildWin[c1], "Win", true).SetActive(true);
                    }
                    else
                    {
                        Reels[c1].Symbols[r1].GetComponent<SpriteRenderer>().enabled = false;
                        if (ObjectUtil.Find(Reels[c1].Symbols[r1], "Win", true) != null)
                            ObjectUtil.Find(Reels[c1].Symbols[r1], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the bit number directly as the WinBox index, e.g. "101" turns on boxes 0 and 2.
        /// </summary>
        public void ShowWinBox(string index)
        {
            int count = 0;

            for (int i = 0; i < index.Length; i++)
            {
                // 1일경우 해당 위치의 win box 표시
                if (index.Substring(i, 1) == "1")
                {
                    count = index.Length - (i + 1);
                    WinBox[count].SetActive(true);
                }
            }
        }

        public void removeWinbox()
        {
            for (int i = 0; i < WinBox.Length; i++)
            {
                WinBox[i].SetActive(false);
            }
        }

        // 모든 릴에 대한 symbol의 win 애니메이션 중지
        public void stopAllSymbolAni()
        {
            if (m_gm.CurrentSpinData == null)
            {
                return;
            }

            removeWinbox();

            for (int i = 0; i < WildWin.Length; i++)
            {
                WildWin[i].GetComponent<SpriteRenderer>().enabled = true;
                ObjectUtil.Find(WildWin[i], "Win", true).SetActive(false);
            }

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Change", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Change", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);
					if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
						ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
            	}
            }
        }
        
        // 모든 릴에 대한 symbol의 win 애니메이션 중지
        public override void stopSymbolAni()
        {
            removeWinbox();
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < WildWin.Length; i++)
            {
                WildWin[i].GetComponent<SpriteRenderer>().enabled = true;
                ObjectUtil.Find(WildWin[i], "Win", true).SetActive(false);
            }

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if ( Reels[i].FinalValues[j] != WildSym)
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Change", true))
                        ObjectUtil.Find(Reels[i].Symbols[j], "Change", true).SetActive(false);
                }
            }
        }

        /// <summary>
        /// pos uses the same cell layout as the pay bits; the waiting animation replaces the sprite
        /// only when the symbol has a Waiting child.
        /// </summary>
        public void playWaitingSymbolPos2(int pos , int value)
        {
            int c1 = pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
            int r1 = Mathf.Abs((pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count) - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));

            if (ObjectUtil.Find(Reels[c1].Symbols[r1], "Waiting", true))
            {
                Reels[c1].Symbols[r1].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[c1].Symbols[r1], "Waiting", true).SetActive(true);
            }
        }

        //스캐터로 슬롯인디케이터사운드를 낼건지 체크
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int scatterCount = 0;

            bool firstCheck = false;

            activeScatter = false;
            activeScatter1 = false;

            // Both expansion flags are reset here, and checkExtendWild can only raise
            // IsExtendWild, so each result starts clear.
            IsExtendWild = false;
            InExtendWild = false;
            //겹치는 스캐터 찾기
            checkExtendWild();

            for (int i = 0; i < Reels.Count; ++i)
            {
                if (scatterCount >= 2 && i == 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!firstCheck)
                    {
                        // The first slowed reel is where ReelSnap stops force-stopping, so the
                        // scatter anticipation plays out.
                        Reels[i].bSlotIndicateFirst = true;
                        firstCheck = true;
                    }
                }
                else if (scatterCount >= 2 && i == 3)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!firstCheck)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        firstCheck = true;
                    }
                }
                else if (scatterCount >= 2 && i == 4)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!firstCheck)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        firstCheck = true;
                    }
                }

                for (int j = 0; j < RowCount; ++j)
                {
                    int sym = sd.syms[Reels.Count * j + i];
                    if (IsScatter(sym))
                    {
                        ++scatterCount;
                    }
                }
            }
        }

        //리일들이 비동기 로직을 가지므로 요청 시간까지 한번씩 체크
        public override void ReelSnap()
        {
            //프리스핀 시작일때 결과까지 받은 경우
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult)
            {
                return;
            }

            if (InResult)
            {
                // Jumps the spin timer forward and points ActiveReel at reel 0 if no reel has been
                // told to stop yet.
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

            //스캐터 인디케이터 끝나는 릴 번호 찾기
            int end = Reels.Count;
            for (int j = 0; j < Reels.Count; ++j)
            {
                if (Reels[j].bSlotIndicateFirst)
                {
                    end = j;
                    break;
                }
            }

            for (int i = ActiveReel; i < end; ++i)
            {
                CReel reel = Reels[i];
                if (!reel.Completed())
                {
                    //MinimumRotateDistancePredict 값 초기화
                    if (MinimumRotateDistance == reel.MinimumRotateDistance)
                    {
                        // A reel still at the base distance has it zeroed so that it stops
                        // immediately; reels given the anticipation distance keep it.
                        reel.MinimumRotateDistance = 0;
                    }
                    reel.Stop();
                }
            }
        }

        //빅윈 타입 체크 (gameWin, freeSpinwin)
        public override ulong getBigWinPay(int Type)
        {
            ulong totalPay = 0;
            if (Type == (int)EffectType.ReSpinPopup)
            {
                totalPay = GameWin;
            }
            else if (Type == (int)EffectType.FreeSpinBigwin)
            {
                totalPay = FreeSpinTotalWins;
            }
            else
            {
                totalPay = GameWin;
            }

            return totalPay;
        }

        //빅윈 팝업 파이 체크
        public override int BigwinType(int Type)
        {
            float totalPay = 0;

            totalPay = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;


            if (sd.jackpot == 1)
            {
                return (int)CEffect.WinType.HUGE;
            }

            if (totalPay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50))
            {
                return (int)CEffect.WinType.HUGE;
            }
            else if (totalPay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30))
            {
                return (int)CEffect.WinType.SGREAT;
            }
            else if (totalPay >= (float)(SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
            {
                return (int)CEffect.WinType.BIG;
            }

            return (int)CEffect.WinType.NONE;
        }

        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);
        }

        /// <summary>
        /// Moves each jackpot display toward its new value, with 3000 passed as the animation
        /// length; progs needs an entry for each display.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; ++i)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }

        /// <summary>
        /// Clears the line effect flag, then plays the cells of each pay with a negative line. Each
        /// such pay clears the previous animations first, so only the last one stays lit.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int)EffectType.Line] = 0;
            for (int k = 0; k < m_gm.CurrentSpinData.pays.Length; k++)
            {
                PayData data = m_gm.CurrentSpinData.pays[k];
                string binaryPos = Convert.ToString(data.pos, 2);

                if (data.line < 0)
                {
                    stopSymbolAni();

                    MatchLineHide();

                    playSymbolAni(binaryPos);
                }
            }
        }

        /// <summary>
        /// Acts only while the line effect is current: it clears the line count and moves on to the
        /// next effect.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                EffectActive++;
            }
        }

        /// <summary>
        /// Restores a free spin after re-entering the game. If a respin is pending, the expanding
        /// reels are recomputed and their overlays shown at once, and isMissFree stops the next
        /// spin's RemoveWildWin from hiding them.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();

                if (sd.respin == 1)
                {
                    isMissFree = true;

                    checkExtendWild();

                    for (int i = 0; i < isExtendWildIndex.Length; i++)
                    {
                        if (isExtendWildIndex[i])
                        {
                            WildWin[i].SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the bottom UI, swaps the main music for the free-game music and turns on the
        /// free-spin frame.
        /// </summary>
        public override void StartFreeSpin()
        {
            SpinData sd = m_gm.CurrentSpinData;
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            SoundPlayer.Instance.SoundStopByName("Main_BGM");

            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
        }


        /// <summary>
        /// For each pay with a progressive amount, the first jackpot display jumps to 90% of it and
        /// counts up to the full value. Example: prog 1,000,000 starts at 900,000.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].prog > 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong)((double)sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000f);
                }
            }
        }

        //프리스핀일때는 스캐터와 상관없이 익스트라인드 체크
        //프리가 아닐떈 스캐터가 겹치면서 스캐터 빠이페이가 있을때만 체크
        //pays 갯수 체크
        void checkExtendWild()
        {
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < isExtendWildIndex.Length; i++)
            {
                isExtendWildIndex[i] = false;
            }

            //프리스핀이면 인식 결과값에 1인게 들어오는 거니 확률대로 나옴
            if (sd.isFreeSpin && !sd.initFreeSpin)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (sd.extras[i] == 1)
                    {
                        isExtendWildIndex[i] = true;
                        IsExtendWild = true;
                    }
                }
            }
            //프리스핀이 아니면.. 렐이 겹쳐도 라인을 확인해서 라인이 있을때 보여주기
            else if (sd.pays.Length > 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (sd.extras[i] == 1)
                    {
                        if (checkExtendWildPayLine(i))
                        {
                            isExtendWildIndex[i] = true;
                            IsExtendWild = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any set bit of any line pay with line &gt;= 0 falls on reel value, using
        /// column = bit % Reels.Count. Example with five reels: bit 8 lands on reel 3.
        /// </summary>
        bool checkExtendWildPayLine(int value)
        {
            int count = 0;
            int c1 = 0;

            bool isTrue = false;

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData data = m_gm.CurrentSpinData.pays[i];
                string binaryPos = Convert.ToString(data.pos, 2);

                if (data.line > -1)
                {
                    for (int j = 0; j < binaryPos.Length; j++)
                    {
                        if (binaryPos.Substring(j, 1) == "1")
                        {
                            count = binaryPos.Length - (j + 1);
                            c1 = count % Reels.Count;

                            if (value == c1)
                            {
                                isTrue = true;
                            }
                        }
                    }
                }
            }

            return isTrue;
        }

        /// <summary>
        /// Plays the wild sound once, on the first expanding reel. For each wild cell on those
        /// reels it hides the sprite and restarts the row's change state from time 0. The speed is
        /// held at 0 while Play and SetInteger run, then set to 1. Wild symbols must have a Change
        /// child, because the Find result is used without a check.
        /// </summary>
        void playExtendWildAni()
        {
            int once = 0;
            for (int i = 0; i < isExtendWildIndex.Length; i++)
            {
                // 와일 익스트라인드 체크
                if (isExtendWildIndex[i])
                {

                    if (once == 0)
                    {
                        once++;
                        SoundPlayer.Instance.SoundPlayByName("Reels_WildSymbol", 0, false);
                    }

                    for (int row = 0; row < RowCount; row++)
                    {
                        if (Reels[i].RealtimeValues[row] == WildSym)
                        {
                            Reels[i].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            GameObject winAni = ObjectUtil.Find(Reels[i].Symbols[row], "Change", true);
                            winAni.SetActive(true);
                            winAni.GetComponent<Animator>().speed = 0;
                            winAni.GetComponent<Animator>().Play("DL_WildChange0" + (row+1), 0, 0);
                            winAni.GetComponent<Animator>().SetInteger("Wilde", row+ 1);
                            winAni.GetComponent<Animator>().speed = 1;
                    
                            WildBG[i].SetActive(true);
                        }
                    }
                }
            }
        }

        //외부에서 호출용
        public override void SkipClick()
        {
            if( ExtendWildDelay != null )
            {
                SoundPlayer.Instance.SoundStopByName("Reels_WildSymbol");
                ExtendWildDelay.Kill();
                ExtendWildDelay = null;
                StartCoroutine(changExtendWildWin(0));

                SingletonMonoBehaviour<CBottomUI>.Instance.SkipBtnHide();
                for (int i = 0; i < WildBG.Length; i++)
                {
                    WildBG[i].SetActive(false);
                }
            }
        }

        //게임에서 스핀, 무료스핀 버튼 클릭시 CSlot 에서 호출 됨
        public override void SkipResult()
        {
            if (ExtendWildDelay != null)
            {
                SkipClick();
               
            }

            if (InWinCount)
            {
                CGame.Win.SkipCount();
                CTopScene.Instance.CoinAniSkip();
                CEffect.Skip();

                if (EffectActive == 0)
                {
                    InEffectShow = false;
                    EffectActive++;
                }
            }
        }

        /// <summary>
        /// Finishes the wild expansion. It waits fDelay seconds, then waits while a popup or scene
        /// swap is active. It then shows the WildWin overlay on each expanding reel and hides the
        /// change animations. Clearing InExtendWild and calling SpinEndCallback here completes the
        /// spin end that Update held back.
        /// </summary>
        IEnumerator changExtendWildWin(float fDelay = 0.0f)
        {
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            while ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
            {
                yield return null;
            }

            if (ExtendWildDelay != null)
            {
              
                ExtendWildDelay = null;
            }
            for (int i = 0; i < isExtendWildIndex.Length; i++)
            {
                if (isExtendWildIndex[i])
                {
                    WildWin[i].SetActive(true);
                    for (int row = 0; row < RowCount; row++)
                    {
                        if (Reels[i].RealtimeValues[row] == WildSym)
                        {
                            Reels[i].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            GameObject winAni = ObjectUtil.Find(Reels[i].Symbols[row], "Change", true);
                            winAni.SetActive(false);
                        }
                    }
                }
            }
            InExtendWild = false;

            if (SpinEndCallback != null)
            {
                SpinEndCallback.Invoke();
            }

            SingletonMonoBehaviour<CBottomUI>.Instance.SkipBtnHide();
        }

        /// <summary>
        /// When the previous result was a respin, wild sprites on reels with extras 1 are hidden
        /// before the new spin, so only the expanded overlay shows on the reels that stay still.
        /// </summary>
        void RemovieWildSym()
        {
            SpinData sd = m_gm.CurrentSpinData;

            //리스핀일때는 와일드 숨겨진 릴 보여주지 않기
            if (sd != null && sd.respin == 1)
            {
                for (int i = 0; i < Reels.Count; i++)
                {
                    if (sd.extras[i] == 1)
                    {
                        for (int row = 0; row < RowCount; row++)
                        {
                            if (Reels[i].RealtimeValues[row] == WildSym)
                            {
                                Reels[i].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before a respin, overlays are removed only on reels whose extras value is greater than
        /// 1, so reels with extras 1 keep their expanded wild. Before any other spin, every overlay
        /// is removed. While restoring a missed free spin, nothing is removed.
        /// </summary>
        public void RemoveWildWin()
        {
            SpinData sd = m_gm.CurrentSpinData;

            if (sd == null || isMissFree)
            {
                return;
            }

            //리스핀일때는 와일드 숨겨진 릴 보여주지 않기
            if (sd.respin == 1)
            {
                for (int i = 0; i < WildWin.Length; i++)
                {
                    if (sd.extras[i] > 1)
                    {
                        WildBG[i].SetActive(false);
                        WildWin[i].SetActive(false);

                        WildWin[i].GetComponent<SpriteRenderer>().enabled = true;
                        ObjectUtil.Find(WildWin[i], "Win", true).SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < WildWin.Length; i++)
                {
                    WildBG[i].SetActive(false);
                    WildWin[i].SetActive(false);

                    WildWin[i].GetComponent<SpriteRenderer>().enabled = true;
                    ObjectUtil.Find(WildWin[i], "Win", true).SetActive(false);
                }
            }
        }

        /// <summary>
        /// A pending respin counts as free play, as does any free spin before its last one.
        /// </summary>
        public override bool InFreeSpin()
        {
            SpinData sd =  CGameManager.Instance.CurrentSpinData;

            if (sd == null)
            {
                return false;
            }

            if (sd.respin == 1)
            {
                return true;
            }

            if (sd.isFreeSpin && !sd.isEndFreeSpin)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Has no body; Update calls it on every frame of the effect phase before choosing an
        /// effect, so anything added here runs repeatedly.
        /// </summary>
        public void effecetStart()
        {
        }
    }
}
