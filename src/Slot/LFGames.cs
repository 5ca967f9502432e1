/*
 * Specializes the slot game flow for this machine. Effect codes are routed to the free-spin popup,
 * coin effects or slot popups. Each reel stop highlights code-8192 symbols in that reel and may
 * turn on a reel-acceleration effect. onStartEffect pauses whichever background music is playing
 * and onEndEffect resumes it, while initSlot restores an interrupted free game. Win text, balance,
 * coin effects and notices are driven from OnSpinEnd and UpdateUI using the game manager's current
 * spin data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;

namespace SytaTo.Slot
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using LitJson;

    public class LFGames : CGame
    {
        public FPFreespin freegame;
        bool activeScatter = false;
        bool activeScatter1 = false;
        bool activeScatter2 = false;
        bool activeScatter3 = false;

        public GameObject[] reelAccel;
        /// <summary>
        /// Count of hits on the reels stopped so far in this spin; reset when reel 0 stops.
        /// </summary>
        int ScatterCnt = 0;
        /// <summary>
        /// Codes 7, 3, 8 and 9 open LFFreespin, and 1 and 4 go to CEffect. Code 5 marks a level-up
        /// popup before showing it, 6 shows its popup, and other codes do nothing.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value);
            if (value == 7 || value == 3 || value == 8 || value == 9) //프리 3보여주기
            {
                LFFreespin.Show(value);
            }
            else if (value == 1 || value == 4)
            {
                CEffect.Show(value);

            }
            else if (value == 5)
            { //파라다이스 레벌업
                (this.Slot as LFSlot).isLevelUpPopup = true;
                SlotPopup.Show(5);
            }
            else if (value == 6)
            { //파라다이스 MEGA
                SlotPopup.Show(6);
            }

        }

        /// <summary>
        /// Auto-spin gets no upper bound. With no spin data the free-game and music steps are
        /// skipped, and only the acceleration objects are hidden.
        /// </summary>
        public override void initSlot()
        {
            MaxAutoSpinCnt = int.MaxValue;
            if (m_gm.CurrentSpinData != null)
            {
                SpinData data = m_gm.CurrentSpinData;
                if (data.freegame > 0)  //프리 스핀상태인경우
                {
                    _bottomUI.FreeSpinInfo.SetActive(true);
                    // The counter shows the spin in progress. For freeindx 3 of 15 it reads 3/15
                    // on a respin and 4/15 otherwise, and it reads 1/15 on a fresh free game.
                    if (data.initFreeSpin)
                    {
                        _bottomUI.InfoText.text = "1/" + data.freespin;
                    }
                    else
                    {
                        if (data.respin == 1)
                        {
                            _bottomUI.InfoText.text = data.freeindx + "/" + data.freespin;
                        }
                        else
                        {
                            _bottomUI.InfoText.text = (data.freeindx + 1) + "/" + data.freespin;
                        }
                    }

                    // Restores the bet from the manager's initial total bet. It then adds the
                    // saved total win, which ulong.Parse requires to be a non-negative integer
                    // string, before resuming the free game.
                    this.Slot.BetSet(this.Slot.setBetchansIndex(CGameManager.Instance.SlotInitTotalBet));
                    this.Slot.FreeSpinTotalWins += ulong.Parse(data.totwin);
                    CGame.Win.UpdateImmediate(this.Slot.FreeSpinTotalWins);
                    this.Slot.StartMissFreeSpin(data);
                }

                if (data == null)
                {
                    DOVirtual.DelayedCall(2.5f, delegate
                    {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f,true);
                    });


                }
                else if (data.freegame == 0)
                {
                    // Outside a free game the main music starts 2.5 s after init.
                    DOVirtual.DelayedCall(2.5f, delegate
                    {
                        SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f,true);
                    });

                }
            }

            // reelAccel must hold at least three objects, since OnReelStop indexes 0 to 2.
            for (int i = 0; i < reelAccel.Length; i++)
            {
                reelAccel[i].SetActive(false);
            }
        }

        /// <summary>
        /// value is the index of the reel that just stopped. Every stop first clears the
        /// acceleration effect and its sound, so at most one reel shows it at a time.
        /// </summary>
        public override void OnReelStop(int value)
        {
            SpinData data = m_gm.CurrentSpinData;

            reelAccel[0].SetActive(false);
            reelAccel[1].SetActive(false);
            reelAccel[2].SetActive(false);

            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
                ScatterCnt = 0;
            }

            SoundPlayer.Instance.SoundStopByName("Reel_Acc");


            // Symbols are laid out five to a row, so index i belongs to reel i % 5; with value 2,
            // indexes 2, 7 and 12 are checked.
            for (int i = 0; i < data.symn; i++)
            {
                if ((i % 5) == value && IsWild(data.syms[i]))
                {
                    if (value == 0)
                    {
                        ScatterCnt++;
                        (this.Slot as LFSlot).playWaitingSymbolPos2(i, data.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 1)
                    {
                        ScatterCnt++;
                        (this.Slot as LFSlot).playWaitingSymbolPos2(i, data.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 2)
                    {
                        ScatterCnt++;
                        (this.Slot as LFSlot).playWaitingSymbolPos2(i, data.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 3 && ScatterCnt > 0)
                    {
                        // Reel 3 counts and highlights a hit only if an earlier reel had one. Reel
                        // 4 below highlights only if two earlier reels had hits, and does not add
                        // to the count.
                        ScatterCnt++;
                        (this.Slot as LFSlot).playWaitingSymbolPos2(i, data.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);
                    }
                    else if (value == 4 && ScatterCnt > 1)
                    {
                        (this.Slot as LFSlot).playWaitingSymbolPos2(i, data.syms[i]);
                        SoundPlayer.Instance.SoundPlayByName("Scatter", 0f, false);

                    }
                }
            }


            // Two hits by the time reel 1, 2 or 3 stops light reelAccel[value - 1] and play
            // Reel_Acc. For example, hits on reels 0 and 1 light reelAccel[0] when reel 1 stops.
            if (value == 1 && ScatterCnt >= 2)
            {
                reelAccel[0].SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);

            }
            else if (value == 2 && ScatterCnt >= 2)
            {
                reelAccel[1].SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
            }
            else if (value == 3 && ScatterCnt >= 2)
            {
                reelAccel[2].SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
            }

            base.OnReelStop(value);
        }

        public bool IsWild(int sym)
        {
            return sym == 8192;
        }

        /// <summary>
        /// Undoes onStartEffect: a music track paused there is restarted and its flag cleared.
        /// After a free game ends with EffectCount[3] at zero, main music starts anyway.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            this.Slot.InEffectPopup = false;

            SpinData data = CGameManager.Instance.CurrentSpinData;

            if (this.IsFreeGameBG)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0.0f, true);
                this.IsFreeGameBG = false;
            }

            if (this.IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
                this.IsMainGmaeBG = false;
            }

            if (data.isEndFreeSpin && this.Slot.EffectCount[3] == 0) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0.0f, true);
                this.IsMainGmaeBG = false;
            }

            // For a jackpot, the animation shown in OnSpinEnd is reset and hidden again.
            if (data.jackpot == 1)
            {
                (this.Slot as LFSlot).initJackpotAni();

                if ((this.Slot as LFSlot).JackpotUI.Count > 0) {
                    (this.Slot as LFSlot).jackpotAni.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Pays with line -2 are jackpot hits. bucks 0 to 3 map to JackPotTextAnimation indexes 3
        /// to 0, whose value becomes 90% of prog truncated, e.g. prog 1000 gives 900.
        /// </summary>
        public void closeJackpotPopup() {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            for (int i = 0; i < data.pays.Length; i++)
            {
                if (data.pays[i].line == -2)
                { //잭팟당첨인경우

                    int jIndex = 3 - data.pays[i].bucks;
                    (this.Slot as LFSlot).JackPotTextAnimation[jIndex].setCurrent((ulong)(data.pays[i].prog * 0.9));
                }
            }
        }

        /// <summary>
        /// Must run before onEndEffect, which resumes only the tracks flagged here as playing and
        /// then stopped.
        /// </summary>
        public override void onStartEffect(int Type)
        {
            IsFreeGameBG = false;
            IsMainGmaeBG = false;
            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                IsFreeGameBG = true;
            }

            if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                IsMainGmaeBG = true;
            }
        }

        /// <summary>
        /// A level-up popup delays the hide by 1.5 s when UnLockKind is positive and by 3.5 s
        /// otherwise; any other effect waits 0.5 s.
        /// </summary>
        public override void OnEffectHide(int value)
        {
            if ((this.Slot as LFSlot).isLevelUpPopup) {
                float dDelay = 0.0f;

                SpinData data = CGameManager.Instance.CurrentSpinData;

                if (data.UnLockKind > 0) {
                    dDelay = 1.5f;
                } else {
                    dDelay = 3.5f;
                }

                StartCoroutine(SlotEffectHide(value, dDelay));
            } else {
                StartCoroutine(SlotEffectHide(value, 0.5f));
            }
        }


        /// <summary>
        /// 무조건 값이 변경되면 Task 스케줄로 등록되어
        /// 지연되어서 동작된다.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fDelay"></param>
        /// <returns></returns>
        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 s or less skip the wait, so the body runs immediately inside
            // StartCoroutine.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            // Closing the free-spin intro ends result handling, sets EffectActive to 10 after the
            // increment, and sends the "next" spin command. Other types only clear their count and
            // advance EffectActive.
            if (value == 7) {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;
                Slot.InEffectShow = false;
                this.Slot.EffectActive = 10;
                this.Slot.InResult = false;

                OnButtonSpin ("next");
            } else {
                Slot.EffectCount[value] = 0;
                Slot.EffectActive++;

                Slot.InEffectShow = false;
            }
        }

        /// <summary>
        /// After a bet change, buttons are re-enabled and the win text tweens rather than jumping.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);
        }

        /// <summary>
        /// Deactivates the object of every Animator under go, inactive ones included, and go itself
        /// if it has one.
        /// </summary>
        private void stopAllAni(GameObject go) {			//애니메이션 사용시 비활성화때 끄기용도임
            List<Animator> actionList = new List<Animator>();
            go.GetComponentsInChildren(true, actionList);

            for (int i = 0; i < actionList.Count; i++)
            {
                Animator ani = actionList[i];
                ani.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Win text uses the same tween time as the balance. In free spins or choice it tracks
        /// FreeSpinTotalWins, and is hidden only when immediate is set on the last free spin with
        /// respin 0. Elsewhere, immediate hides it and otherwise it tweens to GameWin.
        /// </summary>
        public override void UpdateUI(bool immediate = false)
        {
            _bottomUI.textTotalBet.text = Slot.TotalBet.ToString("#,##0");
            SpinData data = m_gm.CurrentSpinData;

            float tweenTime = getTweenTime();

            if (data != null)
            {
                if (data.isFreeSpin || data.isChoice)
                {
                    if (data.isEndFreeSpin && !immediate)
                        CGame.Win.ChangeTo(this.Slot.FreeSpinTotalWins, tweenTime);
                    else if (data.isEndFreeSpin && data.respin == 0 && immediate)
                        CGame.Win.HideText();
                    else
                        CGame.Win.ChangeTo(this.Slot.FreeSpinTotalWins, tweenTime);
                }
                else
                {
                    if (immediate)
                        CGame.Win.HideText();
                    else
                        CGame.Win.ChangeTo(Slot.GameWin, tweenTime);
                }

            }
            else
            {
                if (immediate)
                    CGame.Win.HideText();
                else
                    CGame.Win.ChangeTo(Slot.GameWin, tweenTime);
            }

            // Auto-spin is switched off once its count drops below 1.
            if (AutoSpinCnt < 1)
            {
                setAutoSpin(false);
            }

        }

        /// <summary>
        /// Win effects run only when GameWin is positive. The balance tweens over the same time as
        /// the win text, and a jackpot or big win pauses the music through onStartEffect around its
        /// coin effect. A small win loops the WinCount sound instead.
        /// </summary>
        public override void OnSpinEnd()
        {
            Slot.OnSpinEnd();
            SpinData data = CGameManager.Instance.CurrentSpinData;

            if (Slot.GameWin > 0)
            {
                UpdateUI(false);
                float tweenTime = getTweenTime();

                TopUI.SetCoinBalance(Slot.Balance, 0.0f, tweenTime);

                // A jackpot shows the jackpot animation if JackpotUI has entries, and onEndEffect
                // hides it again.
                if (data != null && data.jackpot == 1)
                {
                    if ((this.Slot as LFSlot).JackpotUI.Count > 0) {
                        (this.Slot as LFSlot).jackpotAni.SetActive(true);
                    }

                    this.onStartEffect(1);
                    CEffect.ShowCoin(data.isBigwin, tweenTime, 5);
                }
                else
                {
                    if (data.isBigwin > 1)
                    {
                        CEffect.ShowCoin(data.isBigwin, tweenTime);
                        this.onStartEffect(1);

                    }
                    else if (data.isBigwin == 1)
                    {
                        CEffect.ShowCoin(data.isBigwin, tweenTime);
                        this.onStartEffect(1);

                    }
                    else
                    {
                        SoundPlayer.Instance.SoundPlayByName("WinCount", 0.0f, true);
                    }
                }
            }



            // Multiplier and mystery notices are checked after the win handling, whether or not
            // the spin won.
            if (data.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }

            if (data.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is kept through a free-spin run and cleared after normal spins and
            // after the last free spin.
            if (data != null && !data.isFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            } else if (data != null && data.isFreeSpin && data.isEndFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
    }
}
