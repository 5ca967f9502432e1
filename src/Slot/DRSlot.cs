/*
 * Drives one five-reel, three-row slot machine: it stops reels in order, scores the spin, loops
 * the win display, and steps through a queue of end-of-spin effects. The server result enters
 * through ApplyResult, which feeds each reel its column and then prepares scatter acceleration,
 * decorative stack strips and big-symbol overlays. Update is a per-frame state machine over shared
 * flags (InSpin, InBigSymbol, InResult, InEffectShow, InWinCount, InEffectPopup) plus the
 * EffectCount and EffectActive counters, and most methods only set those flags for Update to act
 * on. Grid cells are numbered row-major, so cell = 5 * row + reel, and pay positions arrive as
 * bitmasks over those 15 cells. The cell-to-reel mapping inverts the row because each reel
 * receives its column reversed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.Linq;
using LitJson;
using Spine;
using Spine.Unity;

namespace SytaTo.Slot
{
    /// <summary>
    /// Slot subclass that overrides the CSlot hooks for reel stopping, win display, free spins and
    /// progressive jackpots, and adds merged "big symbol" overlays for winning blocks of one
    /// symbol.
    /// </summary>
    public class DRSlot : CSlot
    {
        /// <summary>
        /// Jackpot digit displays; InitSlot pairs each entry with the BEImgNumber at the same index
        /// in JackPotTextAnimation.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        /// <summary>
        /// Counter animators, filled by InitSlot in the same order as JackpotUI; progressive values
        /// are applied to them by index.
        /// </summary>
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        /// <summary>
        /// One highlight box per grid cell, indexed row-major like the spin symbols, created once
        /// by initWinbox and then only shown or hidden.
        /// </summary>
        private GameObject[] winBoxArray = new GameObject[15];


        /// <summary>
        /// Which sound family the big-symbol opening uses: -1 means none yet, and getStackSym
        /// raises it to 0, 1 or 2 depending on the overlay symbols found in this spin.
        /// </summary>
        public int isBigSymbolType = -1;

        /// <summary>
        /// Effect steps run in numeric order; each value indexes EffectCount, and EffectActive
        /// walks from 0 up to Max.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line = 0,
            BigWin = 1,
            ReSpin = 2,
            ReSpinPopup = 3,
            FreeSpinEnd = 4,
            FreeSpinBigwin = 5,
            LevelUp = 6,
            UnLock = 7,
            FreeSpinInit = 8,
            MoreFree = 9,
            Max = 10,
        }

        /// <summary>
        /// Set by calcPay from the pay entry whose line is -2, and cleared by CheckWin on each
        /// spin.
        /// </summary>
        public ulong jackpotPay;

        public List<int[]> FreeReel;
        public bool isFreeSpin;

        /// <summary>
        /// Twelve single-bit symbol codes; getSym draws random entries from this array to fill the
        /// decorative stack strips.
        /// </summary>
        [HideInInspector]
        public int[] symArray = new int[]{ 0x00000001, 0x00000002, 0x00000004, 0x00000008
                                    , 0x00000010, 0x00000020, 0x00000040, 0x00000080
                                    , 0x00000100, 0x00000200, 0x00000400, 0x00000800};

        public bool skipAddSymbolSound = false;


        private bool activeScatter;
        private bool activeScatter1;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;

        /// <summary>
        /// Parent for the big-symbol overlay prefabs created by the serch methods; it is shown
        /// while overlays play and cleared by removeStackSymLayer.
        /// </summary>
        public GameObject stackSymLayer;
        /// <summary>
        /// Parent under which initWinbox places the 15 win boxes.
        /// </summary>
        public GameObject winboxLayer;

        public int    FirstReelStopCnt;
        public GameObject jackpotAni;

        /// <summary>
        /// Per reel, the symbol that getStackSym chose to stack on that reel, or -1 when none.
        /// </summary>
        public int[] StackSymArray;
        /// <summary>
        /// Five strips of 60 symbol codes each, rebuilt by getStackSym for every result.
        /// </summary>
        public int[,] StackReel;
        /// <summary>
        /// Per reel, true when every row of that reel holds the scatter code; ScatterCheck sets
        /// these and getReelScatterSum counts them.
        /// </summary>
        public bool[] isStackScatter;

        /// <summary>
        /// Per grid cell, true when some pay line with a non-negative line number covers that cell.
        /// </summary>
        private bool[] isHitWinIndexArray;
        /// <summary>
        /// Per grid cell, true when the cell is covered by a big-symbol overlay, so the win display
        /// animates the overlay instead of the single symbol.
        /// </summary>
        public bool[] isbigSymbolArray;

        private const int BEASTMASTER_HIGH1 = 0x000000080;
        private const int BEASTMASTER_HIGH2 = 0x000000100;
        private const int BEASTMASTER_HIGH3 = 0x000000200;
        private const int BEASTMASTER_WILD = 0x000000400;

        /// <summary>
        /// Set to true by each serch method that finds a block; Update reads it after the last reel
        /// stops to decide whether to play the overlay opening before ending the spin.
        /// </summary>
        public bool isCheckBigSymbol = false;
        /// <summary>
        /// While true, Update neither loops the win display nor runs the effect sequencer; it is
        /// cleared again by endBigSymbolOpenAni or ScatterCheck.
        /// </summary>
        private bool InBigSymbol = false;

        public bool isScatterReel = false;
        public bool isReelAccel = false;

        public GameObject normalTitle;
        public GameObject freeSpinTitle;
        public ImageFont FreeSpinCnt;

        public bool skipAdd;

        /// <summary>
        /// Allocates the per-reel and per-cell arrays sized for 5 reels and 15 cells, so it must
        /// run before any result is applied.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                // Each counter formats with thousands separators and accepts values from 0 up to
                // ten trillion.
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            // Assumes freeSpinTitle has a child named "Cnt" carrying an ImageFont; the free-spin
            // counter text is written there.
            FreeSpinCnt = ObjectUtil.Find(freeSpinTitle, "Cnt").GetComponent<ImageFont>();

            StackSymArray = new int[5];
            StackReel = new int[5, 60];
            isStackScatter = new bool[5];
            isHitWinIndexArray = new bool[15];
            isbigSymbolArray = new bool[15];
            freeSpinTitle.SetActive(false);
            // Uses Reels.Count to lay out the boxes, so the reels must already exist when InitSlot
            // runs.
            initWinbox();
        }

        /// <summary>
        /// Resets every per-spin effect flag and the normal reel strips; StartMissFreeSpin calls it
        /// too, which also clears any pending EffectCount entries.
        /// </summary>
        public override void setReelStrip()
        {
            // Ten slots, one for each EffectType value below Max.
            EffectCount = new int[10];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            isFreeSpin = false;

            // Five fixed strips, one per reel, built from the named symbol constants and raw
            // codes.
            ConstReel.Add(new int[]{BEASTMASTER_HIGH3,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000001,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH3,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,0x00000001,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_WILD,BEASTMASTER_HIGH1,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_WILD,BEASTMASTER_HIGH1,0x00000040,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH3,0x00000040});
            ConstReel.Add(new int[]{BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH1,0x00000001,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_WILD,BEASTMASTER_HIGH2,BEASTMASTER_WILD,0x00000040,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH2,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH3,0x00000040,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_WILD,BEASTMASTER_HIGH3,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1});
            ConstReel.Add(new int[]{BEASTMASTER_HIGH2,BEASTMASTER_WILD,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_WILD,0x00000040,0x00000040,BEASTMASTER_HIGH2,0x00000001,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH3,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,0x00000040,0x00000001,0x00000040,BEASTMASTER_WILD,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,0x00000040,BEASTMASTER_HIGH1,0x00000040,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH3,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH3,0x00000040,BEASTMASTER_HIGH1});
            ConstReel.Add(new int[]{BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_WILD,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH1,0x00000001,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_WILD,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_WILD,BEASTMASTER_HIGH2,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH1,0x00000040,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_WILD,0x00000001,BEASTMASTER_HIGH3,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_WILD});
            ConstReel.Add(new int[]{BEASTMASTER_HIGH2,BEASTMASTER_HIGH3,0x00000001,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH1,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH2,BEASTMASTER_HIGH1,0x00000040,0x00000040,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH3,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH3,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_WILD,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,BEASTMASTER_HIGH2,0x00000040,BEASTMASTER_HIGH1,0x00000040,0x00000040});
        }

        /// <summary>
        /// Each frame it either loops the pay-line display, advances the effect queue, or stops
        /// reels one at a time, depending on the shared flags.
        /// </summary>
        public override void Update()
        {
            // The && binds tighter than ||, so the frame is skipped when a popup is open on an
            // existing top scene, or whenever a scene replacement is in progress.
            if(CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
            {
                return;
            }       

            // Win-display loop: runs only while the Line effect is pending and no spin or overlay
            // opening is in progress.
            if (!InSpin && !InBigSymbol && EffectCount[0] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;
                // A redraw happens only when the timer has just been reset, so each period draws
                // once and then waits.
                if (WinShowAge == 0)
                {
                    // Offset 0 is the "all lines together" frame; offsets 1..pays.Length show one
                    // pay each.
                    if (WinOffset == 0)
                    {                  
                        // Only on the first pass, before the sequencer has moved, does it mark the
                        // win count as running and decide whether a big-win popup is pending.
                        if (EffectActive == 0)
                        {
                            InWinCount = true;

                            if(m_gm.CurrentSpinData.isBigwin > 0)
                            {
                                InEffectPopup = true;
                            }
                            else
                            {
                                InEffectPopup =false;
                            }
                        }

                        // A single pay on a spin that starts the free-spin choice skips the line
                        // display and ends the Line effect at once.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            LineEffectEnd();
                        }
                        else {
                            ShowAllPayLine();
                        }
                    }
                    else
                    {
                        ShowEachPayLine();
                    }
                }

                WinShowAge += Time.deltaTime;
                // After each period the offset advances and wraps after the last pay, so 2 pays
                // cycle through offsets 0, 1, 2, 0, and so on.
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
            // Effect sequencer: runs only after a result, with no spin, overlay opening, effect,
            // win count or popup in progress.
            if (!InSpin && !InBigSymbol && InResult && InEffectShow == false && InWinCount == false && InEffectPopup == false)
            {

                // All effect steps are done; the end callback fires once and clears InResult so
                // this block stops running.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        // The gap must rise above zero, so the end fires on the first frame with a
                        // positive deltaTime.
                        FspinGap += Time.deltaTime;

                        if (FspinGap > 0.0f)
                        {
                            InResult    = false;
                            FspinGap    = 0.0f;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    
                    effecetStart();

                    // A step with no pending count is skipped at once, and several empty steps are
                    // passed over one per frame.
                    if (EffectCount[(int)EffectActive] == 0)
                    {
                        EffectActive += 1;
                    }
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;

                        // The Line step is not handed to the show callback because the win-display
                        // loop above handles it and ends it through LineEffectEnd or
                        // ShowEachPayLine.
                        if ((EffectType)EffectActive != EffectType.Line)
                        {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    }
                    else
                    {
                        // Without a show callback a pending step is dropped and the sequence moves
                        // on.
                        EffectCount[EffectActive] = 0;
                        EffectActive += 1;
                    }                 
                }
            }
            else if (InSpin)
            {

                // ActiveReel -1 means no reel has been told to stop; the first stop waits both for
                // the minimum spin time and for the server result.
                if (ActiveReel == -1)
                {                  
                    SpinAge += Time.deltaTime;
                    if (SpinAge > FirstReelStopTime && InResult)
                    {
                        Debug.Log("ActiveReel = 0 ActiveReel = 0");
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
                else if (Reels[ActiveReel].Completed())
                {
                    if (ReelStopCallback != null)
                        ReelStopCallback.Invoke(ActiveReel);

                    ActiveReel++;
                    if (ActiveReel >= Reels.Count)
                    {
                        // After the last reel, the win is scored before choosing between the
                        // overlay opening and an immediate spin end.
                        CheckWin();
                        if (isCheckBigSymbol)
                        {
                            InBigSymbol = true;
                            InSpin = false;
                            // SpinEndCallback is deferred here; endBigSymbolOpenAni invokes it
                            // after the opening animation.
                            playBigSymbolOpenAni();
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
                        Reels[ActiveReel].Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Moves each pay entry with line -2 out of the spin total and into jackpotPay; with
        /// several such entries, jackpotPay keeps the last one while the total loses all of them.
        /// </summary>
        void calcPay(SpinData sd)
        {
            if (sd.pays == null)
                return;

            for (int i = 0; i < sd.pays.Length;i++)
            {
                if (sd.pays[i].line == -2)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay = sd.pays[i].pay;
                }
            }
        }

        /// <summary>
        /// Scores the finished spin: credits the total, updates free-spin text, flags which effect
        /// steps are due, and restarts the sequencer at step 0.
        /// </summary>
        public override void CheckWin()
        {
            // Restarting the display timer and offset makes the next Update redraw the all-lines
            // frame.
            WinOffset = 0;
            WinShowAge = 0.0f;
            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;

            jackpotPay = 0;

            Balance += sd.totalPay;
            GameWin += sd.totalPay;

            float cash = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;

            // Choice spins count toward the free-spin total as well as ordinary free spins.
            if (sd.isFreeSpin || sd.isChoice)
            {
                FreeSpinTotalWins += sd.totalPay;

                

                // When extra free spins are awarded the counters are left unchanged here.
                if (!sd.isReinitFreeSpin)
                {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                    // Remaining spins are total minus used, so freespin 10 and freeindx 3 show 7.
                    FreeSpinCnt.text = (sd.freespin - sd.freeindx).ToString();
                }
            }

            // A non-zero pay makes the Line step pending, which also turns on the win-display loop
            // in Update.
            if (sd.totalPay > 0)
            {
                EffectCount[(int)EffectType.Line] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            if (sd.isChoice)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }

            InResult = true;

            isLevelUpPopup = false;

            // Setting InResult with step 0 hands control to the sequencer in Update once the
            // display and popups are idle.
            EffectActive = 0;

        }

        /// <summary>
        /// Returns true when any cell holds 2048, the same code IsScatter tests for.
        /// </summary>
        bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool isJacpot = false;
            for (int i = 0; i < syms.Length; i++)
            {
                if(syms[i] == 2048)
                {
                    isJacpot = true;
                    break;
                }
            }

            return isJacpot;
        }

        /// <summary>
        /// Stops the three spin sounds and copies each reel's final symbols into its realtime
        /// values so later reads see the landed result.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");

            for (var i = 0; i < Reels.Count; i++)
            {
                
                for (var j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                        Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }         
        }

        /// <summary>
        /// Code 2048 is the only value treated as a scatter by this class.
        /// </summary>
        bool IsScatter (int sym)
        {
            return (sym == 2048);
        }

        /// <summary>
        /// Hides every Animator-bearing child of every visible symbol, row by row for each reel.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (var k =0; k<Reels.Count; k++)
            {
                for (var j= 0; j < RowCount; j ++)
                {
                    stopSymbolAllAni(Reels[k].Symbols[j]);
                }
            }
        }

        /// <summary>
        /// Collects Animators including inactive ones and deactivates each one's GameObject, not
        /// only the component.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            var anis = new List<Animator>();
            go.GetComponentsInChildren(true, anis);
            foreach (var ani in anis)
            {
                ani.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Turns a server result into reel targets and prepares all per-spin data that the reel
        /// stop and win display depend on.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            // Results are ignored while a scene is being replaced or when no game kind is set.
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
                return;


            SpinData spinData = new SpinData(data);
            // The object built by the constructor is replaced by a plain JSON mapping; the Get
            // calls below then add the extra sections from the raw data.
            spinData = JsonMapper.ToObject<SpinData>(data.ToJson());   

            spinData.GetLevelInfo(data);
            spinData.GetMysteryInfo(data);
            spinData.GetEventStatusInfo(data);


            // The result is queued and the next queued spin is taken, so sd is whatever
            // nextSpinData returns, not necessarily this spinData.
            CGameManager.Instance.addSpinData(spinData);
            SpinData sd = CGameManager.Instance.nextSpinData();

            // Pays are sorted by descending pay, so the one-line-at-a-time display shows the
            // largest win first.
            System.Array.Sort(sd.pays,(PayData x,PayData y) => {
                return y.pay.CompareTo(x.pay);
            });

            for (var i = 0; i < Reels.Count; i++)
            {
                int[] symbols = new int[RowCount];

                // Reads one column from the row-major grid: reel 1 of 5 takes cells 1, 6 and 11.
                for (int k = 0; k < RowCount; k++)
                {
                    symbols[k] = sd.syms[Reels.Count * k + i];
     
                }
                // The column is reversed before handing it to the reel, which is why
                // cell-to-symbol lookups elsewhere invert the row.
                Array.Reverse(symbols);

                Reels[i].ApplyResult(symbols);
                (Reels[i] as DRReel).setReelStripPos = 0;
            }

            // ScatterCheck must run before getStackSym, which reads the isReelAccel flag it sets,
            // and setBigSymbol needs the sorted pays.
            ScatterCheck();

            getStackSym();

            levelCheck();

            setBigSymbol();

            InResult = true;        
            
            // Time from spin start to result arrival, reported with the spin event below.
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

            // The flag is set for ongoing free spins but not for the spin that starts them.
            if (!sd.initFreeSpin && sd.isFreeSpin)
                isFreeSpin = true;

            setProgressive(sd.progs);
        }

        /// <summary>
        /// Draws every pay line at once: win boxes on each covered cell, with overlay cells
        /// animated through their big symbol.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();         
            for (int j=0;j< m_gm.CurrentSpinData.pays.Length; j++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[j];

                // transfer binary string from decimal and reverse
                string str = Convert.ToString(pay.pos, 2);
                // Only pays with a line number of 0 or more are drawn; negative lines go through
                // ShowScatterPayLine.
                if (pay.line > -1)
                {
                    int p = 0;
                    for (p = 0; p < str.Length; p++)
                    {
                        if (str.Substring(p, 1) == "1")
                        {
                            // Bit k of pos is character Length-1-k of the binary string, so pos 37
                            // ("100101") marks cells 0, 2 and 5.
                            int k = str.Length-(p+1);
                            ShowWinBox(k);
                            if(isbigSymbolArray[k])
                            {
                                playBigSymbolWinAni(k);
                            }
                            else
                            {
                                playSymbolAni(k);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Draws the single pay at WinOffset - 1 and, the first time, ends the Line step so the
        /// sequencer can move on.
        /// </summary>
        public override void ShowEachPayLine()
        {
            // The first per-line frame moves the sequencer past the Line step while the line loop
            // keeps cycling.
            if (EffectActive == 0 )
            {                 
                InEffectShow = false;
                EffectActive += 1;
            }

            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
                return;

            // During a running free spin, or in auto spin, individual lines are shown only for big
            // wins.
            if (!m_gm.CurrentSpinData.initFreeSpin && m_gm.CurrentSpinData.isFreeSpin && m_gm.CurrentSpinData.respin == 0 && !m_gm.CurrentSpinData.isEndFreeSpin || SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin())
            {
                if (m_gm.CurrentSpinData.isBigwin == 0)
                {
                    return;
                }
            }

            // Offset 0 is handled as the all-lines frame, so the clamp only protects the array
            // index.
            int n = WinOffset - 1;
            if(n < 0)
                n = 0;
            PayData pay = m_gm.CurrentSpinData.pays[n] as PayData;
            // transfer binary string from decimal and reverse
            string str = Convert.ToString(pay.pos, 2);
            

            if (pay.line > -1)
            {
                int p = 0;

                stopSymbolAni();

                for (p = 0; p < str.Length; p++)
                {                    
                    if (str.Substring(p, 1) == "1")
                    { 
                        int k = str.Length - (p + 1);
                        ShowWinBox(k);
                        if (isbigSymbolArray[k])
                        {
                            playBigSymbolWinAni(k);
                        }
                        else
                        {
                            playSymbolAni(k);
                        }
                    }
                }
               
            }
        }

        /// <summary>
        /// Builds the bet table from the server paylines, selects the starting bet, then sends the
        /// bet request whose reply goes to okBetCallback.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;
            // betchans is flattened row after row into one BetTable list.
            for (var i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (var j = 0; m_paylines.betchans[i].Length > j; j++)
                {
                    BetTable.Add((float)m_paylines.betchans[i][j]);
                }
            }

            // 최종 BetchansIndex 로 Bet값 설정하스

            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                // An unlocked bet index, when present, takes priority over the initial total bet.
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }


            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));

            }

            CSlotProtocol.SlotBet().Call(okBetCallback);            
        }

        /// <summary>
        /// Clears every animation child and restores every symbol sprite without touching the win
        /// boxes.
        /// </summary>
        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Plays the one-shot "Win" animation on one cell, hiding the static sprite underneath.
        /// </summary>
        public void playSymbolAni(int pos)
        {
            int reel = 0;
            int row = 0;

            reel = pos % Reels.Count;
            // Maps a row-major cell to a reel slot with the row inverted: with 5 reels and 3 rows,
            // cell 7 is reel 2, slot 1, and cell 12 is reel 2, slot 0.
            row = Mathf.Abs(pos / Reels.Count - (RowCount - 1));

            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
            if(ObjectUtil.Find(Reels[reel].Symbols[row], "Win"))
            {
                ObjectUtil.Find(Reels[reel].Symbols[row], "Win").SetActive(true);
                SkeletonAnimation ani = ObjectUtil.Find(Reels[reel].Symbols[row], "Win").GetComponent<SkeletonAnimation>();
                if(ani)
                {
                    ani.AnimationState.SetAnimation(0, "Win", false);                 
                }
            }
        }

        /// <summary>
        /// Same as the int overload, but for every set bit of a binary string that lists cell
        /// positions.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int pos = 0;
            int reel = 0;
            int row = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    pos = index.Length - (i + 1);
                    reel = pos % Reels.Count;
                    row = Mathf.Abs(pos / Reels.Count - (RowCount - 1));


                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win"))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win").SetActive(true);
                        SkeletonAnimation ani = ObjectUtil.Find(Reels[reel].Symbols[row], "Win").GetComponent<SkeletonAnimation>();
                        if (ani)
                        {
                            ani.AnimationState.SetAnimation(0, "Win", false);             
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Restores each sprite and hides the Win, Waiting, lineEff, Jackpot and JackpotWin
        /// children of every visible symbol.
        /// </summary>
        public void stopAllSymbolAni()
        {
            for (var i = 0; i < Reels.Count; i++)
            {
                for (var j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win").SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting").SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "lineEff"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "lineEff").SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot").SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin").SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Resets the display between pay frames: hides win boxes and the Win, Waiting and
        /// JackpotWin children, and may turn a symbol's Jackpot child back on.
        /// </summary>
        public override void stopSymbolAni()
        {
            removeWinBoxLayer();

            for (var i = 0; i < Reels.Count; i++)
            {                
                for (var j = 0; j < RowCount; j++)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win").SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting").SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin"))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin").SetActive(false);
                    }                

                    // The Jackpot child is shown for final values from 2000 to 3999 that are not
                    // multiples of 2048, so 2048 itself is left off and 2049 is shown.
                    if(Reels[i].FinalValues[j] / 2000 == 1 && Reels[i].FinalValues[j] % 2048 != 0)
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot").SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the one-shot "Waiting" animation on one cell, using the singleton slot's reel and
        /// row counts for the mapping.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int reel = pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
            int row = Mathf.Abs(pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));

            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting").SetActive(true);
            SkeletonAnimation ani = ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting").GetComponent<SkeletonAnimation>();
            if (ani)
            {
                ani.AnimationState.SetAnimation(0, "Waiting", false);            
            }
        }

        /// <summary>
        /// Decides which reels get the long scatter-tease spin, and resets InBigSymbol for the new
        /// result.
        /// </summary>
        public override void ScatterCheck()
        {
            isReelAccel = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int scattercnt = 0;
            bool FirstReel = false;

            InBigSymbol = false;
            

            //스캐터 스탑릴 체크
            for (int i = 0; i < Reels.Count; i++)
            {
                scattercnt = 0;
                isStackScatter[i] = false;
                for (int j = 0; j < RowCount; j++)
                {
                    int sym = sd.syms[Reels.Count * j + i];
                    if (IsScatter(sym))
                    {
                        scattercnt += 1;
                    }
                }
                // A reel counts as stacked only when more than two rows hold the scatter, which
                // with three rows means the whole column.
                if (scattercnt > 2)
                {
                    isStackScatter[i] = true;
                }
            }


            for (int j=0; j < Reels.Count; j++)
            {
                // Reels 0 to 3 slow down after one fully scattered reel to their left, and reel 4
                // needs two: a scatter column on reel 0 alone slows reels 1 to 3.
                if (j < 4)
                {
                    if (getReelScatterSum(j) >= 1)
                    {                        
                        isReelAccel = true;
                        Reels[j].MinimumRotateDistance = MinimumRotateDistancePredict;
                        // Only the leftmost slowed reel is marked, and ReelSnap stops manual
                        // snapping before it.
                        if (!FirstReel)
                        {                            
                            Reels[j].bSlotIndicateFirst = true;
                            FirstReel = true;
                        }
                    }
                }
                else
                {
                    if (getReelScatterSum(j) >= 2)
                    {
                        isReelAccel = true;
                        Reels[j].MinimumRotateDistance = MinimumRotateDistancePredict;
                        if (!FirstReel)
                        {                            
                            Reels[j].bSlotIndicateFirst = true;
                            FirstReel = true;
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// Counts fully scattered reels strictly to the left of the given reel.
        /// </summary>
        private int getReelScatterSum(int reel)
        {
            int ReelSum = 0;
            for(int i=0; i<reel; i++)
            {
                if(isStackScatter[i])
                {
                    ReelSum ++;
                }
            }

            return ReelSum;
        }

        /// <summary>
        /// Marks winning cells, then looks for same-symbol blocks of the four named high symbols to
        /// cover with a single overlay.
        /// </summary>
        public void setBigSymbol()
        {
            if(m_gm.CurrentSpinData.pays.Length < 0)
            {
                return; 
            }

            isBigSymbolType = -1;
            SpinData sd = m_gm.CurrentSpinData;

            searchHitWinIndex();

            // Cells are scanned in ascending order, so a block is always found from its top-left
            // cell, and cells already covered are skipped.
            for(int i=0; i < 15; i++)
            {
                if(sd.syms[i] == BEASTMASTER_HIGH1 || sd.syms[i] == BEASTMASTER_HIGH2 || sd.syms[i] == BEASTMASTER_HIGH3 || sd.syms[i] == BEASTMASTER_WILD)
                {
                    if(isHitWinIndexArray[i] && !isbigSymbolArray[i])
                    {                        
                        searchSymbol(i, sd.syms[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Clears both per-cell arrays and sets isHitWinIndexArray for every cell in any pay with a
        /// line number of 0 or more.
        /// </summary>
        private void searchHitWinIndex()
        {
            for(int j=0; j<isHitWinIndexArray.Length; j++)
            {
                isHitWinIndexArray[j] = false;
                isbigSymbolArray[j] = false;
            }

            for (int j = 0; j < m_gm.CurrentSpinData.pays.Length; j++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[j];
                // transfer binary string from decimal and reverse
                string str = Convert.ToString(pay.pos, 2);
                if (pay.line > -1)
                {
                    int p = 0;
                    int pos = 0;
                    int reel = 0;
                    int row = 0;

                    for (p = 0; p < str.Length; p++)
                    {
                        if (str.Substring(p, 1) == "1")
                        {
                            pos = str.Length - (p + 1);
                            reel = pos % Reels.Count;
                            row = Mathf.Abs(pos / Reels.Count - (RowCount - 1));
                            if(!isHitWinIndexArray[pos])
                            {
                                isHitWinIndexArray[pos] = true; 
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the shapes from largest to smallest and stops at the first match, so a full-grid
        /// block is never split into smaller ones.
        /// </summary>
        private void searchSymbol(int index, int sym)
        {
            bool isBig = false;
            isBig = serch3x5Symbol(index, sym);
            if (!isBig)
            {
                isBig = serch3x4Symbol(index, sym);
            }

            if (!isBig)
            {
                isBig = serch3x3Symbol(index, sym);
            }

            if (!isBig)
            {
                isBig = serch1x3Symbol(index, sym);
            }

            if (!isBig)
            {
                isBig = serch1x2Symbol(index, sym);
            }
        }

        /// <summary>
        /// Matches only from cell 0 and only when all 15 cells hold the symbol and are all winning
        /// cells.
        /// </summary>
        private bool serch3x5Symbol(int index, int sym)
        {
            int row = 0;
            bool isBigSymbol = false;
            bool isBigStart = true;

            SpinData sd = m_gm.CurrentSpinData;

            if (index == 0)
            {
                for (row = 0; row < 15; row++)
                {
                    if (sd.syms[row] != sym || !isHitWinIndexArray[row])
                    {
                        isBigStart = false;
                    }
                }

                if (isBigStart)
                {
                    isBigSymbol = true;
                    isCheckBigSymbol = true;
                }
            }

            if (isBigSymbol)
            {
                Debug.Log("serch3x5Symbol" + sym);
                for (row = 0; row < 15; row++)
                {
                    isbigSymbolArray[row] =  true;
                }

                stackSymLayer.SetActive(true);
                GameObject pf = null;
                pf = getStackSym(sym);
                Vector2 pos = new Vector2(0.0f, 0.0f);

                pf.transform.SetParent(stackSymLayer.transform);

                pf.transform.localPosition = pos;

                // The overlay stays hidden until playBigSymbolOpenAni activates it; only the
                // chosen shape child is turned on.
                pf.SetActive(false);

                GameObject ps = ObjectUtil.Find(pf, "3x5");
                ps.SetActive(true);
                // The name "10" tells playBigSymbolWinAni to animate this overlay for a win on any
                // cell.
                ps.gameObject.name = "10";
            }

            return isBigSymbol;
        }

        void State_Complete(Spine.TrackEntry trackEntry)
        {

        }


        /// <summary>
        /// Checks a 3-row by 4-column block starting at top-row column 0 or 1; the variable reel
        /// steps by 5 and so walks grid rows, while row walks columns.
        /// </summary>
        private bool serch3x4Symbol(int index, int sym)
        {
            int reel = 0;
            int row = 0;
            bool isBigSymbol = false;
            bool isBigStart = true;

            SpinData sd = m_gm.CurrentSpinData;


            if (index == 0 || index == 1)
            {
                for (reel = 0; reel < 3; reel++)
                {
                    for (row = 0; row < 4; row++)
                    {
                        int pos = 5 * reel + (index + row);
                        if (sd.syms[(5 * reel + index + row)] != sym || !isHitWinIndexArray[5 * reel + (index + row)])
                        {

                            isBigStart = false;
                        }
                    }
                }

                if (isBigStart)
                {
                    isBigSymbol = true;
                    isCheckBigSymbol = true;
                }
            }

            if (isBigSymbol)
            {
                Debug.Log("serch3x4Symbol" + sym);
                for (reel = 0; reel < 3; reel++)
                {
                    for (row = 0; row < 4; row++)
                    {
                        isbigSymbolArray[5 * reel + (index + row)]= true;
                    }
                }

                stackSymLayer.SetActive(true);
                GameObject pf = null;
                pf = getStackSym(sym);

                Vector2 pos = new Vector2(0.0f, 0.0f);
                // Each column is 1.52 wide plus a 0.14 gap, so column 1 sits at x = 1.66.
                float posX = 1.52f * index + 0.14f * index;
                pos.x = posX;

                pf.transform.SetParent(stackSymLayer.transform);

                pf.transform.localPosition = pos;

                GameObject ps = ObjectUtil.Find(pf, "3x4");

                pf.SetActive(false);
                ps.SetActive(true);
                ps.gameObject.name = "10";
            }

            return isBigSymbol;
        }

        /// <summary>
        /// Checks a 3 by 3 block whose top-left is column 0, 1 or 2 of the top row; the layout
        /// rules match serch3x4Symbol.
        /// </summary>
        private bool serch3x3Symbol(int index, int sym)
        {
            int reel = 0;
            int row = 0;
            bool isBigSymbol = false;
            bool isBigStart = true;

            SpinData sd = m_gm.CurrentSpinData;


            if (index == 0 || index == 1 || index == 2)
            {
                for (reel = 0; reel < 3; reel++)
                {
                    for (row = 0; row < 3; row++)
                    {
                        if (sd.syms[(5 * reel + index + row)] != sym || !isHitWinIndexArray[5 * reel + (index + row)])
                        {
                            isBigStart = false;
                        }
                    }
                }

                if (isBigStart)
                {
                    isBigSymbol = true;
                    isCheckBigSymbol = true;
                }
            }

            if (isBigSymbol)
            {
                Debug.Log("serch3x3Symbol" + sym);
                for (reel = 0; reel < 3; reel++)
                {
                    for (row = 0; row < 3; row++)
                    {
                        isbigSymbolArray[5 * reel + (index + row)] = true;
                        
                    }
                }

                stackSymLayer.SetActive(true);
                GameObject pf = null;
                pf = getStackSym(sym);

                Vector2 pos = new Vector2(0.0f, 0.0f);
                float posX = 1.52f * index + 0.14f * index;
                pos.x = posX;

                pf.transform.SetParent(stackSymLayer.transform);

                pf.transform.localPosition = pos;

                GameObject ps = ObjectUtil.Find(pf, "3x3");

                pf.SetActive(false);
                ps.SetActive(true);
                ps.gameObject.name = "10";
            }
            return isBigSymbol;
        }

        /// <summary>
        /// Checks a full column of three cells, starting only from a top-row cell, for example
        /// cells 2, 7 and 12 for index 2.
        /// </summary>
        private bool serch1x3Symbol(int index, int sym)
        {
            int reel = 0;
            int row = 0;
            bool isBigSymbol = false;
            bool isBigStart = true;

            SpinData sd = m_gm.CurrentSpinData;
            if (index < 5)
            {
                for (row = 0; row < 3; row++)
                {
                    if (sd.syms[(5 * row + index)] != sym || !isHitWinIndexArray[5 * row + index])
                    {
                        isBigStart = false;
                    }
                }



                if (isBigStart)
                {
                    isBigSymbol = true;
                    isCheckBigSymbol = true;
                }
            }

            if (isBigSymbol)
            {
                Debug.Log("serch3x1Symbol" + sym);
                for (row = 0; row < 3; row++)
                {
                    isbigSymbolArray[5 * row + index] = true;
                }

                stackSymLayer.SetActive(true);
                GameObject pf = null;
                pf = getStackSym(sym);

                Vector2 pos = new Vector2(0.0f, 0.0f);
                float posX = 1.52f * index + 0.14f * index;
                pos.x = posX;

                pf.transform.SetParent(stackSymLayer.transform);

                pf.transform.localPosition = pos;

                GameObject ps = ObjectUtil.Find(pf, "3x1");

                pf.SetActive(false);
                ps.SetActive(true);
                // Named after its column so playBigSymbolWinAni animates it only for wins on that
                // reel.
                ps.gameObject.name = index.ToString();
            }

            return isBigSymbol;
        }

        /// <summary>
        /// Checks two vertically adjacent cells, index and index + 5, starting from the top or
        /// middle row.
        /// </summary>
        private bool serch1x2Symbol(int index, int sym)
        {
            int reel = 0;
            int row = 0;
            bool isBigSymbol = false;
            bool isBigStart = true;

            SpinData sd = m_gm.CurrentSpinData;
            if (index < 10)
            {
                for (row = 0; row < 2; row++)
                {
                    if (sd.syms[(5 * row + index)] != sym || !isHitWinIndexArray[5 * row + index])
                    {
                        isBigStart = false;
                    }
                }



                if (isBigStart)
                {
                    isBigSymbol = true;
                    isCheckBigSymbol = true;
                }
            }

            if (isBigSymbol)
            {
                Debug.Log("serch1x2Symbol" + sym);
                for (row = 0; row < 2; row++)
                {
                    isbigSymbolArray[5 * row + index] = true;
                }

                stackSymLayer.SetActive(true);
                GameObject pf = null;
                pf = getStackSym(sym);

                Vector2 pos = new Vector2(0.0f, 0.0f);
                // Only the column part of index sets x, and a middle-row start moves the overlay
                // down by 1.56.
                float posX = 1.52f * (index%5) + 0.14f * (index%5);
                float posY = 0.0f;
                if(index > 4)
                {
                    posY = -1.56f;
                }
                pos.x = posX;
                pos.y = posY;

                pf.transform.SetParent(stackSymLayer.transform);

                pf.transform.localPosition = pos;

                GameObject ps = ObjectUtil.Find(pf, "2x1");
                pf.SetActive(false);
                ps.SetActive(true);
                ps.gameObject.name = (index%5).ToString();
            }

            return isBigSymbol;
        }

        /// <summary>
        /// Raises the skeleton's alpha from 0 to 1 over about 0.6 seconds, one step per frame, and
        /// ends once it is fully opaque.
        /// </summary>
        IEnumerator PlayFadeOut(SkeletonAnimation ani)
        {
            Color color = ani.skeleton.GetColor();

            float fadeTime = 0;
            color.a = Mathf.Lerp(0.0f, 1f, fadeTime);

            while(color.a < 1.0f)
            {
                fadeTime += (Time.deltaTime / 0.6f);
                color.a = Mathf.Lerp(0.0f, 1f, fadeTime);
                ani.skeleton.SetColor(color);
                yield return null;
            }
        }

        /// <summary>
        /// Creates the overlay prefab for a symbol and updates isBigSymbolType: HIGH3 forces 0,
        /// HIGH1 or HIGH2 set 1 unless it is already 0, and any other code sets 2 only when it is
        /// still -1.
        /// </summary>
        public GameObject getStackSym(int sym)
        {
            GameObject newSymbol = null;

            if (sym == BEASTMASTER_HIGH1)
            {              
                newSymbol = (GameObject)Instantiate(GetSymbolByCode(10001).prfab);
                if(isBigSymbolType != 0)
                {
                    isBigSymbolType = 1;
                }
            }
            else if (sym == BEASTMASTER_HIGH2)
            {
                newSymbol = (GameObject)Instantiate(GetSymbolByCode(10002).prfab);
                if(isBigSymbolType != 0)
                {
                    isBigSymbolType = 1;
                }
            }
            else if (sym == BEASTMASTER_HIGH3)
            {
                newSymbol = (GameObject)Instantiate(GetSymbolByCode(10003).prfab);
                isBigSymbolType = 0;
            }
            else
            {
                newSymbol = (GameObject)Instantiate(GetSymbolByCode(10004).prfab);
                if(isBigSymbolType == -1)
                {
                    isBigSymbolType = 2;
                }
            }
            return newSymbol;
        }

        /// <summary>
        /// Hides the overlay layer and destroys its children, starting from the last child.
        /// </summary>
        public void removeStackSymLayer()
        {
            int i = 0;
            stackSymLayer.SetActive(false);
            i = stackSymLayer.transform.childCount - 1;
            for (; 0 <= i; i--)
            {
                Destroy(stackSymLayer.transform.GetChild(i).gameObject);
            }
        }

        public void removeWinBoxLayer()
        {            
            int i = 0;
            for (i = 0; i < winBoxArray.Length; i ++ )
            {
                winBoxArray[i].SetActive(false);                
            }
        }

        /// <summary>
        /// Creates the 15 win boxes from symbol code 10000, named by cell index, with row 1 column
        /// 2 at (3.32, -1.49).
        /// </summary>
        private void initWinbox()
        {
            int reel = 0;
            int row = 0;
            GameObject newSymbol = null;

            for (int i = 0; i < winBoxArray.Length; i++)
            {
                reel = (i % Reels.Count);
                row = i / Reels.Count;

                newSymbol = (GameObject)Instantiate(GetSymbolByCode(10000).prfab);
                newSymbol.gameObject.name = i.ToString();

                newSymbol.SetActive(false);

                // set image position
                Vector2 pos = new Vector2(0.0f, 0.0f);
                float posX = 1.52f * reel + 0.14f * reel;
                float posY = -1.49f * row;
                pos.x = posX;
                pos.y = posY;
                newSymbol.transform.SetParent(winboxLayer.transform);
                newSymbol.transform.localPosition = pos;
                winBoxArray[i] = newSymbol;
            }
        }

        private void ShowWinBox(int pos)
        {
            winBoxArray[pos].SetActive(true);
        }

        /// <summary>
        /// Plays the opening of the overlays after the reels stop, then schedules the end of the
        /// spin.
        /// </summary>
        private void playBigSymbolOpenAni()
        {
            int j = 0;
            int reel = 0;

            stackSymLayer.SetActive(true);
            GameObject pf = null;
            SpinData sd = m_gm.CurrentSpinData;

            // Type 0 uses its own sound; the others play SymbolOpen and the type-specific sound
            // half a second later.
            if (isBigSymbolType == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("FemaleOpen");
            }
            else                           
            {
                SoundPlayer.Instance.SoundPlayByName("SymbolOpen");
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    playDragonSound();
                });                
            }

            // The symbols under the overlays are hidden a quarter second in, leaving the overlay
            // opening visible before they disappear.
            DOVirtual.DelayedCall(0.25f, () =>
            {
                orgSymbolOff();
            });

            for (j = 0; j < stackSymLayer.transform.childCount; j++)
            {  
                pf = stackSymLayer.transform.GetChild(j).gameObject;
                pf.SetActive(true);

                for (int i = 0; i < pf.transform.childCount; i++)
                {
                    // Every visible shape child restarts its "Open" animation from the beginning.
                    if(pf.transform.GetChild(i).gameObject.activeSelf)
                    pf.transform.GetChild(i).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "Open", false).TrackTime = 0.0f;
                }
            }


            for (int k = 0; k < isbigSymbolArray.Length; k++)
            { 
                int row = 0;
                int r = 0;
                r = k % 5;
                row = 2 - (k / 5);

                // Winning cells outside any overlay whose code is above 64 and below 2048 also
                // play "Open" on their Win child.
                if(isHitWinIndexArray[k] && !isbigSymbolArray[k] && sd.syms[k] > 64 && sd.syms[k] < 2048)
                {
                    Reels[r].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;                    
                    ObjectUtil.Find(Reels[r].Symbols[row], "Win").SetActive(true);
                    SkeletonAnimation ani = ObjectUtil.Find(Reels[r].Symbols[row], "Win").GetComponent<SkeletonAnimation>();
                    if (ani)
                    {                        
                        ani.AnimationState.SetAnimation(0, "Open", false);
                    }
                }
            }

            // After two seconds the deferred spin end runs.
            StartCoroutine(endBigSymbolOpenAni(2.0f));
        }

        /// <summary>
        /// Completes the spin deferred by Update: waits the delay and any popup or scene
        /// replacement, then clears InBigSymbol and invokes SpinEndCallback.
        /// </summary>
        public IEnumerator endBigSymbolOpenAni(float fDelay)
        {
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            while (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
                yield return null;            

            InBigSymbol = false;

            if (SpinEndCallback != null)
            {
                SpinEndCallback.Invoke();
            }
        }

        /// <summary>
        /// Deactivates the reel symbol objects under each overlay, using row = 2 - k / 5 for a
        /// three-row grid.
        /// </summary>
        private void orgSymbolOff()
        {
            int reel = 0;
            int row = 0;
            for (int k = 0; k < isbigSymbolArray.Length; k++)
            {
                reel = k % 5;
                row = 2 - k / 5;

                if (isbigSymbolArray[k])
                {
                    Reels[reel].Symbols[row].SetActive(false);
                }

            }
        }

        /// <summary>
        /// Type 1 picks one of three win sounds at random (suffix 0, 1 or 2), and any type other
        /// than 0 or 1 plays WildOpen.
        /// </summary>
        private void playDragonSound()
        {
            if(isBigSymbolType == 0)
            {
                SoundPlayer.Instance.SoundPlayByName("FemaleOpen");
            }
            else if(isBigSymbolType == 1)
            {
                int r = UnityEngine.Random.Range(0, 3);
                SoundPlayer.Instance.SoundPlayByName("DrangonWin" + r.ToString());
            }
            else
            {
                 SoundPlayer.Instance.SoundPlayByName("WildOpen");
            }
        }

        /// <summary>
        /// Plays "Win" on overlay shapes that cover the given cell's reel: full-width shapes named
        /// "10" always, and column shapes only when their name equals that reel.
        /// </summary>
        private void playBigSymbolWinAni(int pos, bool allWin = false)
        {
            int j = 0;
            int k = 0;

            stackSymLayer.SetActive(true);
            GameObject pf = null;

            bool firstSymWin = false;
            int reel = 0;

                reel = pos % Reels.Count;
                for (j = 0; j < stackSymLayer.transform.childCount; j++)
                {
                    pf = stackSymLayer.transform.GetChild(j).gameObject;
                    for (k = 0; k < pf.transform.childCount; k++)
                    {
                        if (pf.transform.GetChild(k).gameObject.activeSelf)
                        {
                            if (allWin)
                            {
                                // The Win track starts two seconds in rather than at its start.
                                pf.transform.GetChild(k).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "Win", false).TrackTime = 2.0f;
                            }
                            else
                            {
                                if (pf.transform.GetChild(k).gameObject.name == "10")
                                {
                                    if (!firstSymWin)
                                    {
                                        pf.transform.GetChild(k).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "Win", false).TrackTime = 2.0f;
                                    }
                                }
                                else if (pf.transform.GetChild(k).gameObject.name == reel.ToString())
                                {
                                    pf.transform.GetChild(k).GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "Win", false).TrackTime = 2.0f;
                                }
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Returns the first row, skipping rows 0 and 4, whose cell on this reel holds the scatter
        /// code, or -1 when none does.
        /// </summary>
        public int getWildIndex(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int wildIndex = -1;

            for (int j = 0; j < RowCount; j++)
            {
                if (j == 0 || j == 4)
                    continue;

                int sym = sd.syms[Reels.Count * j + reel];
                if (IsScatter(sym))
                {                   
                    wildIndex = j;
                    break;
                }
            }
            return wildIndex;
        }

        /// <summary>
        /// Snaps stopping reels to their results up to, but not including, the first reel marked
        /// for the scatter tease.
        /// </summary>
        public override void ReelSnap()
        {
            // Nothing happens before the result has arrived or during a level-up effect.
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
                return;

            if (InResult)
            {
                // A SpinAge past the start wait, together with ActiveReel 0, lets Update's stop
                // sequence continue from the first reel.
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                    ActiveReel = 0;
            }

            int stopReel = Reels.Count;
            for (int i = 0; i < Reels.Count; i++)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    stopReel = i;
                    break;
                }
            }
            for (int j = ActiveReel; j < stopReel; j++)
            {
                if (!Reels[j].Completed())
                {
                    // Only reels still at the default distance are cut to zero, so a reel given
                    // the longer tease distance keeps it.
                    if (MinimumRotateDistance == Reels[j].MinimumRotateDistance)
                        Reels[j].MinimumRotateDistance = 0.0f;
                    Reels[j].Stop();
                }
            }
        }

        /// <summary>
        /// Free-spin end uses the free-spin total, and every other type uses the current game win.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong winPay = 0;

            if (Type == (int)EffectType.BigWin)
            {
                winPay = GameWin;
            }
            else if (Type == (int)EffectType.FreeSpinEnd)
            {
                winPay = FreeSpinTotalWins;
            }
            else
            {
                winPay = GameWin;
            }

            return winPay;
        }

        /// <summary>
        /// Returns a tier: 3 for a jackpot or at least 50 times the total bet, 2 for 30 times, 1
        /// for 10 times, else 0; with a total bet of 100, a win of 3500 gives 2.
        /// </summary>
        public override int BigwinType(int Type)
        {
            float winPay = 0;
            winPay = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;
            if (sd.jackpot == 1)
            {
                return 3;
            }
            else if (winPay >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50)
            {
                return 3;
            }
            else if (winPay >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30))
            {
                return 2;
            }
            else if (winPay >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// After the base handling, seeds each jackpot counter at 90% of its server value and
        /// animates it up to the full value.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);

            JsonData progsJson = obj["progs"];
            // Expects at least as many progs entries as JackPotTextAnimation counters, since they
            // are read by the same index.
            long[] progs = new long[progsJson.Count];
            progs = JsonMapper.ToObject<long[]>(progsJson.ToJson());
            for (var i = 0; i < JackPotTextAnimation.Count; i++)
            {
                // A prog of 1000000 starts the counter at 900000.
                JackPotTextAnimation[i].setCurrent((ulong)(progs[i] * 0.9));
            }
            setProgressive(progs);
        }

        /// <summary>
        /// Animates each jackpot counter from its current value to the matching progs entry with a
        /// duration argument of 3000.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (var i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }

        /// <summary>
        /// Shows the negative-line pays: clears the Line step so the line loop stops, queues the
        /// scatter sound 1.7 seconds out, and animates the cells of each such pay.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int)EffectType.Line] = 0;
            

            DOVirtual.DelayedCall(1.7f, () => {
                SoundPlayer.Instance.SoundPlayByName("ScatterAni");
            });

            for (int j = 0; j < m_gm.CurrentSpinData.pays.Length; j++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[j];
                // transfer binary string from decimal and reverse
                string str = Convert.ToString(pay.pos, 2);
                if (pay.line < 0)
                {
                    // Each negative pay clears the previous animation, so only the cells of the
                    // last such pay stay animated.
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(str);
                }
            }
        }

        /// <summary>
        /// Ends the Line step only when it is the current step; called at other times it does
        /// nothing.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == (int)EffectType.Line)
            {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                EffectActive += 1;
            }
        }

        /// <summary>
        /// Switches the frame and title to free-spin mode, starts the looping free-game music, and
        /// shows the remaining spin count.
        /// </summary>
        public override void StartFreeSpin()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);

            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
            normalTitle.SetActive(false);
            freeSpinTitle.SetActive(true);

            FreeSpinCnt.text = (sd.freespin - sd.freeindx).ToString();
        }

        /// <summary>
        /// For each pay with a progressive amount, restarts counter 0 from 90% of it and animates
        /// it up to the full amount.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;

            for (int i=0; i < sd.pays.Length;i++)
            {
                if(sd.pays[i].prog > 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000);
                }
            }
        }

        /// <summary>
        /// Rebuilds the decorative stack strips: all five reels get 60 random symbols, then one of
        /// several stack patterns is chosen by a random draw from 0 to 14.
        /// </summary>
        public void getStackSym()
        {
            SpinData sd = m_gm.CurrentSpinData;

            Array.Clear(StackReel,0 ,StackReel.Length);

            int j = UnityEngine.Random.Range(0, 15);            
            int allStackSym = -1;

            for(int i=0; i < StackSymArray.Length; i++)
            {
                StackSymArray[i] = -1;
                for (int k=0; k < 60; k++)
                {
                    StackReel[i, k] =  getSym();
                }
            }

            // A draw of 1 gives every reel the same symbol in a short early run, but not when the
            // scatter tease is active.
            if (j == 1 && !isReelAccel)
            {                     
                allStackSym = getSym();
                for(int i=0; i < StackSymArray.Length; i++)
                {
                    setStackReel(i, allStackSym, 0);
                }
            }
            else if (j == 2 && !isReelAccel)
            {
                allStackSym = getSym();
                for (int i = 0; i < StackSymArray.Length; i++)
                {
                    setStackReel(i, allStackSym, UnityEngine.Random.Range(1, 4));
                }
            }
                      
            else if (j == 3 || j == 4)
            {
                allStackSym = getSym();
                for (int i = 0; i < StackSymArray.Length; i++)
                {
                    // Random.Range(0, 1) with int bounds yields 0, so outside free spins every
                    // reel stacks the 2048 code.
                    if(UnityEngine.Random.Range(0, 1) == 0 && !sd.isFreeSpin)
                    {
                        allStackSym = 2048;
                    }
                      
                    setStackReel(i, allStackSym, UnityEngine.Random.Range(1, 4));
                }
            }       

            else
            {
                // Other draws follow the landed result: cells i, i+5 and i+10 are the top, middle
                // and bottom of reel i.
                for (int i=0; i < StackSymArray.Length; i++)
                {
                    if (sd.syms[i] == sd.syms[i+5] && sd.syms[i+5] == sd.syms[i+10])
                    {
                        StackSymArray[i] = sd.syms[i];

                        if (j == 3)
                        {
                            if(i == 0)
                            {
                                allStackSym = sd.syms[i];
                            }
                            
                            setStackReel(i, allStackSym, 2);
                        }
                        else
                        {
                            allStackSym = sd.syms[i];
                            setStackReel(i, allStackSym, UnityEngine.Random.Range(1, 4));
                        }
                    }
                    else if(sd.syms[i + 5] == sd.syms[i + 10])
                    {
                        StackSymArray[i] = sd.syms[i + 10];
                        setStackReel(i, sd.syms[i + 10], UnityEngine.Random.Range(1, 4));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a random entry of symArray.
        /// </summary>
        private int getSym()
        {
            SpinData sd = m_gm.CurrentSpinData;
            return symArray[UnityEngine.Random.Range(0, symArray.Length - 1)];
        }

        /// <summary>
        /// Fills part or all of one reel's strip with a symbol; type 0 covers a short run from
        /// about reel*3 up to 15 + reel*2 (reel 2: from 6 to 8 up to 18).
        /// </summary>
        public void setStackReel(int reel, int sym, int reelType)
        {
            if(reelType == 0)
            {
                for (int i =  UnityEngine.Random.Range(0,3) + (reel * 3); i < (15 + reel*2); i++)
                {
                    StackReel[reel, i] = sym;
                }
            }

            else if (reelType == 1)
            {
                // Type 1 covers from 6 + reel*7 to the end, so reel 4 is filled from index 34.
                for (int i = (6 + reel * 7); i < 60; i++)
                {
                    StackReel[reel, i] = sym;
                }
            }

            else if (reelType == 2)
            {
                // Type 2 covers from a random start near reel*3 to the end, and any other type
                // fills the whole strip.
                for (int i = UnityEngine.Random.Range(0,3) + (reel * 3); i < 60; i++)
                {
                    StackReel[reel, i] = sym;
                }
            }
            else
            {
                for (int i = 0; i < 60; i++)
                {
                    StackReel[reel, i] = sym;
                }
            }
        }

        public void effecetStart()
        {
        }

        public override void setChoicefromInfo()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
        }

        /// <summary>
        /// Resumes an interrupted free game: a free-spin state restores the chosen kind and
        /// restarts free-spin mode, and a choice state reopens the choice screen.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                ChoiceNum = sd.freekind;                
                setReelStrip();
                StartFreeSpin();
            }
            else if(sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE)
            {
                    SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                    // InEffectShow stays true here, which keeps Update's effect sequencer paused
                    // while the choice screen is open.
                    DRFreespin.instance.init(8);
                    InEffectShow = true;
                    InResult = true;
            }
        }
    }
}
