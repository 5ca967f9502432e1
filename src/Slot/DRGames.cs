/*
 * Specialises CGame for the DR slot. It routes effect codes to the free-spin popup, CEffect or
 * SlotPopup, handles spin button results, runs reel-stop feedback and restores background music
 * around effects. A feature runs through OnEffectShow, then the popup's own timing, then
 * OnEffectHide, which waits and calls SlotEffectHide to clear that effect's counter. onStartEffect
 * stops whichever background track is playing and records it in IsFreeGameBG or IsMainGmaeBG, and
 * onEndEffect restarts it. Progressive jackpot displays are refreshed from bet-change responses
 * and from jackpot pay lines.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;

namespace SytaTo.Slot {
    public class DRGames : CGame {
        public FPFreespin freegame;

        private bool activeScatter;
        private bool activeScatter1;
        private bool activeScatter2;
        private bool activeScatter3;
        private int activeScatterSum;
        
        /// <summary>
        /// One object per reel, shown while that reel runs with the acceleration cue. initSlot and
        /// every OnReelStop hide all of them first.
        /// </summary>
        public GameObject[] reelAccel;

        public override void OnEffectShow(int value) {
            Debug.Log("OnEffectShow:" + value);
            // Codes 8, 4 and 9 go to DRFreespin, whose Hide reports the same code back through
            // OnEffectHide.
            if (value == 8 || value == 4 || value == 9) {
                DRFreespin.Show(value);
            } else if (value == 1 || value == 5) {
                CEffect.Show(value);
            } else if (value == 6) { // 잠김 해금
                (Slot as DRSlot).isLevelUpPopup = true;
                // The isLevelUpPopup flag set before this popup makes OnEffectHide wait 1.5 or 3.5
                // seconds instead of 0.5.
                SlotPopup.Show(5);
            } else if (value == 7) { // 잠김 금액
                SlotPopup.Show(6);
            }
        }

        public override void initSlot() {
            base.initSlot();
            SpinData spinData = m_gm.CurrentSpinData;

            CEffect.setPopupDelay(4f);
            
            // Main_BGM starts after 2.5 seconds unless the SpinData has a nonzero freegame value,
            // in which case it is not started here.
            if (spinData == null) {
                DOVirtual.DelayedCall(2.5f, () => {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                });
            } else {
                if (spinData.freegame == 0) {
                    DOVirtual.DelayedCall(2.5f, () => {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                    });
                }
            }

            for (int i = 0; i < reelAccel.Length; i++)
            {
                reelAccel[i].SetActive(false);
            }
        }


        public override void OnButtonSpin(string type) {
            Slot.InAutoSleep = false;
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
             // Only OK and NoGold are handled. Other return codes leave the UI unchanged.
             SlotReturnCode ret = Slot.Spin(type);
            if (ret == SlotReturnCode.OK) {
                ButtonEnable(false);
                UpdateUI();

                TopUI.SetCoinBalance(Slot.Balance, 0, 0, false);

                // A 'choice' spin, sent from SlotEffectHide after the free-game pick, applies the
                // choice through setChoicefromInfo instead of advancing the counter.
                if (type == "choice") {
                    Slot.setChoicefromInfo();
                }else if(spinData != null && spinData.isFreeSpin && !spinData.initFreeSpin && !CGameManager.Instance.MissSpindata.IsMiss && spinData.respin == 0) {
                    // For an ordinary free spin the counter shows the spin about to play. For
                    // example, freeindx 2 and freespin 10 give '3/10', and the title count becomes
                    // 10 - 3 = 7.
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = (spinData.freeindx + 1) + "/" + spinData.freespin;

                    if ((Slot as DRSlot).freeSpinTitle.activeSelf) {
                        (Slot as DRSlot).FreeSpinCnt.text = (spinData.freespin - (spinData.freeindx + 1)).ToString();
                    }
                }
            } else if (ret == SlotReturnCode.NoGold) {
                TopUI.setIsPopupNow(true);
                // Auto spin is stopped and the buttons re-enabled so the player can act after the
                // deal or coin-shop popup.
                setAutoSpin(false);
                if (GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer || GameUser.Instance.IsFirstPurchase) {
                    TopUI.OnButtonDeal();
                }
                else {
                    TopUI.OnButtonBuyCoin();
                }
                ButtonEnable(true);
                
                // _isAllIn makes the all-in analytics event and log fire once. This class only
                // ever sets it.
                if (!_isAllIn) {
                    _isAllIn = true;
                    
                    AppLogEvent.Instance.SlotAllInEvent(CGameManager.Instance.GameKind,  CGameManager.Instance.BetchansIndex, Slot.Bet + 1, (long)Slot.RealBet, Slot.Line, IsAutoSpin());
                    Hashtable logParams = new Hashtable();
                    logParams.Add("allin", "Y");
                    AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "popup", "coinshop", "open", logParams);
                }
            }

        }

        public override void OnReelStop(int value)
        {
            SpinData spinData = m_gm.CurrentSpinData;
            bool bscatter = false;
            for (int i = 0; i < reelAccel.Length; i++)
            {
                reelAccel[i].SetActive(false);
            }
            
            // value is the index of the reel that just stopped. Reel 0 starts a new sequence, so
            // the scatter flags are cleared then.
            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
            }

            // Recounted on every stop as the number of reels from 0 up to value whose
            // isStackScatter flag is set.
            activeScatterSum = 0;
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

            // Random.Range(0, 10) returns 0 to 9, so the check passes on 8 or 9, about one stop in
            // five while the reel's bSlotIndicateFirst is set.
            if (Slot.Reels[value].bSlotIndicateFirst && Random.Range(0, 10) > 7) {
                (Slot as DRSlot).isScatterReel = true;

            }

            for (int j = 0; j <= value; j++)
            {
                if ((Slot as DRSlot).isStackScatter[j])
                {
                    activeScatterSum++;
                }
            }

            // For reels 0 to 3, the next reel shows its acceleration object and sound when its
            // MinimumRotateDistance equals the slot's predicted distance.
            if (value < 4)
            {
                int curSacctterReel = value + 1;
                if (Slot.Reels[curSacctterReel].MinimumRotateDistance == Slot.MinimumRotateDistancePredict)
                {
                    reelAccel[curSacctterReel].SetActive(true);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, false);
                }
            }

            // Symbols are indexed five per row, so i % 5 is the reel; for example, i = 7 belongs
            // to reel 2. IsWild compares the symbol against a fixed code.
            for (int i = 0; i < spinData.symn; i++) {
                if (i % 5 == value && (Slot as DRSlot).isStackScatter[value] && IsWild(spinData.syms[i])) {
                    if (value == 0)
                    {
                        (Slot as DRSlot).playWaitingSymbolPos2(i, spinData.syms[i]);
                        if (!bscatter)
                        {
                                bscatter = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter", 0, false);
                        }
                    }
                    if (value == 1)
                    {
                        (Slot as DRSlot).playWaitingSymbolPos2(i, spinData.syms[i]);
                        if (!bscatter)
                        {
                                bscatter = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter", 0, false);
                        }
                    }
                    if (value == 2)
                    {
                        (Slot as DRSlot).playWaitingSymbolPos2(i, spinData.syms[i]);
                        if (!bscatter)
                        {
                                bscatter = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter", 0, false);
                        }
                    }
                    // Reels 0 to 2 always animate matching symbols when their reel has a stacked
                    // scatter. Reel 3 needs at least two such reels counted so far, and reel 4 at
                    // least three. bscatter limits the Scatter sound to one play per stop.
                    if (value == 3 && activeScatterSum >= 2)
                    {
                        (Slot as DRSlot).playWaitingSymbolPos2(i, spinData.syms[i]);
                        if (!bscatter)
                        {
                                bscatter = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter", 0, false);
                        }
                    }
                    if (value == 4 && activeScatterSum >= 3)
                    {
                        (Slot as DRSlot).playWaitingSymbolPos2(i, spinData.syms[i]);
                        if (!bscatter)
                        {
                                bscatter = true;
                                SoundPlayer.Instance.SoundPlayByName("Scatter", 0, false);
                        }
                    }
                }
            }

            // When reel 3 or 4 misses its threshold, symbol animations started on earlier reels
            // are stopped.
            if (value == 3 && activeScatterSum < 2)
            {
                Slot.stopSymbolAni();
            }
            else if(value == 4 && activeScatterSum < 3)
            {
                Slot.stopSymbolAni();
            }

            base.OnReelStop(value);
        }

        public bool IsWild(int sym) {
            return sym == 2048;
        }

        public override void onEndEffect(int Type) {
            Slot.InEffectPopup = false;
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            if (IsFreeGameBG) {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                IsFreeGameBG = false;
            }

            if (IsMainGmaeBG) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            
            // When the free-spin round has ended and EffectCount[4] is zero, Main_BGM is restarted
            // even if onStartEffect did not stop it.
            if (spinData.isEndFreeSpin && Slot.EffectCount[4] == 0) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            
            // 잭팟
            if (spinData.jackpot == 1) {
                (Slot as  DRSlot).initJackpotAni();
                // After the jackpot animation is reset, the jackpotAni object shown in OnSpinEnd
                // is hidden again, but only when JackpotUI has entries.
                if ((Slot as DRSlot).JackpotUI.Count > 0) {
                    (Slot as DRSlot).jackpotAni.SetActive(false);
                }
            }
        }

        public void closeJackpotPopup() {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;

            // Pay entries with line -2 update a jackpot display chosen by index = 3 - bucks, so
            // bucks 1 updates element 2. The shown value is 90% of prog, so 1000 shows 900.
            for (int i = 0; i < spinData.pays.Length; i++) {
                if (spinData.pays[i].line == -2) {
                    int index = 3 - spinData.pays[i].bucks;
                    (Slot as DRSlot).JackPotTextAnimation[index].setCurrent((ulong) (spinData.pays[i].prog * 0.9));
                }
            }
        }

        /// <summary>
        /// Called before big-win and jackpot effects. Both flags are cleared first, so onEndEffect
        /// only restarts a track this call stopped.
        /// </summary>
        public override void onStartEffect(int Type) {
            IsFreeGameBG = false;
            IsMainGmaeBG = false;
            //이펙트 쇼시 배경 멈춤/재생 효과 종료후 원본 배경으로 재생
            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM")) {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                IsFreeGameBG = true;
            }

            if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM")) {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                IsMainGmaeBG = true;
            }
        }

        public override void OnEffectHide(int value) {
            if ((Slot as DRSlot).isLevelUpPopup)
            {
                float delay = 0;
                SpinData spinData = CGameManager.Instance.CurrentSpinData;
                // With the level-up popup, the delay is 1.5 seconds when UnLockKind is positive
                // and 3.5 otherwise. All other effects wait 0.5 seconds.
                if (spinData.UnLockKind > 0)
                {
                    delay = 1.5f;
                }
                else
                {
                    delay = 3.5f;
                }
                StartCoroutine(SlotEffectHide(value, delay));
            }
            else
            {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay) {
            // Delays of 0.01 seconds or less skip the wait.
            if (fDelay > 0.01f)
                yield return new WaitForSeconds(fDelay);
            
            // For code 8, EffectActive is set to 10 after the increment and InResult is cleared
            // before the 'choice' spin. Other codes only clear their counter, increment
            // EffectActive and end InEffectShow.
            if (value == 8) {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
                Slot.EffectActive = 10;
                Slot.InResult = false;
                // 프리게임 무조건 시작
                OnButtonSpin("choice");

            } else {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
            }
        }

        

        public override void okBetCallback(JsonData obj) {
            ButtonEnable(true);
            UpdateUI(false);
            // 배팅 변경 시 프로그레시브 갱신
            JsonData progs = obj["progs"];
            long[] _progs = new long[progs.Count];

            // The deserialised array replaces the one allocated above. It needs at least as many
            // entries as JackPotTextAnimation, and each display starts at 90% of its value.
            _progs = JsonMapper.ToObject<long[]>(progs.ToJson());
            for (int i = 0; i < (Slot as DRSlot).JackPotTextAnimation.Count; i++) {
                (Slot as DRSlot).JackPotTextAnimation[i].setCurrent((ulong) (_progs[i] * 0.9));
            }
            (Slot as DRSlot).setProgressive(_progs);
        }

        private void stopAllAni(GameObject go) {
            List<Animator> anis = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, anis);
            for (int i = 0; i < anis.Count; i++) {
                Animator ani = anis[i];
                ani.gameObject.SetActive(false);
            }
        }

        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();
            SpinData spinData = CGameManager.Instance.CurrentSpinData;

            // Balance is tweened over getTweenTime(0f). The win then takes one of three paths: a
            // jackpot, a big win (isBigwin of 1 or more), or a plain win that loops WinCount.
            if (Slot.GameWin > 0)
            {
                UpdateUI(false);
                float tweenTime = getTweenTime(0f);
                TopUI.SetCoinBalance(Slot.Balance, 0, tweenTime, false);

                
                // Jackpot wins show jackpotAni, which onEndEffect hides, and pass 5 as an extra
                // ShowCoin argument.
                if (spinData != null && spinData.jackpot == 1)
                {
                    if ((Slot as DRSlot).JackpotUI.Count > 0) {
                        (Slot as DRSlot).jackpotAni.SetActive(true);
                    }

                    onStartEffect(1);
                    CEffect.ShowCoin(spinData.isBigwin, tweenTime, 5);
                }
                else if (spinData.isBigwin > 1)
                {
                    // slotbigwin
                    CEffect.ShowCoin(spinData.isBigwin, tweenTime);
                    onStartEffect(1);
                }
                else if (spinData.isBigwin == 1)
                {
                    // slotbigwin
                    CEffect.ShowCoin(spinData.isBigwin, tweenTime);
                    onStartEffect(1);
                }
                else
                {
                    // slotwin
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }

            // The multiplier and mystery notices are shown after the win handling, whether or not
            // GameWin is positive.
            if (spinData.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            
            if (spinData.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }
            // SlotDebugStr is cleared after normal spins and after the last free spin, and kept
            // during an ongoing free-spin round.
            if (spinData != null && !spinData.isFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (spinData != null && (spinData.isFreeSpin && spinData.isEndFreeSpin)) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
    }
}
