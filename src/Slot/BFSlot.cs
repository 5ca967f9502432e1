/*
 * Runs one slot game on top of CSlot: it turns server spin results into reel symbols, stops the
 * reels one by one, credits the win, then plays a fixed sequence of win effects. ApplyResult
 * prepares the spin data and sets InResult, which lets Update start stopping reels. After the last
 * reel lands, CheckWin raises flags in EffectCount, and Update walks EffectActive through
 * EffectType in order, then fires EffectEndCallback. Winning positions arrive as bitmasks and are
 * decoded into reel and row to switch overlay children on each symbol. Wild reels named in extras
 * get a timed spin-and-reveal animation that ends by calling SpinEndCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using SytaTo;
using SytaTo.Slot;
using LitJson;

namespace SytaTo.Slot
{
	public class BFSlot : CSlot
    {
        
        /// <summary>
        /// Index space for EffectCount and EffectActive: Update steps EffectActive from Line (0) up
        /// to Max (10), and Max is also the array length set in setReelStrip.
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
            Max
        }

        /// <summary>
        /// CheckWin sets WinCountValue to MulWin when any pay has a multiplier and to WinComplete
        /// otherwise; MulBigWin is not assigned in this class.
        /// </summary>
        public enum WinCountType
        {
            WinComplete = 0,
            MulWin,
            MulBigWin
        }


        /// <summary>
        /// Reset to 0 by CheckWin; calcPay stores the pay of the line -2 entry here.
        /// </summary>
        public ulong jackpotPay;

        /// <summary>
        /// One counter is built per entry in InitSlot, so JackPotTextAnimation[i] always drives
        /// JackpotUI[i].
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        public List<int[]> FreeReel;
        public int WinCountValue;
        /// <summary>
        /// True only for a free spin that is not the one starting free spins (set in ApplyResult);
        /// it makes ShowEachPayLine skip single-line display unless the spin is a big win.
        /// </summary>
        public bool isFreeSpin;
        public bool skipAddSymbolSound = false;
        bool activeScatter = false;
        bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance = false;
        public bool isLevelUpPopup;

        public int FirstReelStopCnt;

        public GameObject jackpotAni;

        //Wild 관련
        public bool isWildSpin;

        /// <summary>
        /// While true, Update returns at once; onEndWildSpin clears it when the wild animation has
        /// finished.
        /// </summary>
        public bool InWildSpin;

        /// <summary>
        /// setlightingEffect turns all of these off and then turns on at most one, so the type it
        /// gets must be -1 or below this length.
        /// </summary>
        public GameObject[] lightingEffect = new GameObject[4];

        public Sprite[] wildSprite = new Sprite[4]; //2배, 3배, 6배, 10배 스페셜

        /// <summary>
        /// One flag per reel, true when any grid position on that reel has a positive extras value;
        /// filled by setWildStopIndex and read by onWildSpin and onStopWildSpin.
        /// </summary>
        bool[] WildStopIndex;

        /// <summary>
        /// True when any pay has mul &gt; 0; it switches CheckWin to crediting oriPay, stops
        /// ShowEachPayLine, and is cleared by paylineOn.
        /// </summary>
        public bool isMulWin;
        public bool skipAdd;

        /// <summary>
        /// Pairs each jackpot label with a number animator that formats with "#,###" and sets up
        /// the five per-reel wild flags.
        /// </summary>
        override public void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; ++i)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }

            WildStopIndex = new bool[5];
            for(int i = 0; i < WildStopIndex.Length; i++)
            {
                WildStopIndex[i] = false;
            }
        }

        /// <summary>
        /// Resets effect flags and free-spin state and loads five fixed reel strips. The first and
        /// last strips hold the same values; strips two to four also hold 128, the symbol value
        /// that ApplyResult replaces with the matching extras entry.
        /// </summary>
        override public void setReelStrip()
        {
            // Sized by EffectType.Max, so each effect type from Line to MoreFree has one slot.
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            
            isFreeSpin = false;

            ConstReel.Add(new int[] {1, 64, 64, 64, 2, 64, 4, 64, 8, 64, 16, 64,
                 1, 32, 32, 32, 2, 32, 4, 32, 8, 32, 16, 32,
                 1, 4, 2, 4, 1, 8, 2, 8, 1, 16, 2, 16,
                 1, 2048});
            
            ConstReel.Add(new int[] {4, 64, 64, 64, 2, 64, 1, 64, 8, 64, 16, 64,
                 1, 32, 32, 32, 2, 32, 4, 32, 8, 32, 16, 32,
                 1, 128, 128, 128, 2, 4, 1, 8, 2, 8, 1, 16,
                 1, 16, 2, 2048});


            ConstReel.Add(new int[] {8, 64, 64, 64, 2, 64, 4, 64, 1, 64, 16, 64,
                 1, 32, 32, 32, 2, 32, 4, 32, 8, 32, 16, 32,
                 1, 128, 128, 128, 2, 16, 1, 8, 2, 8, 1, 16,
                 2, 4, 1, 2048});

            ConstReel.Add(new int[] {2, 64, 64, 64, 1, 64, 4, 64, 8, 64, 16, 64,
                 1, 32, 32, 32, 2, 32, 4, 32, 8, 32, 16, 32,
                 1, 128, 128, 128, 2, 4, 1, 8, 2, 16, 1, 16,
                 2, 8, 1, 2048});
            
            ConstReel.Add(new int[] {1, 64, 64, 64, 2, 64, 4, 64, 8, 64, 16, 64,
                 1, 32, 32, 32, 2, 32, 4, 32, 8, 32, 16, 32,
                 1, 4, 2, 4, 1, 8, 2, 8, 1, 16, 2, 16,
                 1, 2048});
        }
        
        /// <summary>
        /// Per-frame state machine with three stages that run in this order of priority: cycling
        /// the win lines, stepping through result effects, and stopping reels left to right.
        /// </summary>
        public override void Update()
        {
            // Nothing moves while a popup is showing, a wild spin animation is running, or the
            // scene is being replaced.
            if (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || InWildSpin || CSceneManager.Instance.ReplaceScene) return;
			// Win-line display runs only after the reels stop and while the Line effect flag is
			// set; ShowMulPayLine and ShowScatterPayLine clear it to stop the cycle.
			if (InSpin == false && EffectCount[0] == 1)
			{
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null) return;
                // Work is done only at the start of each one-second slot, when WinShowAge has just
                // been reset to 0.
                if (WinShowAge == 0)
				{
					// Offset 0 is the all-lines view; offsets 1 to pays.Length show one pay each
					// through ShowEachPayLine.
					if (WinOffset == 0)
					{
						// On the first pass of the effect sequence this marks win counting as
						// busy, and a big win also holds the sequence for the popup.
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

						// A spin whose only pay starts free spins ends the Line effect at once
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
				if (WinShowAge > 1f)
				{
					WinShowAge = 0;
					WinOffset++; 
					// Example with three pays: offsets run 0, 1, 2, 3, then 4 exceeds 3 and wraps
					// back to the all-lines view at 0.
					if (m_gm.CurrentSpinData.pays.Length < WinOffset)
					{
						WinOffset = 0;
					}
				}
			}
			
            // Effect sequencing starts only once the reels have stopped, a result exists, and no
            // effect, win count or popup is still busy.
            if (InSpin == false && InResult == true && InEffectShow == false & InWinCount == false && InEffectPopup == false)
			{
				// Every effect type has been handled; EffectEndCallback fires once, and clearing
				// InResult stops this stage from running again.
				if (EffectActive >= (int)EffectType.Max)
				{
					if (EffectEndCallback != null)
					{
						FspinGap += Time.deltaTime;
						// FspinGap grows by the frame time, so this is true on the first frame
						// that has a positive deltaTime.
						if (FspinGap > 0)
						{
							InResult = false;
							FspinGap = 0f;
                            OnEffectEnd();
							EffectEndCallback.Invoke ();
						}
                       
					}

				}
				else
				{
                    effecetStart();
                    // Effect types with no pending flag are skipped one per frame.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else if (EffectShowCallback != null)
                    {
                        InEffectShow = true;
                        // The Line effect is not sent to the callback; it ends through
                        // ShowEachPayLine or LineEffectEnd, which clear InEffectShow and advance
                        // EffectActive.
                        if (EffectActive != (int)EffectType.Line)
                        {
                            EffectShowCallback.Invoke(EffectActive);
                        }
                    }
                    else
                    {
                        // With no callback to show an effect, the flag is dropped and the sequence
                        // moves on.
                        EffectCount[EffectActive] = 0;
                        EffectActive++;
                    }
				}
                // Returning here keeps the reel-stopping stage from running in the same frame.
                return;
            }

            if (InSpin == false)
            {
                return;
            }

            // -1 means no reel has been told to stop yet; the first stop waits for both the
            // first-stop delay and the arrival of a result.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult == true)
                {
                    ActiveReel=0;
                    Reels[ActiveReel].Stop();
                }
            }
            else if(Reels[ActiveReel].Completed() == true)
            {
                if (ReelStopCallback != null)
                {
                    ReelStopCallback.Invoke(ActiveReel);
                }

                ActiveReel++;
                if (ActiveReel >= Reels.Count)
                {
                    // After the last reel lands, the win is credited before SpinEndCallback runs.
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
        /// Takes each pay marked with line -2 out of totalPay and records it in jackpotPay; with
        /// several such pays totalPay loses all of them while jackpotPay keeps the last one.
        /// </summary>
        private void calcPay(SpinData sd)
        {
            if (sd.pays == null) return;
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
        /// Credits the spin and queues its effects: it restarts the line cycle, picks oriPay or
        /// totalPay as the credited amount, and sets EffectCount flags from the spin data. Setting
        /// EffectActive to 0 and InResult to true makes Update run the effect sequence from Line.
        /// </summary>
        override public void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0.0f;
            ReelEffectActive(false);
            SpinData sd = m_gm.CurrentSpinData;

            jackpotPay = 0;
            float bet = CSlot.Instance.TotalBet;

            isMulWin = false;
            // One pay with a multiplier is enough to treat the whole spin as a multiplier win.
            for(int i = 0; i < sd.pays.Length; i++)
            {
                if(sd.pays[i].mul > 0)
                {
                    isMulWin = true;
                    break;
                }
            }

            // For a multiplier win the credited amount is oriPay, the sum of every pay's ori
            // computed in ApplyResult, rather than totalPay.
            if (isMulWin)
            {
                Balance += sd.oriPay;
                GameWin += sd.oriPay;
                WinCountValue = (int)WinCountType.MulWin;
            }
            else
            {
                Balance += sd.totalPay;
                GameWin += sd.totalPay;
                WinCountValue = (int)WinCountType.WinComplete;
            }

            //Free baseOn 업데이트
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

                // The free spin counter shows "index/total" except on a spin that adds more free
                // spins.
                if (sd.isReinitFreeSpin == false)
                {
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }
                
            if (sd.totalPay > 0)
            {
                EffectCount[(int)EffectType.Line] = 1;
            }

            // The flags below are only set here; a flag that is already set stays set when the
            // spin data's condition is false.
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
        /// Marks every reel holding a positive extras value. Grid positions are row-major, so the
        /// reel is position % 5; for example extras index 7 flags reel 2.
        /// </summary>
        private void setWildStopIndex()
        {
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < WildStopIndex.Length; i++)
            {
                WildStopIndex[i] = false;
            }

            int index = -1;
            for (int j = 0; j < sd.extras.Length; j++)
            {
                if(sd.extras[j] > 0)
                {
                    index = j % 5;
                    if (!WildStopIndex[index])
                    {
                        WildStopIndex[index] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any landed symbol equals SpinData.P_JACKPOT.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] s = sd.syms;
            bool isAni = false;

            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == SpinData.P_JACKPOT)
                {
                    isAni = true;
                    break;
                }
            }

            return isAni;
        }

        /// <summary>
        /// Stops the three reel loop sounds and copies each reel's final symbols into
        /// RealtimeValues, which the wild code later reads to find wild-range symbols.
        /// </summary>
        override public void OnSpinEnd()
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
        /// The jackpot symbol is the one ScatterCheck counts as a scatter.
        /// </summary>
        bool IsScatter(int sym)
        {
            return sym == SpinData.P_JACKPOT;
        }

        /// <summary>
        /// Runs stopSymbolAllAni on every visible symbol of every reel.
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
        /// Deactivates the GameObject of every Animator under go, inactive ones included;
        /// GetComponentsInChildren also returns an Animator on go itself, so go can be hidden too.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; ++i)
            {
                Animator slotAni = list[i];
                slotAni.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Turns a server spin result into reel symbols and marks the result as ready for Update.
        /// Nothing is done during a scene change or when GameKind is below 1.
        /// </summary>
        override public void ApplyResult(JsonData data)
        {
            if (CSceneManager.Instance.ReplaceScene || CGameManager.Instance.GameKind < 1 ) return;
            SpinData sd = new SpinData(data);
            // The SpinData passed on is the one JsonMapper builds from the JSON; level, mystery
            // and event fields are then read from the raw data.
            sd = JsonMapper.ToObject<SpinData>(data.ToJson());
            sd.GetLevelInfo(data);
            sd.GetMysteryInfo(data);
            sd.GetEventStatusInfo(data);

            CGameManager.Instance.addSpinData(sd);
            // The data prepared below is the entry returned by nextSpinData.
            SpinData nsd = CGameManager.Instance.nextSpinData();

            if(nsd.pays != null)
            {
                nsd.oriPay = 0;
                for(int i = 0; i < nsd.pays.Length; i++)
                {
                    nsd.oriPay += nsd.pays[i].ori;
                }
            }
            // Pays are sorted by pay, highest first, so the per-line display starts with the
            // largest win; for example pays 50, 200 and 10 become 200, 50, 10.
            System.Array.Sort(nsd.pays, (PayData x, PayData y) => y.pay.CompareTo(x.pay));

            // extras runs parallel to syms: each symbol equal to 128 is replaced by the extras
            // value at the same grid position.
            if (nsd.extras.Length > 0)
            {
                for (int j = 0; j < nsd.syms.Length; j++)
                {
                    if (nsd.syms[j] == 128)
                    {
                        nsd.syms[j] = (int)nsd.extras[j];
                    }
                }
            }
            // syms is row-major, so reel i gets positions i, i + reelCount, i + 2 * reelCount and
            // so on. With five reels and three rows, reel 1 gets positions 1, 6, 11, reversed to
            // 11, 6, 1 before it is handed to the reel.
            for (int i=0; i<Reels.Count; i++)
            {
                
                int[] reelNewSymbols = new int[RowCount];
                for(int j=0; j < RowCount; j++)
                {
                    reelNewSymbols[j] = nsd.syms[Reels.Count * j + i];
                }
                System.Array.Reverse(reelNewSymbols);
                Reels[i].ApplyResult(reelNewSymbols);
            }
            levelCheck();
            ScatterCheck();
            // Setting InResult lets Update stop the first reel once the first-stop delay has
            // passed.
            InResult = true;
            spinEndTime = Time.realtimeSinceStartup - spinStratTime;
            AppLogEvent.Instance.SlotSpinEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex , Bet + 1, (long)RealBet, Line, CGame.Instance.IsAutoSpin(), nsd.totalPay, spinEndTime, nsd.freegame, nsd.freespin, nsd.freeindx);

            isFreeSpin = false;
            // The spin that starts free spins does not count as a free spin here.
            if(nsd.initFreeSpin == false && nsd.isFreeSpin == true)
            {
                isFreeSpin = true;
            }

            // progs must hold at least one value per jackpot counter, because setProgressive
            // indexes it by counter.
            setProgressive(nsd.progs);
        }
        
        override public void ShowAllPayLine()
        {
            stopSymbolAni();

            showNotWin();

            // 플레이 심볼 빛
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; ++i)
            {
                PayData p = m_gm.CurrentSpinData.pays[i];
            
                // pos is a bitmask of grid positions; the base-2 string puts the highest bit
                // first, which playSymbolAni accounts for.
                string binaryPos = Convert.ToString(p.pos, 2);
            
                if (p.line > -1) playSymbolAni(binaryPos);
            }
        }

        override public void ShowEachPayLine()
        {
            // The first per-line call marks the Line effect as shown so the effect sequence can
            // move on while the line cycle keeps running.
            if (EffectActive == (int)EffectType.Line)
            {
                InEffectShow = false;
                EffectActive++;
            }

            if (m_gm.GameKind < 1 || (m_gm.CurrentSpinData == null
                || m_gm.CurrentSpinData.pays == null
                || m_gm.CurrentSpinData.pays.Length == 0) || isMulWin) return;

            // The existing note applies: in free or auto spins single lines are shown only for big
            // wins.
            if (isFreeSpin || CGame.Instance.IsAutoSpin())
            {
                if (m_gm.CurrentSpinData.isBigwin == 0) return;     //배당마다 Ani를 비춰야 하므로
            }
            // WinOffset is 1-based here because offset 0 is the all-lines view; offset 1 shows
            // pays[0], the highest pay after the sort in ApplyResult.
            PayData p = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string binaryPos = Convert.ToString(p.pos, 2);
            
            if (p.line > -1)
            {
                stopSymbolAni();
                
                showNotWin();
                // 플레이 심볼 빛
                playSymbolAni(binaryPos);
                
            }
        }

        /// <summary>
        /// Loads paylines, flattens the per-channel bet lists into BetTable in channel order, picks
        /// the starting bet, and requests bet info; okBetCallback then seeds the jackpot counters.
        /// </summary>
        override public void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;
            for (int i = 0; m_paylines.betchans.Length > i; ++i)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; ++j)
                {
                    BetTable.Add(m_paylines.betchans[i][j]);
                }
            }

            // An unlocked bet index takes priority; otherwise the index matching the initial total
            // bet is used.
            if (CGameManager.Instance.UnlockBetIndex > -1)
            {
                BetSet(CGameManager.Instance.UnlockBetIndex);
            }
            else
            {
                BetSet(setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
            }

            CSlotProtocol.SlotBet().Call(okBetCallback, null);
        }

        /// <summary>
        /// Hides every overlay, JackpotWin included, through stopAllSymbolAni.
        /// </summary>
        override public void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Decodes a binary position string into symbols. Character i from the left is bit Length -
        /// i - 1; the bit gives reel bit % reelCount and row |bit / reelCount - (RowCount - 1)|.
        /// For "100001" with five reels and three rows, bit 5 lights reel 0 row 1 and bit 0 lights
        /// reel 0 row 2.
        /// </summary>
        override public void playSymbolAni(string index)
        {
            int i_index = 0;
            int reelIndex = 0;
            int symbolIndex = 0;
            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    i_index = index.Length - (i + 1);
                    reelIndex = i_index % Reels.Count;
                    symbolIndex = Mathf.Abs((i_index / Reels.Count) - (RowCount - 1));
                    // The base sprite is hidden so the Win overlay replaces it, and NotWin from
                    // showNotWin is turned off.
                    Reels[reelIndex].Symbols[symbolIndex].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "Win", true))
                    {
                        ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "Win", true).SetActive(true);
                    }
                    if (ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "NotWin", true))
                    {
                        ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "NotWin", true).SetActive(false);
                    }

                }
            }
        }

        /// <summary>
        /// Restores every base sprite and hides all seven overlay children, including JackpotWin.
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
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Change", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Change", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Result", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Result", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Same reset as stopAllSymbolAni except that JackpotWin overlays are left as they are.
        /// </summary>
        override public void stopSymbolAni()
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
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Change", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Change", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Result", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Result", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true).SetActive(false);
                    }
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Boom", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Only symbols that have a NotWin child get their sprite swapped for it; the others keep
        /// their normal sprite.
        /// </summary>
        public void showNotWin()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true))
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[i].Symbols[j], "NotWin", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears Waiting overlays on the first value reels only, so value must not exceed
        /// Reels.Count.
        /// </summary>
        public void StopWaitingAni(int value)
        {
            for (int i = 0; i < value; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true))
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = true;
                        ObjectUtil.Find(Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the multiplier result in place of the line cycle: clearing the Line flag stops
        /// Update cycling lines until paylineOn turns it back on.
        /// </summary>
        public void ShowMulPayLine()
        {
            EffectCount[0] = 0;

            stopSymbolAni();

            showNotWin();

            SoundPlayer.Instance.SoundPlayByName("Mul");

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData p = m_gm.CurrentSpinData.pays[i];

                string binaryPos = Convert.ToString(p.pos, 2);
                if (p.mul > 0)
                {
                    playMulSymbolAni(binaryPos);
                }
            }
        }

        /// <summary>
        /// Uses the same bit decoding as playSymbolAni, but shows Boom only where the extras value
        /// at that grid position is above 128; the symbol must have Boom and NotWin children.
        /// </summary>
        public void playMulSymbolAni(string index)
        {
            int i_index = 0;
            int reelIndex = 0;
            int symbolIndex = 0;
            SpinData sd = m_gm.CurrentSpinData;

            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    i_index = index.Length - (i + 1);
                    reelIndex = i_index % Reels.Count;
                    symbolIndex = Mathf.Abs((i_index / Reels.Count) - (RowCount - 1));

                    if (sd.extras[i_index] > 128)
                    {
                        Reels[reelIndex].Symbols[symbolIndex].GetComponent<SpriteRenderer>().enabled = false;
                        ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "Boom", true).SetActive(true);
                        ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "NotWin", true).SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Turns a row-major grid position into reel and row as playSymbolAni does and shows its
        /// Waiting overlay; the symbol must have a Waiting child.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int reelIndex = pos % CSlot.Instance.Reels.Count;
            int symbolIndex = Mathf.Abs((pos / CSlot.Instance.Reels.Count) - (CSlot.Instance.RowCount - 1));
            Reels[reelIndex].Symbols[symbolIndex].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[reelIndex].Symbols[symbolIndex], "Waiting", true).SetActive(true);
        }


        /// <summary>
        /// Resets scatter and wild state, computes the wild reels, and sets up anticipation on
        /// later reels from scatters already landed.
        /// </summary>
        override public void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            int numOfScatters = 0;
            bool slotIndicateFirstUsed = false;

            activeScatter = false;
            activeScatter1 = false;

            InWildSpin = false;
            isWildSpin = false;

            setWildStopIndex();

            for (int i = 0; i < sd.extras.Length; i++)
            {
                if (sd.extras[i] > 0)
                {
                    isWildSpin = true;
                    break;
                }
            }
            
            // A reel's check runs before its own scatters are counted, so it sees only reels to
            // its left. Scatters on reels 0 and 1 trigger reels 2, 3 and 4 with reel 2 flagged
            // first; scatters on reels 0 and 2 trigger only reels 3 and 4. Reels 0 and 1 never
            // trigger.
            for (int i = 0; i < Reels.Count; i++)
            {
                if (numOfScatters >= 2 && i == 2)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (slotIndicateFirstUsed == false)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        slotIndicateFirstUsed = true;
                    }
                }
                else if(numOfScatters >= 2 && i == 3)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (slotIndicateFirstUsed == false)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        slotIndicateFirstUsed = true;
                    }
                }
                else if(numOfScatters >= 2 && i == 4)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    activeScatter = true;
                    if (slotIndicateFirstUsed == false)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        slotIndicateFirstUsed = true;
                    }
                }

                for (int l = 0; l < RowCount; l++)
                {
                    int sym = sd.syms[Reels.Count * l + i];
                    if (IsScatter(sym))
                    {
                        numOfScatters++;
                    }
                }
            }
        }

        /// <summary>
        /// Stops the reels early when the player asks. Setting ActiveReel to 0 hands control to
        /// Update's completed-reel branch.
        /// </summary>
        override public void ReelSnap()
        {
            if (!CSlot.Instance.InResult || InLevelUpEffect) return;

            if (InResult == true)
            {
                SpinAge = 0.51f;
                if (ActiveReel < 0)
                {
                    ActiveReel = 0;
                }
            }

            //Stop Indicate
            int enableNumberOfReelsToStop = Reels.Count;
            // Reels from the first flagged anticipation reel onward are left spinning, so only
            // earlier reels are stopped here.
            for (int i = 0; i < Reels.Count; i++)
            {
                if(Reels[i].bSlotIndicateFirst == true)
                {
                    enableNumberOfReelsToStop = i;
                    break;
                }
            }

            for (int i = ActiveReel; i < enableNumberOfReelsToStop; i++)
            {
                if (Reels[i].Completed() == false)
                {
                    // A reel still at the slot's default distance has it set to zero before Stop;
                    // a reel with a different distance keeps it.
                    if (MinimumRotateDistance == Reels[i].MinimumRotateDistance)
                    {
                        Reels[i].MinimumRotateDistance = 0f;
                    }
                    Reels[i].Stop();
                }
            }
        }

		/// <summary>
		/// LevelUp reports the free spin total; FreeSpinEnd and every other type report GameWin.
		/// </summary>
		override public ulong getBigWinPay(int Type)
		{
            ulong amount = 0;

            if (Type == (int)EffectType.FreeSpinEnd)
            {
                amount = GameWin;
            }
            else if (Type == (int)EffectType.LevelUp)
            {
                amount = FreeSpinTotalWins;
            }
            else
            {
                amount = GameWin;

            }

			return amount;
		}

        /// <summary>
        /// A jackpot spin is always mega; otherwise the tier comes from multiples of the total bet.
        /// With TotalBet 100 and amount 3000: 3000 is below 5000, reaches 3000, so the result is
        /// super.
        /// </summary>
        override public int BigwinType(int Type)
        {
            float amount = 0;

            amount = getBigWinPay(Type);

            SpinData sd = m_gm.CurrentSpinData;

            if (sd.jackpot == 1)
            {
                return (int)BigWinPopup.WinType.mega;
            }
            if (amount >= CSlot.Instance.TotalBet * 50) return (int)BigWinPopup.WinType.mega;
            if (amount >= CSlot.Instance.TotalBet * 30) return (int)BigWinPopup.WinType.super;
            if (amount >= CSlot.Instance.TotalBet * 10) return (int)BigWinPopup.WinType.big;

            return (int)BigWinPopup.WinType.none;
        }


        /// <summary>
        /// Seeds each jackpot counter at 90% of the server value and lets setProgressive animate it
        /// to the full value; for example 1,000,000 starts at 900,000. progs must hold at least one
        /// value per counter.
        /// </summary>
        override public void okBetCallback(JsonData obj)
        {
            base.okBetCallback(obj);

            JsonData j = obj["progs"];
            long[] prog = new long[j.Count];
            prog = JsonMapper.ToObject<long[]>(j.ToJson());

            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong)(prog[i] * 0.9));
            }

            setProgressive(prog);
            
        }

        /// <summary>
        /// Animates each counter to the progs value at the same index over 3000 units of the
        /// counter's timing.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }

        //FreeSpin scatter 재생
        override public void ShowScatterPayLine()
        {
            EffectCount[0] = 0;

            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData p = m_gm.CurrentSpinData.pays[i];

                string binaryPos = Convert.ToString(p.pos, 2);

                if (p.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(binaryPos);
                }
            }
        }

        /// <summary>
        /// Ends the multiplier view and restarts the line cycle from the all-lines view on the next
        /// frame Update runs it.
        /// </summary>
        public void paylineOn()
        {
            if (isMulWin)
            {
                isMulWin = false;
                EffectCount[0] = 1;
                WinShowAge = 0.0f;
                WinOffset = 0;
            }
        }

        /// <summary>
        /// Acts only while Line is the current effect, so it cannot skip another effect type.
        /// </summary>
        override public void LineEffectEnd()
        {
            if (EffectActive == (int)EffectType.Line)
            {
                EffectCount[0] = 0;
                InEffectShow = false;
                EffectActive++;
            }            
        }

        /// <summary>
        /// Only a missed free-spin game is resumed.
        /// </summary>
        override public void StartMissFreeSpin(SpinData sd)
        {
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                BFFreespin.MissingFreeSpinShow();
                StartFreeSpin();
            }
        }

        override public void StartFreeSpin()
        {
            CBottomUI.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            CSlot.Instance.FreeSpinFrame.SetActive(true);
            BFFreespin.SetFreeSpinCount();            
        }

        /// <summary>
        /// Starts counter 0 at 90% of each pay's prog value and animates it up; with several such
        /// pays the last one decides the result.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].prog > 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000);
                }
            }
        }

        /// <summary>
        /// Turns all lighting effects off, then turns on the one at type; -1 leaves them all off.
        /// </summary>
        public void setlightingEffect(int type)
        {
            for(int i = 0; i < lightingEffect.Length; i++)
            {
                lightingEffect[i].SetActive(false);
            }

            if (type > -1)
            {
                if (!lightingEffect[type].activeSelf)
                {
                    lightingEffect[type].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Waits the delay (skipped when 0.01 or less), then waits frame by frame while a popup or
        /// scene change is active, before clearing the wild flags and calling SpinEndCallback.
        /// Clearing InWildSpin lets Update run again.
        /// </summary>
        public IEnumerator onEndWildSpin(float fDelay)
        {
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            while (CTopScene.Instance != null && CTopScene.Instance.IsPopupNow() || CSceneManager.Instance.ReplaceScene)
            {
                yield return null;
            }

            isWildSpin = false;
            InWildSpin = false;            
            if (SpinEndCallback != null)
                SpinEndCallback.Invoke();
        }

        /// <summary>
        /// Only runs on reels flagged in WildStopIndex. Each symbol valued from P_2WILD up to but
        /// not including P_JACKPOT gets its wild sprite and Change overlay.
        /// </summary>
        public void onWildSpin(int reel)
        {
            if (!WildStopIndex[reel]) return;

            //사운드

            SoundPlayer.Instance.SoundPlayByName("WildSpin" + reel.ToString());

            for (int i = 0; i < RowCount; i++)
            {
                if(Reels[reel].RealtimeValues[i] >= SpinData.P_2WILD
                   && Reels[reel].RealtimeValues[i] < SpinData.P_JACKPOT)
                {
                    Reels[reel].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
                    changeWildSprite(Reels[reel].RealtimeValues[i], Reels[reel].Symbols[i].GetComponent<SpriteRenderer>());
                    if (ObjectUtil.Find(Reels[reel].Symbols[i], "Change", true))
                    {
                        ObjectUtil.Find(Reels[reel].Symbols[i], "Change", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Reveals flagged reels one after another at 1, 1.5, 2 seconds and so on. With reels 1 and
        /// 3 flagged, reel 1 reveals at 1.0 s and reel 3 at 1.5 s, and the end coroutine waits 3.0
        /// s. With no reel flagged nothing is scheduled, including the end coroutine.
        /// </summary>
        public void onStopWildSpin()
        {
            int numOfReels = 0;
            int index = 0;
            float waitTime = 1f;

            for (int i = 0; i < WildStopIndex.Length; i++)
            {
                if (WildStopIndex[i]) numOfReels++;
            }

            for(int i = 0; i < WildStopIndex.Length; i++)
            {
                if (WildStopIndex[i])
                {
                    // A copy per iteration, because the lambda would otherwise capture the shared
                    // loop variable.
                    int reel = i;
                    waitTime = 1 + 0.5f * index;

                    DOVirtual.DelayedCall(waitTime, () =>
                    {
                        playStopWildAni(reel);
                    });
                    index++;
                    if(index == numOfReels)
                    {
                        StartCoroutine(onEndWildSpin(waitTime + 1.5f));
                    }
                }
            }

        }

        /// <summary>
        /// Stops that reel's wild loop sound and swaps Change for Result on its wild-range symbols;
        /// those symbols must have both children.
        /// </summary>
        void playStopWildAni(int reel)
        {
            //사운드
            SoundPlayer.Instance.SoundStopByName("WildSpin" + reel.ToString());
            SoundPlayer.Instance.SoundPlayByName("WildEnd");

            for (int i = 0; i < RowCount; i++)
            {
                if (Reels[reel].RealtimeValues[i] >= SpinData.P_2WILD
                   && Reels[reel].RealtimeValues[i] < SpinData.P_JACKPOT)
                {
                    ObjectUtil.Find(Reels[reel].Symbols[i], "Change", true).SetActive(false);
                    ObjectUtil.Find(Reels[reel].Symbols[i], "Result", true).SetActive(true);

                }
            }
        }

        /// <summary>
        /// Maps each wild value to its sprite slot in order; any other value, including -1, falls
        /// back to the first sprite.
        /// </summary>
        public void changeWildSprite(int value, SpriteRenderer sr)
        {
            if(value == SpinData.P_2WILD)
            {
                sr.sprite = wildSprite[0];
            }
            else if (value == SpinData.P_3WILD)
            {
                sr.sprite = wildSprite[1];
            }
            else if (value == SpinData.P_6WILD)
            {
                sr.sprite = wildSprite[2];
            }
            else if (value == SpinData.P_10WILD)
            {
                sr.sprite = wildSprite[3];
            }
            else
            {
                sr.sprite = wildSprite[0];
            }
        }

        /// <summary>
        /// Passes -1 to changeWildSprite so every landed wild-range symbol shows the first wild
        /// sprite.
        /// </summary>
        public void initWildSprite()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (Reels[i].RealtimeValues[j] >= SpinData.P_2WILD
                       && Reels[i].RealtimeValues[j] < SpinData.P_JACKPOT)
                    {
                        changeWildSprite(-1, Reels[i].Symbols[j].GetComponent<SpriteRenderer>());
                    }
                }
            }
        }

        /// <summary>
        /// Every reel must be a BFReel, since the as cast gives null for any other reel type.
        /// </summary>
        public void initReelAcc()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                (Reels[i] as BFReel).isAcce = false;
            }
        }

        /// <summary>
        /// Called by Update before each effect step; its body is empty, so the effect sequence does
        /// not depend on it.
        /// </summary>
        public void effecetStart()
        {
        }
	}
}
