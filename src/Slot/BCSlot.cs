/*
 * Runs a slot game's per-frame loop on top of CSlot. Update stops the reels one after another and
 * calls CheckWin once the last reel lands. It then cycles the pay-line displays and walks
 * EffectCount in EffectType order, handing each flagged effect to EffectShowCallback until
 * EffectEndCallback fires. CheckWin turns the current SpinData into balance changes and effect
 * flags, and collects coin values from extras into CoinBounsValue. A coin bonus plays as a chain:
 * CoinAnimation tweens the running total, and endCoinCount either calls it again for the next coin
 * or, after the last coin, runs endBonusCoin. Jackpot displays follow the progressive values in
 * bet responses and spin results.
 */
using Doozy.Engine;
using Doozy.Engine.Progress;
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace SytaTo.Slot
{
    /// <summary>
    /// State shared between Update and the coin chain lives in the fields below. The coin fields
    /// are filled by CheckWin and then read in turn by CoinAnimation, playCoinOpenSound,
    /// skipCoinBonusAni and endCoinCount.
    /// </summary>
    public class BCSlot : CSlot
    {
        Dictionary<int, GameObject> JackpotAni = new Dictionary<int, GameObject>();

        /// <summary>
        /// Every member except None and Max is an index into EffectCount. Update visits the indexes
        /// in ascending order, so Line is handled first and MoreFree last. Max sizes EffectCount,
        /// and EffectActive reaching it means every effect is done.
        /// </summary>
        public enum EffectType
        {
            None = -1,
            Line = 0,
            Bonus = 1,
            BigWin = 2,
            BonusBigWin = 3,
            FreeSpinEnd = 4,
            FreeSpinBigwin = 5,
            LevelUp = 6,
            UnLock = 7,
            FreeSpinInit = 8,
            MoreFree = 9,
            Max = 10
        }

        /// <summary>
        /// One coin found by CheckWin. index is its board cell, taken from extras laid out as row *
        /// 5 + reel. value is the coin amount, which picks the coin's sprite, tween time and sound.
        /// </summary>
        [HideInInspector] public struct CoinValue
        {
            public int index;
            public int value;
        };

        /// <summary>
        /// Coin sprites ordered by amount; setCoinImg reads slots 0 to 5 for the values 10, 20, 50,
        /// 100, 200 and 500.
        /// </summary>
        public Sprite[] CoinImge;
        /// <summary>
        /// Holds the current spin's coins in reel-then-row scan order; coinAnimaitionCnt of them
        /// are filled. Awake sizes it to 15 and every CheckWin clears it.
        /// </summary>
        CoinValue[] CoinBounsValue;
        /// <summary>
        /// coinAnimaitionCnt is how many coins were found, coinAnimaitionIndex is the coin being
        /// animated, and coinTotal is the running sum shown on the bonus banner.
        /// </summary>
        private int coinAnimaitionCnt;
        private int coinAnimaitionIndex;
        private int coinTotal;
        private ImageFont coinTotalImgFont;
        /// <summary>
        /// Amount of the last pay with line -2 in the latest spin. calcPay takes it out of
        /// totalPay, so CheckWin does not add it to the balance.
        /// </summary>
        public ulong bonusWinCoin = 0;
        /// <summary>
        /// JackpotUI[i] is driven by JackPotTextAnimation[i]. Awake creates one animator per UI
        /// entry, so the two lists pair by index.
        /// </summary>
        public List<ImageFont> JackpotUI = new List<ImageFont>();
        public List<BEImgNumber> JackPotTextAnimation = new List<BEImgNumber>();

        bool isBonus = false;
        /// <summary>
        /// Plain wrapper over isBonus; endCoinCount clears it when the last coin finishes.
        /// </summary>
        public bool IsBonus
        {
            get
            {
                return isBonus;
            }
            set
            {
                isBonus = value;
            }
        }

        /// <summary>
        /// Latch for the wild win sound: once it is true, playWildWinAniSound returns true without
        /// playing again. Nothing in this class sets it back to false.
        /// </summary>
        public bool isWildAniSound = false;

        /// <summary>
        /// Resumes the free spin presentation after a missed free spin, but only when freegame
        /// equals the free spin mode; any other mode does nothing.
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
            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
        }

        /// <summary>
        /// Allocates EffectCount with one slot per EffectType below Max (10 slots) and builds one
        /// fixed int strip per reel in ConstReel. This file creates EffectCount nowhere else, so
        /// Update and CheckWin rely on this method having run first.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[(int)EffectType.Max];
            ConstReel = new List<int[]>();
            ConstReel.Add(new int[] { 8192, 8192, 1024, 8192, 8192, 128, 128, 8192, 64, 64, 8192, 128, 128, 8192, 32, 32, 8192, 32, 32, 8192, 16, 16, 8192, 16, 16, 8192, 8192, 1024, 8192, 8192, 1024, 8192, 8192, 8192, 4096, 4096, 4096, 8192, 8192, 4096, 8192, 8192, 64, 64, 8192, 8192, 32, 32, 8192, 8192, 32, 8192, 8192, 64, 64, 8192, 32, 8192, 32, 8192, 32, 32, 8192, 64, 8192, 64, 8192, 8192, 128, 8192, 32, 32, 8192, 32, 8192, 8192, 64, 8192, 64, 8192, 8192, 8192, 16, 16, 8192, 8192, 128, 128, 8192, 32, 8192, 32, 32, 8192 });
            ConstReel.Add(new int[] { 8192, 2048, 8192, 32, 8192, 128, 8192, 64, 8192, 32, 8192, 128, 8192, 128, 8192, 2048, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 16, 8192, 16, 8192, 2048, 8192, 8192, 128, 8192, 8192, 8192, 4096, 4096, 4096, 8192, 8192, 4096, 8192, 8192, 64, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 16, 8192, 64, 8192, 2048, 8192, 32, 8192, 8192, 32, 8192, 64, 8192, 2048, 8192, 128, 8192, 32, 8192, 32, 8192, 8192, 64, 8192, 64, 8192, 2048, 8192, 16, 8192, 8192, 128, 8192, 128, 8192, 16, 8192, 2048, 8192, 32 });
            ConstReel.Add(new int[] { 8192, 2048, 8192, 32, 8192, 128, 8192, 64, 8192, 32, 8192, 128, 8192, 128, 8192, 2048, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 16, 8192, 16, 8192, 2048, 8192, 8192, 1024, 8192, 8192, 8192, 4096, 4096, 4096, 8192, 8192, 4096, 8192, 8192, 64, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 32, 8192, 64, 8192, 32, 8192, 32, 8192, 8192, 32, 8192, 64, 8192, 64, 8192, 128, 8192, 32, 8192, 16, 8192, 2048, 8192, 64, 8192, 2048, 8192, 16, 8192, 16, 8192, 128, 8192, 128, 8192, 32, 8192, 2048, 8192, 32 });
            ConstReel.Add(new int[] { 8192, 2048, 8192, 32, 8192, 128, 8192, 64, 8192, 32, 8192, 128, 8192, 128, 8192, 2048, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 16, 8192, 16, 8192, 2048, 8192, 8192, 2048, 8192, 8192, 8192, 4096, 4096, 4096, 8192, 8192, 4096, 8192, 8192, 64, 8192, 64, 8192, 32, 8192, 2048, 8192, 32, 8192, 32, 8192, 64, 8192, 32, 8192, 32, 8192, 8192, 32, 8192, 64, 8192, 64, 8192, 128, 8192, 32, 8192, 32, 8192, 8192, 64, 8192, 64, 8192, 8192, 16, 8192, 16, 8192, 128, 8192, 128, 8192, 16, 8192, 2048, 8192, 32 });
            ConstReel.Add(new int[] { 8192, 8192, 1024, 8192, 8192, 128, 128, 8192, 64, 64, 8192, 128, 128, 8192, 32, 32, 8192, 32, 32, 8192, 16, 16, 8192, 16, 16, 8192, 8192, 1024, 8192, 8192, 1024, 8192, 8192, 8192, 4096, 4096, 4096, 8192, 8192, 4096, 8192, 8192, 64, 64, 8192, 8192, 32, 32, 8192, 8192, 32, 8192, 8192, 64, 64, 8192, 32, 8192, 32, 8192, 8192, 32, 8192, 64, 8192, 64, 8192, 8192, 128, 8192, 8192, 32, 8192, 32, 8192, 8192, 64, 8192, 64, 8192, 8192, 16, 8192, 16, 8192, 8192, 128, 128, 8192, 32, 8192, 32, 32, 8192 });
        }

        /// <summary>
        /// After base setup, sizes the coin buffer to 15 and finds the banner's BonusCountValue
        /// text. It then creates one #,### number animator per jackpot display. JackpotUI must
        /// already be filled when this runs, because the loop count comes from it.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            CoinBounsValue = new CoinValue[15];

            coinTotalImgFont = ObjectUtil.Find((CGame.Instance as BCGame).bonusBanner, "BonusCountValue").GetComponent<ImageFont>();

            for (int i = 0; i < JackpotUI.Count; i++)
            {
                JackPotTextAnimation.Add(new BEImgNumber(BEImgNumber.IncType.VALUE, "#,###", 0, 10000000000000, 0));
                JackPotTextAnimation[i].AddUIText(JackpotUI[i]);
            }
        }

        /// <summary>
        /// Reset to false on every CheckWin.
        /// </summary>
        public bool isLevelUpPopup = false;
        /// <summary>
        /// Per-frame state machine with three stages tried in order: cycling the win lines,
        /// dispatching effects once a result is in, and stopping the reels during a spin. Nothing
        /// runs while a popup is open, while a scene is being replaced, or while GameKind is below
        /// 1.
        /// </summary>
        public override void Update()
        {
            if ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene) return;

            if (CGameManager.Instance.GameKind < 1) return;

            // Win line cycle, active while not spinning and while the Line effect is flagged.
            // WinOffset 0 shows every line at once, WinOffset n shows pays[n-1] alone, and after
            // pays.Length it wraps to 0. Example with two pays: all lines, then pay 0, then pay 1,
            // then all lines again, each held for WinShowPeriod.
            if (!InSpin && EffectCount[(int)EffectType.Line] == 1)
            {
                if (m_gm == null || m_gm.CurrentSpinData == null)
                {
                    return;
                }
                // Drawing happens only while WinShowAge sits at 0, which it does right after
                // CheckWin or a period reset. Each view is therefore set up once per period, not
                // every frame.
                if (WinShowAge == 0)
                {
                    if (WinOffset == 0)
                    {
                        // While EffectActive is still 0, InWinCount blocks the effect dispatch
                        // below. InEffectPopup blocks it as well when the spin is a big win.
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

                        // With a single pay and a free spin start pending, the line display is
                        // skipped and control moves straight on to the next effect.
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
                if (WinShowAge > WinShowPeriod)
                {
                    WinShowAge = 0;
                    WinOffset++;
                    if (m_gm != null && m_gm.CurrentSpinData != null && WinOffset > m_gm.CurrentSpinData.pays.Length)
                    {
                        WinOffset = 0;
                    }
                }
            }

            // Effect dispatch looks at EffectCount[EffectActive] each frame. A zero count is
            // skipped. A flagged effect sets InEffectShow and goes to EffectShowCallback, which
            // pauses dispatch until InEffectShow is cleared again. The Line effect (index 0) is
            // never passed to the callback, because the line cycle above advances EffectActive
            // past it.
            if (!InSpin && InResult && !InEffectShow && !InWinCount && !InEffectPopup)
            {
                // Once all effects are done, FspinGap passes 0 on the first frame with a positive
                // deltaTime. InResult is then cleared so this block cannot fire twice, OnEffectEnd
                // runs, and EffectEndCallback runs last.
                if (EffectActive >= (int)EffectType.Max)
                {
                    if (EffectEndCallback != null)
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
                else if (EffectCount[EffectActive] == 0)
                { // 이펙트가 없어. 다음 이펙트로.
                    EffectActive++;
                }
                else if (EffectShowCallback != null)
                {
                    InEffectShow = true;

                    if (EffectActive != 0)
                        EffectShowCallback.Invoke(EffectActive);
                }
                else
                { // 팝업뜰 환경이 아니면 해당 이펙트를 무시하고 넘어간다.
                    EffectCount[EffectActive] = 0;
                    EffectActive++;
                }
                return;
            }

            if (!InSpin) return;

            // ActiveReel -1 means no reel has been told to stop yet. Reel 0 stops only after
            // FirstReelStopTime has passed and InResult is set, so the reels keep spinning until a
            // result exists.
            if (ActiveReel == -1)
            {
                SpinAge += Time.deltaTime;
                if (SpinAge > FirstReelStopTime && InResult)
                {
                    ActiveReel = 0;
                    Reels[ActiveReel].Stop();
                }
            }
            else
            if (Reels[ActiveReel].Completed())
            {
                // Each finished reel reports through ReelStopCallback before the next reel is
                // stopped, so reels land strictly in order. After the last reel, CheckWin raises
                // the effect flags before SpinEndCallback runs.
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
        /// Ignored when GameKind is below 1. Reads the progs array from the bet response. Each
        /// jackpot display first jumps to 90% of its value, then setProgressive animates it to the
        /// full value; for example, 2,000,000 starts at 1,800,000. progs needs an entry for every
        /// JackPotTextAnimation.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1) return;
            base.okBetCallback(obj);

            JsonData jdata;
            jdata = obj["progs"];

            long[] progs = new long[jdata.Count];
            progs = JsonMapper.ToObject<long[]>(jdata.ToJson());
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].setCurrent((ulong)(progs[i] * 0.9));
            }
            setProgressive(progs);
        }

        /// <summary>
        /// Removes every pay with line -2 from totalPay and records it in bonusWinCoin; if there
        /// are several, the last one is kept. Example: totalPay 500 with a line -2 pay of 200
        /// leaves totalPay at 300 and bonusWinCoin at 200. A null pays array leaves everything
        /// unchanged.
        /// </summary>
        void calcPay(SpinData sd)
        {
            if (sd.pays == null)
                return;

            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].line == -2)
                {
                    sd.totalPay -= (ulong)sd.pays[i].pay;
                    bonusWinCoin = (ulong)sd.pays[i].pay;
                }
            }
        }

        /// <summary>
        /// Runs once after the last reel lands. It resets the line cycle, adds the spin's win to
        /// Balance and GameWin, and raises EffectCount flags for what the result holds. It also
        /// collects coins, then sets InResult with EffectActive 0 so Update starts dispatching at
        /// the Line effect.
        /// </summary>
        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;

            // check balance change;
            SpinData sd = m_gm.CurrentSpinData;

            // calcPay must run before the balance update, so the line -2 amount is left out of
            // Balance, GameWin and FreeSpinTotalWins here.
            calcPay(sd);

            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                if (!sd.isReinitFreeSpin)
                {
                    // Free spin counter shown as index/total; it is not updated when the spin
                    // re-initialises free spins.
                    CBottomUI.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
                }
            }

            if (sd.totalPay > 0)
            {
                EffectCount[(int)EffectType.Line] = 1;
            }

            // freeindx 0 while freegame is 1 marks the first spin of a free spin round.
            if (sd.freegame == 1 && sd.freeindx == 0)
            {
                EffectCount[(int)EffectType.FreeSpinInit] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[(int)EffectType.FreeSpinEnd] = 1;
            }

            // Cleared on every spin so coins from an earlier spin do not stay in the buffer.
            Array.Clear(CoinBounsValue, 0, CoinBounsValue.Length);
            // Any non-empty extras raises the Bonus effect, even when no cell holds a coin. Cells
            // are read as row * 5 + reel, so reel 2, row 1 is cell 7. Positive entries become
            // CoinValue records in reel-then-row order, and coinAnimaitionCnt counts them.
            if (sd.extras.Length > 0)
            {
                int iReel = 0;
                int iSym = 0;
                int iCheckNumber = 0;

                // The chain counters restart here so CoinAnimation begins at the first coin and
                // the banner total at 0.
                coinAnimaitionCnt = 0;
                coinAnimaitionIndex = 0;
                coinTotal = 0;
                for (iReel = 0; iReel < Reels.Count; iReel++)
                {
                    for (iSym = 0; iSym < RowCount; iSym++)
                    {
                        iCheckNumber = iSym * 5 + iReel;
                        if (sd.extras[iCheckNumber] > 0)
                        {
                            CoinValue coinTmep;
                            coinTmep.index = iCheckNumber;
                            coinTmep.value = (int)sd.extras[iCheckNumber];
                            CoinBounsValue[coinAnimaitionCnt] = coinTmep;

                            coinAnimaitionCnt++;
                        }
                    }
                }

                EffectCount[(int)EffectType.Bonus] = 1;
            }

            if (sd.isReinitFreeSpin)
            {
                EffectCount[(int)EffectType.MoreFree] = 1;
            }

            isLevelUpPopup = false;
            InResult = true;
            EffectActive = 0;
        }

        /// <summary>
        /// Shows every line pay (line above -1) together without clearing between pays, and plays
        /// each pay's symbols. The wild sound is tried until one call reports that it played. Pays
        /// with line -1 or -2 are skipped. pay.pos is a bit mask, turned into a binary string for
        /// playSymbolAni.
        /// </summary>
        public override void ShowAllPayLine()
        {
            stopSymbolAni();
            bool isplayWildAni = false;
            for(int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string posrow = Convert.ToString(pay.pos, 2);
                if (pay.line > -1)
                {
                    lines.ShowLine(pay.line, false);
                    playSymbolAni(posrow);
                    if (!isplayWildAni)
                        isplayWildAni = playWildWinAniSound(posrow);
                }
            }
        }

        /// <summary>
        /// Called only with WinOffset 1 or more, so pays[WinOffset - 1] is the pay on show. The
        /// first call also ends the Line effect's show and advances EffectActive, letting later
        /// effects start while the lines keep cycling. A non-line pay leaves the previous display
        /// in place.
        /// </summary>
        public override void ShowEachPayLine()
        {
            if (EffectActive == 0)
            {
                InEffectShow = false;
                ++EffectActive;
            }

            PayData pay = m_gm.CurrentSpinData.pays[WinOffset - 1];
            string posrow = Convert.ToString(pay.pos, 2);
            if (pay.line > -1)
            {
                stopSymbolAni();

                lines.ShowLine(pay.line);
                playSymbolAni(posrow);
            }

        }

        /// <summary>
        /// Resets every visible non-bonus symbol to its plain sprite and hides its Win and Waiting
        /// children. Hogak_Bonus symbols are skipped, so their coin effects persist. Reads
        /// RealtimeValues, which OnSpinEnd fills with the landed values.
        /// </summary>
        public override void stopSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (Reels[i].RealtimeValues[j] != (int)SlotFactorGD.eSymbol.Hogak_Bonus)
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
                    }
                }
            }
        }
        /// <summary>
        /// Counterpart of stopSymbolAni for Hogak_Bonus symbols; it also hides their Result child.
        /// With the default type -1 it first removes the dimming and plays the bonus banner
        /// animation. Any other type, such as the 1 from BonusResultAni, only resets the symbols.
        /// </summary>
        public void stopBonusSymbolAni(int type = -1)
        {
            if (type == -1)
            {
                setDimmed(true);
                (CGame.Instance as BCGame).onPlayBannerAni();
            }

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (Reels[i].RealtimeValues[j] == (int)SlotFactorGD.eSymbol.Hogak_Bonus)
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

                        if (ObjectUtil.Find(Reels[i].Symbols[j], "Result"))
                        {
                            ObjectUtil.Find(Reels[i].Symbols[j], "Result").SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps each Scatter symbol's sprite for its Win child.
        /// </summary>
        public void playScatterSymbolAni()
        {
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount; j++)
                {
                    if (Reels[i].RealtimeValues[j] == (int)SlotFactorGD.eSymbol.Scatter)
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().enabled = false;
                        if (ObjectUtil.Find(Reels[i].Symbols[j], "Win"))
                        {
                            ObjectUtil.Find(Reels[i].Symbols[j], "Win").SetActive(true);
                        }
                    }
                }
            }
        }

        // [추가] WILD심볼이 당첨이 나면 WILD사운드 재생
        public bool playWildWinAniSound(string index)
        {
            // index is the binary string of a pay's pos mask. Character i stands for bit
            // length-(i+1). That bit modulo Reels.Count is the reel, and its quotient counted back
            // from RowCount - 1 is the symbol slot. Example with 5 reels and RowCount 3: bit 7
            // gives reel 2, slot |1 - 2| = 1. The first wild found plays the sound and ends the
            // scan.
            int row = 0;
            int col = 0;
            int rowMatching = 0;
            bool isPlaySound = false;

            // The sound has already played, so this reports true and the caller stops asking.
            if (isWildAniSound)
            {
                return true;
            }

            for (int i = 0; i < index.Length; i++)
            {
                if (index.Substring(i, 1) == "1")
                {
                    row = index.Length - (i + 1);
                    col = row % Reels.Count;
                    rowMatching = Mathf.Abs(row / Reels.Count - (RowCount - 1));

                    if (Reels[col].RealtimeValues[rowMatching] == (int)SlotFactorGD.eSymbol.Wild)
                    {
                        SoundPlayer.Instance.SoundPlayByName("WildWin", 0f, false);
                        isWildAniSound = true;
                        isPlaySound = true;
                        break;
                    }
                }
            }

            return isPlaySound;
        }

        /// <summary>
        /// Counts scatter codes in spinData.syms reel by reel; syms is laid out row by row as
        /// Reels.Count * row + reel. When reel index 4 is reached with at least two scatters on the
        /// earlier reels, that reel gets MinimumRotateDistancePredict and bSlotIndicateFirst. The
        /// test runs before reel 4's own symbols are counted.
        /// </summary>
        public override void ScatterCheck()
        {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;

            int iScatterCount = 0;

            bool bFirstCheck = false;

            for (int i = 0; i < Reels.Count; i++)
            {
                if (iScatterCount >= 2 && i == 4)
                {
                    Reels[i].MinimumRotateDistance = MinimumRotateDistancePredict;
                    if (!bFirstCheck)
                    {
                        Reels[i].bSlotIndicateFirst = true;
                        bFirstCheck = true;
                    }
                }

                for (int j = 0; j < RowCount; j++)
                {
                    int sym = spinData.syms[Reels.Count * j + i];
                    if (sym == GetSatterCode())
                    {
                        iScatterCount++;
                    }
                }
            }
        }

        /// <summary>
        /// With clear true, all symbol sprites and the frame go back to white. Otherwise every
        /// symbol, including one extra per reel (RowCount + 1), is dimmed to 0.4 grey. The cells of
        /// the first line -2 pay are then restored to white and the frame dims to 0.42. If no line
        /// -2 pay exists, index stays 0 and pays[0]'s cells are lit.
        /// </summary>
        public void setDimmed(bool clear = false)
        {
            int index = 0;
            PayData pay = new PayData();
            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < RowCount + 1; j++)
                {
                    if (clear)
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().material.color = Color.white;
                    }
                    else
                    {
                        Reels[i].Symbols[j].GetComponent<SpriteRenderer>().material.color = new Color(.4f, .4f, .4f, 1f);
                    }
                }
            }

            // The frame is looked up again on every call.
            DefaultFrame = ObjectUtil.Find(this.gameObject, "DefaultFrame");

            if (clear)
            {
                DefaultFrame.GetComponent<SpriteRenderer>().material.color = Color.white;
            }
            else
            {
                for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
                {
                    pay = m_gm.CurrentSpinData.pays[i];
                    if (pay.line == -2)
                    {
                        index = i;
                        break;
                    }
                }
                pay = m_gm.CurrentSpinData.pays[index];
                string posrow = Convert.ToString(pay.pos, 2);
                int sr = 0;
                int sc = 0;
                int sp = 0;
                // Same bit-to-cell mapping as playWildWinAniSound: the bit number modulo
                // Reels.Count gives the reel, and the quotient counted back from RowCount - 1
                // gives the slot.
                for (int i = 0; i < posrow.Length; i++)
                {

                    if (posrow.Substring(i, 1) == "1")
                    {
                        sr = posrow.Length - (i + 1);
                        sc = sr % Reels.Count;
                        sp = Mathf.Abs(sr / Reels.Count - (RowCount - 1));
                        Reels[sc].Symbols[sp].GetComponent<SpriteRenderer>().material.color = Color.white;
                    }
                }
                DefaultFrame.GetComponent<SpriteRenderer>().material.color = new Color(.42f, .42f, .42f, 1f);
            }
        }

        /// <summary>
        /// Skipped when the bet string is "0". Resets the bonus symbols without touching the
        /// dimming. It then hides the sprite and shows the Result child at each cell of the first
        /// line -2 pay, falling back to pays[0] the same way setDimmed does.
        /// </summary>
        public void BonusResultAni()
        {
            if (CGameManager.Instance.CurrentSpinData.bet == "0") return;

            stopBonusSymbolAni(1);

            PayData pay = new PayData();
            int index = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                pay = m_gm.CurrentSpinData.pays[i];
                if (pay.line == -2)
                {
                    index = i;
                    break;
                }
            }

            pay = m_gm.CurrentSpinData.pays[index];
            string posrow = Convert.ToString(pay.pos, 2);
            int sr = 0;
            int sc = 0;
            int sp = 0;
            for (int i = 0; i < posrow.Length; i++)
            {

                if (posrow.Substring(i, 1) == "1")
                {
                    sr = posrow.Length - (i + 1);
                    sc = sr % Reels.Count;
                    sp = Mathf.Abs(sr / Reels.Count - (RowCount - 1));
                    Reels[sc].Symbols[sp].GetComponent<SpriteRenderer>().enabled = false;
                    if (ObjectUtil.Find(Reels[sc].Symbols[sp], "Result"))
                    {
                        ObjectUtil.Find(Reels[sc].Symbols[sp], "Result").SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Puts 0 on the banner counter; coinTotal itself is reset in CheckWin.
        /// </summary>
        public void initCoinImgFont()
        {
            coinTotalImgFont.text = (0).ToString();
        }
        /// <summary>
        /// Plays the coin at coinAnimaitionIndex. It hides the coin's sprite, shows Win, and sets
        /// the coin sprite on Win and Result. After a 2 second delay it tweens coinTotal from the
        /// current sum to sum plus value, writing the banner on each step. Completion goes to
        /// endCoinCount, which calls back here for the next coin. Example: coins 10 then 50 count 0
        /// to 10 over 0.3 s, then 10 to 60 over 0.3 s.
        /// </summary>
        public void CoinAnimation()
        {
            if (CGameManager.Instance.CurrentSpinData.bet == "0") return;

            // 동전 애니
            int row = 0;
            int col = 0;

            // Decodes CheckWin's cell index: col is index modulo Reels.Count, and row counts back
            // from RowCount - 1. For example, index 7 with 5 reels and 3 rows gives reel 2, slot
            // 1.
            CoinValue cv = CoinBounsValue[coinAnimaitionIndex];
            col = cv.index % Reels.Count;
            row = Mathf.Abs(cv.index / Reels.Count - (RowCount - 1));

            // 일반심볼 숨김(Result 있고 없고 차이)
            Reels[col].Symbols[row].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(Reels[col].Symbols[row], "Win").SetActive(true);

            GameObject winEffectGo = ObjectUtil.Find(Reels[col].Symbols[row], "Win");
            GameObject resultEffectGo = ObjectUtil.Find(Reels[col].Symbols[row], "Result");

            // 증가될 갱신증감값
            float durationTime = setCoinImg(winEffectGo, cv.value);
            setCoinImg(resultEffectGo, cv.value);

            int amount = coinTotal + cv.value;

            tweener = DOTween.To(() => coinTotal, x => coinTotal = x, amount, durationTime)
            .OnUpdate(() => { setCoinCount(coinTotal); })
            .OnComplete(() => { endCoinCount(); });

            tweener.SetDelay(2f);

            SoundPlayer.Instance.SoundPlayByName("CoinTurn", 0f, false);

            // The count sound starts at the same 2 second mark as the tween, so it plays while the
            // number climbs. Both are kept in fields so skipCoinBonusAni can complete them.
            winCountSnd = DOTween.Sequence()
                .AppendInterval(2f)
                .AppendCallback(() => { playCoinCountSound(true); });

            winCountSnd.Play();
        }

        /// <summary>
        /// Count tween and delayed count sound of the current coin; each CoinAnimation call
        /// replaces them.
        /// </summary>
        Tweener tweener;
        Sequence winCountSnd;

        /// <summary>
        /// Maps a coin value to one of the six CoinImge sprites and a count time: 0.3 s for 10, 20
        /// and 50; 0.6 s for 100 and 200; 1 s for 500. Any other value returns 0 and leaves the
        /// sprites unchanged. The NumX and NumXADD children are each optional.
        /// </summary>
        float setCoinImg(GameObject go, int value)
        {
            float durationTime = 0f;
            GameObject numGo = null;
            GameObject numPlusGo = null;
            Sprite coinSp = null;

            if (value == 10)
            {
                durationTime = .3f;
                coinSp = CoinImge[0];
            }
            else if (value == 20)
            {
                durationTime = .3f;
                coinSp = CoinImge[1];
            }
            else if (value == 50)
            {
                durationTime = .3f;
                coinSp = CoinImge[2];
            }
            else if (value == 100)
            {
                durationTime = .6f;
                coinSp = CoinImge[3];
            }
            else if (value == 200)
            {
                durationTime = .6f;
                coinSp = CoinImge[4];
            }
            else if (value == 500)
            {
                durationTime = 1f;
                coinSp = CoinImge[5];
            }

            numGo = ObjectUtil.Find(go, "NumX");
            numPlusGo = ObjectUtil.Find(go, "NumXADD");

            if (numGo && coinSp)
            {
                numGo.GetComponent<SpriteRenderer>().sprite = coinSp;
            }

            if (numPlusGo && coinSp)
            {
                numPlusGo.GetComponent<SpriteRenderer>().sprite = coinSp;
            }

            return durationTime;
        }

        /// <summary>
        /// Plays CoinOpen1 for 10, 20 and 50, CoinOpen2 for 100 and 200, and CoinOpen3 for 500; any
        /// other value gives CoinOpen0. It reads the current coin, so it must run before
        /// endCoinCount advances coinAnimaitionIndex.
        /// </summary>
        public void playCoinOpenSound()
        {
            CoinValue cv = CoinBounsValue[coinAnimaitionIndex];
            int index = 0;

            if (cv.value == 10)
            {
                index = 1;
            }
            else if (cv.value == 20)
            {
                index = 1;
            }
            else if (cv.value == 50)
            {
                index = 1;
            }
            else if (cv.value == 100)
            {
                index = 2;
            }
            else if (cv.value == 200)
            {
                index = 2;
            }
            else if (cv.value == 500)
            {
                index = 3;
            }

            SoundPlayer.Instance.SoundPlayByName("CoinOpen" + index, 0f, false);
        }
        /// <summary>
        /// Jumps the current coin's BonusWin animation on layer 0 to its end and completes the
        /// count tween so coinTotal reaches its target at once. It also completes the sound
        /// sequence and stops the turn and count sounds. It needs an earlier CoinAnimation call,
        /// because tweener and winCountSnd are set there.
        /// </summary>
        public void skipCoinBonusAni()
        {
            // 동전 애니 스킵

            int row = 0;
            int col = 0;
            CoinValue cv = CoinBounsValue[coinAnimaitionIndex];
            col = cv.index % Reels.Count;
            row = Mathf.Abs(cv.index / Reels.Count - (RowCount - 1));

            GameObject goEffect = ObjectUtil.Find(Reels[col].Symbols[row], "Win");
            Animator ani = goEffect.GetComponent<Animator>();
            ani.Play("BonusWin", 0, 1f);

            tweener.Complete();
            winCountSnd.Complete();
            SoundPlayer.Instance.SoundStopByName("CoinTurn");
            playCoinCountSound(false);
        }

        public void playCoinCountSound(bool start)
        {
            if (start)
            {
                SoundPlayer.Instance.SoundPlayByName("CoinWinCount", 0f, false);
            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("CoinWinCount");
            }
        }


        /// <summary>
        /// Shows coinTotal, which the tween has already updated by the time OnUpdate calls this.
        /// </summary>
        public void setCoinCount(int value)
        {
            coinTotalImgFont.text = coinTotal.ToString();
        }

        /// <summary>
        /// After the last coin, IsBonus is cleared and endBonusCoin runs 1 s later; otherwise
        /// CoinAnimation runs again after 0.5 s. With 3 coins, indexes 0, 1 and 2 play, and the
        /// third completion raises the index to 3, which ends the chain.
        /// </summary>
        public void endCoinCount()
        {
            // 동전 숫자 카운트 다운 종료 및 다음 동전 이펙트 호출

            playCoinCountSound(false);

            CoinValue cv = CoinBounsValue[coinAnimaitionIndex];

            coinAnimaitionIndex++;
            if (coinAnimaitionCnt <= coinAnimaitionIndex)
            {
                IsBonus = false;
                Sequence seq = DOTween.Sequence()
                .AppendInterval(1f)
                .AppendCallback(() => { endBonusCoin(); });

                seq.Play();
            }
            else
            {
                Sequence seq = DOTween.Sequence().AppendInterval(.5f).OnComplete(CoinAnimation);
                seq.Play();
            }
        }

        /// <summary>
        /// Skipped when the bet string is "0". Hides the Bonus effect at once and shows the result
        /// markers 1 s later.
        /// </summary>
        void endBonusCoin()
        {
            if (CGameManager.Instance.CurrentSpinData.bet == "0") return;

            // 보너스 코인 종료 -> 보너스 결과 애니 Show
            DOVirtual.DelayedCall(1f,BonusResultAni);

            // 보너스 코인 종료 -> 배너 숨김(Result 연출과 겹치는 듯)
            CGame.Instance.OnEffectHide((int)EffectType.Bonus);
        }

        /// <summary>
        /// Animates each jackpot display to progs[i] through ChangeTo, with 3000 as the second
        /// argument; progs needs an entry for every display.
        /// </summary>
        public void setProgressive(long[] progs)
        {
            for (int i = 0; i < JackPotTextAnimation.Count; i++)
            {
                JackPotTextAnimation[i].ChangeTo((ulong)progs[i], 3000);
            }
        }

        /// <summary>
        /// Fades out the three reel spin loops over 0.1. It then copies each reel's FinalValues
        /// into RealtimeValues, so the symbol checks in stopSymbolAni, playWildWinAniSound and the
        /// other symbol methods see the landed symbols.
        /// </summary>
        public override void OnSpinEnd()
        {
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On1", .1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On2", .1f);
            SoundPlayer.Instance.SoundFadeOutStopByName("Reel_Spin_On3", .1f);

            for (int i = 0; i < Reels.Count; i++)
            {
                for (int j = 0; j < Reels[i].FinalValues.Length; j++)
                {
                    Reels[i].RealtimeValues[j] = Reels[i].FinalValues[j];
                }
            }


        }
        /// <summary>
        /// Ignored when GameKind is below 1. After the base applies the result, the jackpot
        /// displays animate to the spin's progs.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            if (CGameManager.Instance.GameKind < 1) return;
            base.ApplyResult(data);

            SpinData sd = m_gm.CurrentSpinData;

            setProgressive(sd.progs);
        }

        /// <summary>
        /// Free spin big wins report the running free spin total; every other type reports GameWin.
        /// </summary>
        public override ulong getBigWinPay(int Type)
        {
            ulong win = 0;
            if (Type == (int)EffectType.FreeSpinBigwin)
            {
                win = FreeSpinTotalWins;
            }
            else
            {
                win = GameWin;
            }
            return win;
        }

        /// <summary>
        /// Clears the Line flag so Update stops the line cycle. Then, for each scatter pay (line
        /// -1), it hides the lines and plays that pay's symbols.
        /// </summary>
        public override void ShowScatterPayLine()
        {
            EffectCount[(int)EffectType.Line] = 0;
            for (int i = 0; i < m_gm.CurrentSpinData.pays.Length; i++)
            {
                PayData pay = m_gm.CurrentSpinData.pays[i];
                string posrow = Convert.ToString(pay.pos, 2);
                if (pay.line == -1)
                {
                    stopSymbolAni();
                    MatchLineHide();
                    playSymbolAni(posrow);
                }
            }
        }
        /// <summary>
        /// Acts only while the Line effect is current. It clears the Line flag, ends the show and
        /// moves EffectActive on, so Update dispatches the next effect.
        /// </summary>
        public override void LineEffectEnd()
        {
            if (EffectActive == 0)
            {
                EffectCount[(int)EffectType.Line] = 0;
                InEffectShow = false;
                ++EffectActive;
            }
        }

        /// <summary>
        /// For each pay with a positive prog, sets the first jackpot display to 90% of that prog
        /// and animates it up to the full value. Only JackPotTextAnimation[0] is touched, so when
        /// several pays qualify, the last one wins.
        /// </summary>
        public void initJackpotCount()
        {
            SpinData sd = m_gm.CurrentSpinData;
            for (int i = 0; i < sd.pays.Length; i++)
            {
                if (sd.pays[i].prog > 0)
                {
                    JackPotTextAnimation[0].setCurrent((ulong)(sd.pays[i].prog * 0.9));
                    JackPotTextAnimation[0].ChangeTo(sd.pays[i].prog, 3000f);
                }
            }
        }
    }
}
