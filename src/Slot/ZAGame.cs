/*
 * Handles this slot's reactions to reel stops, effect show and hide, spin end and bet responses on
 * top of CGame. OnReelStop checks each stopped reel's column, counts scatters and plays scatter
 * sounds. onStartEffect notes which background track was playing and stops it, so onEndEffect can
 * resume it later. OnEffectShow sends effect codes to popups, and OnEffectHide waits before
 * SlotEffectHide clears the effect's count and advances Slot.EffectActive. After a spin,
 * updateCoin waits for popups and scene changes to finish before updating the balance and showing
 * the win, and the jackpot labels are refreshed from spin pays or from the bet callback's
 * progressives.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using SytaTo.Slot;

namespace SytaTo.Slot
{
    public class ZAGame : CGame {
        public FPFreespin freegame;
        /// <summary>
        /// Per-spin scatter state, cleared when reel 0 stops; activeScatter and activeScatter1 mark
        /// scatters on reels 1 and 2, and activeScatter2 marks reel 3 once an earlier scatter was
        /// counted.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;
        private bool activeScatter2 = false;
        private bool activeScatter3 = false;
        /// <summary>
        /// Number of scatters counted on reels 1 to 3 in the current stop sequence; it decides
        /// whether reels 3 and 4 play the scatter sound.
        /// </summary>
        private int ScatterCnt = 0;

        public override void OnEffectShow(int value) {
            Debug.Log("OnEffectShow:" + value);
            // Codes 8, 4 and 9 go to the free-spin display and 1 and 5 to the general effect; code
            // 6 raises isLevelUpPopup so OnEffectHide waits longer before hiding.
            if (value == 8 || value == 4 || value == 9) {
                ZAFreespin.Show(value);
            }
            else if (value == 1 || value == 5) {
                CEffect.Show(value);
            }
            else if (value == 6) {
                ((ZASlot)Slot).isLevelUpPopup = true;
                SlotPopup.Show(5);
            }
            else if (value == 7) {
                SlotPopup.Show(6);
            }
            else if (value == 10) {
                ((ZASlot)Slot).setStickWild(false);
            }
        }

        public override void initSlot() {
            base.initSlot();

            SpinData sd = m_gm.CurrentSpinData;
            // Main BGM starts 2.5 s after init only when there is no spin data or the restored
            // spin is not in a free game; otherwise no music is started here.
            if (sd == null) {
                DOVirtual.DelayedCall(2.5f, () => { SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true); });
            }
            else {
                if (sd.freegame == 0) {
                    DOVirtual.DelayedCall(2.5f, () => { SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true); });
                }
            }
        }

        public override void OnReelStop(int value) {
            SpinData sd = m_gm.CurrentSpinData;

            // Stopping reel 0 begins a new stop sequence, so the previous spin's scatter state is
            // cleared; this relies on reel 0 stopping first.
            if (value == 0) {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
                ScatterCnt = 0;
            }

            SoundPlayer.Instance.SoundStopByName("Reel_Acc");

            // The reel of symbol i is i modulo 5, so for value 2 only i = 2, 7, 12 and so on are
            // checked.
            for (int i = 0; i < sd.symn; i++) {
                if (i % 5 != value)
                    continue;

                if (IsScatter(sd.syms[i])) {
                    if (value == 1) {
                        activeScatter = true;
                        ScatterCnt++;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                    if (value == 2) {
                        activeScatter1 = true;
                        ScatterCnt++;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                    // Reels 1 and 2 always count a scatter, but reel 3 counts only after an
                    // earlier one, and reel 4 only plays the sound when at least two were counted.
                    // A scatter on reel 0 is neither counted nor sounded, yet it is still animated
                    // below.
                    if (ScatterCnt > 0 && value == 3) {
                        activeScatter2 = true;
                        ScatterCnt++;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                    if (ScatterCnt > 1 && value == 4) {
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                    Slot.playWaitingSymbolPos(i);
                }
            }
            base.OnReelStop(value);
        }

        public bool IsScatter(int sym) {
            return sym == 16384;
        }

        public override void onEndEffect(int Type) {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            Slot.InEffectPopup = false;
            
            // Resumes whichever track onStartEffect stopped and clears its flag, so it is resumed
            // once.
            if (IsFreeGameBG) {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                IsFreeGameBG = false;
            }

            if (IsMainGmaeBG) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
            
            ((ZASlot)Slot).initJackpotCount();
            
            // When free spins have ended and EffectCount[4] is zero, Main BGM starts whatever the
            // flags say.
            if (sd.isEndFreeSpin && Slot.EffectCount[4] == 0) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                IsMainGmaeBG = false;
            }
        }

        public void closeJackpotPopup() {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            
            for (int j = 0; j < sd.pays.Length; j++) {
                PayData pd = sd.pays[j];
                if (pd.line == -2) {
                    // Pays on line -2 carry progressive values, and the label index runs in
                    // reverse of bucks, e.g. bucks 3 gives JackpotUI[0] and bucks 0 gives
                    // JackpotUI[3]; bucks must lie within the label range.
                    int JKey = 3 - pd.bucks;
                    ((ZASlot)Slot).JackpotUI[JKey].text = pd.prog.ToString("#,###");
                }
            }
        }

        public override void onStartEffect(int Type) {
            // Both flags are cleared first, so afterwards they show only what this call stopped.
            IsFreeGameBG = false;
            IsMainGmaeBG = false;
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
            if (((ZASlot)Slot).isLevelUpPopup) {
                // After a level-up popup the hide waits 1.5 s when UnLockKind is positive and 3.5
                // s otherwise; any other effect waits 0.5 s.
                float fDelay = 0f;
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                if (sd.UnLockKind > 0) {
                    fDelay = 1.5f;
                }
                else {
                    fDelay = 3.5f;
                }
                
                StartCoroutine(SlotEffectHide(value, fDelay));
            }
            else {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay) {                
            if (fDelay > 0.01f) {
                yield return new WaitForSeconds(fDelay);
            }

            // Code 10 ends the effect chain: EffectActive jumps to 11, the result state is cleared
            // and the next spin is requested with "next". Every other code moves EffectActive on
            // by one.
            if (value == 8) {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
            else if (value == 10) {
                Slot.EffectCount[value] = 0;
                Slot.InEffectShow = false;
                Slot.EffectActive = 11;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive += 1;
                Slot.InEffectShow = false;
            }
        }

        public override void okBetCallback(JsonData obj) {
            ButtonEnable(true);
            UpdateUI(false);
            
            JsonData dataArr = obj["progs"];
            long[]   progs    = new long[dataArr.Count];
            // progs is replaced by the deserialized array, so its length follows the JSON, and it
            // must hold at least as many entries as JackPotTextAnimation.
            progs = JsonMapper.ToObject<long[]>(dataArr.ToJson());
            
            // Each counter starts at 90% of its progressive, e.g. 1,000,000 starts at 900,000,
            // before setProgressive gets the full values.
            for (int jCnt = 0; jCnt < ((ZASlot) Slot).JackPotTextAnimation.Count; jCnt++) {
                ((ZASlot) Slot).JackPotTextAnimation[jCnt].setCurrent((ulong)(progs[jCnt] * 0.9));
            }
            
            ((ZASlot) Slot).setProgressive(progs);
        }
        
        /// <summary>
        /// Deactivates the GameObject of every Animator under go, inactive children included,
        /// instead of stopping the animators.
        /// </summary>
        private void stopAllAni(GameObject go) {
            List<Animator> arrAni = new List<Animator>();
            go.GetComponentsInChildren(true, arrAni);
            
            for (int i = 0; i < arrAni.Count; i++) {
                Animator ani = arrAni[i];
                ani.gameObject.SetActive(false);
            }
        }
        
        public override void OnSpinEnd() {
            Slot.OnSpinEnd();
            
            // With a sticky big symbol, the coin update waits an extra 1 s.
            if (((ZASlot)Slot).isStickBigSymbol) {
                StartCoroutine(updateCoin(1f));
            }
            else {
                StartCoroutine(updateCoin(0f));
            }
        }
        
        private IEnumerator updateCoin(float fDelay = 0f) {
            if (fDelay > 0.01f) {
                yield return new WaitForSeconds(fDelay);
            }
            
            // Checked once per frame until no popup is open and no scene replacement is running.
            while ((CTopScene.Instance != null && CTopScene.Instance.IsPopupNow()) || CSceneManager.Instance.ReplaceScene) {
                yield return null;
            }
            
            if (((ZASlot)Slot).isStickBigSymbol)
            {
                ((ZASlot)Slot).isStickBigSymbol = false;
            }
            
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            
            // Jackpot wins show the coin effect with 5 and loop the Jackpot BGM, any isBigwin of 1
            // or more shows the coin effect, and smaller wins loop WinCount. onStartEffect is
            // called in the effect cases so the current BGM is stopped and remembered.
            if (Slot.GameWin > 0) {
                UpdateUI(false);
                float totalTime = getTweenTime();
                TopUI.SetCoinBalance(Slot.Balance, 0, totalTime, false, "Default");
                
                if (sd != null && sd.jackpot == 1) {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, totalTime, 5);
                    SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0f, true);
                }
                else if (sd.isBigwin > 1) {
                    CEffect.ShowCoin(sd.isBigwin, totalTime);
                    onStartEffect(1);
                }
                else if (sd.isBigwin == 1) {
                    CEffect.ShowCoin(sd.isBigwin, totalTime);
                    onStartEffect(1);
                }
                else {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }

            if (sd.isChangeMultiplier) {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }

            if (sd.isChangeMystery) {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after a normal spin or the last free spin, and kept
            // while a free-spin run continues.
            if (sd != null && !sd.isFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (sd != null && sd.isFreeSpin && sd.isEndFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        public void updatePickCoin(int lineBet) {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            
            float delay = 1f;
            // TotalBet is cast to int and then divided by Line as integers, dropping any
            // remainder; e.g. 500 over 25 lines gives 20, so lineBet 3 pays 60.
            int TotalMul = (int)SingletonMonoBehaviour<CSlot>.Instance.TotalBet / SingletonMonoBehaviour<CSlot>.Instance.Line;
            ulong pickWin = (ulong)(lineBet * TotalMul);
            
            // The same pick win is added to the free-spin total, the balance and the game win, and
            // both displays then count up over 1 s.
            Slot.FreeSpinTotalWins += pickWin;
            Slot.Balance += pickWin;
            Slot.GameWin += pickWin;

            Win.ChangeTo(Slot.FreeSpinTotalWins, delay);
            TopUI.SetCoinBalance(Slot.Balance, 0, delay, false, "Default");
        }
    }
}
