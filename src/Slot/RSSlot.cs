/*
 * Runs a five-reel slot round as a per-frame state machine. Update stops the reels one at a time
 * and calls CheckWin, which books the pay and sets flags in EffectCount. Update then walks
 * EffectActive through the EffectType values and hands each flagged effect to EffectShowCallback.
 * A result with positive extras adds a wild respin: ScatterCheck marks the reels,
 * freeWlidSpinIntro shakes them with DOTween, and onWildSpin spins them again. Update stops that
 * respin and runs CheckWin only after it ends. Jackpot counters are filled from the bet reply's
 * "progs" array and count up to the new values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

using SytaTo.Protocol;
using DG.Tweening;

namespace SytaTo.Slot {
    public class RSSlot : CSlot
    {
        enum BWType { NormalWin = 0, BigWin = 1, MegaWin = 2, SuperWin = 3 } // the tiers CEffect shows (10x, 30x, 50x TotalBet)
        #region 전역변수 산언

        /// <summary>
        /// Set by calcPay from the pay entry on line -2 and reset to 0 at the start of each
        /// CheckWin, so it only holds the current result's amount.
        /// </summary>
        public ulong jackpotPay = 0;
        /// <summary>
        /// One strip per reel, filled in setReelStrip alongside ConstReel.
        /// </summary>
        public List<int[]> FreeReel;
        /// <summary>
        /// ScatterCheck sets this only for free spins after the one that starts the bonus. While it
        /// is set, ShowEachPayLine skips the line-by-line cycle unless the spin is a big win.
        /// </summary>
        public bool isFreeSpin;

        public bool skipAddSymbolSound;

        /// <summary>
        /// Set by ScatterCheck when at least one later reel gets the prediction distance. It is
        /// cleared at the start of every ScatterCheck.
        /// </summary>
        bool activeScatter = false;
        bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup;
        public int FirstReelStopCnt;

        /// <summary>
        /// Each entry gets its own counter in InitSlot, and JackPotTextAnimation[i] drives
        /// JackpotUI[i]. Keep both lists in the same order.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

        public GameObject jackpotAni;

        /// <summary>
        /// The values index EffectCount. Update's sequencer moves EffectActive from 0 up to Max, so
        /// member order is the order in which effects are shown. Max sizes the array.
        /// </summary>
        public new enum EffectType
        {
            None = -1,
            Line = 0,       // 라인당 스핀
            BigWin = 1,     // 빅윈, 메가윈, 슈퍼윈
            ReSpin = 2,
            ReSpinPopup = 3,
            FreeSpinEnd = 4,        // 프리 스핀 종료
            FreeSpinBigwin = 5,      // 프리스핀중 빅윈
            LevelUp = 6,
            UnLock = 7,


            FreeSpinInit = 8,
            MoreFree = 9,

            Max = 10,
        };

        /// <summary>
        /// One tween sequence per reel. freeWlidSpinIntro creates them for the shake and
        /// endFreeWildSpin clears the references.
        /// </summary>
        public DG.Tweening.Sequence[] reelAction = new DG.Tweening.Sequence[5];
        /// <summary>
        /// Indexed by reel number. showRainnigEff and endFreeWildSpin touch entries 0 to 4, so it
        /// needs at least five.
        /// </summary>
        public GameObject[] rainingStartEff;
        /// <summary>
        /// Per-reel flags for the wild respin. ScatterCheck rebuilds them from sd.extras on every
        /// result.
        /// </summary>
        public bool[] isFreeWildSpinReel;
        /// <summary>
        /// True while the respin phase runs. Update sets it once the normal stop finishes, and
        /// clears it when lastWildReel completes. It also blocks the effect sequencer and ReelSnap.
        /// </summary>
        public bool InFreeWildSpin;
        /// <summary>
        /// True when the current result carries extras, meaning a wild respin follows the normal
        /// stop.
        /// </summary>
        public bool isFreeWildSpin;
        /// <summary>
        /// Highest marked reel index, set during the intro. Update ends the respin when this reel
        /// reports Completed.
        /// </summary>
        private int lastWildReel;
        #endregion



        public bool skipAdd;

        #region m_gm초기화 되고난 후에 선언부분
        /// <summary>
        /// Adds one animated number per JackpotUI entry and links it to that UI. It also clears the
        /// respin state and allocates the five per-reel wild flags. Because the method appends,
        /// every call adds another set of counters.
        /// </summary>
        public override void InitSlot() {
            

            for (int i = 0; i < JackpotUI.Count; i++) {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            InFreeWildSpin = false;
            isFreeWildSpinReel = new bool[5];
        }
        #endregion

        #region 릴 세팅
        /// <summary>
        /// Resets EffectCount to zeros sized by EffectType.Max and rebuilds both strip lists from
        /// scratch. It also clears isFreeSpin.
        /// </summary>
        public override void setReelStrip() {
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            isFreeSpin = false;



            // The five base strips are identical.
            ConstReel.Add(new int[] { 512, 4, 512, 256, 512, 1, 512, 16, 512, 4, 512, 16, 512, 2, 512, 16, 512, 1, 512, 8, 512, 4, 512, 8, 512, 2, 512, 8, 512, 16, 512, 8, 512, 128, 64, 32, 512, 4, 512, 1, 512, 2 });
            ConstReel.Add(new int[] { 512, 4, 512, 256, 512, 1, 512, 16, 512, 4, 512, 16, 512, 2, 512, 16, 512, 1, 512, 8, 512, 4, 512, 8, 512, 2, 512, 8, 512, 16, 512, 8, 512, 128, 64, 32, 512, 4, 512, 1, 512, 2 });
            ConstReel.Add(new int[] { 512, 4, 512, 256, 512, 1, 512, 16, 512, 4, 512, 16, 512, 2, 512, 16, 512, 1, 512, 8, 512, 4, 512, 8, 512, 2, 512, 8, 512, 16, 512, 8, 512, 128, 64, 32, 512, 4, 512, 1, 512, 2 });
            ConstReel.Add(new int[] { 512, 4, 512, 256, 512, 1, 512, 16, 512, 4, 512, 16, 512, 2, 512, 16, 512, 1, 512, 8, 512, 4, 512, 8, 512, 2, 512, 8, 512, 16, 512, 8, 512, 128, 64, 32, 512, 4, 512, 1, 512, 2 });
            ConstReel.Add(new int[] { 512, 4, 512, 256, 512, 1, 512, 16, 512, 4, 512, 16, 512, 2, 512, 16, 512, 1, 512, 8, 512, 4, 512, 8, 512, 2, 512, 8, 512, 16, 512, 8, 512, 128, 64, 32, 512, 4, 512, 1, 512, 2 });

            // Each free strip has its own length, so the reels differ during free play.
            FreeReel.Add(new int[] { 512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64, 64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64 });
            FreeReel.Add(new int[] { 512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256, 64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024, 512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128 });
            FreeReel.Add(new int[] { 256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64, 256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512, 64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512, 64, 128 });
            FreeReel.Add(new int[] { 512, 128, 256, 2048, 128, 64, 128, 4096, 64, 64, 64, 512, 128, 128, 512, 512, 512, 1024, 2048, 256, 64, 1024, 256, 64, 64, 64, 128, 64, 64, 128, 128, 1024, 1024, 1024, 4096, 512, 256, 64, 256, 128, 64, 256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048 });
            FreeReel.Add(new int[] { 256, 512, 4096, 64, 128, 512, 128, 128, 64, 64, 64, 128, 64, 256, 1024, 64, 256, 256, 256, 128, 64, 64, 64, 128, 512, 128, 128, 128, 256, 512, 512, 512, 256, 64, 128, 1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 256, 64, 128, 64, 64 });
        }
        #endregion

        #region 업데이트
        /// <summary>
        /// Nothing advances while a popup is open or a scene is being replaced. Because &amp;&amp;
        /// binds before ||, the popup test applies only when CTopScene.Instance exists, while scene
        /// replacement alone pauses everything.
        /// </summary>
        public override void Update() {

            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene) {
                return;
            }

            // Win display cycle. It runs after the reels stop for as long as the line effect is
            // flagged.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1) {
                if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null) {
                    return;
                }

                // WinShowAge == 0 marks the start of a display period. WinOffset 0 highlights
                // every paying line at once, and WinOffset n highlights pays[n-1].
                if (WinShowAge == 0) {
                    if (WinOffset == 0) {
                        // On the first pass, before the sequencer has moved, it records whether a
                        // big-win popup must follow. InWinCount and InEffectPopup both hold back
                        // the sequencer below.
                        if (EffectActive == 0) {
                            InWinCount = true;
                           
                            if (m_gm.CurrentSpinData.isBigwin > 0) {
                                InEffectPopup = true;
                            } else {

                                InEffectPopup = false;

                            }
                        }

                        // With one pay and a free-spin start flagged, the line highlight is
                        // skipped and the sequencer moves straight on.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1) {
                            LineEffectEnd();
                        } else {
                            ShowAllPayLine();
                        }

                    } else {
                        ShowEachPayLine();
                    }
                }

                // Example with three pays: WinOffset runs 0, 1, 2, 3 and wraps to 0, one step per
                // WinShowPeriod. The display alternates between all lines and each single line.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod) {
                    WinShowAge = 0;

                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length) {
                        WinOffset = 0;
                    }
                }
            }



            // Effect sequencer. It only runs once a result has been booked and nothing is showing,
            // counting, popping up or respinning.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup && !InFreeWildSpin) {
                // Once every type has been passed, it waits for at least one frame with positive
                // delta time. It then clears InResult and fires OnEffectEnd and EffectEndCallback.
                // With no callback set, it stays in this state.
                if (EffectActive >= (int)EffectType.Max) {
                    if (EffectEndCallback != null) {
                        FspinGap += Time.deltaTime;
                        if (FspinGap > 0) {
                            InResult = false;
                            FspinGap = 0;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                } else {
                    effecetStart();
                    // Types with a zero count are skipped. A flagged type sets InEffectShow and
                    // goes to the callback, except Line, which is shown by the cycle above and
                    // advanced by LineEffectEnd or ShowEachPayLine. Without a callback, the flag
                    // is dropped.
                    if (EffectCount[EffectActive] == 0) {
                        EffectActive++;
                    } else if (EffectShowCallback != null) {
                        InEffectShow = true;
                        if (EffectActive != (int)EffectType.Line) {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    } else {
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }

                // Returning here keeps the reel-stop logic below from running while effects are
                // sequenced.
                return;
            }


            if (!InSpin) {
                return;
            }

            // -1 means no reel has been told to stop yet.
            if (ActiveReel == -1) {

                SpinAge += Time.deltaTime;
                if (InFreeWildSpin) {

                    // During the respin, all marked reels stop together through Stop1 after 1.5
                    // seconds. Setting ActiveReel to Reels.Count moves control to the completion
                    // check below.
                    if (SpinAge > 1.5f && InResult) {
                        for (int i = 0; i < isFreeWildSpinReel.Length; i++) {
                            if (isFreeWildSpinReel[i]) {
                                (Reels[i] as RSReel).Stop1();
                                ActiveReel = Reels.Count;
                            }
                        }
                    }
                } else {
                    // Normal play only starts stopping once the result has arrived and
                    // FirstReelStopTime has passed.
                    if (SpinAge > FirstReelStopTime && InResult) {
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
            } else {
                if (InFreeWildSpin) {
                    // The respin ends when the highest marked reel completes. Only then is the win
                    // booked and SpinEndCallback fired.
                    if (Reels[lastWildReel].Completed()) {
                        InFreeWildSpin = false;
                        endFreeWildSpin();
                        InSpin = false;
                        CheckWin();
                        if (SpinEndCallback != null) {
                            SpinEndCallback.Invoke();
                        }
                        return;
                    }
                } else {
                    // Reels stop strictly in order: each Stop is issued only after the previous
                    // reel completes.
                    if (Reels[ActiveReel].Completed()) {
                        if (ReelStopCallback != null) {
                            ReelStopCallback.Invoke(ActiveReel);
                        }

                        ActiveReel++;
                        // After the last reel stops, a plain result is booked at once. A result
                        // with extras first starts the wild intro, and CheckWin waits until the
                        // respin finishes.
                        if (ActiveReel >= Reels.Count) {
                            InSpin = false;

                            if (!isFreeWildSpin) {
                                InSpin = false;
                                CheckWin();
                                if (SpinEndCallback != null) {
                                    SpinEndCallback.Invoke();
                                }
                            } else {
                                InFreeWildSpin = true;
                                freeWlidSpinIntro();
                            }

                        } else {
                            Reels[ActiveReel].Stop();
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Takes jackpot pays (line -2) out of totalPay so they are not added to the balance with
        /// line wins. Example: totalPay 1500 with a jackpot pay of 1000 leaves 500 and sets
        /// jackpotPay to 1000. The SpinData is changed in place, so this must run once per result.
        /// </summary>
        void calcPay(SpinData sd) {
            if (sd.pays == null) {
                return;
            }
            for (int i = 0; i < sd.pays.Length; i++) {
                if (sd.pays[i].line == -2) { //잭팟
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay = sd.pays[i].pay;
                }
            }
        }

        #region CheckWin
        /// <summary>
        /// Books the result and arms the effect sequencer. It resets the win cycle, adds the pay
        /// without the jackpot part to Balance and GameWin, and flags effects in EffectCount.
        /// </summary>
        public override void CheckWin() {
            
            WinOffset = 0;
            WinShowAge = 0;
            ReelEffectActive(false);



            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            calcPay(sd);

            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            float totalBet = (float)CSlot.Instance.TotalBet;

            if (sd.isFreeSpin) {
                FreeSpinTotalWins += sd.totalPay;
                if (!(sd.isReinitFreeSpin)) {
                    // Shows the free-spin counter as index/total. On a retrigger the text is left
                    // unchanged.
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }
            #region 이펙트 카운트
            // This method only sets counts for Line, FreeSpinInit, FreeSpinEnd and MoreFree.
            if ((float)sd.totalPay > 0) {
                EffectCount[(int)EffectType.Line] = 1;
            }

            if (sd.isBigwin > 0) {
            }

            if (sd.initFreeSpin) {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }

            if (sd.isEndFreeSpin) {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            if (isJackpotAni()) {
            }

            if (sd.isReinitFreeSpin) {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }

            if (sd.Levelup) {
            }

            if (sd.UnLockKind > 0) {
            }
            #endregion

            // InResult true with EffectActive 0 lets Update's sequencer start from Line on the
            // next frame.
            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;

            return;
        }
        #endregion

        #region iService
        /// <summary>
        /// Scans the result symbols and stops at the first value 2048. It returns false when none
        /// is present.
        /// </summary>
        private bool isJackpotAni() {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool isCheck = false;
            for (int i = 0; i < syms.Length; i++) {
                if (syms[i] == 2048) {
                    isCheck = true;
                    break;
                }
            }
            return isCheck;
        }
        #endregion

        /// <summary>
        /// Stops the three reel-spin sounds. It then copies each reel's FinalValues into
        /// RealtimeValues, so later reads such as setDimmed see the landed symbols.
        /// </summary>
        public override void OnSpinEnd() {
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");
            for (int r = 0; r < Reels.Count; r++) {
                for (int i = 0; i < Reels[r].FinalValues.Length; i++) {
                    Reels[r].RealtimeValues[i] = Reels[r].FinalValues[i];
                }
            }
        }

        /// <summary>
        /// 256 is the only value treated as scatter here. ScatterCheck and getWildIndex both rely
        /// on it.
        /// </summary>
        bool IsScatter(int sym) {
            return (sym == 256);
        }

        /// <summary>
        /// Disables every Animator object under each visible symbol cell.
        /// </summary>
        public void allSymbolStopAin() {
            for (int r = 0; r < Reels.Count; r++) {
                for (int j = 0; j < RowCount; j++) {
                    stopSymbolAllAni(Reels[r].Symbols[j]);
                }
            }
        }

        /// <summary>
        /// Includes inactive children and the object itself, so a symbol that carries its own
        /// Animator is deactivated entirely.
        /// </summary>
        public void stopSymbolAllAni(GameObject go) {
            List<Animator> anis = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, anis);

            for (int i = 0; i < anis.Count; i++) {
                Animator ani = anis[i];
                ani.gameObject.SetActive(false);
            }
        }

        #region ShowAllPayLine
        /// <summary>
        /// First puts every symbol in its Lose state, then overlays Win on each line pay's
        /// positions. Scatter (-1) and jackpot (-2) pays are left to ShowScatterPayLine.
        /// </summary>
        public override void ShowAllPayLine() {
            stopSymbolAni();
            playLoseAni();
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++) {

                PayData pd = m_gm.CurrentSpinData.pays[i];

                // pos is a bitmask of winning cells, turned into a binary string for
                // playSymbolAni.
                string index = System.Convert.ToString(pd.pos, 2);

                if (pd.line > -1) {
                    playSymbolAni(index);
                }
            }
        }
        #endregion

        #region ShowEachPayLine
        public override void ShowEachPayLine() {
            // 라인  -1 스캐터  -2 잭팟
            if (EffectActive == 0) {
                InEffectShow = false;
                EffectActive++;
            }
            if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0) {
                return;
            }

            // In free spins or auto spin, the one-line-at-a-time display is shown only for big
            // wins.
            if (isFreeSpin || CGame.Instance.IsAutoSpin()) {
                if (m_gm.CurrentSpinData.isBigwin == 0) {
                    return;
                }
            }

            // WinOffset 1 to pays.Length maps to pays[0] to pays[Length-1]. Update wraps it to 0
            // beyond that.
            PayData pd = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string index = System.Convert.ToString(pd.pos, 2);

            if (pd.line > -1) {
                stopSymbolAni();
                playLoseAni();
                playSymbolAni(index);
            }
        }

        #endregion

        #region IService

        /// <summary>
        /// Takes the paylines from the game manager and flattens the bet channels into BetTable. It
        /// then selects a bet and sends SlotBet, whose reply goes to okBetCallback.
        /// </summary>
        public override void setEnterProtocol() {

            m_paylines = CGameManager.Instance.Paylines;

            Line = m_paylines.payline;

            // Row by row, so {{100,200},{500}} appends 100, 200, 500. BetTable is not cleared
            // first.
            for (int i = 0; m_paylines.betchans.Length > i; i++) {
                for (int j = 0; m_paylines.betchans[i].Length > j; j++) {
                    BetTable.Add(m_paylines.betchans[i][j]);
                }
            }

            //배팅세팅
            if (CGameManager.Instance.UnlockBetIndex > -1) {
                // An unlocked bet index takes priority over matching the stored initial total bet.
                BetSet(CGameManager.Instance.UnlockBetIndex);
            } else {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CSlotProtocol.SlotBet()
                .Call(okBetCallback
                ,null, false
                );
        }

        #endregion

        #region Reel
        #region MatchLineHide

        /// <summary>
        /// Uses stopAllSymbolAni, which also hides the lineEff and Jackpot overlays that
        /// stopSymbolAni leaves alone.
        /// </summary>
        public override void MatchLineHide() {
            stopAllSymbolAni();
        }
        #endregion

        #region playSymbolAni
        /// <summary>
        /// The string is most-significant bit first, so character i is bit n = Length-(i+1). With
        /// five reels and five rows, "1000000" gives n = 6, reel 6 % 5 = 1 and row |6 / 5 - 4| = 3.
        /// Bits 0 to 4 therefore fall on the bottom row.
        /// </summary>
        public override void playSymbolAni(string index) {
            int row = 0;
            int reel = 0;
            for (int i = 0; i < index.Length; i++) {

                if (index.Substring(i, 1) == "1") {
                    row = index.Length - (i + 1);
                    reel = (row % Reels.Count);
                    row = Mathf.Abs(((row / Reels.Count) - (RowCount - 1)));

                    // The symbol sprite is hidden so the Win child shows in its place, and any
                    // Lose overlay on that cell is removed.
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true)) {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(true);
                    }

                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Lose", true)) {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Lose", true).SetActive(false);

                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Restores every sprite and hides all five overlay children. A child missing from a cell
        /// is skipped.
        /// </summary>
        public void stopAllSymbolAni() {
            for (int i = 0; i < Reels.Count; i++) {
                for (int j = 0; j < RowCount; j++) {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true).SetActive(false);

                    }
                }
            }
        }

        #region stopSymbolAni
        /// <summary>
        /// Like stopAllSymbolAni, but it keeps the lineEff and Jackpot overlays.
        /// </summary>
        public override void stopSymbolAni() {
            for (int i = 0; i < Reels.Count; i++) {
                for (int j = 0; j < RowCount; j++) {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true)) {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true).SetActive(false);

                    }
                }
            }
        }

        /// <summary>
        /// Only cells that have a Lose child swap their sprite for it; the others keep showing the
        /// sprite.
        /// </summary>
        public void playLoseAni() {
            for (int i = 0; i < Reels.Count; i++) {
                for (int j = 0; j < RowCount; j++) {
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true)) {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[i].Symbols[j], "Lose", true).SetActive(true);

                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears Waiting overlays on the first value reels. value must not exceed Reels.Count, and
        /// the call does nothing when a wild respin follows.
        /// </summary>
        public void StopWaitingAni(int value) {
            if (isFreeWildSpin) {
                return;
            }
            for (int i = 0; i < value; i++) {
                for (int j = 0; j < RowCount; j++) {

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true)) {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);

                    }
                }
            }
        }
        #region playWaitingSymbolPos2

        public void playWaitingSymbolPos2(int pos, int value) {
            // Here row holds the reel index and reel holds the row index. Example with five reels
            // and five rows: pos 7 gives reel 2 and row |1 - 4| = 3. The Waiting child must exist
            // because Find is not checked.
            int row = pos % CSlot.Instance.Reels.Count;
            int reel = Mathf.Abs(((pos / CSlot.Instance.Reels.Count) - (CSlot.Instance.RowCount - 1)));
            Reels[row].Symbols[reel].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[row].Symbols[reel], "Waiting", true).SetActive(true);
        }
        #endregion

        #region ScatterCheck
        /// <summary>
        /// Runs on each new result. It resets the free and respin flags and marks wild reels: every
        /// positive extras[i] marks reel i % 5, so extras[7] &gt; 0 marks reel 2.
        /// </summary>
        public override void ScatterCheck() {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int reel = -1;

            isFreeWildSpin = false;
            isFreeSpin = false;

            for (int i = 0; i < isFreeWildSpinReel.Length; i++) {
                isFreeWildSpinReel[i] = false;
            }
            if (sd.initFreeSpin == false && sd.isFreeSpin) {
                isFreeSpin = true;
            }

            if (sd.extras.Length > 0) {
                isFreeWildSpin = true;
                for (int i = 0; i < sd.extras.Length; i++) {
                    if (sd.extras[i] > 0) {
                        reel = i % 5;
                        isFreeWildSpinReel[reel] = true;
                    }
                }
            }

            int Count = 0;
            bool snapValue = false;
            

            activeScatter = false;
            activeScatter1 = false;
            // Before counting reel i, it checks whether at least two scatters landed on earlier
            // reels. If so, reels 2 to 4 get the prediction distance, and the first of them is
            // flagged bSlotIndicateFirst. Example: scatters on reels 0 and 1 trigger this for
            // reels 2, 3 and 4, with reel 2 flagged.
            for (int i = 0; i < Reels.Count; i++) {
                if (Count >= 2 && i == 2) {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (!snapValue) {
                        Reels[i].bSlotIndicateFirst = true;
                        snapValue = true;
                    }

                } else if (Count >= 2 && i == 3) {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (!snapValue) {
                        Reels[i].bSlotIndicateFirst = true;
                        snapValue = true;
                    }
                } else if (Count >= 2 && i == 4) {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (!snapValue) {
                        Reels[i].bSlotIndicateFirst = true;
                        snapValue = true;
                    }
                }

                for (int j = 0; j < RowCount; j++) {


                    // Rows 0 and 4 are never counted toward prediction.
                    if (j == 0 || j == 4) {
                        continue;
                    }

                    int value = sd.syms[(Reels.Count * j) + i];
                    if (IsScatter(value)) {
                        Count++;
                       
                    }
                }
            }

        }

        /// <summary>
        /// Returns the first counted row of the reel whose symbol passes IsScatter, or -1 when
        /// there is none.
        /// </summary>
        public int getWildIndex(int reel) {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int index = -1;
            for (int i = 0; i < RowCount; i++) {
                if (i == 0 || i == 4) {
                    continue;
                }

                int value = sd.syms[(Reels.Count * i) + reel];
                if (IsScatter(value)) {
                    index = i;
                    break;
                } 
            }
            return index;
        }
        #endregion

        #region ReelSnap
        public override void ReelSnap() {
            // A quick stop is only honoured once the result is in and no respin or level-up effect
            // is running.
            if (!CSlot.Instance.InResult || InFreeWildSpin || InLevelUpEffect) {
                return;
            }

            if (InResult) {
                // Puts the timer past the first-stop wait and starts the stop chain at reel 0 if
                // it had not started.
                SpinAge = 0.51f;
                if (ActiveReel < 0) {
                    ActiveReel = 0;
                }
            }
            // Reels from the first anticipation reel onward keep spinning, so the predicted reels
            // still end on their own.
            int endIndex = Reels.Count;
            for (int i = 0; i < Reels.Count; i++) {
                if (Reels[i].bSlotIndicateFirst) {
                    endIndex = i;
                    break;
                }
            }


            for (int i = ActiveReel; i < endIndex; i++) {
                if (Reels[i].Completed()) {
                    continue;
                }
                // A reel still at the base distance has it cleared before stopping, while
                // predicted reels keep theirs. Update's ordered completion check then continues
                // from ActiveReel.
                if (MinimumRotateDistance == Reels[i].MinimumRotateDistance) {
                    Reels[i].MinimumRotateDistance = 0;
                }
                Reels[i].Stop();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Type 5 (free-spin big win) measures the whole free-spin total. Every other type uses
        /// GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type) {
            ulong pay = 0;

            if (Type == 3) {
                pay = GameWin;
            } else if (Type == 5) {
                pay = FreeSpinTotalWins;
            } else {
                pay = GameWin;
            }

            return pay;
        }

        #region BigWin
        /// <summary>
        /// A jackpot result always ranks SuperWin. Otherwise the pay is compared with 50, 30 and 10
        /// times TotalBet. Example: TotalBet 100 with a pay of 3500 meets 3000 but not 5000, so it
        /// returns MegaWin.
        /// </summary>
        public override int BigwinType(int Type) {
            float pay = 0;

            pay = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;

            if (sd.jackpot == 1) {
                return (int)BWType.SuperWin;
            }
            if (pay >= CSlot.Instance.TotalBet * 50) //슈퍼윈
            {
                return (int)BWType.SuperWin;
            } else if (pay >= CSlot.Instance.TotalBet * 30) {
                return (int)BWType.MegaWin;
            } else if (pay >= CSlot.Instance.TotalBet * 10) {
                return (int)BWType.BigWin;
            }
            return (int)BWType.NormalWin;

        }

        /// <summary>
        /// Reads the "progs" array from the bet reply and starts each counter at 90% of its value,
        /// then counts up through setProgressive. Example: 1,000,000 starts at 900,000. progs must
        /// have at least as many entries as there are counters.
        /// </summary>
        public override void okBetCallback(JsonData obj) {
            base.okBetCallback(obj);

            JsonData d = obj["progs"];
            long[] Prog = new long[d.Count];
            Prog = JsonMapper.ToObject<long[]>(d.ToJson());

            for (int i = 0; i < JackPotTextAnimation.Count; i++) {
                JackPotTextAnimation[i].setCurrent((ulong)(Prog[i] * 0.9));
            }


            setProgressive(Prog);
        }

        /// <summary>
        /// Moves counter i toward progs[i] with a duration argument of 3000.
        /// </summary>
        public void setProgressive(long[] progs) {
            for (int i = 0; i < JackPotTextAnimation.Count; i++) {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }

        #endregion

        #region scatter pay
        /// <summary>
        /// Drops the Line flag so the line cycle stops, and switches the reel backgrounds on. Each
        /// non-line pay clears all highlights before drawing its own, so with several such pays
        /// only the last stays shown.
        /// </summary>
        public override void ShowScatterPayLine() {
            EffectCount[(int)EffectType.Line] = 0;
            (CGame.Instance as RSGames).setReelBG(true);
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++) {

                PayData pd = m_gm.CurrentSpinData.pays[i];

                string index = System.Convert.ToString(pd.pos, 2);

                if (pd.line < 0) {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(index);
                }
            }
        }
        #endregion

        /// <summary>
        /// Acts only on the first pass: it clears the Line flag and lets the sequencer move on.
        /// </summary>
        public override void LineEffectEnd() {
            if (EffectActive == 0) {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                EffectActive++;
            }

        }

        #region 프리스핀

        /// <summary>
        /// Resumes an interrupted bonus only when it is the free-spin kind, resetting the title
        /// first.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd) {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN) {
                RSFreespin.setFreeSpinTitle(0);
                StartFreeSpin();
               
            }
        }

       




        /// <summary>
        /// Shows the bottom UI animation, starts the free-game music and enables the free-spin
        /// frame.
        /// </summary>
        public override void StartFreeSpin() {
            CBottomUI.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            CSlot.Instance.FreeSpinFrame.SetActive(true);

        }
        /// <summary>
        /// Tears down the respin visuals for all five reels. It turns off the reel backgrounds and
        /// plays the Wild sound. Sequence references are dropped, not killed, since they have
        /// already finished by this point.
        /// </summary>
        void endFreeWildSpin() {
            (CGame.Instance as RSGames).setReelBG(false);
            SoundPlayer.Instance.SoundPlayByName("Wild", 0, false);
            for (int i = 0; i < reelAction.Length; i++) {
                reelAction[i] = null;
                (CGame.Instance as RSGames).FreeAcc[i].SetActive(false);
                rainingStartEff[i].SetActive(false);
            }
        }

        /// <summary>
        /// cnt counts the marked reels. Each marked reel then gets ten down-up-centre shakes plus
        /// one more, at 0.18 s each, for 11 × 0.18 = 1.98 s. All sequences start together, and only
        /// the final tween of the last marked reel calls onWildSpin, so the respin starts once.
        /// With no marked reel, onWildSpin is never called.
        /// </summary>
        public void freeWlidSpinIntro() {
            int cnt = 0;
            int tempCnt = 0;
            lastWildReel = -1;
            RSFreespin.setFreeSpinTitle(1);
            (CGame.Instance as RSGames).setReelBG(true);
            SoundPlayer.Instance.SoundPlayByName("WildSpinIntor", 0, false);
            for (int i = 0; i < reelAction.Length; i++) {
                reelAction[i] = DOTween.Sequence();
                (CGame.Instance as RSGames).FreeAcc[i].SetActive(false);
                if (isFreeWildSpinReel[i]) {
                    (CGame.Instance as RSGames).FreeAcc[i].SetActive(true);
                    (CGame.Instance as RSGames).ReelBG[i].SetActive(false);
                    cnt++;

                }
            }

            for (int i = 0; i < reelAction.Length; i++) {
                if (isFreeWildSpinReel[i]) {
                    for (int j = 0; j < 10; j++) {
                        reelAction[i].Append(Reels[i].transform.DOLocalMoveY(-0.05f, 0.07f).SetEase(Ease.InOutSine));
                        reelAction[i].Append(Reels[i].transform.DOLocalMoveY(0.05f, 0.07f).SetEase(Ease.InOutSine));
                        reelAction[i].Append(Reels[i].transform.DOLocalMoveY(0f, 0.04f).SetEase(Ease.InOutSine));
                    }
                    tempCnt++;
                    lastWildReel = i;
                    reelAction[i].Append(Reels[i].transform.DOLocalMoveY(-0.05f, 0.07f).SetEase(Ease.InOutSine));
                    reelAction[i].Append(Reels[i].transform.DOLocalMoveY(0.05f, 0.07f).SetEase(Ease.InOutSine));
                    if (cnt == tempCnt) {
                        reelAction[i].Append(Reels[i].transform.DOLocalMoveY(0f, 0.04f).SetEase(Ease.InOutSine).OnComplete(onWildSpin));
                    } else {
                        reelAction[i].Append(Reels[i].transform.DOLocalMoveY(0f, 0.04f).SetEase(Ease.InOutSine));
                    }


                }
            }

        }

        /// <summary>
        /// Turns rain effects off everywhere, then back on only for marked reels.
        /// </summary>
        public void showRainnigEff() {
            for (int i = 0; i < isFreeWildSpinReel.Length; i++) {
                rainingStartEff[i].SetActive(false);
                if (isFreeWildSpinReel[i]) {
                    rainingStartEff[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Re-enters the spin state with no reel stopped and the timer at zero. Each marked reel
        /// gets the fixed result array and spins again, and Update stops them after 1.5 seconds.
        /// </summary>
        private void onWildSpin() {

            InSpin = true;
            InFreeWildSpin = true;
            ActiveReel = -1;
            SpinAge = 0f;
            RSFreespin.setFreeSpinTitle(0);
            int[] syms = new int[5] { 512, 128, 64, 32, 512 };
            stopAllSymbolAni();
            for (int i = 0; i < isFreeWildSpinReel.Length; i++) {

                if (isFreeWildSpinReel[i]) {

                    Reels[i].ApplyResult(syms);
                    Reels[i].SymbolScaleReset();
                    Reels[i].Spin();
                }
            }

        }
        #endregion


        #region 잭팟 테스트용

        /// <summary>
        /// 잭팟 테스트용
        /// </summary>
        public void initJackpotAni() {
            // Only the first counter is driven. For each pay carrying a prog value, it jumps to
            // 90% of that value and counts up to it, so the last such pay wins.
            SpinData sd = m_gm.CurrentSpinData;

            for (int j = 0; j < sd.pays.Length; j++) {
                if (sd.pays[j].prog > 0) {
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[j].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[j].prog, 3000);
                }
            }

        }
        #endregion


        /// <summary>
        /// 딤드 처리용
        /// </summary>
        /// <param name="clear"></param>
        public void setDimmed(bool clear = false) {
            // clear restores white on every symbol. Otherwise only cells whose value is strictly
            // between 16 and 256 are tinted grey, for example 32, 64 and 128 but not 16, 256 or
            // 512. Other cells keep their current colour.
            for (int r = 0; r < Reels.Count; r++) {
                for (int j = 0; j < RowCount; j++) {
                    if (clear) {
                        Reels[r].Symbols[j].GetComponent<SpriteRenderer>().material.color = Color.white;
                    } else {

                        if (Reels[r].RealtimeValues[j] > 16 && Reels[r].RealtimeValues[j] < 256) {
                            Reels[r].Symbols[j].GetComponent<SpriteRenderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Update calls this hook on every sequencer step, before it checks the current effect's
        /// count.
        /// </summary>
        public void effecetStart() {






        }
    }
}
