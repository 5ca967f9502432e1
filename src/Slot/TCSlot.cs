/*
 * Runs one slot machine's reel cycle, from the server result to the paid win and the effects that
 * follow it. ApplyResult parses the spin JSON, loads each reel's final symbols, and uses
 * ScatterCheck to flag a reel that should spin longer. Update then stops the reels one at a time
 * and calls CheckWin after the last one. CheckWin takes the wheel and jackpot pays out of the line
 * total and queues entries in EffectCount. Update then cycles the pay-line highlights and walks
 * EffectActive through the EffectType stages in order, invoking the show and end callbacks. The
 * jackpot counters are BEImgNumber animators paired by index with JackpotUI, fed from the server's
 * "progs" arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SytaTo.Slot
{
    public class TCSlot : CSlot
    {
        /// <summary>
        /// Pay from wheel and jackpot entries that calcPay takes out of totalPay. CheckWin resets
        /// it to 0 before each result.
        /// </summary>
        public ulong jackpotPay;
        /// <summary>
        /// Five symbol strips built by setReelStrip alongside the three in ConstReel.
        /// </summary>
        public List<int[]> FreeReel;
        /// <summary>
        /// Set by ApplyResult when the spin data is a free spin but not the one that starts free
        /// spins. setReelStrip clears it.
        /// </summary>
        public bool isFreeSpin = false;
        public bool skipAddSymbolSound;

        /// <summary>
        /// Set by ScatterCheck when reel 2 gets the longer predict rotation distance. Cleared at
        /// the start of each check.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance;
        public bool isLevelUpPopup;
        public int FirstReelStopCnt;

        public GameObject jackpotAni;
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

        public bool isWheel;
        public bool isJackpot;
        public int jackpotType;
        /// <summary>
        /// Declaration order is the order Update plays the post-spin effects: EffectActive walks
        /// from Line (0) up to Max. Max is not a stage; it sizes EffectCount and marks the end of
        /// the sequence.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line,
			BigWin,            
            WheelPopup,               
			FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            JackPopup,
            Max,
        };

        /// <summary>
        /// Reset by CheckWin; when true, SkipResult also skips the free-spin/jackpot count.
        /// </summary>
        public bool InJackpotCount;

        public GameObject frameAni;

        public bool skipAdd;

        /// <summary>
        /// Builds one counter per JackpotUI entry, formatted "#,###" and bound to that UI. The
        /// index pairing with JackpotUI only holds if JackPotTextAnimation starts empty.
        /// </summary>
        public override void InitSlot()
        {
            for(int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add( new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }
       	
        /// <summary>
        /// EffectCount gets one slot per EffectType stage. CheckWin sets slots to 1, and Update
        /// skips stages whose slot is 0.
        /// </summary>
        public override void setReelStrip()
        {
			EffectCount = new int[(int)EffectType.Max];

            ConstReel = new List<int[]>();
			FreeReel = new List<int[]>();
			isFreeSpin = false;

			ConstReel.Add(new int[]{
				1024,4,1024,64,1024,2,1024,8,1024,32,1024,4,1024,16,1024,1,1024,8,1024,16});
			ConstReel.Add(new int[]{
				1024,1,1024,64,1024,4,1024,2,1024,32,1024,8,1024,16,1024,1,1024,2,1024,16});
			ConstReel.Add(new int[]{
				1024,8,1024,128,512,256,1024,4,1024,32,1024,1,1024,16,1024,8,1024,2,1024,1});
			FreeReel.Add(new int[]{
				512,1024,1024,1024,64,256,128,4096,64,64,64,512,256,64,128,128,128,4096,256,128,128,1024,128,64,64,64,128,256,64,128,256,64,512,512,512,128,256,1024,128,64,64,256,256,256,128,64,512,64});
			FreeReel.Add(new int[]{
				512,128,256,128,64,128,4096,64,64,64,128,2048,128,128,512,512,512,1024,256,2048,64,1024,64,256,64,64,64,512,64,2048,64,128,128,1024,1024,1024,512,256,256,128,64,256,256,256,64,256,64,128,128,128});
			FreeReel.Add(new int[]{
				256,2048,128,256,1024,64,64,256,4096,128,128,128,64,256,1024,1024,1024,64,128,2048,64,256,512,64,256,256,64,4096,64,1024,2048,512,512,512,64,128,64,64,128,256,128,128,64,512,64,256,128,128,512,64,128});
			FreeReel.Add(new int[]{
				512,128,256,2048,128,64,128,4096,64,64,64,512,128,128,512,512,512,1024,2048,256,64,1024,256,64,64,64,128,64,64,128,128,1024,1024,1024,4096,512,256,64,256,128,64,256,256,256,128,64,256,64,128,128,128,2048});
			FreeReel.Add(new int[]{
				256,512,4096,64,128,512,128,128,64,64,64,128,64,256,1024,64,256,256,256,128,64,64,64,128,512,128,128,128,256,512,512,512,256,64,128,1024,1024,1024,64,128,256,64,1024,128,256,64,128,64,64});
		}

        /// <summary>
        /// Runs three phases each frame, all paused while a popup is open or a scene is being
        /// replaced. The win-line display runs while the Line stage is pending. The effect sequence
        /// runs once a result is in and nothing is showing or counting; it returns early so the
        /// reel phase is skipped. The reel stopping phase runs only while InSpin.
        /// </summary>
        public override void Update()
        {
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
                return;

            // Win-line cycle: WinOffset 0 shows every line at once, and values 1..pays.Length each
            // show one pay. Each state lasts WinShowPeriod seconds.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;

                // Drawing happens only on the first frame of each period, when WinShowAge has just
                // been reset to 0.
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0)
                    {
                        // At the start of the Line stage, the win count starts and a popup is
                        // flagged for big wins. This keeps the effect sequence below waiting.
                        if(EffectActive == 0)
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

                        // A spin with a single pay that also starts free spins skips the line
                        // cycling and closes the Line stage at once.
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
                        ShowEachPayLine();
                }

                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0;

                    // With 3 pays, WinOffset runs 0,1,2,3 and then wraps to 0, so the all-lines
                    // view returns after each pay has been shown alone.
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                        WinOffset = 0;
                }
            }

            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                // EffectActive past the last stage means every effect is done: InResult is cleared
                // and OnEffectEnd runs before EffectEndCallback.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if(EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        if (FspinGap > 0)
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

                    // Stages with no queued count are skipped one index per frame.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else if (EffectShowCallback != null)
                    {
                        // InEffectShow blocks this branch until the stage finishes. For the Line
                        // stage (0) no callback is invoked; ShowEachPayLine, LineEffectEnd or
                        // SkipResult later clear InEffectShow and move to stage 1.
                        InEffectShow = true;
                        if (EffectActive != 0)
                            EffectShowCallback.Invoke(EffectActive);
                    }
                    else
                    {
                        // Without a show callback a queued stage is dropped and the sequence moves
                        // on.
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }
                return;
            }

            if (!InSpin)
                return;

            // ActiveReel -1 means no reel has been told to stop yet. Reel 0 stops only after
            // FirstReelStopTime has passed and the server result has arrived.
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
                    ReelStopCallback.Invoke(ActiveReel);

                ActiveReel++;
                if (ActiveReel >= Reels.Count)
                {
                    InSpin = false;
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

        /// <summary>
        /// Takes negative-line pays out of the ordinary total, so Balance and GameWin only get the
        /// line wins. Line -1 adds its pay to jackpotPay; line -2 is a jackpot whose type comes
        /// from bucks and whose pay replaces jackpotPay. Example: totalPay 500 with a line -1 pay
        /// of 200 leaves totalPay 300 and jackpotPay 200. It changes sd itself, so running it twice
        /// on one SpinData subtracts twice.
        /// </summary>
        private void calcPay(SpinData sd)
        {
            if (sd.pays == null)
                return;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -1)
                {
                    sd.totalPay -= sd.pays[i].pay;
                    jackpotPay += sd.pays[i].pay;
                    isWheel = true;
                }
                else if (sd.pays[i].line == -2)
                {
                    isWheel = true;
                    sd.totalPay -= sd.pays[i].pay;
                    isJackpot = true;
                    jackpotType = sd.pays[i].bucks;
                    jackpotPay = sd.pays[i].pay;
                }
            }
        }

        /// <summary>
        /// Called by Update once the last reel stops. It resets the win-display and jackpot state
        /// before calcPay, then queues the Wheel and Line stages and restarts the effect sequence
        /// at 0.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0f;
            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            isWheel = false;
            isJackpot = false;
            InJackpotCount = false;
            jackpotType = -1;
            calcPay(sd);
            Balance += sd.totalPay;
            GameWin += sd.totalPay;

            float win = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;

			// Wheel results add the remaining line total to FreeSpinTotalWins, which getBigWinPay
			// reads for type 4.
			if (isWheel) {
				FreeSpinTotalWins += sd.totalPay;
				EffectCount[(int)EffectType.WheelPopup] = 1;
			}
			if ((float)sd.totalPay > 0)
				EffectCount[(int)EffectType.Line] = 1;

            InResult = true;
            isLevelUpPopup = false;

            EffectActive = 0;
        }

        /// <summary>
        /// True when any symbol of the current result equals 2048.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;

            bool isJackpotAni = false;
            for (int i = 0; i < syms.Length; i++)
            {
                if (syms[i] == 2048)
                {
                    isJackpotAni = true;
                    break;
                }
            }

            return isJackpotAni;
        }

        /// <summary>
        /// Copies each reel's final symbols into RealtimeValues, so that later reads such as
        /// playWheelSymbolAni see the landed symbols.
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

        private bool IsScatter(int sym)
        {
            return sym == 64;
        }

        private bool IsWild(int sym)
        {
            return sym == 32;
        }

        /// <summary>
        /// Hides every Animator object under every visible symbol cell.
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
        /// GetComponentsInChildren with includeInactive true also returns an Animator on go itself
        /// and on inactive children. An Animator on go itself would deactivate the whole symbol.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> Animation = new List<Animator>();
            go.GetComponentsInChildren(true, Animation);

            for (int i = 0; i < Animation.Count; i++)
            {
                Animator ani = Animation[i];
                ani.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns the server reply into the next SpinData and gives each reel its column of final
        /// symbols. Nothing happens during a scene replacement or when GameKind is below 1.
        /// </summary>
        public override void ApplyResult(LitJson.JsonData data)
        {            
			if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind<1)
                return;
           
            SpinData result = new SpinData(data);
            // The JsonMapper result replaces the SpinData built on the line above; level, mystery
            // and event fields are then read from the raw JSON.
            result = LitJson.JsonMapper.ToObject<SpinData>(data.ToJson());
            result.GetLevelInfo(data);
            result.GetMysteryInfo(data);
            result.GetEventStatusInfo(data);
            CGameManager.Instance.addSpinData(result);
            SpinData sd = CGameManager.Instance.nextSpinData();

            // Pays are sorted by pay, largest first, so ShowEachPayLine shows the biggest win
            // first.
            System.Array.Sort(sd.pays, delegate (PayData x, PayData y) {
                return y.pay.CompareTo(x.pay);
            });

            // sd.syms is stored row by row with Reels.Count entries per row, so reel i takes
            // indices i, i+Reels.Count, i+2*Reels.Count and so on. Example with 3 reels: reel 1
            // takes syms[1], syms[4], syms[7]. Each column is reversed before it goes to the reel,
            // which turns the server's top row into the reel's last symbol slot.
            for (int i = 0; i < Reels.Count; i++)
            {
                int[] syms = new int[RowCount];
                for (int r = 0; r < RowCount; r++)
                {
                    syms[r] = sd.syms[(Reels.Count * r) + i];
                }

                System.Array.Reverse(syms);

                Reels[i].ApplyResult(syms);
            }

            levelCheck();
            ScatterCheck();

            InResult = true;
            // Time from the spin request to this result, logged with the spin event. Bet is logged
            // one-based.
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet+1, (long)RealBet, Line, CGame.Instance.IsAutoSpin(), sd.totalPay, spinEndTime, sd.freegame, sd.freespin, sd.freeindx);
            if (!sd.initFreeSpin && sd.isFreeSpin)
                isFreeSpin = true;

            setProgressive(sd.progs);
        }

        /// <summary>
        /// Clears highlights, then lights every cell of every pay on a real line (line &gt;= 0).
        /// pay.pos is a bit mask written as a binary string for playSymbolAni.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string aa = System.Convert.ToString(pay.pos, 2);

                if (pay.line > -1)
                    playSymbolAni(aa);
            }
        }

        /// <summary>
        /// Shows pay WinOffset-1, since Update calls this only for WinOffset 1..pays.Length. The
        /// first call also ends the Line effect stage so the effect sequence can go on.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive = 1;
            }

            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
                return;

            PayData pay = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string lines = System.Convert.ToString(pay.pos, 2);

            if (pay.line > -1)
            {
                stopSymbolAni();
                playSymbolAni(lines);
            }
        }

        /// <summary>
        /// The betchans jagged array is flattened row by row into BetTable. An unlock index is
        /// chosen over the one matched to SlotInitTotalBet. Then the bet request is sent, and
        /// okBetCallback handles its reply.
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
                BetSet(CGameManager.Instance.UnlockBetIndex);
            else
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));

            CSlotProtocol.SlotBet().Call(okBetCallback, null, false);
        }

        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Each '1' in the binary string marks a cell. d is the bit's position counted from the
        /// least significant end, which is the index into sd.syms. The reel is d % Reels.Count, and
        /// the symbol slot flips the server row to match the reversal in ApplyResult. Example with
        /// 3 reels and 5 rows: bit d=7 gives reel 1, server row 2, slot |2-4| = 2. The sprite is
        /// hidden and its "Win" child shown.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int d = 0;
            int row = 0;
            int col = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    d = index.Length - (i + 1);
                    row = d % Reels.Count;
                    col = Mathf.Abs((d / Reels.Count) - (RowCount - 1));

                    {
                        Reels[row].Symbols[col].GetComponent<SpriteRenderer>().enabled = false;
                        if (ObjectUtil.Find(Reels[row].Symbols[col], "Win", true))
                        {
                            ObjectUtil.Find(Reels[row].Symbols[col], "Win", true).SetActive(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full reset: sprites back on and every effect child hidden, including both jackpot
        /// children.
        /// </summary>
        public void stopAllSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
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

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "WheelAni", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "WheelAni", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(false);
                    }

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Like stopAllSymbolAni but leaves "JackpotWin" alone. It shows the "Jackpot" child on
        /// cells whose final value is from 2000 to 3999 and is not a multiple of 2048.
        /// </summary>
        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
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

                    if (ObjectUtil.Find(Reels[i].Symbols[j], "WheelAni", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "WheelAni", true).SetActive(false);
                    }

                    if (Reels[i].FinalValues[j] / 2000 == 1 && Reels[i].FinalValues[j] % 2048 != 0)
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// pos uses the same row-by-row index as sd.syms, mapped to reel and slot as in
        /// playSymbolAni. The cell is changed only if it has a "Waiting" child.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int row =  pos % SingletonMonoBehaviour<CSlot>.Instance.Reels.Count;
            int col = Mathf.Abs((pos / SingletonMonoBehaviour<CSlot>.Instance.Reels.Count) - (SingletonMonoBehaviour<CSlot>.Instance.RowCount - 1));

            if (ObjectUtil.Find(Reels[row].Symbols[col], "Waiting", true))
            {
                Reels[row].Symbols[col].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[row].Symbols[col], "Waiting", true).SetActive(true);
            }
        }

        /// <summary>
        /// Counts scatter (64) and wild (32) symbols per reel in the result, skipping rows 0 and 4.
        /// The check at i == 2 runs before reel 2's own symbols are counted, so only reels 0 and 1
        /// decide it. With two or more of either, reel 2 gets the longer predict rotation and
        /// bSlotIndicateFirst, which ReelSnap uses as its stopping limit.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int Scatter = 0;
            int Wild = 0;
            bool isFirst = false;

            activeScatter = false;
            activeScatter1 = false;
            for (int i = 0; i < Reels.Count; i++)
            {
                if (Scatter >= 2 && i == 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!isFirst)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        isFirst = true;
                    }
                }
                else if (Wild >= 2 && i == 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;

                    if (!isFirst)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        isFirst = true;
                    }
                }

                for (int j = 0; j < RowCount; j++)
                {
                    if (j == 0 || j == 4)
                        continue;

                    int sym = sd.syms[Reels.Count * j + i];

                    if (IsScatter(sym))
                    {
                        Scatter++;
                    }

                    if (IsWild(sym))
                    {
                        Wild++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first row, skipping rows 0 and 4, where the given reel's result holds a
        /// scatter (64), or -1 when there is none.
        /// </summary>
        public int getWildIndex(int reel)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int scatter = -1;

            for (int i = 0; i < RowCount; i++)
            {
                if (i == 0 || i == 4)
                    continue;

                int sym = sd.syms[Reels.Count * i + reel];

                if (IsScatter(sym))
                {
                    scatter = i;
                    break;
                }
            }

            return scatter;
        }

        /// <summary>
        /// Fast-stops the reels once the result has arrived, unless a level-up effect is running.
        /// SpinAge is pushed past the first-stop wait and ActiveReel moved to at least 0. Only
        /// reels before the first reel flagged by ScatterCheck are stopped, so a flagged reel keeps
        /// its longer spin.
        /// </summary>
        public override void ReelSnap()
        {
            if (!SingletonMonoBehaviour<CSlot>.Instance.InResult || InLevelUpEffect)
                return;

            if (InResult)
            {
                SpinAge = 0.51f;

                if (ActiveReel < 0)
                    ActiveReel = 0;
            }

            int activeReel = Reels.Count;
            
            for(int i=0; i< Reels.Count; i++)
            {
                if(Reels[i].bSlotIndicateFirst)
                {
                    activeReel = i;
                    break;
                }
            }

            for (int i = ActiveReel; i < activeReel; i++)
            {
                if (!Reels[i].Completed())
                {
                    // A reel still on the default distance is set to 0 so it stops at once; reels
                    // given the predict distance keep it.
                    if(MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                        Reels[i].MinimumRotateDistance = 0;

                    Reels[i].Stop();
                }
            }
        }

        /// <summary>
        /// Type 4 measures the whole accumulated free-spin/wheel total; every other type uses
        /// GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong totalWin = 0;

            if (Type == 4)
            {
                totalWin = FreeSpinTotalWins;
            }
            else
            {
                totalWin = GameWin;
            }

            return totalWin;
        }

        /// <summary>
        /// Jackpot results always rate 3. Otherwise the win is compared against the total bet: 50x
        /// gives 3, 30x gives 2, 10x gives 1. Example: bet 100 and win 3500 gives 2.
        /// </summary>
        public override int BigwinType(int Type)
        {
            float win = 0;
            
            win = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;

            if (sd.jackpot == 1)
            {
                return 3;
            }         
            else if (win >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50)
            {
                return 3;
            }
            else if (win >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30)
            {
                return 2;
            }
            else if (win >= SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10)
            {
                return 1;
            }
            return 0;

        }

        /// <summary>
        /// The counters start at 90% of each progressive and count up to the full value, e.g. 1000
        /// shows 900 first and then counts to 1000. progs needs at least one entry per counter.
        /// </summary>
        public override void okBetCallback(LitJson.JsonData obj)
        {
            base.okBetCallback(obj);
            LitJson.JsonData progress = obj["progs"];
            long[] progs = new long[progress.Count];
            progs = LitJson.JsonMapper.ToObject<long[]>(progress.ToJson());

            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong)(progs[i] * 0.9));
            }
            setProgressive(progs);
        }

        /// <summary>
        /// Counts each jackpot display to its new value with a 3000 period, pairing progs[i] with
        /// counter i.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000f);
            }
        }

        /// <summary>
        /// Clears the Line count, then for each negative-line pay resets all highlights and lights
        /// that pay's cells. When there are several such pays, only the last stays lit.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[0] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string aa = System.Convert.ToString(pay.pos, 2);

                if (pay.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(aa);
                }
            }
        }

        /// <summary>
        /// Ends the Line stage without cycling lines; it does nothing once the sequence has moved
        /// past stage 0.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive = 1;
            }
        }

        /// <summary>
        /// Resumes only the free-spin kind of free game.
        /// </summary>
        public override void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                StartFreeSpin();
            }
        }

        public override void StartFreeSpin()
        {
            SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
        }

        /// <summary>
        /// Pays are paired with counters by pay index. Only pays with a positive prog move their
        /// counter, from 90% of prog up to prog.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;

            for(int i = 0; i < sd.pays.Length; i ++)
            {
                if (sd.pays[i].prog > 0)
                {
                    JackPotTextAnimation[i].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[i].ChangeTo(sd.pays[i].prog, 3000f);
                }
            }
        }

        /// <summary>
        /// Ends the win count and effects at once and, if still in the Line stage, moves the
        /// sequence to stage 1. The free-spin/jackpot count is skipped separately when
        /// InJackpotCount is set.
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
                    InEffectShow = false;
                    EffectActive = 1;
                }
            }

            if (InJackpotCount)
            {
                TCFreespin.Skip();
                CGame.Win.SkipCount();
            }
        }

        /// <summary>
        /// Wheel type 0, 1 or higher picks symbol 128, 256 or 512. Only reel 2 is searched, using
        /// the RealtimeValues copied in OnSpinEnd. Matching cells hide their sprite and show
        /// "WheelAni".
        /// </summary>
        public void playWheelSymbolAni(int type)
        {
            stopAllSymbolAni();

            int sym = 0;

            if (type == 0)
                sym = 128;
            else if (type == 1)
                sym = 256;
            else
                sym = 512;

            for (int i = 0; i < RowCount; i++)
            {
                if ( Reels[2].RealtimeValues[i] == sym)
                {
                    Reels[2].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[2].Symbols[i], "WheelAni", true))
                    {
                        ObjectUtil.Find(Reels[2].Symbols[i], "WheelAni", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Types 0 to 3 go to the frame Animator's TC_Drum parameter as they are; any other type
        /// sets it to 0.
        /// </summary>
        public void setFrameAni(int type)
        {
            if (type == 0)
                frameAni.GetComponent<Animator>().SetInteger("TC_Drum", 0);
            else if (type == 1)
                frameAni.GetComponent<Animator>().SetInteger("TC_Drum", 1);
            else if (type == 2)
                frameAni.GetComponent<Animator>().SetInteger("TC_Drum", 2);
            else if (type == 3)
                frameAni.GetComponent<Animator>().SetInteger("TC_Drum", 3);
            else
                frameAni.GetComponent<Animator>().SetInteger("TC_Drum", 0);
        }

        /// <summary>
        /// Update calls this at every step of the effect sequence, before checking the current
        /// stage's count.
        /// </summary>
        public void effecetStart()
        {
        }
    }
    
}
