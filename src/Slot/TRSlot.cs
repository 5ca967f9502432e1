/*
 * Runs one slot machine variant on top of CSlot: it builds the base and free-game reel strips,
 * sends spin, choice and next requests to the server, maps the returned symbol grid onto the
 * reels, credits wins and then plays a queue of post-spin effects. Update works as a per-frame
 * state machine with three phases: it cycles win-line display, walks EffectActive through the
 * EffectType slots whose EffectCount is nonzero, and otherwise stops the reels one at a time. Spin
 * clears EffectCount and starts the reels, ApplyResult loads the server result, and CheckWin runs
 * after the last reel stops to credit the win, fill EffectCount and point EffectActive at Line.
 * Multiplier wins credit oriPay instead of totalPay and use ShowAllMulPayLine for display.
 * Progressive jackpot counters are BEImgNumber animators paired by index with JackpotUI fonts.
 */
namespace SytaTo.Slot
{
    using System.Collections;
    using System.Collections.Generic;
    using DG.Tweening;
    using LitJson;
    using UnityEngine;
    using Random = UnityEngine.Random;
    using System;

    public class TRSlot : CSlot
    {
        /// <summary>
        /// Reset to zero in CheckWin; calcPay stores here the pay of any pays entry whose line is
        /// -2.
        /// </summary>
        public ulong jackpotPay;


        /// <summary>
        /// Values index EffectCount and EffectActive. Update walks upward from Line to Max, so the
        /// numeric order here is the order the effects play in. Max (10) sizes EffectCount, and
        /// None is not a valid index.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line,           //0          1라인 연출
            BigWin,         //1          와우, 슈퍼와우 와일드
            ReSpin,         //2          리스핀 이펙트
            ReSpinPopup,    //3          리스핀 팝업
            FreeSpinEnd,    //4          프리게임 종료
            FreeSpinBigwin, //5          슈퍼 와우
            LevelUp,        //6          레벨업 
            UnLock,         //7          슬롯 언락
            FreeSpinInit,   //8          프리게임 진입
            MoreFree,       //9          추가 프리게임

            Max             //10
        }

        /// <summary>
        /// CheckWin stores MulWin or WinComplete into WinCountValue as an int.
        /// </summary>
        public enum WinCountType
        {
            WinComplete,    //0
            MulWin,         //1
            MulBigWin,      //2
        }

        /// <summary>
        /// Free-game strips built in setReelStrip alongside the base strips in ConstReel.
        /// </summary>
        public List<int[]> FreeReel;
        /// <summary>
        /// Paired by position with JackPotTextAnimation; InitSlot creates one counter per entry
        /// here.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        /// <summary>
        /// Indexed in step with the server's progs array in okBetCallback and setProgressive, so
        /// progs needs at least as many entries as this list.
        /// </summary>
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
       
        public int WinCountValue;
        public bool isMulWin;    // 승리 에니메이션이 종료 되면서 승리 금액 증가 구분
        /// <summary>
        /// Cleared in setReelStrip; ApplyResult sets it when a result is a free spin that is not
        /// the spin that starts free games.
        /// </summary>
        public bool isFreeSpin;
        public bool skipAddSymbolSound;
        /// <summary>
        /// Reset in ScatterCheck and set there when the third reel gets the predicted rotate
        /// distance.
        /// </summary>
        bool activeScatter;
        bool activeScatter1;
        public bool istReelMinimumRotateDistance;
        public bool isLevelUpPopup;
        public int FirstReelStopCnt;
        public GameObject jackpotAni;
        /// <summary>
        /// When true, Update draws through ShowAllMulPayLine for every WinOffset instead of the
        /// all-lines or per-line views. setMulWinAni sets it.
        /// </summary>
        public bool isMulLineWinAni;
        /// <summary>
        /// True only for the first ShowAllMulPayLine pass, which plays Boom children and the
        /// multiplier sounds; that pass then clears it.
        /// </summary>
        public bool isOnlyMulSymWinAni;
        public bool skipAdd;
        /// <summary>
        /// Gates the reel-stop phase of Update and ReelSnap. It is cleared after the last reel
        /// stops. For "next" spins it returns only after a 1.5 s delay, so SpinAge does not advance
        /// and no reel stops before then.
        /// </summary>
        bool inMulAni = true;

        /// <summary>
        /// Creates one counter per jackpot font, formatted with thousands separators, and binds it
        /// to that font. It must run before okBetCallback or setProgressive, which index these
        /// counters.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }


        /// <summary>
        /// Sizes EffectCount to Max slots and rebuilds both strip lists from scratch. Each of the
        /// three base strips holds 30 entries. The free strips hold 48, 50 and 51 entries, so they
        /// differ in length.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[(int)TRSlot.EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();

            isFreeSpin = false;

