/*
 * Runs a slot game's free-spin popups, its spin-start sounds and its end-of-spin flow. SCFreespin
 * is one scene object reached through the static Show. Effect code 7 opens the intro panel, 8 the
 * extra-spins panel and other codes the result panel; for codes 7, 3 and 8, Update closes the
 * popup after fLife seconds and reports back through CGame.OnEffectHide. SCGame sends effect codes
 * from OnEffectShow to SCFreespin, CEffect, SlotPopup or the wild display, and waits in a
 * coroutine for effect 1 to end before it settles balance and win effects. SCCallbacks subscribes
 * to CSlot's static spin events while enabled and picks randomized reel sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SytaTo.Slot
{
    #region NTC
    public class SCFreespin : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so Show cannot be called before this component's Start has run.
        /// </summary>
        private static SCFreespin instance;
        /// <summary>
        /// Effect code of the popup now open; at -1 before the first init, Update never runs the
        /// countdown.
        /// </summary>
        private int Type = -1;

        /// <summary>
        /// Seconds since the last init; init resets it, and Update hides the popup once it passes
        /// fLife.
        /// </summary>
        private float fAge;
        private float fLife = 4.0f;

        /// <summary>
        /// Child panels that init switches on and off so that one result variant shows at a time.
        /// </summary>
        public GameObject intro;
        public GameObject totalwin;
        public GameObject fail;
        public GameObject more;
        public GameObject undertotal;

        /// <summary>
        /// ImageFont components read from each panel's "Value" child in Start.
        /// </summary>
        private ImageFont ScoreText;
        private ImageFont UnderScoreText;
        private ImageFont FreeSpinCount;
        private ImageFont MoreSpinCount;

        void Start()
        {
            instance = this;


            GameObject o1 = ObjectUtil.Find(totalwin, "Value", true);
            ScoreText = o1.GetComponent<ImageFont>();

            GameObject o2 = ObjectUtil.Find(intro, "Value", true);
            FreeSpinCount = o2.GetComponent<ImageFont>();

            GameObject o3 = ObjectUtil.Find(more, "Value", true);
            MoreSpinCount = o3.GetComponent<ImageFont>();

            UnderScoreText = ObjectUtil.Find(undertotal, "Value", true).GetComponent<ImageFont>();

            // The popup and its panels stay hidden until Show activates them.
            gameObject.SetActive(false);
            intro.SetActive(false);
            more.SetActive(false);
            totalwin.SetActive(false);
            undertotal.SetActive(false);
        }

        void Update()
        {
            // Only codes 7, 3 and 8 close on a timer; with fLife at 4, the popup hides on the
            // first frame after 4 s have built up since init.
            if (Type == 7 || Type == 3 || Type == 8)
            {
                fAge += Time.deltaTime;
                if (fAge > fLife)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Code 7 is the scatter entry: it stops the main BGM, plays the scatter alert and pay
        /// line, and opens the intro 0.5 s later. Code 10 opens the same intro at once with no
        /// scatter effects. Any other code goes straight to init.
        /// </summary>
        public void _show(int type)
        {
            SpinData cur = CGameManager.Instance.CurrentSpinData;

            if (type == 7)
            {

                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                SCSlot.Instance.ScatterAlertSound();
                SCSlot.Instance.ShowScatterPayLine();
                
                DOVirtual.DelayedCall(0.5f, () => { init(type); });

                CBottomUI.Instance.AnimationHide();
                // The spin count is written now, before ShowInit makes the intro panel visible.
                FreeSpinCount.text = cur.freespin.ToString();
            }
            else if (type == 10)
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                init(7);
                CBottomUI.Instance.AnimationHide();
                FreeSpinCount.text = cur.freespin.ToString();
            }
            else
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                init(type);
            }
        }

        /// <summary>
        /// Restarts the auto-hide timer and picks panels by code. For 7 the intro appears after
        /// 0.677 s. For 8 the more panel appears after 0.677 s and the bottom counter updates at 1
        /// s. Any other code is handled as a free-spin result.
        /// </summary>
        public void init(int type)
        {
            fAge = 0;

            Type = type;
            gameObject.SetActive(true);
            if (Type == 7)
            {

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Popup", 0.0f, false);

                SoundPlayer.Instance.SoundPlayByName("FreeGame_Select_BGM", 0.0f, true);

                totalwin.SetActive(false);
                undertotal.SetActive(false);
                more.SetActive(false);
                fail.SetActive(false);

                DOVirtual.DelayedCall(0.677f, ShowInit);
            }
            else if (Type == 8)
            {

                SoundPlayer.Instance.SoundPlayByName("More_Popup", 0.0f, false);
                
                SpinData cur = CGameManager.Instance.CurrentSpinData;
                MoreSpinCount.text = cur.rependingcnt.ToString();
                intro.SetActive(false);
                totalwin.SetActive(false);
                undertotal.SetActive(false);
                fail.SetActive(false);


                DOVirtual.DelayedCall(0.677f, ShowMore);
                DOVirtual.DelayedCall(1f, DelayFreeSpinCount);


            }
            else
            {


                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");

                intro.SetActive(false);

                // Result choice: a total above zero but below the total bet shows undertotal, a
                // total at or above it shows totalwin, and zero or less shows fail. With a total
                // bet of 1000, a win of 500 shows undertotal "500" and a win of 1500 shows
                // totalwin "1,500".
                if (SCSlot.Instance.FreeSpinTotalWins > 0)
                {
                    if (SCSlot.Instance.FreeSpinTotalWins < SCSlot.Instance.TotalBet)
                    {
                        SoundPlayer.Instance.SoundPlayByName("Under_TotalWin", 0.0f, false);
                        totalwin.SetActive(false);
                        undertotal.SetActive(true);
                        more.SetActive(false);
                        fail.SetActive(false);

                        // "#,##0" adds group separators and drops decimals, so 1234567 gives
                        // "1,234,567" in the current culture.
                        string format = "#,##0";


                        UnderScoreText.text = SCSlot.Instance.FreeSpinTotalWins.ToString(format);
                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("TotalWin_Popup", 0.0f, false);
                        totalwin.SetActive(true);
                        undertotal.SetActive(false);
                        more.SetActive(false);
                        fail.SetActive(false);

                        string format = "#,##0";
                        ScoreText.text = SCSlot.Instance.FreeSpinTotalWins.ToString(format);
                    }
                }
                else
                {
                    fail.SetActive(true);
                    more.SetActive(false);
                    totalwin.SetActive(false);
                    undertotal.SetActive(false);
                }
            }
        }

        private void ShowMore()
        {
            more.SetActive(true);
        }

        private void ShowInit()
        {
            SpinData cur = CGameManager.Instance.CurrentSpinData;

            intro.SetActive(true);

            var F = cur.freespin;

            // At the start of the free game the bottom info reads "1/N", where N is the awarded
            // spin count.
            CBottomUI.Instance.InfoText.text = "1/" + F;
        }

        private void DelayFreeSpinCount()
        {
            SpinData cur = CGameManager.Instance.CurrentSpinData;

            // After extra spins are granted, the counter shows the current index over the new
            // total.
            CBottomUI.Instance.InfoText.text = cur.freeindx + "/" + cur.freespin;
        }

        /// <summary>
        /// Closes every panel and reports the code to CGame before the follow-up. After the intro
        /// (7) it restores the bottom UI and starts the free spins. After a result (3) it hides the
        /// bottom UI and the free-spin frame. It runs from the Update timer.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            intro.SetActive(false);
            more.SetActive(false);
            totalwin.SetActive(false);
            undertotal.SetActive(false);
            fail.SetActive(false);

            CGame.Instance.OnEffectHide(Type);

            if (Type == 7)
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_Select_BGM");
                CBottomUI.Instance.AnimationShow();
                SCSlot.Instance.StartFreeSpin();
            }
            else if (Type == 3)
            {
                CBottomUI.Instance.AnimationHide();
                SCSlot.Instance.FreeSpinFrame.SetActive(false);
            }
        }

        public static void Show(int type)
        {
            instance._show(type);
        }
    };
    #endregion

    /// <summary>
    /// Connects CSlot's static spin events to this game's sound and pay-line handling.
    /// </summary>
    public class SCCallbacks : CSlotCallbacks
    {
        public SCCallbacks()
        {
        }

        private int cnt;

        void OnEnable()
        {
            // The slot reference is cached before subscribing, because OnSpinBeginSound writes
            // slot.reelSpinSoundName.
            slot = SingletonMonoBehaviour<CSlot>.Instance;

            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnEffectStart += OnEffectStart;
        }

        /// <summary>
        /// Each subscription from OnEnable is removed here, so a disabled object gets no events and
        /// a re-enable does not attach the handlers twice.
        /// </summary>
        void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnEffectStart -= OnEffectStart;
        }

        private void OnEffectStart()
        {
        }

        private void OnSpinBegin()
        {
            SCSlot.Instance.CheckPayTable();
            SCSlot.Instance.MatchLineHide();

            
        }
        

        /// <summary>
        /// Chooses among up to three registered variants of the looping reel sound and of the
        /// one-shot start sound.
        /// </summary>
        private void OnSpinBeginSound()
        {
            SpinData cur = CGameManager.Instance.CurrentSpinData;

            // maxValue counts the variants found. If both On2 and On3 exist, it is 3,
            // Random.Range(0, 3) returns 0 to 2 (the upper bound is exclusive), and "Reel_Spin_On"
            // plus 1 to 3 is played.
            int maxValue = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
            {
                maxValue += 1;
            }
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
            {
                maxValue += 1;
            }

            int randomValue = UnityEngine.Random.Range(0, maxValue);

            // The spin loop plays in normal play or on the spin that ends free spins; during free
            // spins or a choice round it is skipped.
            if (cur == null || (cur != null && !cur.isFreeSpin && !cur.isChoice) || (cur != null && cur.isEndFreeSpin))
            {
                if (maxValue > 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (randomValue + 1), 0f, true);
                    // The chosen loop's name is kept on the slot so other code can tell which loop
                    // is running.
                    slot.reelSpinSoundName = "Reel_Spin_On" + (randomValue + 1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }
            }

            maxValue = 1;

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                maxValue += 1;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                maxValue += 1;
            }

            // The start one-shot is picked the same way and plays in every mode.
            randomValue = UnityEngine.Random.Range(0, maxValue);

            if (maxValue > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (randomValue + 1), 0f, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
            }
        }
    }


    #region NT Game
    public class SCGame : CGame
    {
        /// <summary>
        /// Free-spin popup that this game works with.
        /// </summary>
        public SCFreespin freegame;

        /// <summary>
        /// Reset when reel 0 stops.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;
        private bool activeScatter2 = false;

        /// <summary>
        /// JackpotCntReel is the next reel index that may continue the jackpot sound chain, and
        /// SCReel.ReelBounceDN advances it. ScatterCntReel numbers the scatter stop sounds.
        /// ScatterCnt counts scatters seen in OnReelStop.
        /// </summary>
        public int JackpotCntReel = 0;
        public int ScatterCntReel = 0;
        public int ScatterCnt = 0;

        /// <summary>
        /// Routes effect codes: 2 and 4 to CEffect; 7, 3 and 8 to the free-spin popup; 5 and 6 to
        /// SlotPopup; 1 to the wild display.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            if (value == 2 || value == 4)
            {
                CEffect.Show(value);
            }
            else if (value == 7 || value == 3 || value == 8)
            {
                SCFreespin.Show(value);
            }
            else if (value == 5)
            {
                SlotPopup.Show(5);
            }
            else if (value == 6)
            {
                SlotPopup.Show(6);
            }
            else if (value == 1)
            {
                SCSlot cslot = (SCSlot)SCSlot.Instance;
                cslot.ShowWild();
                
            }
        }

        public override void OnSpinEnd()
            
        {
            Slot.OnSpinEnd();
            // Slot.OnSpinEnd runs now and runs again inside the coroutine, after the wild effect
            // ends.
            StartCoroutine(DelayCallOnSpinEnd());
        }

        private IEnumerator DelayCallOnSpinEnd()

        {
            // Waits one frame at a time while effect 1 (the wild show) is active;
            // SlotEffectHide(1) sets that count to 0 and frees this loop.
            while (Slot.EffectCount[1] == 1)
            {
                yield return null;
            }

            Slot.OnSpinEnd();

            SpinData sd = CGameManager.Instance.CurrentSpinData;

            

            // Win presentation is chosen in order: jackpot first, then a big-win level above 1,
            // then level 1, and otherwise only the looping WinCount sound.
            if (Slot.GameWin > 0)
            {
                UpdateUI(false);

                

                // The same delay drives the balance tween and the coin effect.
                float delayTime = getTweenTime(0);

                TopUI.SetCoinBalance(Slot.Balance, 0, delayTime);

                if (sd != null && sd.jackpot == 1)
                {

                    // A jackpot starts effect 1 first and passes 5 as the extra argument to
                    // ShowCoin.
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, delayTime, 5);
                }
                else if (sd.isBigwin > 1)
                {

                    CEffect.ShowCoin(sd.isBigwin, delayTime);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1)
                {
                    CEffect.ShowCoin(sd.isBigwin, delayTime);
                    onStartEffect(1);

                    
                }
                
                else
                {

                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
                }
            }

            

            if (sd.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }

            if (sd.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after a normal spin or the final free spin, and kept
            // while free spins go on.
            if (sd != null && !sd.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        /// <summary>
        /// Waits only for delays above 0.01 s, then clears the effect's count. Codes other than 1
        /// also advance EffectActive. Code 7 then forces EffectActive to 9 and ends InResult.
        /// </summary>
        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            if (value == 1)
            {
                Slot.EffectCount[value] = 0;
                Slot.InEffectShow = false;
            }
            else
            {
                
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }

            if (value == 7)
            {
                Slot.EffectActive = 9;
                Slot.InResult = false;
            }
        }

        /// <summary>
        /// Codes below 1 are ignored. Each call turns off every acceleration marker and stops the
        /// acceleration sound, then relights it only when the next reel was given the predicted
        /// minimum rotate distance. For example, code 2 checks Reels[3] and lights ReelACC[1]. Code
        /// 4 never relights.
        /// </summary>
        public override void PlaySoundAcc(int value)
        {
            if (value < 1) return;

            SCSlot cslot = (SCSlot)Slot;

            for (int i = 0; i < cslot.ReelACC.Count; i++)
            {
                cslot.ReelACC[i].SetActive(false);
            }

            if (SoundPlayer.Instance.IsSoundPlaying("Reel_Acc"))
            {
                
                SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            }


            if (value != 4 && Slot.Reels[value + 1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict)
            {
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0.0f, false);
                cslot.ReelACC[value - 1].SetActive(true);
            }
        }

        /// <summary>
        /// Symbols are stored so that i % 5 is the reel column; for example, index 7 belongs to
        /// reel 2.
        /// </summary>
        public override void OnReelStop(int value)
        {
            SpinData cur = m_gm.CurrentSpinData;

            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
            }

            for (int i = 0; i < cur.symn; i++)
            {


                // Scatters on reels 0 to 2 always play the waiting animation. Reel 3 needs at
                // least one earlier scatter and reel 4 at least two. ScatterCnt is raised after
                // the check, so the check counts only earlier scatters.
                if (i % 5 == value)
                {
                    if (cur.syms[i] == (int)eSlotSymbolType.Scatter)
                    {
                        if (value < 3)
                        {
                            Slot.playWaitingSymbolPos(i);
                        }
                        else if (value == 3 && ScatterCnt >= 1)
                        {
                            Slot.playWaitingSymbolPos(i);
                        }
                        else if (value == 4 && ScatterCnt >= 2)
                        {
                            Slot.playWaitingSymbolPos(i);
                        }
                        ScatterCnt = ScatterCnt + 1;
                    }

                    if (cur.syms[i] == (int)eSlotSymbolType.Jackpot)
                    {

                        
                        Slot.playWaitingSymbolPos(i);
                    }

                }

            }

            base.OnReelStop(value);
        }

        /// <summary>
        /// Skipped when GameKind is below 1. Otherwise it logs the bet with its round-trip time,
        /// re-enables buttons and refreshes the progressive values.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
            {
                return;
            }

            _endTime = Time.realtimeSinceStartup - _startTime;

            if (CGameManager.Instance.GameKind >= 1)
            {
                AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex,
                    Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, _endTime);
            }

            ButtonEnable(true);

            UpdateUI(false);

            // The first progressive value starts the jackpot text at 90 percent; 1000 starts the
            // count at 900.
            JsonData jsonprog = obj["progs"];
            long[] progs = new long[jsonprog.Count];
            progs = JsonMapper.ToObject<long[]>(jsonprog.ToJson());

            ((SCSlot)Slot).JackPotTextAnimation.setCurrent((ulong)(progs[0] * 0.9));

            ((SCSlot)Slot).setProgressive(progs);
        }
        
        /// <summary>
        /// Clears the popup flag, resets the jackpot animation and, if IsFreeGameBG is set, starts
        /// the free-game BGM once and clears the flag.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            Slot.InEffectPopup = false;
            ((SCSlot)Slot).initJackpotAni();
            if (IsFreeGameBG == true)
            {
                Slot.InEffectPopup = false;
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
                IsFreeGameBG = false;
                
            }

        }
    };
    #endregion
}
