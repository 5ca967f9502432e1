/*
 * IGSlot drives one slot machine on top of CSlot: it builds the base and free-spin reel strips,
 * stops the reels one by one in Update, and then plays the result effects in order. When a result
 * arrives, ApplyResult and CheckWin read CurrentSpinData, pull pays on line -2 out of the line
 * total, and set one flag in EffectCount for each effect to show. While no spin is running, Update
 * cycles through the pay lines and walks EffectActive across the EffectType order, handing each
 * flagged effect to EffectShowCallback until it passes Max and EffectEndCallback fires. Bet
 * replies and spin results both refresh the jackpot counters in JackPotTextAnimation and the
 * gauge-driven box steps in jackpotBoxStep. A timer in Update also rotates the RollingUI panels.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace SytaTo.Slot
{
    public class IGSlot : CSlot
    {
        /// <summary>
        /// The order of the members is the order in which Update plays effects, because
        /// EffectActive counts from 0 up to Max. Max sizes EffectCount, so it must stay last. Line
        /// must stay 0: ShowEachPayLine and LineEffectEnd treat EffectActive 0 as the line stage,
        /// and Update never passes index 0 to EffectShowCallback. None (-1) is not an index into
        /// EffectCount.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line = 0,
            BigWin,
            JackpotfAni,
            Pick,
            PickBigWin,
            FreeSpinEnd,
            FreeSpinBigwin,
            LevelUp,
            UnLock,
            FreeSpinInit,
            MoreFree,
            Max
        }
        /// <summary>
        /// Set by calcPay from the last pay on line -2, and reset to 0 at the start of each
        /// CheckWin. getBigWinPay returns it for type 4.
        /// </summary>
        public ulong jackpotPay;

        /// <summary>
        /// Filled with five strips by setReelStrip, alongside the five strips in ConstReel.
        /// </summary>
        public List<int[]> FreeReel;
        public bool isFreeSpin = false;
        public bool skipAddSymbolSound = false;

        //스케터 동작 2군데서 하기 때문에
        bool activeScatter = false;
        bool activeScatter1 = false;
        public bool istReelMinimumRotateDistance = false;
        /// <summary>
        /// One object per gauge step. fourtuneBoxAni shows entry step-1, and getGuageStep can
        /// return up to 9, so a high gauge needs at least nine entries here.
        /// </summary>
        public GameObject[] jackpotBoxStep;
        /// <summary>
        /// Each entry gets its own BEImgNumber in InitSlot, at the same index in
        /// JackPotTextAnimation.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();
        /// <summary>
        /// Holds the bucks of the first pay on line -2, or 0 when there is none. isPickCheck sets
        /// it, and BigwinType returns 4 for type 4 only while it is 0.
        /// </summary>
        public int pickValue = 0;
        /// <summary>
        /// The box step shown last. fourtuneBoxAni compares against it so that an unchanged step
        /// does not replay the animation.
        /// </summary>
        public int currentStep = 0;


        private int gauge = 0;
        public bool isLevelUpPopup = false;
        /// <summary>
        /// One of the conditions Update needs before it runs the effect sequence. ApplyResult sets
        /// it false whenever the symbols contain 2048, so the sequence waits until something else
        /// sets it true again.
        /// </summary>
        public bool isBokMoveResult = false; //복이 날라가는 연출관련이 끝난 다음에 나타난다. which 심볼,무늬 ...
        public bool isCheckWin = false;
       
        /// <summary>
        /// While this is true, Update holds back the effect sequence. ApplyResult clears it for
        /// every new result.
        /// </summary>
        public bool InPick = false;

        /// <summary>
        /// Update swaps these panels every RollingTime seconds, because RollingAge adds up
        /// Time.deltaTime.
        /// </summary>
        public List<GameObject> RollingUI = new List<GameObject>();
        /// <summary>
        /// Index of the panel setRollingUI shows next. It wraps to 0 after the last panel.
        /// </summary>
        public int RollingIndex = 1;
        public float RollingTime = 8f;
        public float RollingAge = 0f;
        /// <summary>
        /// setRollingUIJackPot shows panel 0 when this is 0, and panel 1 for any other value,
        /// including the default -1.
        /// </summary>
        public int BonusValue = -1; //픽보너스

        /// <summary>
        /// While this is true, setRollingUI returns at once and the timed rotation stops. CheckWin
        /// clears it for every result.
        /// </summary>
        public bool isShowJackPot = false; //잭팟
        public bool skipAdd = false;
        
        /// <summary>
        /// Creates one number animator for each jackpot label, counting from 0 up to the highest
        /// value it is given, and binds it to the label. Every call appends another set, so
        /// JackPotTextAnimation.Count grows each time. Other methods use that count to index the
        /// progressive array, so the list must stay the same length as JackpotUI.
        /// </summary>
        public override void InitSlot()
        {
            for (int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", (ulong)(0), 10000000000000U, (ulong)(0)));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }
        /// <summary>
        /// Sizes EffectCount to one slot per EffectType and rebuilds ConstReel and FreeReel from
        /// scratch. It also resets currentStep and isFreeSpin and hides every box step, so a new
        /// setup starts with no gauge step shown.
        /// </summary>
        public override void setReelStrip()
        {
            // The array is replaced here, which clears any effect flags left over from an earlier
            // setup.
            EffectCount = new int[(int)EffectType.Max];

            ConstReel = new List<int[]>();
            FreeReel = new List<int[]>();
            currentStep = 0;
            isFreeSpin = false;

            for (int i = 0; i < jackpotBoxStep.Length; i ++)
            {
                jackpotBoxStep[i].SetActive(false);
            }
            // First of five base strips. Strip order in ConstReel is reel order.
            ConstReel.Add(new int[]
            {
              512,
          4,
          64,
          64,
          64,
          128,
          32,
          1024,
          2,
          64,
          128,
          32,
          256,
          256,
          256,
          4,
          128,
          4096,
          1,
          64,
          16,
          64,
          256,
          128,
          128,
          2,
          1024,
          32,
          64,
          512,
          512,
          512,
          512,
          2,
          256,
          1,
          4096,
          64,
          128,
          8,
          256,
          256,
          256,
          16,
          4096,
          128,
          64,
          64,
          64,
          32,
          256,
          128,
          64,
          1,
          128,
          128,
          1,
          512,
          2,
          128,
          16,
          1024,
          1024,
          1024,
          64,
          16,
          512,
          4,
          4096,
          8,
          512,
          32,
          64,
          8,
          128,
          4,
          8
            });
            ConstReel.Add(new int[]
            {
          32,
          4096,
          16,
          1024,
          4,
          8,
          256,
          4,
          64,
          16,
          1024,
          32,
          2048,
          64,
          8,
          128,
          4096,
          64,
          8,
          128,
          1,
          512,
          512,
          512,
          512,
          16,
          128,
          256,
          1,
          128,
          128,
          128,
          256,
          32,
          2048,
          4,
          64,
          128,
          1024,
          1024,
          1024,
          8,
          64,
          64,
          64,
          16,
          2048,
          1,
          128,
          32,
          4096,
          512,
          128,
          64,
          32,
          512,
          2,
          256,
          128,
          64,
          4,
          256,
          64,
          512,
          2,
          64,
          256,
          1,
          4096,
          128,
          256,
          256,
          256,
          2,
          64,
          64,
          64,
          2,
          128
            });
            ConstReel.Add(new int[]
            {
          1024,
          64,
          4,
          512,
          32,
          1024,
          2,
          64,
          256,
          8,
          4096,
          32,
          128,
          4,
          64,
          64,
          16,
          256,
          64,
          512,
          512,
          8,
          128,
          64,
          4096,
          16,
          64,
          128,
          256,
          1024,
          2,
          256,
          512,
          64,
          1,
          2048,
          128,
          2,
          4096,
          16,
          256,
          2048,
          2,
          128,
          4096,
          16,
          256,
          256,
          256,
          32,
          128,
          1024,
          8,
          4096,
          16,
          128,
          64,
          1,
          512,
          128,
          2048,
          8,
          64,
          64,
          64,
          1,
          256,
          128,
          64,
          512,
          512,
          512,
          512,
          4,
          1024,
          1,
          64,
          4,
          128,
          128,
          128,
          32
            });
            ConstReel.Add(new int[]
            {
          32,
          4096,
          4,
          64,
          16,
          4096,
          4,
          256,
          64,
          8,
          1024,
          32,
          2048,
          8,
          64,
          16,
          128,
          8,
          4096,
          64,
          128,
          1,
          512,
          512,
          512,
          512,
          16,
          1024,
          128,
          256,
          2048,
          1,
          128,
          128,
          128,
          256,
          32,
          2048,
          4,
          64,
          128,
          1024,
          1024,
          1024,
          8,
          64,
          64,
          64,
          16,
          1,
          128,
          32,
          4096,
          512,
          128,
          64,
          32,
          512,
          256,
          128,
          2048,
          4,
          256,
          64,
          512,
          2,
          64,
          256,
          1,
          2,
          128,
          256,
          256,
          256,
          2,
          64,
          64,
          64,
          2,
          128
            });
            ConstReel.Add(new int[]
            {
          256,
          128,
          8,
          512,
          512,
          512,
          16,
          64,
          8,
          1024,
          512,
          64,
          8,
          256,
          256,
          256,
          32,
          128,
          16,
          64,
          64,
          64,
          64,
          32,
          1024,
          1024,
          1024,
          2,
          128,
          8,
          512,
          32,
          64,
          4096,
          1,
          512,
          4,
          64,
          128,
          1,
          512,
          32,
          128,
          128,
          128,
          64,
          1,
          128,
          256,
          4,
          256,
          16,
          128,
          128,
          256,
          4,
          128,
          256,
          1,
          128,
          256,
          2,
          64,
          32,
          256,
          64,
          16,
          1024,
          2,
          1,
          4,
          64,
          64,
          64,
          2,
          16
            });
            // First of five free-spin strips, kept apart from the base strips in FreeReel.
            FreeReel.Add(new int[]
            {
          512,
          1024,
          1024,
          1024,
          64,
          256,
          128,
          4096,
          64,
          64,
          64,
          512,
          256,
          64,
          128,
          128,
          128,
          4096,
          256,
          128,
          128,
          1024,
          128,
          64,
          64,
          64,
          128,
          256,
          64,
          128,
          256,
          64,
          512,
          512,
          512,
          128,
          256,
          1024,
          128,
          64,
          64,
          256,
          256,
          256,
          128,
          64,
          512,
          64
            });
            FreeReel.Add(new int[]
            {
          512,
          128,
          256,
          128,
          64,
          128,
          4096,
          64,
          64,
          64,
          128,
          2048,
          128,
          128,
          512,
          512,
          512,
          1024,
          256,
          2048,
          64,
          1024,
          64,
          256,
          64,
          64,
          64,
          512,
          64,
          2048,
          64,
          128,
          128,
          1024,
          1024,
          1024,
          512,
          256,
          256,
          128,
          64,
          256,
          256,
          256,
          64,
          256,
          64,
          128,
          128,
          128
            });
            FreeReel.Add(new int[]
            {
          256,
          2048,
          128,
          256,
          1024,
          64,
          64,
          256,
          4096,
          128,
          128,
          128,
          64,
          256,
          1024,
          1024,
          1024,
          64,
          128,
          2048,
          64,
          256,
          512,
          64,
          256,
          256,
          64,
          4096,
          64,
          1024,
          2048,
          512,
          512,
          512,
          64,
          128,
          64,
          64,
          128,
          256,
          128,
          128,
          64,
          512,
          64,
          256,
          128,
          128,
          512,
          64,
          128
            });
            FreeReel.Add(new int[]
            {
          512,
          128,
          256,
          2048,
          128,
          64,
          128,
          4096,
          64,
          64,
          64,
          512,
          128,
          128,
          512,
          512,
          512,
          1024,
          2048,
          256,
          64,
          1024,
          256,
          64,
          64,
          64,
          128,
          64,
          64,
          128,
          128,
          1024,
          1024,
          1024,
          4096,
          512,
          256,
          64,
          256,
          128,
          64,
          256,
          256,
          256,
          128,
          64,
          256,
          64,
          128,
          128,
          128,
          2048
            });
            FreeReel.Add(new int[]
            {
          256,
          512,
          4096,
          64,
          128,
          512,
          128,
          128,
          64,
          64,
          64,
          128,
          64,
          256,
          1024,
          64,
          256,
          256,
          256,
          128,
          64,
          64,
          64,
          128,
          512,
          128,
          128,
          128,
          256,
          512,
          512,
          512,
          256,
          64,
          128,
          1024,
          1024,
          1024,
          64,
          128,
          256,
          64,
          1024,
          128,
          256,
          64,
          128,
          64,
          64
            });
        }

        /// <summary>
        /// Called every frame. The stages run in order: panel rotation, a guard against popups or a
        /// scene swap, pay-line cycling, the effect sequence, and finally reel stopping. The effect
        /// sequence returns early, so reels are stepped only while the result effects are not being
        /// played.
        /// </summary>
        public override void Update()
        {
            // The rotation timer runs before the popup check, so the panels keep swapping even
            // while a popup is open.
            RollingAge += Time.deltaTime;
            if (RollingAge > RollingTime)
            {
                setRollingUI();
            }
            // Skip the rest while a popup is showing or a scene is being replaced, so the effects
            // and reel stops pause.
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene)
                return;

            if (CGameManager.Instance.GameKind < 1)
                return;
            
            // Once a spin is over and CheckWin has flagged a win, this cycles through the pay
            // lines. ShowEachPayLine draws pays[WinOffset] when WinShowAge is 0. After
            // WinShowPeriod, WinOffset moves on and wraps. Example: with 3 pays, the offsets run
            // 0, 1, 2, 0.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null)
                    return;

                if (WinShowAge == 0f)
                {
                    if (WinOffset == 0)
                    {
                        // This is the first display of the line stage. InWinCount is raised here,
                        // and InEffectPopup follows isBigwin; both flags block the effect sequence
                        // below.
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

                        // Both branches call ShowEachPayLine, so the free-spin-start case is drawn
                        // the same way as any other.
                        if (m_gm.CurrentSpinData.pays.Length == 1 && EffectCount[(int)EffectType.FreeSpinInit] == 1)
                        {
                            ShowEachPayLine();
                        }
                        else
                        {
                            ShowEachPayLine();
                        }
                    }
                    else
                    {
                        ShowEachPayLine();
                    }

                }
                // The age is checked after the draw, so each line stays up for a full
                // WinShowPeriod before WinOffset moves.
                WinShowAge += Time.deltaTime;
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0f;
                    WinOffset++;
                    if (WinOffset >= m_gm.CurrentSpinData.pays.Length)
                    {
                        WinOffset = 0;
                    }
                }
            }

            // The effects play only after the spin and its result are both done, and only when no
            // effect, win count-up, pick or popup is still running and isBokMoveResult is set.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && isBokMoveResult && !InPick && !InEffectPopup)
            {
                // Every EffectType slot has been visited. FspinGap goes above 0 on the first frame
                // with positive deltaTime, then InResult is cleared so this branch runs only once.
                // OnEffectEnd runs before EffectEndCallback.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
                    {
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
                    // Called on every frame of the sequence, before the current slot is checked.
                    effecetStart();

                    // Slots with no flag are skipped one per frame. Example: if only Pick (3) and
                    // MoreFree (10) are flagged, EffectActive passes 1 and 2, stops at 3, and
                    // later moves on to 10.
                    if (EffectCount[EffectActive] == 0)
                    {
                        EffectActive++;
                    }
                    else
                    {
                        // InEffectShow blocks this branch until the shown effect ends. For Line
                        // (0) no callback is made: ShowEachPayLine or LineEffectEnd moves past it
                        // instead.
                        if (EffectShowCallback != null)
                        {
                            InEffectShow = true;
                            if (EffectActive != 0)
                            {
                                EffectShowCallback.Invoke(EffectActive);
                            }
                        }
                        else
                        {
                            // With no show callback, each flagged effect is cleared and skipped
                            // right away.
                            EffectCount[EffectActive] = 0;
                            EffectActive++;
                        }
                    }
                }
                return;
            }

            if (!InSpin)
                return;

            // -1 means the reels are still free-spinning. Reel 0 is stopped only after
            // FirstReelStopTime has passed and InResult shows that the server result has arrived.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }

                return;
            }

            // Reels stop one after another: each reel is told to stop only when the one before it
            // has completed, and ReelStopCallback gets the index of the reel that just finished.
            if (Reels[ActiveReel].Completed())
            {
                if (ReelStopCallback != null)
                    ReelStopCallback.Invoke(ActiveReel);
                ActiveReel++;
                // After the last reel, InSpin is cleared before CheckWin runs. CheckWin sets
                // InResult, which lets the effect sequence start on the next frame.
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
        /// Shows only the panel at RollingIndex, then moves the index on, wrapping to 0. Example:
        /// with 3 panels and RollingIndex 1, panel 1 shows and the index becomes 2; on the next
        /// call panel 2 shows and the index wraps to 0. Resetting RollingAge restarts the timer in
        /// Update.
        /// </summary>
        public void setRollingUI()
        {
            if (isShowJackPot)
                return;

            for (int i = 0; i < RollingUI.Count; i ++)
            {
                if (RollingIndex == i)
                {
                    RollingUI[i].SetActive(true);
                }
                else
                {
                    RollingUI[i].SetActive(false);
                }
            }

            RollingIndex ++;
            if (RollingIndex > RollingUI.Count - 1)
            {
                RollingIndex = 0;
            }
            RollingAge = 0f;
        }

        /// <summary>
        /// Jumps straight to panel 0 when BonusValue is 0 and to panel 1 otherwise, then moves the
        /// index on as setRollingUI does. The next timed rotation therefore continues from the
        /// panel after the one shown here, and the timer restarts.
        /// </summary>
        public void setRollingUIJackPot()
        {
            if (BonusValue == 0)
            {
                RollingIndex = 0;
                for (int i = 0; i < RollingUI.Count; i++)
                {
                    if (RollingIndex == i)
                    {
                        RollingUI[i].SetActive(true);
                    }
                    else
                    {
                        RollingUI[i].SetActive(false);
                    }
                }
            }
            else
            {
                RollingIndex = 1;
                for (int i = 0; i < RollingUI.Count; i++)
                {
                    if (RollingIndex == i)
                    {
                        RollingUI[i].SetActive(true);
                    }
                    else
                    {
                        RollingUI[i].SetActive(false);
                    }
                }
            }

            RollingIndex++;
            if (RollingIndex > RollingUI.Count - 1)
            {
                RollingIndex = 0;
            }
            RollingAge = 0f;
        }

        /// <summary>
        /// Takes every pay on line -2 out of totalPay and keeps its amount in jackpotPay, so that
        /// only line wins are left in the total. Example: totalPay 1500 with a line -2 pay of 1000
        /// leaves totalPay 500 and jackpotPay 1000. The spin data is changed in place, so this must
        /// run only once for each result.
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
        /// Turns the current SpinData into balance updates and effect flags, then starts the effect
        /// sequence. It sets InResult and puts EffectActive at 0, which Update then reads.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0f;
            isShowJackPot = false;
            //입질
            ReelEffectActive(false);
            SpinData sd = m_gm.CurrentSpinData;
            jackpotPay = 0;
            // calcPay must run before the totals are updated, so Balance, GameWin and
            // FreeSpinTotalWins get only the amount left after the line -2 pays are taken out.
            calcPay(sd);
            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            float bet = (float)CSlot.Instance.TotalBet;

            (CGame.Instance as IGGame).bokMoveCnt = 0;

            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                // The counter shows the free spin index over the total (for example "3/10"). It is
                // left alone when more free spins have been added.
                if (!sd.isReinitFreeSpin)
                {
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }
            if ((float)sd.totalPay > 0f)
            {
                EffectCount[(int)EffectType.Line] = 1;
            }
            if (sd.isBigwin > 0)
            {
            }
            if (sd.initFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }
            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }


            if (isJackpotAni())
            {
            }
            // Uses the same test as calcPay: a pay on line -2 flags the Pick stage and sets
            // pickValue.
            if (isPickCheck())
            {
                EffectCount[(int)EffectType.Pick] = 1;
            }
            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }
            if (sd.Levelup)
            {
            }   
            if (sd.UnLockKind > 0)
            {
            }

            isCheckWin = true;
            InResult = true;
            isLevelUpPopup = false;
            EffectActive = 0;
        }
        /// <summary>
        /// True as soon as any symbol in the result equals 2048.
        /// </summary>
        private bool isJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            int[] syms = sd.syms;
            bool isCheck = false;
            for (int i = 0; i < syms.Length; i ++)
            {
                if (syms[i] == 2048)
                {
                    isCheck = true;
                    break;
                }
            }
            return isCheck;
        }
        /// <summary>
        /// Resets pickValue, then takes the bucks from the first pay on line -2. Later pays on line
        /// -2 are ignored.
        /// </summary>
        private bool isPickCheck()
        {
            pickValue = 0;
            SpinData sd = m_gm.CurrentSpinData;
            PayData[] pays = sd.pays;
            bool isCheck = false;
            for (int i = 0; i < pays.Length; i ++)
            {
                if (pays[i].line == -2)
                {
                    isCheck = true;
                    pickValue = pays[i].bucks;
                    break;
                }
            }
            return isCheck;
        }
        
        /// <summary>
        /// Fades out the three spin loops and copies each reel's FinalValues into RealtimeValues,
        /// so the values on screen match the result.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", 0.1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", 0.1f);

            for (int j = 0; j < Reels.Count; j++)
            {
                for (int i = 0; i < Reels[j].FinalValues.Length; ++i)
                {
                    Reels[j].RealtimeValues[i] = Reels[j].FinalValues[i];
                }
            }
        }


        bool IsScatter(int sym)
        {
            return sym == 1024;
        }

        /// <summary>
        /// Visits the visible rows (0 to RowCount-1) of every reel and turns off their animation
        /// objects.
        /// </summary>
        public void allSymbolStopAin()
        {
            for (int j = 0; j < this.Reels.Count; ++j)
            {
                for (int index = 0; index < this.RowCount; ++index)
                {
                    this.stopSymbolAllAni(this.Reels[j].Symbols[index]);
                }
            }
        }

        /// <summary>
        /// Includes inactive children. The GameObject of each Animator is deactivated, which also
        /// hides whatever is under it.
        /// </summary>
        public void stopSymbolAllAni(GameObject go)
        {
            List<Animator> anims = new List<Animator>();
            go.GetComponentsInChildren(true, (List<Animator>)anims);
            for (int j = 0; j < anims.Count; ++j)
            {
                Animator anim = anims[j];
                anim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs only when GameKind is 1 or more, and then only after base.ApplyResult has stored
        /// the result in CurrentSpinData. It sets the gates that Update and CheckWin read:
        /// isFreeSpin for free spins after the first, isBokMoveResult, the Pick flag and InPick.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.ApplyResult(data);

            SpinData sd = m_gm.CurrentSpinData;
            // The spin that starts free spins is left out, so isFreeSpin is set only from the
            // following spin onward.
            if (!sd.initFreeSpin && sd.isFreeSpin)
            {
                isFreeSpin = true;
            }
            //결과 나왔을때 다른 결과를 세팅함
            if (isJackpotAni())
            {
                isBokMoveResult = false;
            }
            else
            {
                isBokMoveResult = true;
            }
            if (isPickCheck())
            {
                EffectCount[(int)EffectType.Pick] = 1;
            }

            // Int32.Parse throws if the gauge text is not a plain integer.
            if (sd.gauge != string.Empty)
            {
                Gauge = System.Int32.Parse(sd.gauge);
            }
            else
            {
                Gauge = 0;
            }
            // The result's progressive values move the jackpot labels to their new amounts.
            setProgressive(sd.progs);
            InPick = false;
        }
        /// <summary>
        /// Draws every pay with a line number of 0 or more at the same time. Negative lines are
        /// left out.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                // pos is a bit mask of cells. Its binary text is what playSymbolAni reads.
                string s = System.Convert.ToString(pd.pos, 2);
                if (pd.line > -1)
                {
                    playSymbolAni(s);
                }
            }
        }
        /// <summary>
        /// Draws one pay, pays[WinOffset], over a fresh board. When it is called during the line
        /// stage (EffectActive 0), it also moves the sequence past Line, while the pay-line cycling
        /// in Update continues. Pays on line -2 are not drawn, but they still take a turn in the
        /// cycle.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                EffectActive++;
            }
            if (m_gm.CurrentSpinData == null || m_gm.CurrentSpinData.pays == null || m_gm.CurrentSpinData.pays.Length == 0)
                return;

            PayData pd = m_gm.CurrentSpinData.pays[WinOffset];
            string s = System.Convert.ToString(pd.pos, 2);
            if (pd.line > -2)
            {
                stopSymbolAni();
                playSymbolAni(s);
            }
        }

        /// <summary>
        /// Loads paylines, flattens betchans row by row into BetTable (for example [[1,2],[5]]
        /// gives 1, 2, 5) and picks the starting bet. It then sends the bet request, whose reply
        /// goes to okBetCallback. BetTable is appended to, so calling this twice gives duplicate
        /// entries.
        /// </summary>
        public override void setEnterProtocol()
        {
            m_paylines = CGameManager.Instance.Paylines;
            Line = m_paylines.payline;
            for (int i = 0; m_paylines.betchans.Length > i; i++)
            {
                for (int j = 0; m_paylines.betchans[i].Length > j; j++)
                    BetTable.Add(m_paylines.betchans[i][j]);
            }
            // A bet index from CGameManager takes priority. Otherwise the index is found from the
            // starting total bet.
            if (CGameManager.Instance.UnlockBetIndex > -1)
                BetSet(CGameManager.Instance.UnlockBetIndex);
            else
                BetSet(setBetchansIndex((int)(CGameManager.Instance.SlotInitTotalBet)));

            CSlotProtocol.SlotBet().Call(okBetCallback);
        }

        public override void MatchLineHide()
        {
            stopAllSymbolAni();
        }

        /// <summary>
        /// Each "1" in the binary text marks a cell. The character at i is bit Length-(i+1); its
        /// reel is bit % reel count, and its row is flipped so that the low bits map to row
        /// RowCount-1. Example: with 5 reels and 3 rows, "100000" has bit 5, which gives reel 0 and
        /// row |1-2| = 1. The plain sprite is hidden and the "Win" child is shown.
        /// </summary>
        public override void playSymbolAni(string index)
        {
            int offset = 0, x = 0, y = 0;

            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    offset = index.Length - (i + 1);
                    x = offset % Reels.Count;
                    y = Mathf.Abs((offset / Reels.Count) - (RowCount - 1));

                    Reels[x].Symbols[y].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[x].Symbols[y], "Win", true))
                    {
                        ObjectUtil.Find(Reels[x].Symbols[y], "Win", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Puts every visible cell back to its plain sprite and hides all five overlay children.
        /// Unlike stopSymbolAni, it also hides "lineEff" and "Jackpot" and does not show them
        /// again.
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
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "lineEff", true).SetActive(false);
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
        /// Clears the win and waiting overlays but leaves "lineEff" alone. It shows "Jackpot" again
        /// when a cell's final value falls in 2000 to 3999 by integer division and is not a
        /// multiple of 2048.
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
                    if (ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true))
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "JackpotWin", true).SetActive(false);
                    }

                    //jackpot은 보면서 넘어가야함.
                    if (Reels[i].FinalValues[j] / 2000 == 1 && Reels[i].FinalValues[j] % 2048 != 0)
                    {
                        ObjectUtil.Find(Reels[i].Symbols[j], "Jackpot", true).SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// pos is a flat cell index, laid out the same way as in playSymbolAni. A value of 2048
        /// shows the "Win" child, and any other value shows "Waiting"; in both cases the base
        /// sprite is hidden.
        /// </summary>
        public void playWaitingSymbolPos2(int pos, int value)
        {
            int x = pos % CSlot.Instance.Reels.Count;
            int y = Mathf.Abs((pos / CSlot.Instance.Reels.Count) - (CSlot.Instance.RowCount - 1));


            if (value == 2048)
            {
                this.Reels[x].Symbols[y].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[x].Symbols[y], "Win", true).SetActive(true);
            }
            else
            {
                this.Reels[x].Symbols[y].GetComponent<SpriteRenderer>().enabled = false;
                ObjectUtil.Find(Reels[x].Symbols[y], "Waiting", true).SetActive(true);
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
        /// Type 4 pays the jackpot amount taken out in calcPay, type 6 pays the free-spin total,
        /// and any other type pays the game win.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong totalpay = 0;
            if (Type == 4)
            {
                totalpay = jackpotPay;
            }
            else if (Type == 6)
            {
                totalpay = FreeSpinTotalWins;
            }
            else
            {
                totalpay = GameWin;
            }
            return totalpay;
        }

        /// <summary>
        /// Type 4 with no pick value returns 4 at once. Otherwise the pay is rated against
        /// TotalBet: 50 times or more gives 3, 30 times or more gives 2, and anything lower gives
        /// 1. Example: with TotalBet 100, a pay of 3500 is at least 3000, so it gives 2.
        /// </summary>
        public override int BigwinType(int Type)
        {
            ulong totalpay = 0;

            totalpay = getBigWinPay(Type);
            SpinData sd = m_gm.CurrentSpinData;
            if (Type == 4)
            {
                if (pickValue == 0) { 
                    return 4;
                }
            }


            if (totalpay >= CSlot.Instance.TotalBet * (ulong)50)
            {
                return 3;
            }
            else if (totalpay >= CSlot.Instance.TotalBet * (ulong)30)
            {
                return 2;
            }
            else if (totalpay >= CSlot.Instance.TotalBet * (ulong)10)
            {
                return 1;
            }
            return 1;

        }


        /// <summary>
        /// Handles the bet reply: it reads the progressive array and the gauge text, moves the
        /// gauge boxes, and sets up the jackpot labels. Each label is placed at 90% of its value
        /// before setProgressive animates it to the full amount.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
                return;

            base.okBetCallback(obj);
            JsonData p = obj["progs"];

            long[] array = new long[p.Count];

            array = JsonMapper.ToObject<long[]>(p.ToJson());
            string buff = string.Empty;
            buff = JsonWrapper.GetString(obj, "gauge");

            // An empty gauge text counts as 0, which leaves the boxes as they are.
            if (buff.Length > 0)
            {
                gauge = System.Int32.Parse(buff);
            }
            else
            {
                gauge = 0;
            }

            if (gauge > 0)
            {
                fourtuneBoxAni(gauge);
            }

            // Labels are filled in reverse: label i takes progs[Count-1-i]. Example: with 4
            // labels, label 0 shows progs[3]. The reply needs at least as many values as there are
            // labels.
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong)(array[JackPotTextAnimation.Count - (i + 1)] * 0.9));
            }
            setProgressive(array);
        }
        /// <summary>
        /// Animates each label to its progressive value, indexed in reverse as in okBetCallback, so
        /// progs must have at least JackPotTextAnimation.Count entries. Without any JackpotUI it
        /// does nothing.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            if (JackpotUI.Count < 1){
                return;
            }
            for (int i = 0; i < JackPotTextAnimation.Count; i++){
                JackPotTextAnimation[i].ChangeTo((ulong)progs[JackPotTextAnimation.Count - (i + 1)], 3000f);
            }
        }
        /// <summary>
        /// Clears the Line flag so the pay-line cycling in Update stops. Each pay with a negative
        /// line then redraws the whole board before it is drawn, so only the last such pay stays
        /// shown.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int)EffectType.Line] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pd = m_gm.CurrentSpinData.pays[i];
                string s = System.Convert.ToString(pd.pos, 2);
                if (pd.line < 0)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(s);
                }
            }
        }
        /// <summary>
        /// Ends the line stage only while it is the current one. EffectActive moves to 1, so the
        /// sequence in Update goes on to the next flagged effect.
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
        /// Resumes free spins only when the pending free game is of the free-spin kind. Other kinds
        /// are ignored here.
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
            CBottomUI.Instance.AnimationShow();
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
            //최초 터치후 시작된다.
            CSlot.Instance.FreeSpinFrame.SetActive(true);
        }







        ///
        ///추가 함수 
        ///
        public void effecetStart()
        {
            
        }
        /// <summary>
        /// Hides every box step and resets currentStep, so the next non-zero gauge plays its step
        /// again even if that step is unchanged.
        /// </summary>
        public void initfourtuneBoxAni(){
            for (int i = 0; i < jackpotBoxStep.Length; i++)
            {
                jackpotBoxStep[i].SetActive(false);
            }
            currentStep = 0;
        }

        /// <summary>
        /// Works out the box step from the gauge and, only when the step has changed and is above
        /// 0, shows that one box alone, restarts its animations and plays the step-up sound. A
        /// gauge of 0 never hides a box that is already shown.
        /// </summary>
        public void fourtuneBoxAni(int gauge) //gauge가 gaugemax.
        {

            int step = 0;
            if (gauge > 0)
            {
                step = getGuageStep(gauge);
            }
            if (currentStep != step && step > 0)
            {
                currentStep = step;
                for (int i = 0; i < jackpotBoxStep.Length; i++)
                {
                    jackpotBoxStep[i].SetActive(false);
                }
                jackpotBoxStep[step - 1].SetActive(true);
                fourtuneBoxAniPlay(jackpotBoxStep[step - 1], 24);
                SoundPlayer.Instance.SoundPlayByName("StepUp", 0f, false);    
            }
        }

        /// <summary>
        /// Goes through the children named Bok01 to Bok(cnt-1), with two digits for numbers under
        /// 10, so a cnt of 24 covers Bok01 to Bok23. Each animation starts at a random point so
        /// that the boxes play out of step. The first missing child ends the loop.
        /// </summary>
        public void fourtuneBoxAniPlay(GameObject go, int cnt)
        {
            string boxNumber = string.Empty;
            for (int i = 1; i < cnt; i ++)
            {
                if (i < 10)
                {
                    boxNumber = "Bok0" + i.ToString();
                }
                else
                {
                    boxNumber = "Bok" + i.ToString();
                }
                float time = Random.Range(0f, 1f);
                GameObject goBok = ObjectUtil.Find(go, boxNumber, true);
                if (goBok == null)
                {
                    return ;
                }
                ObjectUtil.Find(goBok, "BokAni", true).GetComponent<Animator>().Play("JackpotBoxBok", 0, time);
            }
        }

        /// <summary>
        /// step = floor(gauge / 22000 * 10) + 1, capped at 9, and 0 when the gauge is 0 or less.
        /// Examples: 1 gives 0 + 1 = 1; 5000 gives floor(2.27) + 1 = 3; 22000 gives 11, which is
        /// capped to 9.
        /// </summary>
        private int getGuageStep(int gauge)
        {
            double value = 0;
            if (gauge > 0)
            {
                value = System.Convert.ToDouble(gauge) / 22000 * 10;    
            }
            value = System.Math.Floor(value);

            if (gauge > 0)
            {
                value++;
            }

            if (value > 9)
            {
                value = 9;
            }
            return System.Int32.Parse(value.ToString()); ;

        }

        /// <summary>
        /// For each pay on line -2, the label at 3 - bucks is set to 90% of the pay's prog and
        /// animated up to the full amount. This is the same reverse order okBetCallback uses with
        /// four labels, so bucks must be 0 to 3.
        /// </summary>
        public void initJackpotAni()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    JackPotTextAnimation[3 - sd.pays[i].bucks].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[3 - sd.pays[i].bucks].ChangeTo(sd.pays[i].prog, 3000f);
                }
            }
        }
        public int Gauge
        {
            get { return gauge; }
            set
            {
                gauge = value;
            }
        }
        
    }


    /// <summary>
    /// Adds nothing to CSlotCallbacks and only calls its constructor.
    /// </summary>
    public class SSCallbacks : CSlotCallbacks
    {
        public SSCallbacks() : base() { }
    }

    /// <summary>
    /// Adds nothing to CEffect and only calls its constructor.
    /// </summary>
    public class SSEffect : CEffect
    {
        public SSEffect() : base() { }
    }
}
