/*
 * Drives one five-reel slot game: it holds the reel strips, stops the reels in turn, credits each
 * spin result, and then runs a list of numbered post-spin effects. Update is the per-frame state
 * machine. It stops each reel as the previous one completes, calls CheckWin to set flags in
 * EffectCount, cycles the win-line display, and steps EffectActive through the flags so the host
 * callbacks run one effect at a time. Shared flags (InSpin, InResult, InEffectShow, InWinCount,
 * InEffectPopup) gate each stage. Pay positions arrive as bitmasks, which playSymbolAni and
 * checkWinWildPay turn into reel and row cells. Timed DOTween calls and coroutines run the
 * free-spin counter and wild animations outside the frame loop.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class BESlot : CSlot
    {

        /// <summary>
        /// Jackpot share of the current result. calcPay sets it and CheckWin resets it to 0 on
        /// every spin.
        /// </summary>
        public ulong jackpotPay;

        /// <summary>
        /// Second set of five strips, filled next to ConstReel in setReelStrip.
        /// </summary>
        public List<int[]> FreeReel;

        /// <summary>
        /// Count passed to BEFreespin.Show when a pending choice-type free game is resumed.
        /// </summary>
        public const int FreeSpinReInit = 12;

        public bool isFreeSpin;

        public bool skipAddSymbolSound;

        /// <summary>
        /// Indices into EffectCount. Update visits them in ascending order, and Max (11) both
        /// matches the array length and ends the effect pipeline.
        /// </summary>
        public enum EffectType : int
        {
            None = -1,
            Line = 0,
            FreeSpinAcount = 1,
            BigWin = 2,
            ReSpin = 3,
            ReSpinPopup = 4,
            FreeSpinEnd = 5,
            FreeSpinBigwin = 6,
            LevelUp = 7,
            UnLock = 8,
            FreeSpinInit = 9,
            MoreFree = 10,
            Max = 11
        }

        private bool activeScatter;

        private bool activeScatter1;

        public bool istReelMinimumRotateDistance;

        public bool isLevelUpPopup;

        public int mulAniIndex;

        public int mulAniCount;

        public GameObject FreeAccount;

        public ImageFont FreeAcountText;

        public int startOnSoundIndex;

        public bool isFreeSpinWildAni;

        public bool isFreeSpinWildAniStart;

        /// <summary>
        /// One flag per reel, set by checkWinWildPay and read by setFreeWild to decide which reels
        /// get a wild animation.
        /// </summary>
        private bool[] freeSpinWildIndex;

        /// <summary>
        /// True when the current result has a pay with line -2. ApplyResult sets it, and
        /// ShowEachPayLine reads it.
        /// </summary>
        private bool isCoinPayLine;

        public List<Text> JackpotUI = new List<Text>();

        /// <summary>
        /// Pays with a positive mul, collected by FreeCount and stepped through by
        /// FreeCountPayLine.
        /// </summary>
        private List<PayData> muls = new List<PayData>();

        public List<Sprite> CoinImgFont;

        public ImageFont coinimg;

        public bool skipAdd;

        /// <summary>
        /// Ten multipliers applied to the bet in initCoinImgFont, giving one coin sprite per entry.
        /// </summary>
        private int[] coinMul = new int[10]
        {
            6,
            12,
            18,
            30,
            60,
            120,
            180,
            300,
            600,
            3000
        };

        public override void setReelStrip()
        {
            // The length of 11 matches EffectType.Max, so every index the Update pipeline visits
            // exists.
            EffectCount = new int[11];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            CoinImgFont = new List<Sprite>();

            startOnSoundIndex = 0;

            isFreeSpin = false;
            isFreeSpinWildAni = false;
            isFreeSpinWildAniStart = false;
            // Sized for five reels. freeWildAni also assumes five reels through its i % 5.
            freeSpinWildIndex = new bool[5];

            // Each list holds one strip per reel, and both lists are rebuilt from scratch on every
            // call.
            ConstReel.Add(new int[] { 512, 64, 32, 128, 16, 1024, 4, 256, 8, 128, 32, 64, 128, 32768, 4, 256, 8, 64, 4, 128, 32768, 8, 512, 32, 64, 1024, 16, 64, 256, 32768, 32, 8, 2048, 2048, 2048, 2048, 2048, 2048, 256, 16 });
            ConstReel.Add(new int[] { 64, 128, 16, 4096, 64, 16, 512, 4, 8, 1024, 128, 32, 4, 128, 2048, 2048, 2048, 2048, 256, 512, 8, 1024, 32, 128, 4096, 16, 64, 128, 8, 64, 16, 512, 128, 2048, 2048, 2048, 2048, 2048, 2048, 32, 256, 4 });
            ConstReel.Add(new int[] { 512, 8, 1024, 64, 32, 4096, 4, 64, 32768, 128, 8, 4096, 4, 64, 32768, 32, 128, 1024, 16, 256, 128, 16, 64, 32, 32768, 1024, 8, 128, 512, 16, 256, 32, 64, 4, 2048, 2048, 2048, 2048, 2048, 2048 });
            ConstReel.Add(new int[] { 128, 16, 256, 1024, 32, 256, 4, 64, 128, 8, 16, 1024, 64, 32, 512, 128, 8, 4, 64, 4096, 512, 4, 128, 8, 1024, 64, 32, 16, 128, 64, 4096, 16, 8, 512, 2048, 2048, 2048, 2048, 2048, 2048 });
            ConstReel.Add(new int[] { 512, 8, 64, 32, 32768, 64, 16, 256, 32, 128, 4, 8, 1024, 2048, 2048, 2048, 2048, 128, 4, 512, 16, 64, 4, 256, 32768, 16, 1024, 4, 128, 64, 8, 32, 2048, 2048, 2048, 2048, 2048, 2048, 2048, 8 });

            FreeReel.Add(new int[] { 512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64, 64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64 });
            FreeReel.Add(new int[] { 512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256, 64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024, 512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128 });
            FreeReel.Add(new int[] { 256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64, 256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512, 64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512, 64, 128 });
            FreeReel.Add(new int[] { 512, 128, 256, 2048, 128, 64, 128, 4096, 64, 64, 64, 512, 128, 128, 512, 512, 512, 1024, 2048, 256, 64, 1024, 256, 64, 64, 64, 128, 64, 64, 128, 128, 1024, 1024, 1024, 4096, 512, 256, 64, 256, 128, 64, 256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048 });
            FreeReel.Add(new int[] { 256, 512, 4096, 64, 128, 512, 128, 128, 64, 64, 64, 128, 64, 256, 1024, 64, 256, 256, 256, 128, 64, 64, 64, 128, 512, 128, 128, 128, 256, 512, 512, 512, 256, 64, 128, 1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 256, 64, 128, 64, 64 });
        }

        private void Start()
        {
            // Strips must exist before the pool and the symbols are built, so this call runs
            // first.
            setReelStrip();

            InitPool();

            SymbolSizePlusMargin = SymbolSize + MarginSize;
            DampingHeight = 0f;

            MatchLineHide();
            SetInitLine();
            SetFrameBG();
            // Balance sync and the enter request run only when the user Id is not "0". InitBingo
            // runs in either case.
            if (GameUser.Instance.Id != "0" && GameUser.Instance.Coin >= 0UL)
            {
                Balance = GameUser.Instance.Coin;

                if (CTopScene.Instance != null)
                    CTopScene.Instance.Balance.ChangeTo(Balance, 1.5f);

                // Loads paylines and bets, then sends the bet request whose reply reaches
                // okBetCallback.
                setEnterProtocol();
            }

            InitBingo();
        }

        public void InitFreeCount()
        {
            // FreeCount and SkipClick write to FreeAcountText, so this lookup must have run before
            // either is used.
            FreeAcountText = ObjectUtil.Find(FreeAccount, "Value").GetComponent<ImageFont>();
            FreeAcountText.text = "0";

            FreeAccount.SetActive(false);
        }

        /// <summary>
        /// Resumes a free game already in progress. A plain free spin restores ChoiceNum and starts
        /// the free-game music. A pending choice opens the BEFreespin popup and sets InEffectShow
        /// and InResult, so Update waits instead of starting the effect pipeline.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                ChoiceNum = sd.freekind;

                StartFreeSpin();
            }
            else if (sd.freegame == SpinData.PLAYER_FREEGAME_CHOICE)
            {
                CBottomUI.Instance.AnimationHide();
                
                BEFreespin.Show(FreeSpinReInit);

                InEffectShow = true;

                InResult = true;
            }
        }
        
        public override void Update()
        {
            // 팝업이 너무 많이 열려있어도 업데이트 멈추게
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
                return;

            // 광클해도 스핀버튼 return으로 막아놔서 게임 상태가 예외적으로 넘어감
            if (CGameManager.Instance.GameKind < 1)
                return;

            // FreeSpinAcount is handled ahead of the normal pipeline. As soon as a result is idle
            // with flag 1 set, callback 1 fires directly.
            if (InSpin == false && InEffectShow == false && InResult && EffectCount[1] == 1)
            {
                InWinCount = true;
                InEffectShow = true;

                EffectShowCallback.Invoke(1);
                return;
            }

            // While effect 1 is showing, every later stage of Update is held back until
            // InEffectShow clears.
            if (InEffectShow == true && EffectCount[1] == 1)
            {
                return;
            }


            // Set by CheckWin when a wild lies on a winning line. setFreeWild starts once, and
            // Update then idles until freeWildAniEnd clears the flag.
            if (isFreeSpinWildAni)
            {
                if (!isFreeSpinWildAniStart)
                {
                    isFreeSpinWildAniStart = true;
                    setFreeWild();
                }

                return;
            }

            if (InSpin == false)
            {
                if (EffectCount[0] == 1)
                {

                    // The win-line display needs the pays array, so a missing result leaves the
                    // display untouched this frame.
                    if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                        return;

                    // WinShowAge is 0 only at the start of each display period, so each page is
                    // drawn once, not every frame.
                    if (WinShowAge == 0f)
                    {
                        // WinOffset 0 draws all lines together. Offset k from 1 upward draws
                        // pays[k-1] alone in ShowEachPayLine.
                        if (WinOffset == 0)
                        {
                            if (EffectActive == 0)
                            {
                                if (m_gm.CurrentSpinData.isBigwin > 0)
                                    InEffectPopup = true;
                                else
                                    InEffectPopup = false;

                                InWinCount = true;
                            }

                            // With free spins starting and the scatter pay as the only pay, the
                            // line display is skipped and the pipeline moves straight on.
                            if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[9] == 1)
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
                            if (EffectCount[9] == 1)
                            {
                                if (m_gm.CurrentSpinData.isBigwin > 0)
                                    ShowEachPayLine();
                                else
                                    LineEffectEnd();
                            }
                            else
                            {
                                ShowEachPayLine();
                            }
                        }
                    }

                    WinShowAge += Time.deltaTime;

                    // Cycles the pages. With 3 pays the offset goes 0,1,2,3 and then wraps to 0,
                    // showing all, each of the three, then all again.
                    if (WinShowAge > WinShowPeriod)
                    {
                        WinShowAge = 0f;
                        WinOffset++;

                        if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                        {
                            WinOffset = 0;

                        }
                    }
                }
            }

            // The pipeline moves only when no spin, effect, win count or popup is active and a
            // result has been credited.
            if (InSpin == false && InResult == true && InEffectShow == false && InWinCount == false && InEffectPopup == false)
            {
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        // The gap is checked after adding deltaTime against 0, so the end callback
                        // fires on the first frame with a positive delta.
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
                    effecetStart();

                    // Steps with no flag are skipped one per frame. EffectActive is left alone for
                    // flagged steps until the effect's handler advances it.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive += 1;
                    }
                    else
                    {
                        if (EffectShowCallback != null)
                        {
                            InEffectShow = true;

                            // Step 0 (Line) is driven by the win-line block above through
                            // ShowAllPayLine or LineEffectEnd, so its callback is not invoked
                            // here.
                            if (EffectActive != 0)
                                EffectShowCallback.Invoke(EffectActive);

                        }
                        else
                        {
                            // Without a show callback, a flagged step is cleared and passed over,
                            // so the pipeline can still reach Max.
                            EffectCount[EffectActive] = 0;
                            EffectActive += 1;
                        }

                    }


                }
            }
            else if (InSpin)
            {
                // wait first reel rotate time
                if (ActiveReel == -1)
                {
                    // ActiveReel -1 means no reel has been told to stop yet. The first stop also
                    // waits for InResult, so reels keep spinning until a result arrives.
                    SpinAge += Time.deltaTime;
                    
                    if (SpinAge > FirstReelStopTime && InResult)
                    {
                        ActiveReel = 0;
                        Reels[ActiveReel].Stop();
                    }
                }
                else if (Reels[ActiveReel].Completed())
                {
                    // Reels stop strictly one after another, because each one is stopped only
                    // after the previous one reports Completed.
                    if (ReelStopCallback != null)
                        ReelStopCallback.Invoke(ActiveReel);

                    ActiveReel++;

                    if (ActiveReel >= Reels.Count)
                    {
                        InSpin = false;

                        // CheckWin runs once, on the frame the last reel completes, and credits
                        // the win before SpinEndCallback.
                        CheckWin();

                        if (SpinEndCallback != null)
                            SpinEndCallback.Invoke();
                    }
                    else
                    {
                        Reels[ActiveReel].Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the free-spin counter. It marks the scatter cells, collects every pay with a
        /// positive mul, and after 2 seconds hands off to FreeCountPayLine.
        /// </summary>
        public void FreeCount()
        {
            SingletonMonoBehaviour<CSlot>.Instance.ShowScatterPayLine();

            muls.Clear();

            FreeAccount.SetActive(true);

            CBottomUI.Instance.SkipBtnShow();

            FreeAcountText.text = "0";
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].mul > 0)
                {
                    muls.Add(sd.pays[i]);
                }
            }

            DG.Tweening.DOVirtual.DelayedCall(2f, FreeCountPayLine);
        }

        /// <summary>
        /// Each call shows one entry of muls, adds its mul to the counter, and schedules itself
        /// again after 2 seconds. With muls of 5 and 3 the counter reads 5, then 8, and the step
        /// after that closes effect 1.
        /// </summary>
        public void FreeCountPayLine()
        {
            if (m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null && m_gm.CurrentSpinData.pays.Length == 0)
                return;
            if (mulAniIndex < muls.Count)
            {
                PayData pd = muls[mulAniIndex];
                mulAniCount += pd.mul;
                FreeAcountText.text = mulAniCount.ToString();

                stopSymbolAni();
                MatchLineHide();

                string binaryString2 = Convert.ToString(pd.pos, 2);
                playSymbolAni(binaryString2);

                mulAniIndex++;

                SoundPlayer.Instance.SoundPlayByName("FreeSpinCnt", 0f, false);
                SoundPlayer.Instance.SoundPlayByName("FreeSpinAni", 0f, false);
                DG.Tweening.DOVirtual.DelayedCall(2f, FreeCountPayLine);
            }
            else
            {
                // Effect 1 is hidden here only while its flag is still set, which ends the hold
                // set up in Update.
                if (EffectCount[1] == 1)
                {
                    CGame.Instance.OnEffectHide(1);
                    CBottomUI.Instance.SkipBtnHide();
                }
            }
        }

        /// <summary>
        /// Moves mulAniIndex past the end, so FreeCountPayLine takes its closing branch at once,
        /// and then shows the final free-spin total.
        /// </summary>
        public override void SkipClick()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            mulAniIndex = muls.Count;
            FreeCountPayLine();
            FreeAcountText.text = sd.freespin.ToString();
        }

        /// <summary>
        /// Takes every line -2 pay out of totalPay. With several such pays, jackpotPay keeps only
        /// the last one's amount.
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
		/// Credits the result and sets the effect flags from it. Resetting EffectActive to 0 makes
		/// Update walk the pipeline again from the Line step. The counters reset here are the ones
		/// FreeCount and the win-line cycling rely on.
		/// </summary>
		public override void CheckWin()
        {
            mulAniIndex = 0;
            mulAniCount = 0;
            WinOffset = 0;
            WinShowAge = 0f;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            // Balance and GameWin are credited here, when the reels land, not when the server
            // reply arrives.
            Balance += sd.totalPay;
            GameWin += sd.totalPay;

            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                // On a re-trigger the "index/total" info text is left unchanged.
                if (!sd.isReinitFreeSpin)
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
            }
            if ((float)sd.totalPay > 0f)
            {
                EffectCount[0] = 1;
            }
            if (sd.initFreeSpin)
            {
                EffectCount[9] = 1;
            }
            if (sd.isEndFreeSpin)
            {
                EffectCount[5] = 1;
            }
            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }
            // Also fills freeSpinWildIndex, which setFreeWild reads later.
            if(isFreeSpinWild())
            {
                isFreeSpinWildAni = true;
            }

            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;
        }

        /// <summary>
        /// Clears freeSpinWildIndex and then, for each cell holding 8192 or 16384, marks the reel
        /// if a line win passes through it. The return value is true if any wild found is on a
        /// winning line, and freeSpinWildIndex keeps every marked reel.
        /// </summary>
        public bool isFreeSpinWild()
        {
            int i = 0;
            int x = 0;
            bool isWildAni = false;

            for (i = 0; i < freeSpinWildIndex.Length; i++)
            {
                freeSpinWildIndex[i] = false;
            }

            SpinData sd = m_gm.CurrentSpinData;
            for (i = 0; i < sd.syms.Length; i++)
            {
                if (sd.syms[i] == 8192 || sd.syms[i] == 16384)
                {
                    x = i % 5;
                    isWildAni |= checkWinWildPay(x);
                }
            }

            return isWildAni;
        }

        private bool checkWinWildPay(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int x = 0;
            int payReel = -1;
            bool isCheckReel = false;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string binaryString2 = Convert.ToString(pd.pos, 2);
                if (pd.line > -1)
                {
                    for (int j = 0; j < binaryString2.Length; j++)
                    {
                        if (binaryString2.Substring(j, 1) == "1")
                        {
                            // The binary string is most significant bit first, so character j
                            // stands for bit Length-(j+1).
                            x = binaryString2.Length - (j + 1);
                            payReel = x % CSlot.Instance.Reels.Count;
                            if (payReel == reel)
                            {
                                isCheckReel = true;
                                freeSpinWildIndex[reel] = true;
                            }
                        }
                    }
                }
            }

            return isCheckReel;
        }

        /// <summary>
        /// True as soon as any landed symbol is 2048. The loop breaks on the first match.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] stops = sd.syms;
            bool isJackpotAni = false;
            for (int i = 0; i < stops.Length; i++)
            {
                if (stops[i] == 2048)
                {
                    isJackpotAni = true;
                    break;
                }
            }

            return isJackpotAni;
        }

        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On4", 0.1f);

            // Each spin end advances this counter, and Start sets it back to 0.
            startOnSoundIndex++;

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    // RealtimeValues must hold the landed symbols, because playSymbolAni picks its
                    // win animation from them.
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }
        }

        private bool IsScatter(int sym)
        {
            return (sym == 1024);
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
        /// The search includes inactive children, so animators already switched off are visited
        /// too.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> aniList = new List<Animator>();
            go.GetComponentsInChildren(true, aniList);
            for (int i = 0; i < aniList.Count; i++)
            {
                Animator tmpAni = aniList[i];
                tmpAni.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Skips everything when GameKind is below 1. Otherwise the base class stores the result,
        /// and this override then derives the free-spin state, the coin-pay flag and the jackpot
        /// texts from it.
        /// </summary>
        public override void ApplyResult(LitJson.JsonData data)
        {
            // 광클해도 스핀버튼 return으로 막아놔서 게임 상태가 예외적으로 넘어감
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.ApplyResult(data);

            SpinData sd = m_gm.CurrentSpinData;

            // Only a free-spin result that is not the opening one sets isFreeSpin. Nothing shown
            // here sets it back except setReelStrip.
            if(!sd.initFreeSpin && sd.isFreeSpin)
            {
                isFreeSpin = true;
            }

            if (getCoinPayLineIndex() == -1)
            {
                isCoinPayLine = false;
            }
            else
            {
                isCoinPayLine = true;
            }

            setProgressive(sd.progs);
        }

        /// <summary>
        /// In pipeline step 0 the first call advances to step 1. Symbol animations are cleared once
        /// before the loop, so all pays stay animated together.
        /// </summary>
        public override void ShowAllPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive += 1;
            }

            stopSymbolAni();

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];

                string binaryString2 = Convert.ToString(pd.pos, 2);

                // Pays with line -2 animate their cells without drawing a line. Other negative
                // lines are skipped here.
                if (pd.line > -1 || pd.line == -2)
                {
                    if (pd.line != -2)
                        lines.ShowLine(pd.line, false);

                    playSymbolAni(binaryString2);
                }
            }
        }

        public override void ShowEachPayLine()
        {
            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || 
                m_gm.CurrentSpinData.pays.Length == 0 || m_gm.CurrentSpinData.bet == "0")
                return;
            int index = 0;

            int coinPayLine = getCoinPayLineIndex();

            // WinOffset is at least 1 when this runs from Update, so index starts at 0 for the
            // first pay.
            index = WinOffset - 1;

            // When a -2 pay exists, index 0 is mapped to the value from getCoinPayLineIndex, and
            // an index equal to that value moves on by one.
            if (isCoinPayLine)
            {
                if (index == 0)
                    index = coinPayLine;
                else if (index == coinPayLine)
                    index++;
            }

            PayData pd = m_gm.CurrentSpinData.pays[index];

            string binaryString2 = Convert.ToString(pd.pos, 2);

            if (pd.line > -1 || pd.line == -2)
            {
                stopSymbolAni();
                playSymbolAni(binaryString2);

                if (pd.line != -2)
                    lines.ShowLine(pd.line);
            }
        }

        /// <summary>
        /// Returns 0 if any pay has line -2 and -1 otherwise. The loop does not stop at the first
        /// match.
        /// </summary>
        private int getCoinPayLineIndex()
        {
            int res = -1;
            int i = 0;
            PayData pd = null;

            for (i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                pd = m_gm.CurrentSpinData.pays[i];
                if (pd.line == -2)
                {
                    res = 0;
                }
            }


            return res;
        }

        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;

            Line = m_paylines.payline;

            // Flattens the nested betchans into BetTable, one row after another.
            for (int i = 0; m_paylines.betchans.Length > i; ++i)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; ++j)
                {
                    BetTable.Add(m_paylines.betchans[i][j]);
                }
            }

            // An unlocked bet index wins. Otherwise the index matching the initial total bet is
            // chosen.
            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }
            // Must follow BetSet, because the coin sprites are built from the RealBet it sets.
            initCoinImgFont(int.Parse(RealBet.ToString()));

            CreateLine();
            SetInitSymbol();

            CSlotProtocol.SlotBet().Call(okBetCallback, null, false);
        }

        public override void MatchLineHide()
        {
            if (lines)
                lines.hideLine();

            stopAllSymbolAni();
        }

        /// <summary>
        /// Index is a bitmask string. Bit x goes to reel x % Reels.Count and row |x / Reels.Count -
        /// (RowCount-1)|, so with 5 reels and 3 rows bit 7 is reel 2, row 1 and bit 0 is reel 0,
        /// row 2.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int x = 0;
            int reel = 0;
            int row = 0;

            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    x = index.Length - (i + 1);
                    reel = x % Reels.Count;
                    row = Mathf.Abs((x / Reels.Count) - (RowCount - 1));
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;

                    // Codes above 4096 other than 32768 get a multiplier animation: Win2X_Nomal
                    // for 8192 and Win3X_Nomal for every other such code.
                    if (Reels[reel].RealtimeValues[row] > 4096 && Reels[reel].RealtimeValues[row] != 32768)
                    {
                        if(Reels[reel].RealtimeValues[row] == 8192)
                        {
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Win2X_Nomal").SetActive(true);
                        }
                        else
                        {
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Win3X_Nomal").SetActive(true);
                        }

                    } else if(ObjectUtil.Find(Reels[reel].Symbols[row], "Win"))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win").SetActive(true);
                    }
                }
            }
        }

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

        private void stopAllAni(GameObject go)
        {
            List<Animator> aniList = new List<Animator>();
            go.GetComponentsInChildren(true, aniList);
            for (int i = 0; i < aniList.Count; i++)
            {
                Animator tmpAni = aniList[i];
                tmpAni.gameObject.SetActive(false);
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
        /// Type 6 reports the running free-spin total, and every other type reports the current
        /// GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong res = 0;
            if (Type == 4)
            {
                res = GameWin;
            }
            else if (Type == 6)
            {
                res = FreeSpinTotalWins;
            }
            else
            {
                res = GameWin;
            }

            return res;
        }

        /// <summary>
        /// Type 4 is passed through. Otherwise the tier comes from the pay measured against
        /// TotalBet. With TotalBet 100 a pay of 3500 is at least 30x but below 50x, so the result
        /// is 2, and anything under 1000 gives 0.
        /// </summary>
        public override int BigwinType(int Type)
        {
            ulong pay = 0;


            pay = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;

            if (Type == 4)
            {
                return 4;
            }
            else
            {
                if (pay >= CSlot.Instance.TotalBet * 50)
                {
                    return 3;
                }
                else if (pay >= CSlot.Instance.TotalBet * 30)
                {
                    return 2;
                }
                else if (pay >= CSlot.Instance.TotalBet * 10)
                {
                    return 1;
                }
            }

            return 0;
        }

        public override void okBetCallback(LitJson.JsonData obj)
        {
            // 광클해도 스핀버튼 return으로 막아놔서 게임 상태가 예외적으로 넘어감
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.okBetCallback(obj);

            // The progressive values come back in the bet reply and are shown straight away.
            JsonData prog = obj["progs"];
            long[] pp = new long[prog.Count];
            pp = JsonMapper.ToObject<long[]>(prog.ToJson());
            string hh = JsonWrapper.GetString(obj, "bet");

            setProgressive(pp);
        }

        /// <summary>
        /// Destroys the previous sprites before rebuilding, so a bet change does not pile up old
        /// sprites. With bet 100 the ten labels run from 600 up to 300,000.
        /// </summary>
        public void initCoinImgFont(int bet)
        {
            int i = 0;
            int coinValue = 0;
            if (CoinImgFont.Count > 0)
            {
                i = CoinImgFont.Count - 1;
                for (; i >= 0; i--)
                {
                    Destroy(CoinImgFont[i]);
                }
            }

            CoinImgFont.Clear();

            for (i = 0; i < coinMul.Length; i++)
            {
                // coinValue is an int, so bet * 3000 wraps around for bets above about 715,000.
                coinValue = bet * coinMul[i];
                CoinImgFont.Add(coinimg.getImageFontSprite(getCashFontComma(coinValue)));
            }
        }

        /// <summary>
        /// Fills the texts in reverse order, so JackpotUI[0] shows the last entry. Progs needs at
        /// least JackpotUI.Count entries.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            int i = 0;

            for (i = 0; i < JackpotUI.Count; i++)
            {
                JackpotUI[i].text = progs[JackpotUI.Count - (i+1)].ToString("#,##0");
            }
        }

        /// <summary>
        /// Clears the Line flag so the pipeline will not show lines for this result. Each
        /// negative-line pay clears all animations before playing its own, so only the last such
        /// pay remains animated.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[0] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string binaryString2 = Convert.ToString(pd.pos, 2);

                if (pd.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(binaryString2);
                }
            }
        }

        /// <summary>
        /// Acts only in step 0. It clears the Line flag and advances, which ends the win-line
        /// display for this result.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive += 1;
            }
        }

        public override void StartFreeSpin()
        {
            CBottomUI.Instance.AnimationShow();

            // Starting the music only when it is not already playing avoids a second copy on a
            // resumed or repeated free game.
            if (!SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            }
        }

        public override void setChoicefromInfo()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // ChoiceNum 1 uses the server's free-spin total. Any other choice shows a fixed 1/9.
            if (ChoiceNum == 1)
            {
                CBottomUI.Instance.InfoText.text = "1/" + sd.freespin;
            }
            else
            {
                CBottomUI.Instance.InfoText.text = "1/9";
            }

            CBottomUI.Instance.AnimationShow();
        }

        /// <summary>
        /// Plays the wild animation on each marked reel, 2 seconds apart, and ends after one extra
        /// second. Reels 1 and 3 animate at 0s and 2s, and the flag clears after 5s. An empty
        /// result, or one whose only pay is line -2, ends at once.
        /// </summary>
        void setFreeWild()
        {
            int j = 0;
            int cnt = 0;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if(sd.pays.Length < 1)
            {
                StartCoroutine(freeWildAniEnd());
            } else if(sd.pays.Length == 1 && sd.pays[0].line == -2)
            {
                StartCoroutine(freeWildAniEnd());
            }
            else
            {
                for (j = 0; j < freeSpinWildIndex.Length; j++)
                {
                    if (freeSpinWildIndex[j])
                    {
                        // The loop variable is copied so that each delayed lambda keeps its own
                        // reel.
                        int currentJ = j;
                        float delay = 2f * cnt;

                        DOVirtual.DelayedCall(delay, () => { freeWildAni(currentJ);  });
                        cnt++;
                    }
                }
                StartCoroutine(freeWildAniEnd(cnt * 2f + 1f));
            }
        }

        /// <summary>
        /// Maps syms index i to reel i % 5 and row 2 - i/5, the same layout playSymbolAni uses for
        /// bit positions. Only 8192 and 16384 on the given reel animate.
        /// </summary>
        void freeWildAni(int index)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int reel = 0;
            int row = 0;
            for (int i = 0; i < sd.syms.Length; i++)
            {
                reel = i % 5;
                row = 2 - (i / 5);
                if (index == reel)
                {
                    if (sd.syms[i] == 8192 || sd.syms[i] == 16384)
                    {
                        Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                        if (Reels[reel].RealtimeValues[row] == 8192)
                        {
                            SoundPlayer.Instance.SoundPlayByName("WildX2", 0, false);
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Win2X").SetActive(true);
                        }
                        else
                        {
                            SoundPlayer.Instance.SoundPlayByName("WildX3", 0, false);
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Win3X").SetActive(true);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// After the delay it also waits out any open popup or scene change, then clears
        /// isFreeSpinWildAni so Update resumes. The coin update runs only when there were pays.
        /// </summary>
        IEnumerator freeWildAniEnd(float fDelay = 0f)
        {
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);

            while (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
                yield return null;

            isFreeSpinWildAni = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if(sd.pays.Length > 0)
            {
                ((BEGame)CGame.Instance).updateCoin();
            }
        }

        /// <summary>
        /// Shortens large values. 12,345,678 becomes "12m", 1,500,000 becomes "1,500k", and
        /// anything below a million keeps its full comma form.
        /// </summary>
        public string getCashFontComma(int value)
        {
            string format = "#,##0";
            string result = string.Empty;
            int shortened = 0;

            if (value >= 10000000)
            {
                shortened = value / 1000000;
                result = shortened.ToString(format) + "m";
            }
            else if (value >= 1000000)
            {
                shortened = value / 1000;
                result = shortened.ToString(format) + "k";
            }
            else
            {
                result = value.ToString(format);
            }

            return result;
        }

        /// <summary>
        /// Picks the x offset from len, with y fixed at -0.5. Length 4 gives (-0.54, -0.5), and
        /// lengths outside 3 to 6 use -0.86.
        /// </summary>
        public Vector2 getCoinPos(int len)
        {
            Vector2 tmpPos = new Vector2(0f, -0.5f);
            if (len == 3)
            {
                tmpPos.x = -0.38f;
            }
            else if (len == 4)
            {
                tmpPos.x = -0.54f;
            }
            else if (len == 5)
            {
                tmpPos.x = -0.56f;
            }
            else if (len == 6)
            {
                tmpPos.x = -0.68f;
            }
            else
            {
                tmpPos.x = -0.86f;
            }

            return tmpPos;
        }

        public void effecetStart()
        {
        }

    }
}