            ConstReel.Add(new int[]
            {
                128, 4, 128, 64, 128, 8, 128, 16, 128, 2, 128, 32, 128, 2, 128, 4, 128, 16, 128, 64, 128, 8, 128, 8, 128, 16, 128, 4, 128, 1
            });

            ConstReel.Add(new int[]
            {
                128, 8, 128, 64, 128, 4, 128, 16, 128, 2, 128, 32, 128, 1, 128, 4, 128, 2, 128, 64, 128, 16, 128, 1, 128, 8, 128, 4, 128, 1
            });

            ConstReel.Add(new int[]
            {
                128, 16, 128, 64, 128, 8, 128, 4, 128, 2, 128, 32, 128, 1, 128, 4, 128, 2, 128, 64, 128, 16, 128, 1, 128, 8, 128, 4, 128, 1
            });

            FreeReel.Add(new int[]
            {
                512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64,
                64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256, 1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64
            });

            FreeReel.Add(new int[]
            {
                512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256,
                64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024, 512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128
            });

            FreeReel.Add(new int[]
            {
                256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64,
                256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512, 64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512,
                64, 128
            });
        }

        /// <summary>
        /// Runs each frame. It freezes entirely while a popup is open or the scene is being
        /// replaced, and otherwise runs at most one of the effect phase or the reel-stop phase
        /// after any line display.
        /// </summary>
        public override void Update()
        {
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
            {
                return;
            }

            // The line-display phase runs only after the reels stop and while CheckWin has flagged
            // the Line effect. It keeps cycling even after EffectActive moves past Line.
            if (!InSpin && EffectCount[(int) EffectType.Line] == 1)
            {
                if (m_gm == null && m_gm.CurrentSpinData == null && m_gm.CurrentSpinData.pays == null)
                {
                    return;
                }

                // WinShowAge is zero only at the start of each display period, so each show call
                // runs once per period rather than every frame.
                if (WinShowAge == 0.0f)
                {
                    // WinOffset 0 shows every paying line at once; 1 to pays.Length show
                    // pays[WinOffset - 1] alone.
                    if (WinOffset == 0) //전체 페이라인 보여주기
                    {
                        // While Line is the current effect, InWinCount is set and InEffectPopup
                        // follows isBigwin. Either flag keeps the effect phase below from
                        // starting.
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

                        // A single pay during the spin that starts free games skips line display;
                        // LineEffectEnd clears the Line count and moves on at once.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int) EffectType.FreeSpinInit] == 1)
                        {
                            LineEffectEnd();
                        }
                        else if (this.isMulLineWinAni)
                        {
                            ShowAllMulPayLine();
                        }
                        else
                        {
                            ShowAllPayLine();
                        }
                    }
                    else if (this.isMulLineWinAni)
                    {
                        ShowAllMulPayLine();
                    }
                    else
                    {
                        ShowEachPayLine();
                    }
                }

                // Worked example with 3 pays: WinOffset runs 0 (all), 1, 2, 3 (each), then 4
                // exceeds the length and wraps to 0.
                WinShowAge += Time.deltaTime;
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

            //effect 시작
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                // Every effect slot has been visited. The end callback fires on the first frame
                // that adds a positive delta, after InResult is cleared and OnEffectEnd runs. With
                // no callback set, the slot waits here.
                if (EffectActive >= (int) TRSlot.EffectType.Max)
                {
                    //all effect end
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        if (FspinGap > 0f)
                        {
                            InResult = false;
                            FspinGap = 0.0f;
                            OnEffectEnd();
                            EffectEndCallback.Invoke();
                        }
                    }
                }
                else
                {
                    effecetStart();
                    // A slot with a zero count is skipped. Otherwise InEffectShow blocks further
                    // progress until it is cleared. The Line slot invokes no callback, because the
                    // line-display calls above (ShowEachPayLine, ShowAllMulPayLine, LineEffectEnd)
                    // or SkipResult release it.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;
                        if (EffectActive != (int) TRSlot.EffectType.Line)

                            EffectShowCallback.Invoke(EffectActive);

                    }
                    else
                    {
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }

                // Returning here keeps the reel-stop phase from running while a result is being
                // shown.
                return;
            }

            // slotr update
            if (!InSpin || !this.inMulAni)
            {
                return;
            }

            // ActiveReel -1 means no reel has been told to stop yet. The first stop needs both
            // FirstReelStopTime elapsed and InResult, so reels keep spinning until ApplyResult has
            // run.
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
                if (ReelStopCallback != null)
                {
                    ReelStopCallback.Invoke(ActiveReel);
                }

                ActiveReel++;
                // After the last reel, the spin ends and CheckWin credits the result before
                // SpinEndCallback runs.
                if (ActiveReel >= Reels.Count)
                {
                    InSpin = false;
                    this.inMulAni = false;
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

        /// <summary>
        /// A press during a spin is refused, and a press while a result is showing skips the win
        /// count instead of starting a spin.
        /// </summary>
        public override SlotReturnCode Spin(string prototype)
        {
            if (InSpin)
            {
                return SlotReturnCode.InSpin;
            }

            if (InResult)
            {
                SkipResult();
                return SlotReturnCode.InResult;
            }

            // TotalBet is charged for the first spin, after a free game ends, or when the previous
            // result was neither a choice nor a free spin. Ongoing free spins and choices are
            // free. NoGold returns before anything is deducted.
            SpinData sd = m_gm.CurrentSpinData;
            if (sd == null)
            {
                if (Balance < TotalBet)
                {
                    return SlotReturnCode.NoGold;
                }

                this.Balance -= TotalBet;
                // FreeSpinTotalWins restarts only when a paid sequence begins, so it accumulates
                // across all spins of one free game.
                FreeSpinTotalWins = 0;
            }
            else
            {
                if (sd.isEndFreeSpin)
                {
                    if (Balance < TotalBet)
                    {
                        return SlotReturnCode.NoGold;
                    }

                    this.Balance -= TotalBet;
                    FreeSpinTotalWins = 0;
                }
                else if (!sd.isChoice && !sd.isFreeSpin)
                {
                    if (Balance < TotalBet)
                    {
                        return SlotReturnCode.NoGold;
                    }

                    this.Balance -= TotalBet;
                }
            }

            GameWin = 0;

            ReelEffectActive(true);

            // ApplyResult subtracts this to log the round-trip time.
            spinStratTime = Time.realtimeSinceStartup;

            Hashtable data = new Hashtable();
            data.Add("proto", prototype);
            data.Add("kind", CGameManager.Instance.GameKind.ToString());
            data.Add("userid", GameUser.Instance.Id);
            data.Add("chan", CGameManager.Instance.BetchansIndex);
            // Bet is sent plus one, matching the value logged in ApplyResult.
            data.Add("lob", Bet + 1);
            data.Add("bet", RealBet.ToString());
            data.Add("line", Line.ToString());
            int autospin = 0;
            if(CGame.Instance.IsAutoSpin())
            {
                autospin = 1;
            }
            data.Add("autospin", autospin);
            // Only "spin", "choice" and "next" send a request, each answered through ApplyResult
            // or ErrorCallBack. The reel start below runs for any prototype.
            if (prototype == "spin")
            {
                if (!string.Equals(CGameManager.Instance.SlotDebugStr, string.Empty))
                {
                    data.Add("debug", CGameManager.Instance.SlotDebugStr);
                }

                data.Add("next", 0);

                CSlotProtocol.Spin(data)
                             .Call(obj => ApplyResult(obj),
                                 obj => ErrorCallBack(obj),
                                 false);
            }
            else if (prototype == "choice")
            {
                if (!string.Equals(CGameManager.Instance.SlotDebugStr, string.Empty))
                {
                    data.Add("debug", CGameManager.Instance.SlotDebugStr);
                }

                data.Add("choice", ChoiceNum);
                CSlotProtocol.Choice(data)
                             .Call(obj => ApplyResult(obj),
                                 obj => ErrorCallBack(obj),
                                 false);
            }
            else if (prototype == "next")
            {
                // A pending missed spin resumes at its stored index. Otherwise the next free spin
                // is requested, for example freeindx 3 asks for 4.
                if (CGameManager.Instance.MissSpindata.IsMiss)
                {
                    data.Add("next", CGameManager.Instance.MissSpindata.Next);
                }
                else
                {
                    data.Add("next", sd.freeindx + 1);
                }

                if (CGameManager.Instance.SlotDebugStr.CompareTo(string.Empty) != 0)
                {
                    data.Add("debug", CGameManager.Instance.SlotDebugStr);
                }
                CSlotProtocol.Next(data)
                             .Call(obj => ApplyResult(obj),
                                 obj => ErrorCallBack(obj),
                                 false);
            }

            // For "next", inMulAni is re-enabled after 1.5 s of unscaled time; other prototypes
            // enable it immediately.
            if (prototype == "next")
            {
                DOVirtual.DelayedCall(1.5f, setInMul, ignoreTimeScale: true);
            }
            else
            {
                this.inMulAni = true;
            }

            OnSpinBegin1();

            // Each reel's background animator, on the default frame when it is active and on the
            // free-spin frame otherwise, is flagged as moving. A non-empty background list is
            // indexed by reel.
            for (int i = 0; i < Reels.Count; i++)
            {
                Reels[i].SymbolScaleReset();
                Reels[i].Spin();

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

            // ActiveReel -1 and InResult false make Update wait for both the timer and the server
            // result before stopping reels.
            SpinAge = 0.0f;
            ActiveReel = -1;
            InSpin = true;
            InResult = false;

            // The bottom UI is hidden only for a non-free, manual spin that has a previous result.
            if (sd != null && !sd.isFreeSpin && !CGame.Instance.IsAutoSpin())
            {
                CBottomUI.Instance.AnimationHide();
            }

            OnSpinBeginSound1();

            // Clearing EffectCount stops effects from the previous spin from replaying; CheckWin
            // refills it.
            Array.Clear(EffectCount, 0, EffectCount.Length);

            return SlotReturnCode.Success;
        }

        /// <summary>
        /// Target of the delayed call set up for "next" spins in Spin.
        /// </summary>
        void setInMul()
        {
            this.inMulAni = true;
        }

        void OnSpinBegin1()
        {
            CheckPayTable();
            MatchLineHide();
        }

        /// <summary>
        /// Counts the sound variants present, then picks uniformly with Random.Range, whose integer
        /// upper bound is exclusive. With variants 2 and 3 both present, tmpNum is 3 and ran is 0
        /// to 2. The looping reel sound plays only for base spins or after a free game ends; the
        /// start sound always plays.
        /// </summary>
        void OnSpinBeginSound1()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int tmpNum = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
            {
                tmpNum++;
            }

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
            {
                tmpNum++;
            }

            int ran = Random.Range(0, tmpNum);
            if (sd == null || (sd != null && !sd.isFreeSpin && !sd.isChoice) || (sd != null && sd.isEndFreeSpin))
            {
                if (tmpNum > 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (ran + 1), 0.0f, true);
                    // Remembers which loop is playing; OnSpinEnd stops all three names regardless.
                    reelSpinSoundName = "Reel_Spin_On" + (ran + 1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0.0f, true);
                    reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            tmpNum = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                tmpNum++;
            }

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                tmpNum++;
            }

            ran = Random.Range(0, tmpNum);
            if (tmpNum > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (ran + 1), 0.0f);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0.0f);
            }
        }

        /// <summary>
        /// Moves each pay with line -2 out of totalPay into jackpotPay. For example, totalPay 1200
        /// with such a pay of 500 becomes 700 and jackpotPay becomes 500. With several such pays,
        /// each is subtracted and the last one is kept.
        /// </summary>
        void calcPay(SpinData sd)
        {
            if (sd.pays == null)
            {
                return;
            }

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
        /// Called by Update once the last reel stops. It credits the win, records free-game
        /// progress and flags the effects Update will play, then hands off by setting InResult and
        /// EffectActive.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;

            jackpotPay = 0;
            isMulWin = false;

            if (sd.pays.Length > 0)
            {
                // The auto-spin pause grows with the number of pays: 3 pays give 1.9 × 3 − 1 =
                // 4.7; no pays give 0.5.
                CGame.Instance.AutoSpinGapWin = (1.9f * sd.pays.Length) - 1;
            }
            else
            {
                CGame.Instance.AutoSpinGapWin = 0.5f;
            }

            if (sd.pays != null)
            {
                for (int i = 0; i < sd.pays.Length; i++)
                {
                    // Any pay with a multiplier, or any extras entry, marks the result as a
                    // multiplier win.
                    if (sd.pays[i].mul > 0)
                    {
                        isMulWin = true;
                        break;
                    }
                }
            }

            if (sd.extras != null)
            {
                if (sd.extras.Length > 0)
                {
                    isMulWin = true;
                }
            }

            // Multiplier wins credit oriPay, the sum of the pays' ori values built in ApplyResult;
            // plain wins credit totalPay.
            if (isMulWin)
            {
                Balance += sd.oriPay;
                GameWin += sd.oriPay;
                WinCountValue = (int) (TRSlot.WinCountType.MulWin);
            }
            else
            {
                Balance += sd.totalPay;
                GameWin += sd.totalPay;
                WinCountValue = (int) (TRSlot.WinCountType.WinComplete);
            }

            if (sd.isFreeSpin)
            {
                if (isMulWin)
                {
                    FreeSpinTotalWins += sd.oriPay;
                }
                else
                {
                    FreeSpinTotalWins += sd.totalPay;
                }

                if (!sd.isReinitFreeSpin)
                {
                    // Shows progress such as "3/10" (freeindx/freespin), left unchanged on a spin
                    // that adds more free games.
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }

            if ((sd.totalPay > 0f))
            {
                EffectCount[(int) (TRSlot.EffectType.Line)] = 1;
            }

            if (sd.initFreeSpin)
            {
                EffectCount[(int) (TRSlot.EffectType.FreeSpinInit)] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[(int) (TRSlot.EffectType.FreeSpinEnd)] = 1;
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int) (TRSlot.EffectType.MoreFree)] = 1;
            }

            InResult = true;
            isLevelUpPopup = false;
            // Starts the effect walk in Update from the first slot.
            EffectActive = (int) TRSlot.EffectType.Line;
        }

        /// <summary>
        /// Returns true when any symbol in the current result equals 2048.
        /// </summary>
        bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] tmpSym = sd.syms;
            bool isJackpotSym = false;

            for (int i = 0; i < tmpSym.Length; i++)
            {
                if (tmpSym[i] == 2048)
                {
                    isJackpotSym = true;
                    break;
                }
            }

            return isJackpotSym;
        }

        /// <summary>
        /// Copies the landed symbols into RealtimeValues so later reads of the reels see the final
        /// result.
        /// </summary>
        public override void OnSpinEnd()
        {   
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On1");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On2");
            SoundPlayer.Instance.SoundStopByName("Reel_Spin_On3");

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }
        }

        /// <summary>
        /// Used by ScatterCheck and getWildIndex to test symbol 64.
        /// </summary>
        bool IsScatter(int sym)
        {
            return sym == 64;
        }

        /// <summary>
        /// Runs stopSymbolAllAni on every visible symbol of every reel.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (int i = 0; i < Reels.Count; ++i)
            {
                for (int j = 0; j < RowCount; ++j)
                {
                    stopSymbolAllAni(Reels[i].Symbols[j]);
                }
            }
        }

        /// <summary>
        /// Collects Animators including inactive ones and deactivates each one's GameObject, which
        /// can be the symbol object itself when it carries an Animator.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> jackpotAniList = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, jackpotAniList);

            for (int i = 0; i < jackpotAniList.Count; i++)
            {
                Animator ani = jackpotAniList[i];
                ani.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Server response handler for all three prototypes. Responses arriving during a scene
        /// change or with GameKind below 1 are dropped.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
            {
                return;
            }
            //Apply proto to spin object
            SpinData sd = new SpinData(data);
            sd = JsonMapper.ToObject<SpinData>(data.ToJson());
            sd.GetLevelInfo(data);
            sd.GetMysteryInfo(data);
            sd.GetEventStatusInfo(data);
            // The result is queued, and the reels are then driven by whatever nextSpinData returns
            // rather than by sd directly.
            CGameManager.Instance.addSpinData(sd);
            //Apply spin to reel
            SpinData nsd = CGameManager.Instance.nextSpinData();

            // oriPay is the unmultiplied sum of the pays, for example ori 100 and 250 give 350.
            // CheckWin credits it for multiplier wins.
            if (nsd.pays != null)
            {
                nsd.oriPay = 0;
                for (int i = 0; i < nsd.pays.Length; i++)
                {
                    nsd.oriPay += nsd.pays[i].ori;
                }
            }

            // Sorts pays by pay, highest first, so WinOffset 1 shows the largest win. This runs
            // after oriPay is summed, and only when pays is not null.
            if (nsd.pays != null)
                Array.Sort(nsd.pays, (x, y) => -x.pay.CompareTo(y.pay));

            // syms is row-major, index = Reels.Count × row + reel. With 3 reels and 5 rows, reel 1
            // takes syms 1, 4, 7, 10 and 13, and the column is reversed before being handed to the
            // reel.
            for (int i = 0; i < Reels.Count; i++)
            {
                int[] rn = new int[RowCount];
                for (int j = 0; j < RowCount; j++)
                {
                    rn[j] = nsd.syms[Reels.Count * j + i];
                }

                Array.Reverse(rn);
                Reels[i].ApplyResult(rn);
            }

            levelCheck();
            ScatterCheck();

            // The first extras value selects the free-spin multiplier display.
            if (nsd.extras.Length > 0)
            {
                changeMul((int) nsd.extras[0]);
            }

            // Lets Update begin stopping reels once FirstReelStopTime has passed.
            InResult = true;
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1, (long) RealBet, Line,
                CGame.Instance.IsAutoSpin(), nsd.totalPay, spinEndTime, nsd.freegame, nsd.freespin, nsd.freeindx);
            if (!nsd.initFreeSpin && nsd.isFreeSpin)
            {
                isFreeSpin = true;
            }

            // Animates the jackpot counters to the values returned with this spin.
            setProgressive(nsd.progs);
        }

        /// <summary>
        /// Redraws every pay that has a line index, without multipliers, and lights its symbols.
        /// Entries with a negative line draw nothing here.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string strNumber = Convert.ToString(pd.pos, 2);
                if (pd.line >= 0)
                {
                    (lines as TRPayLines).ShowLine2(pd.line, false, 0);
                    playSymbolAni(strNumber);
                }
            }
        }

        /// <summary>
        /// The first call while Line is current releases the Line effect, so later effects proceed
        /// while lines keep cycling.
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

            // Reached only with WinOffset at 1 or more, so this reads pay WinOffset − 1.
            PayData pd = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string strNumber = Convert.ToString(pd.pos, 2);
            if (pd.line >= 0)
            {
                // The previous highlight is cleared only when a line is drawn, so a negative-line
                // entry leaves the earlier one showing.
                stopSymbolAni();
                (lines as TRPayLines).ShowLine2(pd.line, true, pd.mul);
                playSymbolAni(strNumber);
            }
        }

        /// <summary>
        /// Flattens the betchans rows into BetTable in order, so [[1,2],[5]] gives 1, 2, 5. The bet
        /// is then chosen by the unlock index when it is 0 or more, and otherwise from the initial
        /// total bet. The bet request's result goes to okBetCallback with no error handler.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;

            for (int i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; j++)
                {
                    BetTable.Add(m_paylines.betchans[i][j]);
                }
            }

            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CreateLine();
            CSlotProtocol.SlotBet().Call((obj) => { okBetCallback(obj);}, null, false);              // 슬롯 베트값 얻는 패킷
        }

        /// <summary>
        /// index is pos written in binary, with the highest bit first. Each set bit b maps to syms
        /// index b. With 3 reels and 5 rows, "100000" gives pos 5, reel 5 % 3 = 2 and row |5 / 3 −
        /// 4| = 3. The row is flipped to match the column reversal in ApplyResult.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int pos = 0;
            int reel = 0;
            int row = 0;

            for (int i = 0; i < index.Length; ++i)
            {
                if (index.Substring(i, 1) == "1")
                {
                    pos = index.Length - (i + 1);
                    reel = pos % Reels.Count;
                    row = Mathf.Abs(pos / Reels.Count - (RowCount - 1));



                    // Hides the static sprite and shows the symbol's Win child when it has one.
                    Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Like stopSymbolAni but also turns off the lineEff and Jackpot children.
        /// </summary>
        public void stopAllSymbolAni()
        {
            for (int i = 0; i < Reels.Count; ++i)
            {
                for (int j = 0; j < RowCount; ++j)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Restores the sprite and turns off the Win, Waiting and Boom children; lineEff and
        /// Jackpot are left as they are.
        /// </summary>
        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; ++i)
            {
                for (int j = 0; j < RowCount; ++j)
                {
                    Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Win", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Win", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same position-to-cell mapping as playSymbolAni and expects the symbol to have a
        /// Waiting child.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int reel = pos % CSlot.Instance.Reels.Count;
            int row = Mathf.Abs(pos / CSlot.Instance.Reels.Count - (CSlot.Instance.RowCount - 1));

            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[reel].Symbols[row], "Waiting", true).SetActive(true);
        }


        /// <summary>
        /// Counts symbol-64 hits in rows other than 0 and 4. When reels 0 and 1 together hold 2 or
        /// more, reel 2 gets the predicted rotate distance and is flagged bSlotIndicateFirst, which
        /// ReelSnap treats as its stop boundary. The count is checked before reel i's own rows are
        /// added, for example one hit in each of reels 0 and 1 triggers reel 2.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int scatterCount = 0;
            bool firstReel = false;

            activeScatter = false;
            activeScatter1 = false;

            for (int i = 0; i < Reels.Count; i++)
            {
                if (scatterCount >= 2 && i == 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!firstReel)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        firstReel = true;
                    }
                }

                for (int j = 0; j < RowCount; ++j)
                {
                    if (j == 0 || j == 4)
                    {
                        continue;
                    }

                    int sym = sd.syms[Reels.Count * j + i];
                    if (IsScatter(sym))
                    {
                        scatterCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first row, skipping rows 0 and 4, where the given reel shows symbol 64, or
        /// -1 when there is none.
        /// </summary>
        public int getWildIndex(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int wildIndex = -1;
            for (int j = 0; j < RowCount; ++j)
            {
                if (j == 0 || j == 4)
                {
                    continue;
                }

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
        /// Fast-stops the reels on player input, but only after the result has arrived, outside the
        /// "next" delay and outside a level-up effect.
        /// </summary>
        public override void ReelSnap()
        {
            if (!CSlot.Instance.InResult || !this.inMulAni || InLevelUpEffect)
            {
                return;
            }

            if (InResult)
            {
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

            // Reels from the first one flagged in ScatterCheck onward are not forced to stop, so
            // they keep their normal stop sequence.
            int endReel = Reels.Count;
            for (int i = 0; i < Reels.Count; ++i)
            {
                if (Reels[i].bSlotIndicateFirst)
                {
                    endReel = i;
                    break;
                }
            }

            for (int i = ActiveReel; i < endReel; ++i)
            {
                if (!Reels[i].Completed())
                {
                    // Only a reel still at the slot's default distance is cut to zero; a reel
                    // whose distance was changed keeps it.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                    {
                        Reels[i].MinimumRotateDistance = 0;
                    }
                    Reels[i].Stop();
                }
            }
        }

        /// <summary>
        /// The chance big-win popup reports the free-game total; SLOT_FREE and every other type
        /// report GameWin. Type is matched against the enum values through GetHashCode.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong result = 0;

            if (Type == CBigWinManager.BigwinPopupType.SLOT_FREE.GetHashCode())
            {
                result = GameWin;
            }
            else if (Type == CBigWinManager.BigwinPopupType.SLOT_CHANCE_BIG_WIN.GetHashCode())
            {
                result = FreeSpinTotalWins;
            }
            else
            {
                result = GameWin;
            }

            return result;
        }

        /// <summary>
        /// A server jackpot flag forces Jackpot. Otherwise, with TotalBet 100, a pay of 5000 or
        /// more is Jackpot, 3000 or more SuperBigWin, 1000 or more BigWin, and anything less None.
        /// </summary>
        public override int BigwinType(int Type)
        {
            float tt = 0;
            tt = getBigWinPay(Type);
            SpinData sd = m_gm.CurrentSpinData;

            if (sd.jackpot == 1)
            {
                return (int) (BigWinType.Jackpot);
            }

            if (tt >= CSlot.Instance.TotalBet * 50)
            {
                return (int) (BigWinType.Jackpot);
            }
            else if (tt >= CSlot.Instance.TotalBet * 30)
            {
                return (int) (BigWinType.SuperBigWin);
            }
            else if (tt >= CSlot.Instance.TotalBet * 10)
            {
                return (int) (BigWinType.BigWin);
            }

            return (int) (BigWinType.None);
        }

        /// <summary>
        /// Each jackpot counter is set to 90% of its server value and then animated up to the full
        /// value, for example 10000 starts at 9000 and climbs to 10000.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);
            JsonData tmpJson = obj["progs"];
            long[] nBetChanTable = new long[tmpJson.Count];
            nBetChanTable = JsonMapper.ToObject<long[]>(tmpJson.ToJson());
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong) (nBetChanTable[i] * 0.9));
            }

            setProgressive(nBetChanTable);
        }

        /// <summary>
        /// Animates each counter to the progs entry at the same index, with 3000 passed as the
        /// ChangeTo duration argument.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong) (progs[i]), 3000);
            }
        }

        /// <summary>
        /// Clears the Line effect flag, which stops Update's line display, then lights symbols for
        /// pays with a negative line. stopSymbolAni runs inside the loop, so only the last such pay
        /// stays lit.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int) (TRSlot.EffectType.Line)] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string strNumber = Convert.ToString(pd.pos, 2);
                if (pd.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(strNumber);
                }
            }
        }

        /// <summary>
        /// Acts only while Line is the current effect: it drops the Line flag, releases
        /// InEffectShow and moves to the next slot.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive++;
            }
        }

        /// <summary>
        /// Resumes only a missed free-spin game; other freegame kinds are ignored.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
            }
        }

        /// <summary>
        /// Switches the screen to free-game mode: it shows the bottom UI, loops the free-game music
        /// and shows the frame, default multiplier, title rolling mode 1 and effect. It needs
        /// CGame.Instance to be a TRGames.
        /// </summary>
        public override void StartFreeSpin()
        {
            CBottomUI.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);

            CSlot.Instance.FreeSpinFrame.SetActive(true);

            (CGame.Instance as TRGames).DefaultMul.SetActive(true);

            (CGame.Instance as TRGames).setTitelRolling(1);

            (CGame.Instance as TRGames).FreeSpinEffect.SetActive(true);
        }

        /// <summary>
        /// For each pay carrying a progressive amount, restarts the first counter at 90% of that
        /// amount and animates it to the full amount.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int j = 0; j < sd.pays.Length; ++j)
            {
                PayData pd = sd.pays[j];
                if (pd.prog > 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong) (pd.prog*0.9));
                    JackPotTextAnimation[0].ChangeTo(pd.prog, 3000);
                }
            }
        }

        /// <summary>
        /// Resetting WinShowAge and WinOffset makes the next Update frame redraw at once through
        /// ShowAllMulPayLine, starting with the Boom pass.
        /// </summary>
        public void setMulWinAni()
        {
            this.isMulLineWinAni = true;
            this.isOnlyMulSymWinAni = true;
            WinShowAge = 0;
            WinOffset = 0;
        }

        /// <summary>
        /// Clears everything and, like ShowEachPayLine, releases the Line effect on its first call.
        /// Pays with a multiplier are drawn with it. Other pays are drawn only when the result has
        /// extras.
        /// </summary>
        public void ShowAllMulPayLine()
        {
            stopSymbolAni();
            lines.hideLine(-1);

            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string strNumber = Convert.ToString(pd.pos, 2);
                if (pd.mul > 0)
                {
                    (lines as TRPayLines).ShowLine2(pd.line, false, pd.mul);
                    playMulSymbolAni(strNumber);
                    continue;
                }

                if (m_gm.CurrentSpinData.extras.Length > 0)
                {
                    (lines as TRPayLines).ShowLine2(pd.line, false, 0);
                    playMulSymbolAni(strNumber);
                }
            }

            // On the first pass of a result with extras, the multiplier sound plays and the active
            // free-spin multiplier replays its Boom.
            if (this.isOnlyMulSymWinAni && m_gm.CurrentSpinData.extras.Length > 0)
            {   
                 playMulSound(); 
                ShowFreeSpinMul();
            }

            this.isOnlyMulSymWinAni = false;
        }

        /// <summary>
        /// Plays MulWild unless any symbol in the result equals 32.
        /// </summary>
        void playMulSound()
        {
            SpinData sd = m_gm.CurrentSpinData;
            bool isNormalSym = true;

            for (int i = 0; i < sd.syms.Length; i++)
            {
                if (sd.syms[i] == 32)
                {
                    isNormalSym = false;
                    break;
                }
            }

            if (isNormalSym)
            {
                SoundPlayer.Instance.SoundPlayByName("MulWild", 0.0f, false);
            }
        }

        /// <summary>
        /// Uses the same bit-to-cell mapping as playSymbolAni. On the first pass, symbols with a
        /// Boom child show it and play MulWild; later passes show the Win child instead.
        /// </summary>
        public void playMulSymbolAni(string index)
        {
            int pos = 0;
            int reel = 0;
            int row = 0;

            for (int i = 0; i < index.Length; ++i)
            {
                if (index.Substring(i, 1) == "1")
                {
                    pos = index.Length - (i + 1);
                    reel = pos % Reels.Count;
                    row = Mathf.Abs(pos / Reels.Count - (RowCount - 1));

                    if (this.isOnlyMulSymWinAni)
                    {
                        if (ObjectUtil.Find(Reels[reel].Symbols[row], "Boom", true))
                        {
                            Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                            ObjectUtil.Find(Reels[reel].Symbols[row], "Boom", true).SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("MulWild", 0.0f, false);
                        }
                    }
                    else if (ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true))
                    {
                        Reels[reel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[reel].Symbols[row], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the default multiplier, then hides every free-spin multiplier with its Boom child
        /// toggled on and off. val is matched against 256 up to 8192 (2^8 to 2^13), showing
        /// FreeSpinMul[power − 8]. For example, 1024 = 2^10 shows index 2. With no match the loop
        /// ends at mulIndex 6 and FreeSpinMul[5] is shown. A val of 0 or less leaves everything
        /// hidden.
        /// </summary>
        public void changeMul(int val)
        {
            TRGames game = CGame.Instance as TRGames;
            int mulIndex = 0;
            int mulValue = 0;

            game.DefaultMul.SetActive(false);

            for (int i = 0; i < game.FreeSpinMul.Length; i++)
            {
                GameObject mul = game.FreeSpinMul[i];
                mul.SetActive(false);
                ObjectUtil.Find(mul, "Boom", true).SetActive(true);
                ObjectUtil.Find(mul, "Boom", true).SetActive(false);
            }

            if (val > 0)
            {
                for (int power = 8; power < 14; power++)
                {
                    mulValue = (int) Math.Pow(2, power);
                    mulIndex++;
                    if (val == mulValue)
                    {
                        break;
                    }
                }

                game.FreeSpinMul[mulIndex - 1].SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("MulFreeSpin", 0.0f, false);
            }
        }

        /// <summary>
        /// Switching Boom off and then on re-enables it on each visible multiplier, so its effect
        /// plays again.
        /// </summary>
        public void ShowFreeSpinMul()
        {
            TRGames game = CGame.Instance as TRGames;

            for (int i = 0; i < game.FreeSpinMul.Length; i++)
            {
                GameObject mul = game.FreeSpinMul[i];
                if (mul.activeSelf)
                {
                    ObjectUtil.Find(mul, "Boom", true).SetActive(false);
                    ObjectUtil.Find(mul, "Boom", true).SetActive(true);
                }
            }
        }

        /// <summary>
        /// Acts only during the win count: it skips the counter, coin animation and effects. If
        /// Line is still current, it also shortens the auto-spin pause to 0.5 and releases the Line
        /// effect.
        /// </summary>
        public override void SkipResult()
        {
            if (InWinCount)
            {
                CGame.Win.SkipCount();
                CTopScene.Instance.CoinAniSkip();
                CEffect.Skip();

                if (EffectActive == 0)
                {
                    CGame.Instance.AutoSpinGapWin = 0.5f;
                    InEffectShow = false;
                    EffectActive++;
                }
            }
        }

        /// <summary>
        /// Called on every effect-phase frame in Update before the current slot's count is checked;
        /// its body is empty.
        /// </summary>
        public void effecetStart()
        {
        }
    }
}
