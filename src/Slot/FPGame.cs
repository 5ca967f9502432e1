/*
 * Runs the game screen of a slot with a 3 by 3 grid of single-symbol reels, where cell index i
 * sits at row i / 3 and column i % 3. Update handles per-frame work: auto and free spins, and the
 * Space key. Reel-stop, effect show and hide, and spin-end callbacks play sounds, highlight
 * scatter and jackpot cells, and start respins and the free-spin intro. The intro and the respin
 * start both fly copies of symbol 0x80 from the grid centre onto cells with DOTween. BGM paused in
 * onStartEffect is resumed in onEndEffect through the IsFreeGameBG and IsMainGmaeBG flags.
 */
namespace SytaTo.Slot {
    using DG.Tweening;
    using LitJson;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class FPGame : CGame {
        public FPFreespin freegame;
        /// <summary>
        /// Set when reel 0 stops on a scatter; the reel-4 check requires it, and activeScatter1
        /// does the same for reel 8, so the sound only chains along cells 0, 4, 8.
        /// </summary>
        private bool activeScatter;
        private bool activeScatter1;
        private bool activeScatter2;
        private bool activeScatter3;
        /// <summary>
        /// Parent for the flying jackpot symbol copies; removeFreeSpinSym searches its children by
        /// name.
        /// </summary>
        public GameObject jackpotLayer;
        public GameObject[] reelMask;
        /// <summary>
        /// One object per jackpot tier, chosen in OnSpinEnd by bucks - 4 and hidden again by
        /// initJackpotAni.
        /// </summary>
        public GameObject[] jackpotAni;
        public bool isFirstAdd;

        public override void Update()
        {
            // While any popup is open the whole frame is skipped, so no auto, free or respin spin
            // is started behind it.
            if ((CTopScene.Instance != null) && CTopScene.Instance.IsPopupNow())
            {
                return;
            }
            this.CheckPaytable();
            this.CheckScreen();
            // CheckUI returning true triggers a full initSlot, which also restarts BGM and resets
            // the jackpot animations.
            if (this.CheckUI())
            {
                this.isInit = 1;
                this.initSlot();
            }
            // A pending respin (respinIndex > 0) drives spins on its own, even without auto or
            // free spin.
            if ((((this.IsAutoSpin() || this.Slot.InFreeSpin()) || CGameManager.Instance.MissSpindata.IsMiss) && this.Slot.Spinable()) || (((FPSlot) this.Slot).respinIndex > 0 && this.Slot.Spinable()))
            {
                // Free spins, missed-spin replays and respins use the free-spin delay; only plain
                // auto spin uses the auto-spin delay.
                if (this.Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss || (((FPSlot) this.Slot).respinIndex > 0 && this.Slot.Spinable()))
                {
                    this.FreeSpinDelayCall();
                }
                else
                {
                    this.AutoSpinDelayCall();
                }
            }
            if (Input.anyKey && TopUI.IsPopupNow())
            {
                return;
            }
            // Space does one thing per press, chosen by state: start a spin, else snap spinning
            // reels, else skip the result display.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (this.Slot.Spinable())
                {
                    this.OnButtonSpin();
                }
                else if (this.Slot.InSpin)
                {
                    this.Slot.ReelSnap();
                }
                else if (this.Slot.InResult)
                {
                    this.Slot.SkipResult();
                }
            }
        }

        public override void OnEffectShow(int value)
        {
            Debug.Log("OnEffectShow:" + value.ToString());
            // Effect codes are routed to FPFreespin, CEffect or SlotPopup; codes not listed here
            // are ignored.
            if ((value == 9) || (value == 5) || (value == 10))
            {
                FPFreespin.Show(value, 0f);
            }
            else if (value == 2)
            {
                FPFreespin.Show(2, 0f);
            }
            else if (value == 3)
            {
                // Code 3 does not show anything right away: it waits for the win count to finish,
                // then starts the respin.
                base.StartCoroutine(this.CheckWinCount());
            }
            else if ((value == 1) || (value == 6))
            {
                CEffect.Show(value);
            }
            else if (value == 7)
            {
                ((FPSlot) this.Slot).isLevelUpPopup = true;
                SlotPopup.Show(5);
            }
            else if (value == 8)
            {
                SlotPopup.Show(6);
            }
        }

        public IEnumerator CheckWinCount()
        {
            // Polls once per frame until the slot leaves its win-count state.
            while (this.Slot.InWinCount)
            {
                yield return null;
            }
            this.startRespin();
            yield break;
        }

        public void startRespin()
        {
            this.addJackpotSym();
            FPFreespin.Show(3, 0f);
        }

