/*
 * Runs one slot machine's spin cycle on top of CSlot. ApplyResult turns the server's JSON result
 * into final symbols for each reel and arms scatter-based reel slowdown. Update then stops the
 * reels one at a time, and CheckWin books the payout and sets EffectCount flags. Update next walks
 * EffectActive through the EffectType stages, cycling payline highlights and invoking
 * EffectShowCallback, until EffectEndCallback fires. Grid positions arrive both as a row-major
 * syms array and as pay bitmasks, and both are mapped to reel and row with the same flip. The
 * jackpot meters are BEImgNumber animators, fed in reverse order from the server's progressive
 * array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LitJson;

namespace SytaTo.Slot
{
    public class GoldSlot : CSlot
    {
        /// <summary>
        /// Order matters: Update walks EffectActive from Line (0) up to Max (10), so effects play
        /// in declaration order. Max also serves as the length of the EffectCount array.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line = 0,
            BigWin,
            ReSpin,
            JackpotPopup,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            Max,
        }
        /// <summary>
        /// CheckWin resets this to 0, and calcPay sets it to the pay of a line -2 entry.
        /// </summary>
        public ulong jackpotPay;
        public List<int[]> FreeReel;
        public bool isFreeSpin;
        public bool skipAddSymbolSound;
        private bool activeScatter = false;
        private bool activeScatter1 = false;
		public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup = false;

        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        public const int AS_BLANK = 1 << 15;
        public const int AS5Kind = 20;
        public int FirstReelStopCnt = 0;
        /// <summary>
        /// The reel of the second 512 symbol that ScatterCheck finds in row-major order, or -1 if
        /// there is none. Reels after it are candidates for slowdown.
        /// </summary>
        public int lastScatterIndex = -1;
        public GameObject[] jackpotAni;

        /// <summary>
        /// Flags for each reel. InitSlot sizes them to Reels.Count, and ScatterCheck refills them
        /// for every spin result.
        /// </summary>
        public bool[] isScatterIndex;
        public bool[] isReelAccel;
        /// <summary>
        /// Indexed by reel number, so it needs at least Reels.Count entries.
        /// </summary>
        public GameObject[] winBox;
        public bool isBuckJackPot = false;

        /// <summary>
        /// This is -1 after CheckWin unless a line -2 pay has bucks above 4. initJackpotCount maps
        /// bucks 5 to the first jackpot meter.
        /// </summary>
        public int bucks = 0;
        public bool skipAdd;
        /// <summary>
        /// Creates one counter for each JackpotUI entry, ranging from 0 to 10^13 and formatted with
        /// thousands separators. It also creates the flag arrays for each reel. Reels must already
        /// be populated, because the arrays are sized from it.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
            isReelAccel = new bool[Reels.Count];
            isScatterIndex = new bool[Reels.Count];
            for (int i = 0; i < Reels.Count; i++)
            {
                isReelAccel[i] = false;
                isScatterIndex[i] = false;
               
            }
        }
        public override void setReelStrip() {
            // Sized to EffectType.Max, so it holds one counter for each of the ten effect stages.
            EffectCount = new int[(int)(EffectType.Max)];

            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            isFreeSpin = false;
            // Nine fixed strips follow, alternating between nine-value and eight-value arrays.
            // FreeReel then receives five longer strips.
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32, 512 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32, 512 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32, 512 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32, 512 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32 });
            ConstReel.Add( new int[] { 1, 64, 2, 8, 4, 16, 256, 32, 512 });
			
			FreeReel.Add(new int[] {
          512, 1024, 1024, 1024, 64, 256, 128, 4096, 64, 64, 64, 512, 256, 64, 128, 128, 128, 4096, 256, 128, 128, 1024, 128, 64, 64, 64, 128, 256, 64, 128, 256, 64, 512, 512, 512, 128, 256,
1024, 128, 64, 64, 256, 256, 256, 128, 64, 512, 64
});
FreeReel.Add(new int[] {
          512, 128, 256, 128, 64, 128, 4096, 64, 64, 64, 128, 2048, 128, 128, 512, 512, 512, 1024, 256, 2048, 64, 1024, 64, 256, 64, 64, 64, 512, 64, 2048, 64, 128, 128, 1024, 1024, 1024,
512, 256, 256, 128, 64, 256, 256, 256, 64, 256, 64, 128, 128, 128
});
FreeReel.Add(new int[] {
          256, 2048, 128, 256, 1024, 64, 64, 256, 4096, 128, 128, 128, 64, 256, 1024, 1024, 1024, 64, 128, 2048, 64, 256, 512, 64, 256, 256, 64, 4096, 64, 1024, 2048, 512, 512, 512,
64, 128, 64, 64, 128, 256, 128, 128, 64, 512, 64, 256, 128, 128, 512, 64, 128
});
FreeReel.Add(new int[] {
          512, 128, 256, 2048, 128, 64, 128, 4096, 64, 64, 64, 512, 128, 128, 512, 512, 512, 1024, 2048, 256, 64, 1024, 256, 64, 64, 64, 128, 64, 64, 128, 128, 1024, 1024, 1024, 4096,
512, 256, 64, 256, 128, 64, 256, 256, 256, 128, 64, 256, 64, 128, 128, 128, 2048
});
FreeReel.Add(new int[] {
          256, 512, 4096, 64, 128, 512, 128, 128, 64, 64, 64, 128, 64, 256, 1024, 64, 256, 256, 256, 128, 64, 64, 64, 128, 512, 128, 128, 128, 256, 512, 512, 512, 256, 64, 128,
1024, 1024, 1024, 64, 128, 256, 64, 1024, 128, 256, 64, 128, 64, 64
});
        }

        public override void Update()
        {
            // Freezes the whole frame, reel stopping included, while any popup is open or a scene
            // swap is pending.
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
                return;

            // This is the payline display loop. While the Line effect is flagged, WinOffset 0
            // highlights all winning lines, and WinOffset 1 to pays.Length highlights one pay
            // each, at index WinOffset-1. The offset advances every WinShowPeriod. With two pays
            // the cycle is: all lines, pays[0], pays[1], then all lines again.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;

                // 당첨금액 표시를 위한 반복처리
                if (WinShowAge == 0f)
                {
                    if (WinOffset == 0)
                    {
                        // On the first pass of the effect chain, the win counter is marked as
                        // running. A big win or a buck jackpot also sets InEffectPopup, so the
                        // chain below waits for the popup.
                        if(EffectActive == 0)
                        {
                            InWinCount = true;
                            if (m_gm.CurrentSpinData.isBigwin > 0 || isBuckJackPot)
                                InEffectPopup = true;
                            else
                                InEffectPopup = false;
                        }

                        // Step 1 : 각 페이라인 표시
                        if(m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            // When the spin that starts free spins has a single pay, the highlight
                            // is skipped and the chain moves straight past the Line stage.
                            LineEffectEnd();
                        }
                        else
                            ShowAllPayLine();
                    }
                    else // Step 2 : 페이라인별 표시
                        ShowEachPayLine();
                }

                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0f;

                    // WinOffset wraps once it passes pays.Length, so the all-lines view returns
                    // after the last single pay.
                    WinOffset++;
                    if (WinOffset > m_gm.CurrentSpinData.pays.Length)
                        WinOffset = 0;
                }
            }

            // The effect chain runs once the reels have stopped and a result is present, and only
            // while nothing is showing, counting or popping up. Stages whose EffectCount is 0 are
            // skipped. A flagged stage sets InEffectShow and waits until that flag is cleared; for
            // the Line stage this happens in ShowEachPayLine, LineEffectEnd or SkipResult.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
                        FspinGap += Time.deltaTime;
                        // FspinGap only needs to exceed 0, so the end callback fires on the first
                        // frame with a positive deltaTime after all stages have finished.
                        if (FspinGap > 0.0f)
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
 
                    if (EffectCount[EffectActive] == 0)
                        EffectActive++;
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;
                        // The Line stage gets no callback call, because the payline loop above
                        // drives its display.
                        if (EffectActive != (int)EffectType.Line)
                        {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    }
                    else
                    {
                        // Without a show callback, a flagged stage is dropped and the chain moves
                        // on.
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
                }
                return;
            }

            if (!InSpin)
            {
                return;
            }

            // 첫 번째 릴 정지
            if (ActiveReel == -1)
            {
                // The first reel waits for both FirstReelStopTime and a server result. ReelSnap
                // can skip this wait by setting ActiveReel to 0.
                SpinAge += Time.deltaTime;
				if ( SpinAge > FirstReelStopTime && InResult )
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if (Reels[ActiveReel].Completed())
            {
                // Reels stop strictly in order: the next reel's Stop is issued only once the
                // current reel reports Completed.
                if (ReelStopCallback != null)
                {
                    ReelStopCallback.Invoke(ActiveReel);
                }

                ActiveReel++;
                if (ActiveReel >= Reels.Count)
                {
                    // After the last reel stops, CheckWin books the win before SpinEndCallback
                    // runs.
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
        /// <summary>
        /// Removes every line -2 pay from totalPay, leaving jackpotPay set to the last such pay.
        /// </summary>
        void calcPay(SpinData sd)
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
        /// Called by Update once the last reel stops. It credits totalPay to Balance and GameWin,
        /// resets the payline cycle, and flags which effect stages the chain should play. Setting
        /// EffectActive to 0 while InResult is true restarts the chain in Update.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;

            ReelEffectActive(false);
            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            isBuckJackPot = false;
            bucks = -1;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    // A buck jackpot needs a line -2 pay with bucks of 5 or more; bucks keeps the
                    // last such value found.
                    if (sd.pays[i].bucks > 4)
                    {
                        bucks = sd.pays[i].bucks;
                        isBuckJackPot = true;
                    }
                }
            }
        
            float CurrentBet = SingletonMonoBehaviour<CSlot>.Instance.TotalBet;
            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                // The free-spin counter text, such as 3/10, is left unchanged on a retrigger spin.
                if (!sd.isReinitFreeSpin)
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
            }

            if (sd.totalPay > 0)
            {
                EffectCount[0] = 1;
            }
                 
            if (sd.initFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }

            if (sd.isEndFreeSpin)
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
        /// Returns true as soon as any grid symbol equals 2048.
        /// </summary>
        bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool JackPotAni = false;
            for (int i = 0; i < syms.Length; i++)
            {
                if (syms[i] == 2048)
                {
                    JackPotAni = true;
                    break;
                }
            }
            return JackPotAni;
        }

        /// <summary>
        /// Stops the three looping spin sounds that GSCallbacks may start. It then copies each
        /// reel's final symbols into its realtime values.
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
bool IsScatter(int sym)
{
    return sym == 32;
}

/// <summary>
/// Turns every symbol sprite back on and deactivates the objects of all Animators beneath each
/// symbol, inactive ones included.
/// </summary>
public void allSymbolStopAin()
{
	for (int i = 0; i < Reels.Count; i++)
	{
        for (int j = 0; j < RowCount; j++)
        {

            Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
            stopSymbolAllAni(Reels[i].Symbols[j]);
        }
    }
}

public void stopSymbolAllAni(GameObject go)
{
    List<Animator> animator = new List<Animator>();
    go.GetComponentsInChildren<Animator>(true,animator);

    for(int i = 0; i < animator.Count; i++)
    {
        Animator an = animator[i];

        an.gameObject.SetActive(false);
    }
}

// ■ Method Override ====================================
public override void ApplyResult(JsonData data)
{
    // Results are ignored during a scene swap or when no game kind is set.
    if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1)
    {
        return;
    }

    SpinData sd = new SpinData(data);
    sd =  JsonMapper.ToObject<SpinData>(data.ToJson());
    sd.GetLevelInfo(data);
    sd.GetMysteryInfo(data);
    sd.GetEventStatusInfo(data);

    CGameManager.Instance.addSpinData(sd);

    // The manager returns its next queued spin, and that spin is what the reels display. Its pays
    // are sorted by pay, highest first, so the per-line cycle shows the biggest win first.
    SpinData newSd = CGameManager.Instance.nextSpinData();
   
    Array.Sort(newSd.pays,delegate(PayData x, PayData y) {
        return y.pay.CompareTo(x.pay);
    });
    for (int i = 0; i < Reels.Count; i++)
    {
        // Column i of the row-major syms grid is gathered and then reversed, so syms row 0 lands
        // at the last Symbols index. With 3 rows, rows 0, 1 and 2 become fv[2], fv[1] and fv[0].
        // playSymbolAni uses the same flip.
        int[] fv = new int[RowCount];

        for (int j = 0; j < RowCount; j++)
        {
            fv[j] = newSd.syms[Reels.Count * j + i];
        }

        Array.Reverse(fv);
        Reels[i].ApplyResult(fv);
    }

    levelCheck();
	// ScatterCheck must run once the grid is known and before the reels start stopping, because it
	// sets their minimum rotate distances.
	ScatterCheck();
    InResult = true;

    // The elapsed real time since spinStratTime, passed to the spin analytics event.
    spinEndTime = Time.realtimeSinceStartup - spinStratTime;

    AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, Bet + 1, (long)RealBet, Line,
            SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin(), newSd.totalPay, spinEndTime,
            newSd.freegame, newSd.freespin, newSd.freeindx);

    // Marks continuing free spins; the spin that starts the free spins does not set this flag.
    if (newSd.initFreeSpin == false && newSd.isFreeSpin)
    {
        isFreeSpin = true;
    }
    setProgressive(newSd.progs);
}

/// <summary>
/// Clears earlier highlights, then highlights every pay on a normal line (0 or above) or on line
/// -2. Other negative lines are left to ShowScatterPayLine.
/// </summary>
public override void ShowAllPayLine()
{
       
    stopSymbolAni();

    for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
    {
        PayData pd = m_gm.CurrentSpinData.pays[i];
        string indexBinary = Convert.ToString(pd.pos, 2);

        if (pd.line > -1 || pd.line == -2)
            playSymbolAni(indexBinary);
    }
}

/// <summary>
/// The first time it runs during the Line stage, it also ends that stage, so the effect chain
/// continues while the per-line loop keeps cycling. It expects WinOffset to be at least 1, and
/// Update only calls it then.
/// </summary>
public override void ShowEachPayLine()
{
    if (EffectActive == (int)EffectType.Line)
    {
        InEffectShow = false;
        EffectActive++;
    } 

    if (m_gm.GameKind < 1 || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
        return;

    PayData pd = m_gm.CurrentSpinData.pays[WinOffset - 1];
    string indexBinary = Convert.ToString(pd.pos, 2);
    if (pd.line > -1 || pd.line == -2)
    {
        stopSymbolAni();
        playSymbolAni(indexBinary);
    }                	
}

/// <summary>
/// Flattens the nested betchans into BetTable. It then picks the unlocked bet index if one is set,
/// or else the index that matches the initial total bet. Finally it requests bet data from the
/// server, and the reply is handled in okBetCallback.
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
        BetSet (setBetchansIndex (CGameManager.Instance.SlotInitTotalBet));
    }

    CSlotProtocol.SlotBet().Call(okBetCallback, null);
}

public override void MatchLineHide()
{
    stopAllSymbolAni();
}

/// <summary>
/// index is pos written in binary, and each '1' marks a grid cell counted from the least
/// significant bit. Bit b maps to reel b % Reels.Count and row |b / Reels.Count - (RowCount-1)|.
/// For example, with 9 reels and 3 rows, bit 10 gives reel 1, row 1. For each marked cell, the
/// sprite is hidden, the reel's winBox is shown, and the Win child is activated if present.
/// </summary>
public override void playSymbolAni(string index)
{

    
    int i = 0;
    int featherIndex = 0;
    int targetReel = 0;

    for (i = 0; i < index.Length; i++)
    {
        if (index.Substring(i, 1) == "1")
        {
            featherIndex = (index.Length) - (i + 1);
            targetReel = featherIndex % Reels.Count;

                int row = Mathf.Abs(featherIndex / Reels.Count - (RowCount-1));

                Reels[targetReel].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;             
            winBox[targetReel].SetActive(true);
                if (ObjectUtil.Find(Reels[targetReel].Symbols[row], "Win", true))
                {
                    ObjectUtil.Find(Reels[targetReel].Symbols[row], "Win", true).SetActive(true);
                }
        }
    }
}

/// <summary>
/// The full reset used by MatchLineHide. Besides everything stopSymbolAni clears, it also hides the
/// Jackpot and JackpotWin children.
/// </summary>
public void stopAllSymbolAni()
{
    for (int j = 0; j < Reels.Count;j++)
    {
            winBox[j].SetActive(false);
            for (int i = 0; i < RowCount; i++)
        {
            Reels[j].Symbols[i].GetComponent<SpriteRenderer>().enabled = true;
                if (ObjectUtil.Find(Reels[j].Symbols[i], "Win", true))
                {                    
                    ObjectUtil.Find(Reels[j].Symbols[i], "Win", true).SetActive(false);
                }             

            if (ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true))
            {
                    ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true).SetActive(false);
            }
            if (ObjectUtil.Find(Reels[j].Symbols[i], "Loop", true))
            {
                    ObjectUtil.Find(Reels[j].Symbols[i], "Loop", true).SetActive(false);
            }
            if (ObjectUtil.Find(Reels[j].Symbols[i], "Jackpot", true))
            {
                ObjectUtil.Find(Reels[j].Symbols[i], "Jackpot", true).SetActive(false);
            }
            if (ObjectUtil.Find(Reels[j].Symbols[i], "JackpotWin", true))
            {
                ObjectUtil.Find(Reels[j].Symbols[i], "JackpotWin", true).SetActive(false);
            }
        }
    }	
}
/// <summary>
/// Clears win highlights and the Waiting and Loop children between highlights, but leaves Jackpot
/// children as they are.
/// </summary>
public override void stopSymbolAni()
{        
    for (int j = 0; j < Reels.Count; j++)
    {
            winBox[j].SetActive(false);
            for (int i = 0; i < RowCount; i++)
        {
            Reels[j].Symbols[i].GetComponent<SpriteRenderer>().enabled = true;
                if (ObjectUtil.Find(Reels[j].Symbols[i], "Win", true))
                {                 
                    ObjectUtil.Find(Reels[j].Symbols[i], "Win", true).SetActive(false);
                }


                if (ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true) )
                {
                    ObjectUtil.Find(Reels[j].Symbols[i], "Waiting", true).SetActive(false);
                }
                if (ObjectUtil.Find(Reels[j].Symbols[i], "Loop", true))
                {
                    ObjectUtil.Find(Reels[j].Symbols[i], "Loop", true).SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Only the symbol at index 0 of each reel is checked, and only an active Loop child triggers a
    /// reset.
    /// </summary>
    public void stopLoopAni()
    {
        for (int j = 0; j < Reels.Count; j++)
        {
            if(ObjectUtil.Find(Reels[j].Symbols[0], "Loop", true) && ObjectUtil.Find(Reels[j].Symbols[0], "Loop", true).activeSelf == true)
            {
                Reels[j].Symbols[0].GetComponent<SpriteRenderer>().enabled = true;
                ObjectUtil.Find(Reels[j].Symbols[0], "Loop", true).SetActive(false);
            }
        }
    }
    /// <summary>
    /// Expects the index-0 symbol of the given reel to have a Waiting child. It hides that symbol's
    /// sprite so the child shows in its place.
    /// </summary>
    public void playWaitingSymbolPos2(int reel)
    {
        Reels[reel].Symbols[0].GetComponent<SpriteRenderer>().enabled = false;
        ObjectUtil.Find(Reels[reel].Symbols[0], "Waiting", true).SetActive(true);

    }
    /// <summary>
    /// Counts 512 symbols in the grid. When there are two or more, reels 4, 6 and 8 that lie after
    /// the reel of the second one get the predicted minimum rotate distance and the isReelAccel
    /// flag. The first of those reels is also marked bSlotIndicateFirst. For example, 512 symbols
    /// on reels 1 and 3 give lastScatterIndex 3, slow reels 4, 6 and 8, and mark reel 4.
    /// </summary>
    public override void ScatterCheck()
    {

        SpinData sd = CGameManager.Instance.CurrentSpinData;
        int iSceatter = 0;
        bool ReelAccel = false;
        activeScatter = false;
        activeScatter1 = false;
        lastScatterIndex = -1;

        for(int i = 0; i < Reels.Count; i++)
        {                    
            isReelAccel[i] = false;
            isScatterIndex[i] = false;
        }

        // syms is row-major, so each grid position is mapped to its reel before indexing the
        // per-reel arrays.
        for (int i = 0; i < sd.syms.Length; i++)
        {
            if (sd.syms[i] == 512)
            {
                // Only the first two symbols found advance the count and lastScatterIndex; later
                // ones just mark their reel.
                if(iSceatter < 2)
                {
                    isScatterIndex[i % Reels.Count] = true; 
                    iSceatter += 1;
                    lastScatterIndex = i % Reels.Count;
                }
                else
                {
                    isScatterIndex[i % Reels.Count] = true;
                }
            }
        }

        if(iSceatter >= 2)
        {              
            for (int i = lastScatterIndex + 1; i < Reels.Count; i++)
            {
                if (i == 4 || i == 6 || i == 8)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    isReelAccel[i] = true;
                    if (!ReelAccel)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        ReelAccel = true;
                    }

                }
                
            }
        }

    }

    /// <summary>
    /// Scans the given reel's syms rows, skipping rows 0 and 4. It returns the first row whose
    /// symbol IsScatter accepts (value 32), or -1 if there is none. These rows are syms rows, not
    /// Symbols indexes.
    /// </summary>
    public int getWildIndex(int reel)
    {

        SpinData sd = CGameManager.Instance.CurrentSpinData;
        int idx = -1;

        for (int i = 0; i < RowCount; i++)
        {
            if (i == 0 || i == 4)
            {
                continue;
            }
            int reelPos = sd.syms[Reels.Count * i + reel];

            if (IsScatter(reelPos))
            {
                idx = i;
                break;
            }
        }

        return idx;
    }

    public override void ReelSnap()
    {
        if (!SingletonMonoBehaviour<CSlot>.Instance.InResult)
        {
            return;
        }
            
        if (InLevelUpEffect == true)
            return;

        if (InResult)
        {
            // Making ActiveReel at least 0 skips Update's wait before the first reel stops.
            SpinAge = 0.51f;
            if (ActiveReel < 0 )
                ActiveReel = 0;
        }

        // Snapping stops before the first reel marked by ScatterCheck, or covers all reels if none
        // is marked, so the slowed reels still play out.
        int reelIdex = Reels.Count;

        for(int i = 0; i < Reels.Count; i++)
        {
            if(Reels[i].bSlotIndicateFirst)
            {
                reelIdex = i;
                break;
            }
        }

        for (int i = ActiveReel; i < reelIdex; i++)
        {
            if (!Reels[i].Completed())
            {
                // Reels still at the slot's default minimum distance have it zeroed before Stop.
                // Reels given another distance, such as the predicted distance from ScatterCheck,
                // keep theirs.
                if(MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                    Reels[i].MinimumRotateDistance = 0.0f;
                
                Reels[i].Stop();
            }
        }
    }

    /// <summary>
    /// Type 6 reads the free-spin total; every other type uses GameWin.
    /// </summary>
    public override ulong getBigWinPay(int Type)
    {
        ulong CurrentWin = 0;

        if (Type == 4)
            CurrentWin = GameWin;
        else if (Type == 6)
            CurrentWin = FreeSpinTotalWins;
        else
            CurrentWin = GameWin;

        return CurrentWin;
    }

    /// <summary>
    /// Grades the win against TotalBet. The jackpot flag gives 4; otherwise wins of at least 50x,
    /// 30x and 10x the bet give 3, 2 and 1. For example, a bet of 100 and a win of 3500 gives 2.
    /// </summary>
    public override int BigwinType(int Type)
    {
        float buck = 0;
        buck = getBigWinPay(Type);

        SpinData sd = m_gm.CurrentSpinData;
        if (sd.jackpot == 1)
            return 4;
        if (buck >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 50))
            return 3;
        if (buck >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 30))
            return 2;
        if (buck >= (SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 10))
            return 1;

        return 0;
    }

    public override void okBetCallback(LitJson.JsonData obj)
    {
        if (CGameManager.Instance.GameKind < 1)
            return;

        base.okBetCallback(obj);

        JsonData ProgsData = obj["progs"];
        long[] Progs = new long[ProgsData.Count];

        Progs = JsonMapper.ToObject<long[]>(ProgsData.ToJson());


        // Meter i takes Progs[Count-1-i], so the server array is applied in reverse. Each meter is
        // set to 90% of its value and then animated up to the full value by setProgressive. Progs
        // needs at least as many entries as there are meters.
        for (int i = 0; i < JackPotTextAnimation.Count; i++)
        {
            JackPotTextAnimation[i].setCurrent((ulong)(Progs[JackPotTextAnimation.Count - (i + 1)] * 0.9));
        }
        setProgressive(Progs);
    }

    /// <summary>
    /// Uses the same reversed mapping; each meter animates to its new value with a duration
    /// argument of 1800.
    /// </summary>
    public void setProgressive(long[] progs)
    {
        for (int i = 0; i < JackPotTextAnimation.Count; i++)
        {
            JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i + 1)], 1800.0f);
        }
    }

    /// <summary>
    /// Clears the Line flag and highlights pays on negative lines. Each match clears the earlier
    /// highlights first, so only the last such pay stays visible.
    /// </summary>
    public override  void ShowScatterPayLine()
    {
        EffectCount[(int)EffectType.Line] = 0;

        for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
        {
            PayData pd = m_gm.CurrentSpinData.pays[i];
            string indexBinary = Convert.ToString(pd.pos, 2);

            if (pd.line < 0)
            {
                stopSymbolAni();
                MatchLineHide();
                playSymbolAni(indexBinary);
            }
        }
    }

    /// <summary>
    /// Acts only while the chain is at the Line stage; at any other stage it does nothing.
    /// </summary>
    public override void LineEffectEnd()
    {
        if(EffectActive == (int)EffectType.Line)
        {
            EffectCount[0] = 0;
            InEffectShow = false;
            EffectActive++;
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
        SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
        SingletonMonoBehaviour<CSlot>.Instance.FreeSpinFrame.SetActive(true);
    }

    /// <summary>
    /// Takes effect only while the win is counting. Like ShowEachPayLine, it also moves the chain
    /// past the Line stage.
    /// </summary>
    public override void SkipResult()
    {
        if (InWinCount)
        {
            GoldFreespin.Skip();
          
            CGame.Win.SkipCount();
            CTopScene.Instance.CoinAniSkip();
            CEffect.Skip();


            if (EffectActive == (int)EffectType.Line)
            {
                InEffectShow = false;
                EffectActive++;
            }
        }
    }

    /// <summary>
    /// For each buck jackpot pay, the meter at index bucks-5 is dropped to 90% of its prog and
    /// animated back up.
    /// </summary>
    public void initJackpotCount()
    {
        SpinData sd = m_gm.CurrentSpinData;

                    for (int i = 0; i < sd.pays.Length; i++)
                    {
                        PayData pd= sd.pays[i];
            if (pd.line == -2 && pd.bucks > 4)
            {

                JackPotTextAnimation[pd.bucks-5].setCurrent((ulong)(pd.prog * 0.9));
                JackPotTextAnimation[pd.bucks-5].ChangeTo(pd.prog, 1800.0f);

            }
                    }
    }

    /// <summary>
    /// Called by Update on every pass of the effect chain before the current stage is checked; its
    /// body is empty.
    /// </summary>
    public void effecetStart()
    {
    }
    }
}
