/*
 * Runs a five-reel, three-row slot machine: Update moves each spin from stopping the reels,
 * through CheckWin, to cycling the winning positions and then walking a queue of effects indexed
 * by EffectType. Grid positions run 0 to 14 row by row, so position p sits on reel p % 5 and row p
 * / 5, and each pay marks its cells as set bits of pay.pos. Win display uses three overlay layers:
 * one for stuck symbols named by grid position, one for stacked H4 symbols named by reel, and one
 * for win boxes. CheckWin fills isH4PayLine, which Update reads on the next frame through
 * setAddBigHighSym. setReelStrip must run before the first CheckWin, because it allocates the
 * arrays that CheckWin and the overlay code index. Jackpot counters are BEImgNumber animators kept
 * in step with JackpotUI by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;


namespace SytaTo.Slot
{
    /// <summary>
    /// Machine-specific CSlot that overrides the spin loop, the win display and the free-spin
    /// handling, and adds stuck and stacked overlay symbols on top of the reels.
    /// </summary>
    public class ZASlot : CSlot
    {
        /// <summary>
        /// Holds the pay of the last pay entry whose line is -1, as taken out of totalPay by
        /// calcPay. CheckWin resets it to 0 at the start of each result.
        /// </summary>
        public ulong lineBetPay;

        /// <summary>
        /// Five strips, one per reel, filled in setReelStrip next to ConstReel.
        /// </summary>
        public List<int[]> FreeReel;
        /// <summary>
        /// Parent of the overlays made by addStickWild. Each child is named by its grid position (0
        /// to 14), and checkStickWild, checkAddWildWin and addSymbolPlayAni find children by that
        /// name.
        /// </summary>
        public GameObject WildHighLayer;
        /// <summary>
        /// Parent of the stacked overlays made by addBigHighSym. Each child is named by its reel (0
        /// to 4), so lookups compare the name with pos % 5.
        /// </summary>
        public GameObject WildHighLayer1;
        public GameObject PickLayer;
        /// <summary>
        /// showWinbox adds one child here for each winning cell it is given. removeWinboxLayer
        /// destroys them all.
        /// </summary>
        public GameObject WinboxLayer;
        /// <summary>
        /// InitSlot makes one JackPotTextAnimation entry for each JackpotUI entry, so the two lists
        /// pair up by index. Every progs array applied to them needs at least that many values.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

        /// <summary>
        /// CheckWin sets this when a line pay includes an H4 cell. While it stays true, Update does
        /// nothing else each frame.
        /// </summary>
        public bool isStickBigSymbol = false;
        /// <summary>
        /// Makes sure setAddBigHighSym runs only once while isStickBigSymbol stays set. CheckWin
        /// clears it with the main flag.
        /// </summary>
        public bool isStartStickBigSymbol = false;
        /// <summary>
        /// setReelStrip resets this to 0 and OnSpinEnd raises it by one each time a spin ends.
        /// </summary>
        public int startOnSoundIndex = 0;

        /// <summary>
        /// Multiplier text object. setReelStrip hides it and initFreeMulText shows it and fills it
        /// in.
        /// </summary>
        public GameObject mulValue;
        /// <summary>
        /// Five entries. initReelStopSonudIndex rebuilds them into a random ordering of reel
        /// indices 0 to 4.
        /// </summary>
        public ReelStopIndex[] reelStopIndexArray;
        /// <summary>
        /// ApplyResult sets this for free spins other than the one that starts the feature. In this
        /// class only setReelStrip sets it back to false.
        /// </summary>
        public bool isFreeSpin = false;
        public bool skipAddSymbolSound = false;

        private bool activeScatter = false;
        private bool activeScatter1 = false;

        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;

        /// <summary>
        /// Lets addBigHighSym play the "StackedH1" sound only once per result, however many stacked
        /// overlays it places. CheckWin and setReelStrip clear it.
        /// </summary>
        private bool isStackedH1PlaySound = false;

        /// <summary>
        /// A 15-cell copy of the result grid used by setAddBigHighSym, in which stuck cells are
        /// replaced with the STICK code.
        /// </summary>
        int[] h4SymbolArray = null;
        /// <summary>
        /// One flag per reel, cleared and then filled by CheckWin through H4SymbolPayCheck, and
        /// read by setAddBigHighSym.
        /// </summary>
        bool[] isH4PayLine = null;
        #region SymbolCode
        /// <summary>
        /// Indexes EffectCount. Update's effect phase walks EffectActive upward from Line (0), so
        /// the declared order is the order effects are shown. None (-1) is never used as an index,
        /// and Max (11) is both the array size and the end marker.
        /// </summary>
        public enum EffectType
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
            StickWild,
            Max,
        }
        /// <summary>
        /// Pairs a reel index with a random sort key so that sorting by the key shuffles the
        /// indices.
        /// </summary>
        public struct ReelStopIndex
        {
            public int index;
            public int random;
        }

        #endregion
        public bool skipAdd = false;



        /// <summary>
        /// For each JackpotUI entry, makes a value counter formatted as "#,###" with a range of 0
        /// to 10,000,000,000,000 and binds it to that UI font.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                // The new entry's index is i only when JackPotTextAnimation starts out empty. A
                // second call would add entries after the existing ones.
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }
        /// <summary>
        /// Resets per-machine state and builds the reel strips. Every array allocated here has a
        /// fixed size of 5 or 15, matching the literal 5 and 15 used in the grid maths elsewhere in
        /// this class.
        /// </summary>
        public override void setReelStrip()
        {
            // EffectType.Max is 11, so this holds one count for each of Line (0) through StickWild
            // (10).
            EffectCount = new int[(int)EffectType.Max + 0];

            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();

            startOnSoundIndex = 0;

            isFreeSpin = false;

            reelStopIndexArray = new ZASlot.ReelStopIndex[5];
            isH4PayLine = new bool[5];
            isStackedH1PlaySound = false;
            mulValue.SetActive(false);
            // Five reels by three rows, stored row by row, so cell row * 5 + reel.
            h4SymbolArray = new int[5 * 3];


            /////      Reel Strip        /////

            ConstReel.Add(new int[] { 2, 1024, 8, 8192, 4, 512, 2, 256, 1, 8192, 16, 4096, 4096, 4096, 1, 2048, 4, 256, 16, 1024, 8, 64, 16, 4096, 4096, 1, 8, 8192, 2, 512, 1, 4096, 16, 64, 4, 4096, 4096, 2, 1024, 8, 2048, 16, 128, 8, 8192, 4, 2048, 16, 32, 4, 1024, 1, 32, 8, 512, 4, 128, 16, 4096, 2, 2048, 8 });
            ConstReel.Add(new int[] { 1, 128, 2, 2048, 4, 64, 8, 4096, 4096, 4096, 2, 512, 4, 32, 16, 1024, 8, 8192, 16, 2, 2048, 1, 256, 16, 4096, 4096, 1, 8192, 4, 1024, 16, 32, 2, 1024, 16, 64, 4, 512, 8, 8192, 4, 2048, 16, 256, 2, 4096, 4096, 8, 512, 4, 16384, 1, 128, 16, 2048, 8, 16384, 2, 1024, 8, 4096, 16 });
            ConstReel.Add(new int[] { 2, 512, 4, 128, 16, 1024, 8, 128, 4, 2048, 8, 256, 4, 4096, 4096, 4096, 4096, 4096, 16, 16384, 8, 1024, 4, 512, 1, 16384, 16, 4096, 4096, 4096, 4, 64, 8, 1024, 2, 1024, 16, 2048, 16, 32, 1, 2048, 2, 4096, 4096, 1, 2048, 2, 16384, 8, 32, 4, 1024, 2, 8192, 4, 256, 16384, 8, 2048, 16, 512, 8, 8192, 16, 8192, 1, 64 });
            ConstReel.Add(new int[] { 4, 2048, 8, 32, 2, 2048, 4, 256, 8, 2048, 1, 16384, 16, 4096, 8, 2048, 1, 16384, 16, 1024, 16, 128, 1, 2048, 1, 128, 512, 8, 4096, 4096, 16, 8192, 32, 4, 512, 64, 512, 16, 16384, 4, 1024, 2, 16384, 8, 4096, 4096, 4096, 16, 1024, 16, 256, 8, 16384, 2, 1024, 4, 4096, 2, 64 });
            ConstReel.Add(new int[] { 2048, 2, 128, 8192, 4, 1024, 8, 2048, 2, 64, 8, 2048, 4, 256, 16, 4096, 4096, 4096, 1, 64, 16, 512, 4, 16384, 2, 32, 16, 16384, 8, 512, 1, 16384, 2, 512, 16, 128, 8, 1024, 4, 256, 2, 16384, 8, 1024, 16, 1024, 4, 4096, 4096, 8, 2048, 16, 4096, 1, 16384, 2, 2048, 16, 1024, 4, 32, 1 });

            /////      Free Spin Reel        Strip /////
            FreeReel.Add(new int[] { 512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64, 64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64 });
            FreeReel.Add(new int[] { 512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256, 64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024, 512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128 });
            FreeReel.Add(new int[] { 256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64, 256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512, 64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512, 64, 128 });
            FreeReel.Add(new int[] { 512, 128, 256, 2048, 128, 64, 128, 4096, 64, 64, 64, 512, 128, 128, 512, 512, 512, 1024, 2048, 256, 64, 1024, 256, 64, 64, 64, 128, 64, 64, 128, 128, 1024, 1024, 1024, 4096, 512, 256, 64, 256, 128, 64, 256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048 });
            FreeReel.Add(new int[] { 256, 512, 4096, 64, 128, 512, 128, 128, 64, 64, 64, 128, 64, 256, 1024, 64, 256, 256, 256, 128, 64, 64, 64, 128, 512, 128, 128, 128, 256, 512, 512, 512, 256, 64, 128, 1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 256, 64, 128, 64, 64 });
        }

        /// <summary>
        /// Drives the machine each frame as a chain of phases, each of which returns before the
        /// next can run: first any pending stacked-symbol placement, then the win-line display,
        /// then the effect queue, and finally the reel stopping.
        /// </summary>
        public override void Update()
        {
            // && binds tighter than ||, so this returns while a popup is open or while a scene
            // replacement is in progress, even when CTopScene.Instance is null.
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
            {
                return;
            }


            // CheckWin sets isStickBigSymbol, and the symbols are added here on the next frame. It
            // returns early until ZAGame.updateCoin clears the flag, a second after the spin ends.
            if (isStickBigSymbol)
            {
                if (!isStartStickBigSymbol)
                {
                    isStartStickBigSymbol = true;
                    setAddBigHighSym();
                }
                return;
            }

            // Win display: runs once the reels have stopped and CheckWin has queued a Line effect.
            // It keeps cycling until LineEffectEnd or ShowScatterPayLine clears that count.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null) return;


                // WinShowAge is 0 only at the start of each display period, so each display step
                // runs once per period and not on every frame.
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0)
                    {
                        // On the first pass the effect queue has not moved yet. The two flags set
                        // here keep the effect phase below from starting while they are true.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;
                            if (m_gm.CurrentSpinData.isBigwin > 0)
                            { InEffectPopup = true; }
                            else
                            { InEffectPopup = false; }
                        }

                        // When the only pay coincides with a free-spin start, the line display is
                        // skipped and the Line effect is closed straight away.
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
                        // WinOffset 1..n shows pay n-1 on its own, while 0 shows every pay at
                        // once.
                        ShowEachPayLine();
                    }
                }

                WinShowAge += Time.deltaTime;
                // Example with 3 pays: the offset goes 0 (all pays), 1, 2, 3, and then, since 4 >
                // 3, back to 0.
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

            // Effect phase: EffectActive steps through EffectCount. A zero count is skipped. A
            // non-zero count sets InEffectShow, which holds the queue until something clears it
            // and advances.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        // FspinGap only grows here, so after any frame with a positive deltaTime
                        // the end callback fires. Clearing InResult keeps this block from running
                        // again.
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
                    effecetStart();

                    if (EffectCount[EffectActive] == 0)
                    {
                        ++EffectActive;
                    }
                    else
                    {
                        if (EffectShowCallback != null)
                        {
                            InEffectShow = true;
                            // Index 0 (Line) is not passed to the callback. ShowEachPayLine or
                            // LineEffectEnd clears InEffectShow for it and moves the queue on.
                            if (EffectActive != 0)
                                EffectShowCallback.Invoke(EffectActive);
                        }
                        else
                        {
                            // With no show callback the pending effect is dropped and the next one
                            // is tried.
                            EffectCount[EffectActive] = 0;
                            ++EffectActive;
                        }
                    }
                }

                return;
            }

            if (!InSpin)
            {
                return;
            }

            // ActiveReel -1 means no reel has been told to stop yet. Reel 0 is stopped only after
            // FirstReelStopTime has passed and InResult is true.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime)
                {
                    if (InResult)
                    {
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
            }
            else
            {
                // Each reel is told to stop only after the one before it has completed, so reels
                // stop left to right. When the last one finishes, the spin ends, CheckWin runs and
                // then the spin-end callback runs.
                if (Reels[ActiveReel].Completed())
                {
                    if (ReelStopCallback != null)
                    {
                        ReelStopCallback.Invoke(ActiveReel);
                    }

                    ActiveReel += 1;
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

        /// <summary>
        /// Takes every pay with line -1 out of totalPay. Example: totalPay 500 with one such pay of
        /// 200 leaves totalPay 300 and lineBetPay 200. It edits the SpinData in place, so it must
        /// run only once per result.
        /// </summary>
        private void calcPay(SpinData sd)
        {
            if (sd.pays == null) return;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -1)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    lineBetPay = (ulong)sd.pays[i].pay;
                }
            }
        }

        /// <summary>
        /// Settles a finished spin. It credits the pay, queues effects in EffectCount, flags the
        /// reels that need stacked H4 overlays, shuffles the stop order, and finally sets InResult
        /// with EffectActive 0, which starts the win and effect phases in Update.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0f;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;
            lineBetPay = 0;

            calcPay(sd);

            // Balance and GameWin get totalPay as calcPay left it, so pays with line -1 are not
            // credited here.
            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            isStickBigSymbol = false;
            isStartStickBigSymbol = false;

            isStackedH1PlaySound = false;

            float betPay = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            int i = 0;


            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;

                if (!sd.isReinitFreeSpin)
                {
                    // Shows progress as index over total, e.g. "3/10". Retrigger results leave the
                    // text unchanged.
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }

            if (sd.totalPay > 0f)
            {
                EffectCount[(int)EffectType.Line] = 1;
            }

            // StickWild (10) comes after FreeSpinInit (8) and MoreFree (9) in the queue, so stuck
            // symbols are handled after the free-spin popups.
            if (sd.initFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
                EffectCount[(int)EffectType.StickWild] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
                EffectCount[(int)EffectType.StickWild] = 1;
            }


            // The flags are cleared first because H4SymbolPayCheck only ever sets them to true.
            for (i = 0; i < isH4PayLine.Length; i++)
            {
                isH4PayLine[i] = false;
            }

            for (i = 0; i < isH4PayLine.Length; i++)
            {
                if (H4SymbolPayCheck(i))
                {
                    // Causes Update, on the next frame, to place the stacked overlays through
                    // setAddBigHighSym before anything else runs.
                    isStickBigSymbol = true;
                }
            }

            initReelStopSonudIndex();
            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;



        }

        /// <summary>
        /// Builds a random ordering of reels 0 to 4. Each index gets a key from 0 to 999 and the
        /// array is sorted by key. Example: keys 512, 37, 900, 640, 5 give the order 4, 1, 0, 3, 2.
        /// Array.Sort is not stable, so the order of equal keys is not fixed.
        /// </summary>
        private void initReelStopSonudIndex()
        {
            System.Array.Clear(reelStopIndexArray, 0, reelStopIndexArray.Length);

            for (int i = 0; i < reelStopIndexArray.Length; i++)
            {
                reelStopIndexArray[i].index = i;
                reelStopIndexArray[i].random = UnityEngine.Random.Range(0, 1000);
            }

            System.Array.Sort(reelStopIndexArray, delegate (ReelStopIndex x, ReelStopIndex y) {
                return x.random.CompareTo(y.random);
            });
        }

        /// <summary>
        /// Returns true as soon as any grid cell holds the JACKPOT symbol code.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool isJacket = false;

            for (int i = 0; i < syms.Length; i++)
            {
                if (syms[i] == (int)SlotSymbol.EnumKind.JACKPOT)
                {
                    isJacket = true;
                    break;
                }
            }

            return isJacket;
        }

        /// <summary>
        /// Stops the four spin loop sounds and copies each reel's FinalValues into RealtimeValues,
        /// so the live values match the result that was shown.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On4");

            startOnSoundIndex++;
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }

        }
        /// <summary>
        /// Returns true only for the WILD symbol code.
        /// </summary>
        bool IsScatter(int sym)
        {
            return (sym == (int)SlotSymbol.EnumKind.WILD);
        }

        /// <summary>
        /// Runs stopSymbolAllAni on every visible cell of every reel.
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
        /// <summary>
        /// Deactivates each Animator's object under go, including inactive ones.
        /// GetComponentsInChildren also returns an Animator on go itself, in which case go is
        /// deactivated too.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator anim = list[i];
                anim.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// After the base parse, marks follow-up free spins (not the one that starts the feature)
        /// and moves the jackpot counters toward the new progressive values.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            base.ApplyResult(data);
            SpinData sd = m_gm.CurrentSpinData;

            if (!sd.initFreeSpin && sd.isFreeSpin)
            {
                isFreeSpin = true;
            }

            setProgressive(sd.progs);

        }

        /// <summary>
        /// Lights every cell of every pay, including pays with line -1. Convert.ToString(pos, 2)
        /// writes the highest bit first, so character j is bit Length-1-j. Example: pos 37 gives
        /// "100101", which lights cells 5, 2 and 0.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];

                string binaryResult = System.Convert.ToString(pay.pos, 2);
                int pos;
                for (int j = 0; j < binaryResult.Length; j++)
                {
                    if (binaryResult.Substring(j, 1) == "1")
                    {
                        pos = binaryResult.Length - (j + 1);
                        // A cell covered by a stacked overlay animates that overlay first.
                        // Otherwise a stuck overlay at the same cell is used. Otherwise the reel
                        // symbol itself is used.
                        if (checkAddBigSymWin(pos))
                        {
                            bigSymbolPlayAni(pos);
                        }
                        else if (checkAddWildWin(pos))
                        {
                            addSymbolPlayAni(pos);
                        }
                        else
                        {
                            playSymbolAni(pos);
                        }
                        // Adds a win box for each lit cell. A cell that appears in several pays
                        // gets a box for each of them.
                        showWinbox(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the single pay at WinOffset-1. Update calls it only when WinOffset is 1 or more.
        /// </summary>
        public override void ShowEachPayLine()
        {
            // The first call releases the Line step of the effect queue, so later effects can play
            // while the lines keep cycling.
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }


            if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0) return;
            PayData pay = m_gm.CurrentSpinData.pays[WinOffset - 1];

            string binaryResult = System.Convert.ToString(pay.pos, 2);

            // Pays with line -1 are skipped here and the previous display stays on screen.
            if (pay.line > -1)
            {
                stopSymbolAni();
                int pos;
                for (int i = 0; i < binaryResult.Length; i++)
                {

                    if (binaryResult.Substring(i, 1) == "1")
                    {
                        pos = binaryResult.Length - (i + 1);
                       
                        if (checkAddBigSymWin(pos))
                        {
                            bigSymbolPlayAni(pos);
                        }
                        else if (checkAddWildWin(pos))
                        {
                            addSymbolPlayAni(pos);
                        }
                        else
                        {
                            playSymbolAni(pos);
                        }
                        showWinbox(pos);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the paylines, flattens the bet channels into BetTable row by row (e.g. [[1,2],[5]]
        /// adds 1, 2, 5), chooses the starting bet index, and then sends the bet request, whose
        /// reply goes to okBetCallback.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;

            for (int i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; j++)
                {
                    BetTable.Add((float)m_paylines.betchans[i][j]);
                }
            }


            // An unlock index of 0 or more takes priority over the index derived from
            // SlotInitTotalBet.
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

        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Switches the stuck overlay at grid position pos from its sprite to its E_WIN child.
        /// </summary>
        public void addSymbolPlayAni(int pos)
        {
            int i = 0;
            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {
                if (WildHighLayer.transform.GetChild(i).name == pos.ToString())
                {

                    WildHighLayer.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_WIN).SetActive(true);

                }
            }
        }

        /// <summary>
        /// Stacked overlays are found by reel, e.g. pos 7 matches the child named "2".
        /// </summary>
        public void bigSymbolPlayAni(int pos)
        {


            int i = 0;
            for (i = 0; i < WildHighLayer1.transform.childCount; i++)
            {
                if (WildHighLayer1.transform.GetChild(i).name == (pos % 5).ToString())
                {
                    WildHighLayer1.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(WildHighLayer1.transform.GetChild(i).gameObject, MachineSymbolBase.E_WIN).SetActive(true);
                }
            }
        }


        /// <summary>
        /// True only when the result cell at pos is H4 and a stacked overlay exists for its reel.
        /// </summary>
        bool checkAddBigSymWin(int pos)
        {
            int i = 0;
            bool ischK = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            if (sd.syms[pos] == (int)SlotSymbol.EnumKind.H4)
            {
                for (i = 0; i < WildHighLayer1.transform.childCount; i++)
                {
                    if (WildHighLayer1.transform.GetChild(i).name == (pos % 5).ToString())
                    {
                        ischK = true;
                    }
                }
            }

            return ischK;
        }

        /// <summary>
        /// True when a stuck overlay exists at grid position pos.
        /// </summary>
        bool checkAddWildWin(int pos)
        {
            int i = 0;
            bool ischK = false;

            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {
                if (WildHighLayer.transform.GetChild(i).name == pos.ToString())
                {
                    ischK = true;
                }
            }

            return ischK;
        }


        /// <summary>
        /// Returns every stuck overlay to its still sprite and hides its WIN, ANI and ADD children.
        /// Each overlay needs all three children, because the lookups are used without a null
        /// check.
        /// </summary>
        public void addSymbolStopAni()
        {
            int i = 0;
            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {

                WildHighLayer.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = true;
                ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_WIN).SetActive(false);
                ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_ANI).SetActive(false);
                ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_ADD).SetActive(false);

            }
        }
        /// <summary>
        /// Hides each stuck overlay's sprite and shows its E_ANI child.
        /// </summary>
        public void addSymbolAniPlay()
        {
            int i = 0;
            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {
                WildHighLayer.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_ANI).SetActive(true);
            }
        }
        /// <summary>
        /// Restores every stacked overlay to its sprite and hides the WIN child and the "ADD" child
        /// that addBigHighSym turned on.
        /// </summary>
        public void bigSymbolStopAni()
        {
            int i = 0;
            for (i = 0; i < WildHighLayer1.transform.childCount; i++)
            {
                WildHighLayer1.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = true;
                ObjectUtil.Find(WildHighLayer1.transform.GetChild(i).gameObject, MachineSymbolBase.E_WIN).SetActive(false);
                ObjectUtil.Find(WildHighLayer1.transform.GetChild(i).gameObject, "ADD" ).SetActive(false);
            }
        }


        /// <summary>
        /// Checks line pays (line &gt; -1) in order and stops at the first whose cells include an
        /// H4 on this reel, recording the hit in isH4PayLine.
        /// </summary>
        bool H4SymbolPayCheck(int reel)
        {
            bool isCheck = false;

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string binaryResult = System.Convert.ToString(pay.pos, 2);


                if (pay.line > -1 && symbolPayCheck(binaryResult, reel, (int)SlotSymbol.EnumKind.H4))
                {
                    isH4PayLine[reel] = true;
                    isCheck = true;
                    break;
                }
            }

            return isCheck;
        }

        /// <summary>
        /// Builds a 15-cell copy of the grid in which cells whose extras entry is STICK become the
        /// STICK code, so a stuck cell never matches sym. It then returns true if any set bit of
        /// index lies on reel and holds sym. Example: bits 2, 7 and 12 all lie on reel 2.
        /// </summary>
        bool symbolPayCheck(string index, int reel, int sym)
        {
            int pos = 0;
            SpinData sd = m_gm.CurrentSpinData;
            bool isCheck = false;
            int i = 0;
            int[] arrSyms = new int[15];
            // sd.syms must have at most 15 entries, and when extras is not empty it must be at
            // least as long as syms.
            System.Array.Copy(sd.syms, arrSyms, sd.syms.Length);
            if (sd.extras.Length > 0)
            {
                for (i = 0; i < sd.syms.Length; i++)
                {
                    if (sd.extras[i] == (int)SlotSymbol.EnumSpinMode.STICK)
                    {
                        arrSyms[i] = (int)SlotSymbol.EnumKind.STICK;
                    }
                }

            }

            for (i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    pos = index.Length - (i + 1);

                    if (pos % 5 == reel && arrSyms[pos] == sym)
                    {
                        isCheck = true;
                    }
                }
            }
            return isCheck;
        }

        /// <summary>
        /// Maps a grid position to a reel cell and shows its E_WIN child. The row is flipped: with
        /// 5 reels and 3 rows, pos 12 goes to Symbols[0] of reel 2 and pos 3 goes to Symbols[2] of
        /// reel 3.
        /// </summary>
        public void playSymbolAni(int pos)
        {
            int reelIndex = 0; int rowIndex = 0;

            reelIndex = pos % Reels.Count;
            rowIndex = System.Math.Abs((pos / Reels.Count) - (RowCount - 1));



            Reels[reelIndex].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = false;
            if (ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], MachineSymbolBase.E_WIN))
            {
                ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], MachineSymbolBase.E_WIN).SetActive(true);
            }

        }

        /// <summary>
        /// Resets the stuck overlays and every reel cell: the sprite is turned back on and the WIN,
        /// WAITING, JACKPOT and JackpotWin children are hidden. Stacked overlays and win boxes are
        /// left as they are.
        /// </summary>
        public void stopAllSymbolAni()
        {
            addSymbolStopAni();
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

                    if (ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WIN))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WIN).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WAITING))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WAITING).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_JACKPOT))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_JACKPOT).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin").SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Like stopAllSymbolAni, but it also resets stacked overlays and destroys win boxes.
        /// Instead of hiding E_JACKPOT, it shows it on cells whose final value is between 2000 and
        /// 3999 and is not a multiple of the JACKPOT code.
        /// </summary>
        public override void stopSymbolAni()
        {
            addSymbolStopAni();
            bigSymbolStopAni();
            removeWinboxLayer();
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {

                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;

                    if (ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WIN))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WIN).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WAITING))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_WAITING).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin").SetActive(false);
                    }
                    if (Reels[i].FinalValues[j] / 2000 == 1 && Reels[i].FinalValues[j] % (int)SlotSymbol.EnumKind.JACKPOT != 0)
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], MachineSymbolBase.E_JACKPOT).SetActive(true);
                    }

                }
            }
        }

        /// <summary>
        /// Takes the row flip from the singleton's reel and row counts. A JACKPOT value shows the
        /// cell's E_WIN child and any other value shows E_WAITING.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {

            int reelIndex = pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
            int rowIndex = Mathf.Abs((pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count) - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));

            if (value == (int)SlotSymbol.EnumKind.JACKPOT)
            {
                Reels[reelIndex].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], MachineSymbolBase.E_WIN).SetActive(true);
            }
            else
            {
                Reels[reelIndex].Symbols[rowIndex].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[reelIndex].Symbols[rowIndex], MachineSymbolBase.E_WAITING).SetActive(true);
            }
        }
        public override void ScatterCheck()
        {

        }

        public override void ReelSnap()
        {
            base.ReelSnap();
        }
        /// <summary>
        /// Free-spin big wins are measured by the running free-spin total. Every other type uses
        /// GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong payValue = 0;

            if (Type == (int)SlotSymbol.EnumBigWinType.Normal)
            {
                payValue = (ulong)GameWin;
            }
            else if (Type == (int)SlotSymbol.EnumBigWinType.Freespin)
            {
                payValue = (ulong)FreeSpinTotalWins;
            }
            else
            {
                payValue = (ulong)GameWin;
            }

            return payValue;
        }
        /// <summary>
        /// Any jackpot wins first. Otherwise the thresholds are checked from highest to lowest.
        /// Example: TotalBet 100 and a pay of 3500 is below 5000 but at least 3000, so it gives
        /// Megawin.
        /// </summary>
        public override int BigwinType(int Type)
        {
            float payValue = 0;
            payValue = getBigWinPay(Type);
            SpinData spinData = m_gm.CurrentSpinData;
            if (CGameManager.Instance.CurrentSpinData.jackpot > 0)
            {
                return (int)CSlot.EnumEventType.Jackpot;
            }
            else if (payValue >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50)
            {
                return (int)CSlot.EnumEventType.Bigwin;
            }
            else if (payValue >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30)
            {
                return (int)CSlot.EnumEventType.Megawin;
            }
            else if (payValue >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10)
            {
                return (int)CSlot.EnumEventType.BigWinpop;
            }    

            return (int)CSlot.EnumEventType.None;
        }
        /// <summary>
        /// Sets each jackpot counter at once to 90% of its progressive value and then lets
        /// setProgressive roll it to the full value. Example: 1,000,000 starts at 900,000.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);
            JsonData ret = obj["progs"];
            long[] progs = new long[ret.Count];
            progs = JsonMapper.ToObject<long[]>(ret.ToJson());

            
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong)(progs[i] * 0.9));
            }

            setProgressive(progs);


        }
        /// <summary>
        /// Moves counter i toward progs[i] with a duration argument of 3000. progs needs at least
        /// as many entries as there are counters.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }
        /// <summary>
        /// Clearing the Line count stops Update's line cycling. Then, for each pay with line -1,
        /// the display is reset and the raw bit string goes to the string overload of
        /// playSymbolAni.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int)EffectType.Line] = 0;
            // 스캐터 연출
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string binaryResult = System.Convert.ToString(pay.pos, 2);

                if (pay.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(binaryResult);
                }
            }

        }

        /// <summary>
        /// Only acts while the queue is still at index 0. It clears the Line count, which ends line
        /// cycling, and moves the queue past Line.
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
        /// Resumes a free-spin session. When extras has more than the 15 grid entries, the tail
        /// holds multiplier data and the multiplier text is rebuilt from it.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
                if (sd.extras.Length > 15)
                {
                    initFreeMulText(sd);
                }
            }
        }

        /// <summary>
        /// Passes true to setStickWild, so stuck overlays are rebuilt without the delayed
        /// endStickWild. That call still happens at once if no new stuck cell is found.
        /// </summary>
        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);

            setStickWild(true);
        }

        /// <summary>
        /// Starts at 1. At each odd index from 15 on that holds ZAMUL+STICK, it adds the next entry
        /// plus 1. Example: pairs (ZAMUL+STICK, 2) and (ZAMUL+STICK, 0) give 1 + 3 + 1 = 5. Each
        /// match needs a following entry.
        /// </summary>
        void initFreeMulText(SpinData sd)
        {
            int i = 0;
            int mul = 1;
            mulValue.SetActive(true);

            for (i = 15; i < sd.extras.Length; i++)
            {
                if (i % 2 != 0 && sd.extras[i] == (long)((int)SlotSymbol.EnumKind.ZAMUL + (int)SlotSymbol.EnumKind.STICK))
                {
                    mul = (int)(mul + sd.extras[i+1]+1);
                }
            }
            mulValue.GetComponent<Text>().text = mul.ToString();
        }

        /// <summary>
        /// Called from Update's effect phase at each step. The body is empty.
        /// </summary>
        public void effecetStart()
        {
        }

        /// <summary>
        /// For each reel flagged in isH4PayLine, uses the stick-masked grid to choose which stacked
        /// overlay sizes to place based on which of rows 0, 1 and 2 (cells i, 5+i, 10+i) hold H4.
        /// </summary>
        void setAddBigHighSym()
        {
            int i = 0;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            System.Array.Clear(h4SymbolArray, 0, h4SymbolArray.Length);
            System.Array.Copy(sd.syms, h4SymbolArray, sd.syms.Length);
            if (sd.extras.Length > 0)
            {
                for (i = 0; i < sd.syms.Length; i++)
                {
                    if (sd.extras[i] == (int)SlotSymbol.EnumSpinMode.STICK)
                    {
                        h4SymbolArray[i] = (int)SlotSymbol.EnumKind.STICK;
                    }
                }

            }


            for (i = 0; i < 5; i++)
            {
                if (isH4PayLine[i])
                {
                    if (h4SymbolArray[i] == (int)SlotSymbol.EnumKind.H4)
                    {
                        // H4 in all three rows becomes one 3-tall overlay starting at row 0.
                        if (h4SymbolArray[i] == h4SymbolArray[5 + i] && h4SymbolArray[i] == h4SymbolArray[10 + i])
                        {
                            addBigHighSym(3, i, 0);

                          
                        }
                        // 2,1,1
                        else if (h4SymbolArray[i] == h4SymbolArray[5 + i])
                        {
                            addBigHighSym(2, i, 0);
                        }
                        // 1,2,1
                        else if (h4SymbolArray[i] == h4SymbolArray[10 + i])
                        {

                            // Rows 0 and 2 with a gap in row 1 become two single overlays.
                            addBigHighSym(1, i, 0);
                            addBigHighSym(1, i, 2);
                        }
                        else
                        {

                            addBigHighSym(1, i, 0);
                        }
                    }
                    else if (h4SymbolArray[5 + i] == (int)SlotSymbol.EnumKind.H4)
                    {
                        if (h4SymbolArray[5 + i] == h4SymbolArray[10 + i])
                        {
                            addBigHighSym(2, i, 1);
                        }
                        else
                        {
                            addBigHighSym(1, i, 1);
                        }
                    }
                    else
                    {
                        // A flagged reel with no H4 in rows 0 or 1 gets a single overlay at row 2.
                        addBigHighSym(1, i, 2);
                    }
                }
            }// for end
        }

        /// <summary>
        /// Makes one stacked overlay. A size of 1 uses the H4 prefab, 2 uses H4X2, and any other
        /// size uses H4X3. The overlay is named by reel so that lookups by pos % 5 find it. It is
        /// placed at the starting row's height, with rows flipped as in playSymbolAni.
        /// </summary>
        void addBigHighSym(int isSize, int reel, int row)
        {
            if (!isStackedH1PlaySound)
            {
                isStackedH1PlaySound = true;
                SoundPlayer.Instance.SoundPlayByName("StackedH1");
            }

            GameObject go = null;
            if (isSize == 1)
            {
                go = GameObject.Instantiate(GetSymbolByCode((int)SlotSymbol.EnumKind.H4).prfab) as GameObject;
            }
            else if (isSize == 2)
            {
                go = GameObject.Instantiate(GetSymbolByCode((int)SlotSymbol.EnumKind.H4X2).prfab) as GameObject;
            }
            else
            {
                go = GameObject.Instantiate(GetSymbolByCode((int)SlotSymbol.EnumKind.H4X3).prfab) as GameObject;
            }

            go.name = reel.ToString();

            int pos = row * 3 + reel;
            Vector2 ReelPos = new Vector2((Reels[reel] as ZAReel).ReelXpos, Reels[reel].SymbolPos[(2) - row].y + 0.035f);

            go.transform.parent = WildHighLayer1.transform;
            go.transform.localPosition = ReelPos;
            go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            go.GetComponent<SpriteRenderer>().sortingOrder = 63;
            // The sprite starts hidden and only the "ADD" child is shown. bigSymbolStopAni later
            // turns the sprite back on.
            go.GetComponent<SpriteRenderer>().enabled = false;
            go.layer = 16;
            ObjectUtil.Find(go, "ADD").SetActive(true);
        }
        /// <summary>
        /// Looks at the 15 grid cells of extras. Each STICK cell without an overlay gets one and
        /// its reel symbol is replaced. The first such cell also plays the sound, clears the Line
        /// effect, resets all displays and lights the overlays that already exist.
        /// </summary>
        public void setStickWild(bool missFree = false)
        {
            int i = 0;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            bool stickKind = false;
            int stickCount = 0;

            for (i = 0; i < 15; i++)
            {
                if (sd.extras[i] == (int)SlotSymbol.EnumSpinMode.STICK && checkStickWild(i))
                {
                    if (!stickKind)
                    {
                        SoundPlayer.Instance.SoundPlayByName("StackedWild");
                        stickKind = true;
                        EffectCount[(int)EffectType.Line] = 0;
                        addSymbolStopAni();
                        bigSymbolStopAni();
                        removeWinboxLayer();
                        stopAllSymbolAni();  // W 심볼들 워유 Ani 끄기

                        // Runs before this loop adds its new overlays, so it lights only the
                        // overlays left from earlier results.
                        allWildAni();  // 워유 심볼들 연출 켜기

                        if (!missFree)
                        {
                            // The StickWild effect is closed one second later. With missFree set,
                            // this path never calls endStickWild.
                            DOVirtual.DelayedCall(1f,delegate {
                                endStickWild();
                                });
                        }

                    }
                    stickCount++;
                    addStickWild(i);


                }
            }

            // With no new stuck cells, the StickWild effect is closed at once.
            if (stickCount == 0)
            {
                endStickWild();
            }
        }

        void allWildAni()
        {
            int i = 0;
            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {
                WildHighLayer.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(WildHighLayer.transform.GetChild(i).gameObject, MachineSymbolBase.E_WIN).SetActive(true);
            }
        }
        /// <summary>
        /// Turns grid cell index into a stuck cell. Example: index 7 is reel 2, row 1, which is
        /// Symbols[1]. The reel symbol is swapped to code 8192 and an overlay of the same code is
        /// placed on top, named by index.
        /// </summary>
        void addStickWild(int index)
        {
            GameObject go = null;
            
            go = GameObject.Instantiate(GetSymbolByCode(8192).prfab) as GameObject;


            int reelN = 0;
            int rowN = 0;

            reelN = index % 5;
            rowN = index / 5;

            ChangeWildSym(reelN, 2 - rowN, 8192);


            Vector2 ReelPos = new Vector2((Reels[reelN] as ZAReel).ReelXpos, Reels[reelN].SymbolPos[(2) - rowN].y);

            go.transform.parent = WildHighLayer.transform;
            go.transform.localPosition = ReelPos;
            go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            go.GetComponent<SpriteRenderer>().sortingOrder = 63;
            go.layer = 16;
            go.name = index.ToString();
            go.GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(go, MachineSymbolBase.E_ADD).SetActive(true);
        }
        /// <summary>
        /// Sends the cell's current object back to CObjectPool before the reel places value in that
        /// row.
        /// </summary>
        public void ChangeWildSym(int reel, int row, int value)
        {
            CObjectPool.Unspawn(Reels[reel].Symbols[row]);
            Reels[reel].ChangeSymbol(row, value, false);
        }
        /// <summary>
        /// True when no stuck overlay has this grid position as its name, which keeps a cell that
        /// is already stuck from getting a second overlay.
        /// </summary>
        bool checkStickWild(int index)
        {
            bool ck = true;
            int i = 0;
            for (i = 0; i < WildHighLayer.transform.childCount; i++)
            {
                if (WildHighLayer.transform.GetChild(i).name == index.ToString())
                {
                    ck = false;
                }
            }

            return ck;
        }


        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, so a lookup by name in the same
        /// frame still finds these children.
        /// </summary>
        public void removeWildHighLayer()
        {
            int i = 0;
            for (i = WildHighLayer.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(WildHighLayer.transform.GetChild(i).gameObject);
            }

        }
        public void removeWildHigh1Layer()
        {
            int i = 0;
            for (i = WildHighLayer1.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(WildHighLayer1.transform.GetChild(i).gameObject);
            }
        }
        /// <summary>
        /// Places a win-box prefab (code 10000) over grid cell index, named by that index. Sorting
        /// order 80 draws it above the overlays, which use 63.
        /// </summary>
        public void showWinbox(int index)
        {

            int reelN = 0;
            int rowN = 0;
            GameObject go = null;
            go = GameObject.Instantiate(GetSymbolByCode(10000).prfab) as GameObject;

            reelN = index % 5;
            rowN = index / 5;



            Vector2 ReelPos = new Vector2((Reels[reelN] as ZAReel).ReelXpos, Reels[reelN].SymbolPos[(2) - rowN].y);

            go.transform.parent = WinboxLayer.transform;
            go.transform.localPosition = ReelPos;
            go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            go.GetComponent<SpriteRenderer>().sortingOrder = 80;
            go.layer = 16;
            go.name = index.ToString();
            go.GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(go, MachineSymbolBase.E_WINBOX_ADD).SetActive(true);
        }
        public void removeWinboxLayer()
        {
            int i = 0;
            for (i = WinboxLayer.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(WinboxLayer.transform.GetChild(i).gameObject);
            }

        }

        public void setReelVisible(bool val)
        {

            for (int i = 0; i < Reels.Count; i++)
            {
                (Reels[i] as ZAReel).setVisible(val);
            }
        }

        /// <summary>
        /// Each pay with a positive prog resets only the first counter to 90% of that value and
        /// rolls it up. When several pays qualify, the last one decides the target.
        /// </summary>
        public void initJackpotCount()
        {
            
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if(sd.pays[i].prog> 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog*0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog ,3000);
                }
            }
        }

        /// <summary>
        /// Tells CGame that the StickWild effect (index 10) is finished.
        /// </summary>
        void endStickWild()
        {
            SingletonMonoBehaviour<CGame>.Instance.OnEffectHide((int)EffectType.StickWild);
        }

    }
}