        private void addJackpotSym()
        {
            int i = 0;
            // Clears the pending count for effect 0 and stops symbol animations before the jackpot
            // symbols fly in.
            this.Slot.EffectCount[0] = 0;
            this.Slot.stopSymbolAni();
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (currentSpinData.extras.Length > 0)
            {
                i = 0;
                // Cells whose extras entry is positive get their symbol material tinted white.
                while (i < currentSpinData.extras.Length)
                {
                    if (currentSpinData.extras[i] > 0L)
                    {
                        this.Slot.Reels[i].Symbols[0].GetComponent<SpriteRenderer>().material.color = Color.white;
                    }
                    i++;
                }
            }
            i = 0;
            while (i < ((FPSlot) this.Slot).newjackpotSymbolIndex.Count)
            {
                float y;
                float x;
                int index = ((FPSlot) this.Slot).newjackpotSymbolIndex[i];
                // Maps a cell index to its local slot position, e.g. index 5 gives row 1 (y 0.014)
                // and column 2 (x 3.713).
                if ((index / 3) == 0)
                {
                    y = 1.715f;
                }
                else if ((index / 3) == 1)
                {
                    y = 0.014f;
                }
                else
                {
                    y = -1.685f;
                }
                if ((index % 3) == 0)
                {
                    x = -0.672f;
                }
                else if ((index % 3) == 1)
                {
                    x = 1.523f;
                }
                else
                {
                    x = 3.713f;
                }
                // Each copy starts large at the grid centre, drops for 0.4 s, then shrinks and
                // moves to its cell over 0.5 s after a 0.2 s delay.
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.Slot.GetSymbolByCode(0x80).prfab);
                go.transform.parent = this.jackpotLayer.transform;
                go.transform.localScale = new Vector3(3.6f, 3.6f);
                go.transform.localPosition = new Vector3(2.16f, 0.8f);
                go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                go.GetComponent<SpriteRenderer>().sortingOrder = 0x3f;
                go.layer = 0x10;
                go.transform.DOLocalMove(new Vector3(2.16f, 0f), 0.4f, false);
                go.transform.DOScale(new Vector3(1f, 1.035f), 0.5f).SetDelay<Tweener>(0.2f).SetEase<Tweener>(Ease.InCubic);
                go.transform.DOLocalMove(new Vector3(x, y), 0.5f, false).SetDelay<Tweener>(0.2f).SetEase<Tweener>(Ease.InCubic).OnComplete(delegate {
                    // Each tween captures its own go and index, so every copy lands on its own
                    // cell.
                    this.EndMove(go, index);
                });
                i++;
            }
        }

        /// <summary>
        /// The flying copy is destroyed and the reel symbol's sprite is hidden, so only its
        /// "Seclect" child stays visible; OnSpinEnd turns the sprites back on.
        /// </summary>
        private void EndMove(GameObject go, int index)
        {
            UnityEngine.Object.Destroy(go);
            this.Slot.Reels[index].Symbols[0].GetComponent<SpriteRenderer>().enabled = false;
            ObjectUtil.Find(this.Slot.Reels[index].Symbols[0], "Seclect", true).SetActive(true);
        }

        public override void initSlot()
        {
            base.initSlot();
            SpinData currentSpinData = base.m_gm.CurrentSpinData;
            if (currentSpinData == null)
            {
                // Main BGM starts after 2.5 s only when there is no spin data or the current spin
                // is not in free game.
                DOVirtual.DelayedCall(2.5f, delegate {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }, true);
            }
            else if (currentSpinData.freegame == 0)
            {
                DOVirtual.DelayedCall(2.5f, delegate {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                }, true);
            }
            // Jackpot animations are reset on each init, including re-inits triggered from Update.
            this.initJackpotAni();
        }

        private void freespinIntroAddJackpotSym()
        {
            int reel = 0;
            SoundPlayer.Instance.SoundPlayByName("Freespin_Intro", 0f, false);
            reel = 0;
            // Unlike addJackpotSym, every cell gets a copy here, each starting at near-zero scale.
            while (reel < this.Slot.Reels.Count)
            {
                float y;
                float x;
                // i is a per-iteration copy, so each completion callback receives its own cell
                // index and not the final loop value.
                int i = reel;
                int row = i / 3;
                if (row == 0)
                {
                    y = 1.715f;
                }
                else if (row == 1)
                {
                    y = 0.014f;
                }
                else
                {
                    y = -1.685f;
                }
                if ((i % 3) == 0)
                {
                    x = -0.672f;
                }
                else if ((i % 3) == 1)
                {
                    x = 1.523f;
                }
                else
                {
                    x = 3.713f;
                }
                GameObject go = UnityEngine.Object.Instantiate<GameObject>(this.Slot.GetSymbolByCode(0x80).prfab);
                go.transform.parent = this.jackpotLayer.transform;
                go.transform.localScale = new Vector3(0.01f, 0.01f);
                go.transform.localPosition = new Vector3(2.16f, 0.1f);
                go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                go.GetComponent<SpriteRenderer>().sortingOrder = 0x41;
                go.layer = 0x10;
                go.name = "introFree";
                // Delays grow by 0.2 s per cell and every tween lasts 0.5 s, so the last cell's
                // tween always finishes last, which EndFreeIntroMove depends on.
                go.transform.DOScale(new Vector3(1f, 1.035f), 0.5f).SetDelay<Tweener>(0.2f * reel).SetEase<Tweener>(Ease.InCubic);
                go.transform.DOLocalMove(new Vector3(x, y), 0.5f, false).SetDelay<Tweener>(0.2f * reel).SetEase<Tweener>(Ease.InCubic).OnComplete(delegate {
                    this.EndFreeIntroMove(go, i);
                });
                reel++;
            }
        }

        private void EndFreeIntroMove(GameObject go, int index)
        {
            ObjectUtil.Find(go, "Seclect", true).SetActive(true);
            // Only the last cell's completion finishes the intro: every reel is switched to symbol
            // 0x80, the flying copies are removed, and after 1 s endFreeIntro runs.
            if (index == (this.Slot.Reels.Count - 1))
            {
                int reel = 0;
                while (reel < this.Slot.Reels.Count)
                {
                    ((FPSlot) this.Slot).ChangeJackpotSym(reel, 0x80);
                    reel++;
                }
                this.removeFreeSpinSym();
                DOVirtual.DelayedCall(1f, new TweenCallback(this.endFreeIntro), true);
            }
        }

        private void endFreeIntro()
        {
            // Clears effect 9, which SlotEffectHide skips for this code, then sets the effect
            // pointer to 11 and starts the next spin.
            this.Slot.EffectCount[9] = 0;
            this.Slot.InEffectShow = false;
            this.Slot.EffectActive = 11;
            this.Slot.InResult = false;
            this.OnButtonSpin("next");
        }

        private void removeFreeSpinSym()
        {
            List<Transform> list = new List<Transform>();
            // Inactive children are included, and only objects named "introFree" are destroyed, so
            // copies from addJackpotSym are left alone.
            this.jackpotLayer.GetComponentsInChildren<Transform>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Transform transform = list[i];
                if (transform.name == "introFree")
                {
                    UnityEngine.Object.Destroy(transform.gameObject);
                }
            }
        }

        public override void OnReelStop(int value)
        {
            SpinData currentSpinData = base.m_gm.CurrentSpinData;
            // When the bet string is "0" the whole handler is skipped, base.OnReelStop included.
            if (currentSpinData.bet != "0")
            {
                // Reel 0 stops first in a spin, so the scatter chain flags are reset there.
                if (value == 0)
                {
                    this.activeScatter = false;
                    this.activeScatter1 = false;
                    this.activeScatter2 = false;
                    this.activeScatter3 = false;
                }
                // Any acceleration sound from the previous reel stops as each reel stops.
                SoundPlayer.Instance.SoundStopByName("Reel_Acc");
                if (this.IsScatter(currentSpinData.syms[value]))
                {
                    if (value == 0)
                    {
                        this.activeScatter = true;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                        ((FPSlot) this.Slot).playWaitingSymbolPos2(value);
                    }
                    if (this.activeScatter && (value == 4))
                    {
                        ((FPSlot) this.Slot).playWaitingSymbolPos2(value);
                        this.activeScatter1 = true;
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                    if (this.activeScatter1 && (value == 8))
                    {
                        ((FPSlot) this.Slot).playWaitingSymbolPos2(value);
                        SoundPlayer.Instance.SoundPlayByName("Scatter_symbol", 0f, false);
                    }
                }
                // Jackpot symbols on reels flagged stick get no highlight or sound, so cells held
                // over from earlier spins are not announced again.
                if (this.IsJackpotSym(currentSpinData.syms[value]) && !((FPReel)this.Slot.Reels[value]).stick)
                {
                    ((FPSlot) this.Slot).playWaitingSymbolPos2(value);
                    SoundPlayer.Instance.SoundPlayByName("Jackpot_symbol", 0f, false);
                }
                // When the reel before reelAccelIndex stops, an accel effect (prefab of code
                // 10000) is added to the mask of the accelerating reel. It is removed when that
                // reel itself stops.
                if ((((FPSlot) this.Slot).reelAccelIndex - 1) == value)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, false);
                    GameObject accel = UnityEngine.Object.Instantiate<GameObject>(this.Slot.GetSymbolByCode(10000).prfab);
                    accel.transform.parent = this.reelMask[((FPSlot) this.Slot).reelAccelIndex].transform;
                    accel.name = "accel";
                    accel.GetComponent<SpriteRenderer>().sortingOrder = 0x3e;
                    accel.transform.localPosition = new Vector3(0f, 1.66f);
                }
                if (((FPSlot) this.Slot).reelAccelIndex == value)
                {
                    this.removeAccelSymbol(value);
                }
                base.OnReelStop(value);
            }
        }

        private void removeAccelSymbol(int value)
        {
            // Missing objects are ignored, so calling this for a reel with no accel effect does
            // nothing.
            GameObject accel = ObjectUtil.Find(this.reelMask[value], "accel", true);
            if (accel != null)
            {
                UnityEngine.Object.Destroy(accel);
            }
        }

        public bool IsScatter(int sym)
        {
            return (sym == 0x100);
        }

        public bool IsJackpotSym(int sym)
        {
            return (sym == 0x80);
        }

        public override void onEndEffect(int Type)
        {
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            this.Slot.InEffectPopup = false;
            // Free-game BGM resumes only if it was paused by onStartEffect and the free spins have
            // not just ended.
            if (this.IsFreeGameBG && !currentSpinData.isEndFreeSpin)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0f, true);
                this.IsFreeGameBG = false;
            }
            if (this.IsMainGmaeBG)
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
                this.IsMainGmaeBG = false;
            }
            // When free spins end and no effect 5 is pending, the main BGM is started.
            if (currentSpinData.isEndFreeSpin && (this.Slot.EffectCount[5] == 0))
            {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0f, true);
            }
            // After a jackpot popup the jackpot counters are re-initialised.
            if (((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).isJackpotPopup())
            {
                ((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).initJackpotCount();
            }
        }

        public override void onStartEffect(int Type)
        {
            // Records which BGM was playing before stopping it, so onEndEffect can resume the same
            // track.
            this.IsFreeGameBG = false;
            this.IsMainGmaeBG = false;
            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                this.IsFreeGameBG = true;
            }
            if (SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                this.IsMainGmaeBG = true;
            }
            SoundPlayer.Instance.SoundStopByName("Respin_BGM");
        }

        public override void OnEffectHide(int value)
        {
            // Level-up popups wait 1.5 s when something was unlocked and 3.5 s otherwise; all
            // other effects wait 0.5 s.
            if (((FPSlot) this.Slot).isLevelUpPopup)
            {
                float fDelay = 0f;
                SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
                if (currentSpinData.UnLockKind > 0)
                {
                    fDelay = 1.5f;
                }
                else
                {
                    fDelay = 3.5f;
                }
                base.StartCoroutine(this.SlotEffectHide(value, fDelay));
            }
            else
            {
                base.StartCoroutine(this.SlotEffectHide(value, 0.5f));
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 s or less skip the wait and run in the same frame.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            // Effect 9 starts the free-spin intro instead of clearing itself; endFreeIntro clears
            // it once the intro finishes.
            if (value == 9)
            {
                this.freespinIntroAddJackpotSym();
            }
            else
            {
                this.Slot.EffectCount[value] = 0;
                // Moving EffectActive on lets the slot go on to the next queued effect.
                this.Slot.EffectActive++;
                this.Slot.InEffectShow = false;
            }
        }

        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind >= 1)
            {
                base.ButtonEnable(true);
                base.UpdateUI(false);
                JsonData data = obj["progs"];
                long[] numArray = new long[data.Count];
                // Progressive values from the "progs" array are shown at 90 % of their value, e.g.
                // 1000 is shown as 900.
                numArray = JsonMapper.ToObject<long[]>(data.ToJson());
                for (int i = 0; i < ((FPSlot) this.Slot).JackPotTextAnimation.Count - 1; i++)
                {
                    ((FPSlot) this.Slot).JackPotTextAnimation[i].setCurrent((ulong) (((double) numArray[i]) * 0.9));
                }
                // The last jackpot display shows three times the total bet instead of a
                // progressive value.
                ulong totalBet = SingletonMonoBehaviour<CSlot>.Instance.TotalBet * 3UL;
                ((FPSlot) this.Slot).JackPotTextAnimation[((FPSlot) this.Slot).JackpotUI.Count - 1].setCurrent(totalBet);
                ((FPSlot) this.Slot).setProgressive(numArray);
            }
        }

        private void stopAllAni(GameObject go)
        {
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator animator = list[i];
                // Deactivates the GameObject of each Animator under go, inactive ones included,
                // rather than only stopping the Animator component.
                animator.gameObject.SetActive(false);
            }
        }

        public override float getCoinAnimationTime()
        {
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            int bucks = ((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).bucks;
            if (currentSpinData == null)
            {
                return 0f;
            }
            // Durations by tier: 5 s above big-win level 1, 3 s for level 1 or five bucks, 1.5 s
            // otherwise, and 0 without spin data.
            if (currentSpinData.isBigwin > 1)
            {
                return 5f;
            }
            if ((currentSpinData.isBigwin == 1) || (bucks == 5))
            {
                return 3f;
            }
            return 1.5f;
        }

        public override void OnSpinEnd()
        {
            this.Slot.OnSpinEnd();
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            int bucks = ((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).bucks;
            // Bucks of 4 or more pick a jackpot animation, e.g. bucks 5 activates jackpotAni[1].
            if (bucks > 3)
            {
                int index = bucks - 4;
                this.jackpotAni[index].SetActive(true);
            }
            // Restores the reel symbol sprites hidden by EndMove and turns off their animated
            // children.
            for (int i = 0; i < this.Slot.Reels.Count; i++)
            {
                this.Slot.Reels[i].Symbols[0].GetComponent<SpriteRenderer>().enabled = true;
                this.stopAllAni(this.Slot.Reels[i].Symbols[0]);
            }
            if (this.Slot.GameWin > 0L)
            {
                base.UpdateUI(false);
                float tweenTime = this.getTweenTime(0f);
                TopUI.SetCoinBalance((double) this.Slot.Balance, 0.0, tweenTime, false, "Default");
                // The win display is chosen in order: jackpot popup, then big win above level 1,
                // then level 1 or five bucks, then a plain looping win-count sound.
                if ((currentSpinData != null) && ((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).isJackpotPopup())
                {
                    this.onStartEffect(1);
                    FPFreespin.Show(2, tweenTime);
                }
                else if (currentSpinData.isBigwin > 1)
                {
                    CEffect.ShowCoin(currentSpinData.isBigwin, tweenTime, -1);
                    this.onStartEffect(1);
                }
                else if ((currentSpinData.isBigwin == 1) || (bucks == 5))
                {
                    CEffect.ShowCoin(currentSpinData.isBigwin, tweenTime, -1);
                    this.onStartEffect(1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0f, true);
                }
            }
            if (currentSpinData.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if (currentSpinData.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }
            // The debug string is cleared after normal spins and after the last free spin, but
            // kept during free spins.
            if ((currentSpinData != null) && !currentSpinData.isFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if (((currentSpinData != null) && currentSpinData.isFreeSpin) && currentSpinData.isEndFreeSpin)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }

        public override float getTweenTime(float amnt = 0f)
        {
            SpinData currentSpinData = CGameManager.Instance.CurrentSpinData;
            if (currentSpinData == null)
            {
                return 0f;
            }
            int isBigwin = currentSpinData.isBigwin;
            // Five bucks counts as big-win level 1 for timing.
            if (((FPSlot) SingletonMonoBehaviour<CSlot>.Instance).bucks == 5)
            {
                isBigwin = 1;
            }
            float time = 0f;
            if (amnt == 0f)
            {
                amnt = (float) this.Slot.GameWin;
            }
            // Win is measured in units of TotalBet / 25. Example: bet 2500 and win 10000 give
            // multiple 100 and log10 2, so time is 2 * 0.43 * 2 = 1.72 s, or 11.72 s at big-win
            // level 1.
            int multiple = (int) (amnt / (((float) this.Slot.TotalBet) / 25f));
            time = (((((float) Math.Log10((double) multiple)) * 0.43f) * 2f) + (isBigwin * 5)) + ((isBigwin > 0) ? 5 : 0);
            // A multiple of 0 makes Log10 negative infinity, which this floor turns into 0.3 s.
            if (time < 0.3f)
            {
                time = 0.3f;
            }
            return time;
        }

        public void initJackpotAni()
        {
            // Hides each jackpot animation and re-enables the JackpotUI entry at the same index.
            for (int i = 0; i < this.jackpotAni.Length; i++)
            {
                this.jackpotAni[i].SetActive(false);
                ((FPSlot) this.Slot).JackpotUI[i].enabled = true;
            }
        }
    }
}
