/*
 * Game controller for this slot. It routes effect codes to popups, tracks which reels hold a
 * jackpot column, and drives the waiting, win and pay-line animations for those reels. It also
 * plays waiting symbols as each reel stops. OnReelStop fills activeJackPot reel by reel, after
 * clearing it on reel 0, and PlaySoundAcc and the show methods read it afterwards. okBetCallback
 * refreshes the progressive displays from the bet reply, and OnSpinEnd picks the win effect. Each
 * new or next spin hides the jackpot visuals first.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using LitJson;
using System.Collections.Generic;

namespace SytaTo.Slot
{
	public class SSGame :  CGame
    {    
        public SSFreespin freegame;

        /// <summary>
        /// One flag per reel, true when that reel and every earlier reel had the 2&lt;&lt;16 bit in
        /// rows 1 to 3; rebuilt in OnReelStop.
        /// </summary>
        private bool[] activeJackPot;
        /// <summary>
        /// Counts waiting symbols played in OnReelStop; reels 3 and 4 only count after earlier
        /// hits.
        /// </summary>
        public int ScatterCnt = 0;
        /// <summary>
        /// Counted with the same gating in SSReel.ReelBounceDN for the stop sounds.
        /// </summary>
        public int ScatterCntReel = 0;
        /// <summary>
        /// Next reel ID expected to play the 1&lt;&lt;8 symbol sound in SSReel.ReelBounceDN.
        /// </summary>
        public int JackPotCntReel = 0;
        public GameObject[] reelAccel;
        public GameObject[] AnyAnimation;
        /// <summary>
        /// These arrays need at least five elements, one per reel, because the loops index 0 to 4.
        /// </summary>
        public GameObject[] JactPotWaiting;
        public GameObject[] JactPotWin;
		public GameObject[] JactPotPayLine;

        /// <summary>
        /// Refilled from JactPotWin and JactPotPayLine in initActiveJackPot.
        /// </summary>
        public Animator[] JactPotWinAni = new Animator[5];
        public Animator[] JactPotPayLineAni = new Animator[5];
        public Animator JackpotEFF ;

        public GameObject MaxBetAlpha;

        //custom
        public override  void initSlot()
        {
            // base.initSlot runs first, and JackpotEFF must be found before HideAnyAnimation reads
            // it.
            base.initSlot();

            JackpotEFF = ObjectUtil.Find(this.gameObject, "JackpotEFF").GetComponent<Animator>();
            JackpotEFF.SetInteger("FireState", -1);
            HideAnyAnimation();

            initActiveJackPot();
        }
        /// <summary>
        /// Clears all jackpot waiting, win and pay-line visuals before the base spin request.
        /// </summary>
        public override  void OnButtonSpin()
        {
            setJackPotWaitAniHide();
            setJackPotWinAniHide();
            HideJackPotWinPayLine();
            base.OnButtonSpin("spin");
        }

		/// <summary>
		/// Chains the next free spin. It spins at once when the spin starts or restarts free spins.
		/// Otherwise it waits AutoSpinGapWin after a win or AutoSpinGapNomal after none. The last
		/// DelayedCall argument makes the delay ignore Time.timeScale.
		/// </summary>
		public override void FreeSpinDelayCall()
		{
			this.Slot.InAutoSleep = true;

			setJackPotWaitAniHide();
			setJackPotWinAniHide();
			this.HideJackPotWinPayLine();

			if (CGameManager.Instance.CurrentSpinData.initFreeSpin == true ||
				CGameManager.Instance.CurrentSpinData.isReinitFreeSpin == true) {
				OnButtonSpin("next");
			} else if(this.Slot.GameWin > 0){
				DOVirtual.DelayedCall(AutoSpinGapWin, () => 
					{
						OnButtonSpin("next");


					}, true);
			}else {
				DOVirtual.DelayedCall(AutoSpinGapNomal, () => 
					{
						OnButtonSpin("next");
					}, true);
			}
		}

        public void HideAnyAnimation()
        {
            if (JackpotEFF.isActiveAndEnabled) JackpotEFF.SetInteger("FireState", -1);
        }

        private void initActiveJackPot()
        {
            activeJackPot = new bool[5];

            for (int i = 0; i < activeJackPot.Length; i++)
            {
                activeJackPot[i] = false;

                JactPotWinAni[i] = JactPotWin[i].GetComponent<Animator>();
                JactPotPayLineAni[i] = JactPotPayLine[i].GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Routes effect codes: 2 and 4 go to CEffect, 1, 3, 7 and 8 to SSFreespin, and 5 and 6 to
        /// SlotPopup. Any other code shows nothing.
        /// </summary>
        public override void OnEffectShow(int value)
        {
            if (value == 2 || value == 4)
            {
                CEffect.Show(value);
            }
            else if (value == 7 || value == 8 || value == 3)
            {
                SSFreespin.Show(value);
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
                SSFreespin.Show(value);
            }
        }

        /// <summary>
        /// Delays of 0.01 seconds or less skip the wait. Code 1 only clears its count and the show
        /// flag; every other code also increments EffectActive.
        /// </summary>
        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
                yield return new WaitForSeconds (fDelay);

            if (value == 1)
            {
                this.Slot.EffectCount[value] = 0;
                this.Slot.InEffectShow = false;
                yield break;
            }

            this.Slot.EffectCount[value] = 0;
            this.Slot.EffectActive++;
            this.Slot.InEffectShow = false;
        }

        /// <summary>
        /// Ignored when GameKind is below 1. Otherwise logs the bet with the time since _startTime,
        /// re-enables buttons and updates the progressive values.
        /// </summary>
        public override void okBetCallback(JsonData obj)
        {
            if (CGameManager.Instance.GameKind < 1)
            {
                return;
            }

			_endTime = Time.realtimeSinceStartup - _startTime;
            AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, CGameManager.Instance.BetchansIndex, this.Slot.Bet + 1, (long)this.Slot.RealBet, this.Slot.Line,_endTime);

            this.ButtonEnable(true);
			UpdateUI(false);

            JsonData progsJson = obj["progs"];
            long[] progVal = new long[progsJson.Count];

            //이상한ㅇ ㅣ유로 에러가 난다 강제로 형변홤
            progVal = JsonMapper.ToObject<long[]>(progsJson.ToJson());

            // Fills the text animations in reverse order at 90 percent, truncated. With 3
            // animations and progs [100, 200, 300], index 0 gets 270, index 1 gets 180 and index 2
            // gets 90. progs needs at least as many entries as there are animations.
            for (int i = 0; i < ((SSSlot)this.Slot).JackPotTextAnimation.Count; i++) {

                ((SSSlot)this.Slot).JackPotTextAnimation[i].setCurrent((ulong)(progVal[((SSSlot)this.Slot).JackPotTextAnimation.Count - (i + 1)] * 0.9));

            }
			((SSSlot)this.Slot).setProgressive(progVal);
			this.Slot.setReelStrip();
		}

        /// <summary>
        /// On a win, tweens the balance and picks the coin effect. A bonus maps BonusValue 3 to
        /// effect 1, 2 to 2 and anything else to 3. Otherwise jackpot 1 uses effect 5, any big win
        /// uses -1, and a plain win only plays WinCount. Win_BGM plays for the jackpot and big-win
        /// cases.
        /// </summary>
        public override void OnSpinEnd()
        {
            this.Slot.OnSpinEnd();
            UpdateUI(false);
            SpinData sd = CGameManager.Instance.CurrentSpinData;

			if (this.Slot.GameWin > 0) {
				float tweenTime = getTweenTime(0);
				TopUI.SetCoinBalance((double)this.Slot.Balance, 0.0f, tweenTime, false, "Default");

				if (((SSSlot)this.Slot).isBonusCheck()) {
					int effectType = -1;
					if (((SSSlot)this.Slot).BonusValue == 3) {
						effectType = 1;
					} else if (((SSSlot)this.Slot).BonusValue == 2) {
						effectType = 2;
					} else {
						effectType = 3;
					}
					onStartEffect (1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, effectType);

				} else if (sd != null && sd.jackpot == 1) {
					onStartEffect (1);
					CEffect.ShowCoin (sd.isBigwin, tweenTime, 5);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);
				} else if (sd.isBigwin > 1)
                {
					onStartEffect (1);
					CEffect.ShowCoin (sd.isBigwin, tweenTime, -1);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);
                }
                else if (sd.isBigwin == 1)
                {
					onStartEffect (1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
					SoundPlayer.Instance.SoundPlayByName("Win_BGM", 0, true);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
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

            // The debug string is cleared after a base-game spin outside a choice, and after the
            // last free spin.
            if (sd != null)
            {
                if (sd.isFreeSpin == false && sd.isChoice == false)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
                else if (sd.isFreeSpin == true && sd.isEndFreeSpin == true)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
            }
        }

        /// <summary>
        /// Waits frame by frame while EffectCount[1] is 1. It then runs the same win handling as
        /// OnSpinEnd, but without the bonus branch and with effect -1 for a jackpot.
        /// </summary>
        IEnumerator DelayCallOnSpinEnd()
        {
            while (this.Slot.EffectCount[1] == 1)
            {
                yield return null;
            }

            UpdateUI(false);

            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if (this.Slot.GameWin > 0)
            {
				float tweenTime = getTweenTime(0);
				TopUI.SetCoinBalance((double)this.Slot.Balance, 0, tweenTime, false, "Default");

				if(sd != null && sd.jackpot == 1)
				{
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
				}
				else if (sd.isBigwin > 1)
				{
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
				}
				else if (sd.isBigwin == 1)
				{
					onStartEffect(1);
					CEffect.ShowCoin(sd.isBigwin, tweenTime, -1);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName ("WinCount", 0, true);
				}
            }

            if (sd != null)
            {
                if (sd.isFreeSpin == false && sd.isChoice == false)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
                else if (sd.isFreeSpin == true && sd.isEndFreeSpin == true)
                {
                    CGameManager.Instance.SlotDebugStr = string.Empty;
                }
            }
        }

        /// <summary>
        /// For a reel past the first that is active, turns on the waiting visuals for it and all
        /// earlier reels; reel 2 active shows reels 0, 1 and 2. If reel 2 stops inactive, the
        /// waiting visuals on reels 0 to 2 are turned off.
        /// </summary>
        private void setJackPotWaitAni(int reelNum)
        {
            if (reelNum > 0 && activeJackPot[reelNum]) {
                for (int i = 0; i <= reelNum; i++) {
                    JactPotWaiting [i].SetActive (true);
                }
            }
        
            if (reelNum == 2 && !activeJackPot[reelNum]) {
                for (int i = 0; i <= reelNum; i++) {
                    JactPotWaiting [i].SetActive (false);
                }
            }
        }

        private void setJackPotWaitAniHide()
        {
			for(int i = 0; i < 5;i++)
            {
                JactPotWaiting[i].SetActive(false);
            }
        }

        /// <summary>
        /// Shows the win object on each active reel and sets its animator State to the slot's
        /// BonusValue.
        /// </summary>
        public void setJackPotWinAni()
        {
            for (int i = 0; i < activeJackPot.Length; i++)
            {
                if (activeJackPot[i])
                {
                    JactPotWin[i].SetActive(true);
                    if (JactPotWinAni[i].isActiveAndEnabled) JactPotWinAni[i].SetInteger("State", ((SSSlot)this.Slot).BonusValue);
                }
            }
        }
        /// <summary>
        /// Hides all five win objects and resets State to 0.
        /// </summary>
        public void setJackPotWinAniHide()
        {
            for (int i = 0; i < activeJackPot.Length; i++)
            {
                JactPotWin[i].SetActive(false);
                if(JactPotWinAni[i].isActiveAndEnabled) JactPotWinAni[i].SetInteger("State", 0);
            }
        }

        public void ShowJackPotWinPayLine()
        {
            for (int i = 0; i < activeJackPot.Length; i++)
            {
                if (activeJackPot[i])
                {
                    JactPotPayLine[i].SetActive(true);
					if (JactPotPayLineAni[i].isActiveAndEnabled) JactPotPayLineAni[i].SetInteger("State", ((SSSlot)this.Slot).BonusValue);
                }
            }
        }
        public void HideJackPotWinPayLine()
        {
			for (int i = 0; i < 5; i++) 
            {
                JactPotPayLine[i].SetActive(false);
                if(JactPotPayLineAni[i].isActiveAndEnabled) JactPotPayLineAni[i].SetInteger("State", 0);
            }
        }

        /// <summary>
        /// Returns for reel 0 and below. Any running Reel_Acc is stopped. If the reel is active,
        /// Reel_Acc restarts except on reel 4, and "ProgressiveSymbol" plus the reel number plus
        /// one plays, e.g. reel 2 gives ProgressiveSymbol3.
        /// </summary>
        public override void PlaySoundAcc(int value)
        {
			if (value < 1) {
				return;
			}

			if(SoundPlayer.Instance.IsSoundPlaying("Reel_Acc"))
			{
				SoundPlayer.Instance.SoundStopByName("Reel_Acc");
			}

            if (activeJackPot[value])
            {
				if(value != 4)
					SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0);

                SoundPlayer.Instance.SoundPlayByName("ProgressiveSymbol" + (value + 1));
            }
        }

		/// <summary>
		/// Sets _height to Screen.height when at least one camera exists; _isCameraSet is true only
		/// while the loop runs.
		/// </summary>
		public void SetCamera1(float zom)
		{
			_isCameraSet = true;
			float ratio = 0.0f;
			foreach(var cam in Camera.allCameras)
			{
				if(cam.orthographicSize > 100)
				{
					ratio = 375;
				}else
				{
					ratio = 3.75f;
				}
				_height = UnityEngine.Screen.height;
			}
			_isCameraSet = false;
		}       
        /// <summary>
        /// Same steps as SetCamera1, without a parameter.
        /// </summary>
        public void SetCamera2()
        {
            _isCameraSet = true;
            float ratio = 0.0f;

            foreach (var cam in Camera.allCameras)
            {
                if (cam.orthographicSize > 100)
                {
                    ratio = 375;
                }
                else
                {
                    ratio = 3.75f;
                }

                _height = UnityEngine.Screen.height;
            }

            _isCameraSet = false;
        }

        /// <summary>
        /// Returns early without spin data. Reel 0 clears every flag. A reel becomes active when
        /// rows 1, 2 and 3 of its column all carry the 2&lt;&lt;16 bit and, past reel 0, the
        /// previous reel is active. With reels 0 and 1 flagged and reel 2 not, reel 3 stays
        /// inactive even if flagged.
        /// </summary>
        public override void OnReelStop(int value)
        {
            if (m_gm == null || m_gm.CurrentSpinData == null)
            {
                return;
            }

            SpinData sd = m_gm.CurrentSpinData;

            if (value == 0)
            {
                for (int i = 0; i < activeJackPot.Length; i++)
                {
                    activeJackPot[i] = false;
                }
            }

            int j = 1;
            // syms holds rows of five columns, so 5*j + value is row j of this reel; j steps
            // through 1, 2 and 3 only as each test passes.
            if ((sd.syms[5 * j++ + value] & (2 << 16)) == (2 << 16))
            {
                if ((sd.syms[5 * j++ + value] & (2 << 16)) == (2 << 16))
                {
                    if((sd.syms[5*j++ + value]&(2<<16))==(2<<16))
                    if (value > 0)
                    {
                        if (activeJackPot[value - 1])
                        {
                            activeJackPot[value] = true;
                        }
                    }
                    else
                    {
                        activeJackPot[value] = true;
                    }
                }
            }

            setJackPotWaitAni(value);
            // After the last reel stops, waiting visuals are cleared 0.1 seconds later.
            if (value == 4)
            {
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    setJackPotWaitAniHide();
                });
            }

            for (int i = 0; i < sd.symn; i++)
            {
                if ((i % 5) == value)
                {
                    // Rows 0 and 4 are skipped.
                    if ((i / 5 == 0) || (i / 5 == 4))
                        continue;

                    if (sd.syms[i] == (2 << 9))
                    {
                        // Symbol 2<<9 on reels 0 to 2 always plays waiting; reel 3 needs one
                        // earlier hit and reel 4 needs two.
                        if ((i % 5) < 3)
                        {
                            this.Slot.playWaitingSymbolPos(i);
                            ScatterCnt++;
                        }

                        if ((i % 5) == 3 && ScatterCnt > 0)
                        {
                            this.Slot.playWaitingSymbolPos(i);
                            ScatterCnt++;
                        }

                        if ((i % 5) == 4 && ScatterCnt > 1)
                        {
                            this.Slot.playWaitingSymbolPos(i);
                            ScatterCnt++;
                        }
                    }

					// Symbol 1<<8 plays waiting only at the highest bet index of BetTable.
					if (sd.syms[i] == (1 << 8) && this.Slot.Bet == this.Slot.BetTable.Count - 1)
                    {
                        this.Slot.playWaitingSymbolPos(i);
                    }
                }
            }

            base.OnReelStop(value);
        }

        /// <summary>
        /// Closes the popup state and resets jackpot animations. In a free spin that is neither the
        /// first nor the last, it restarts the free-game music if it is not playing.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            this.Slot.InEffectPopup = false;
            ((SSSlot)this.Slot).initJackpotAni();
            if (sd.isFreeSpin && !sd.initFreeSpin && !sd.isEndFreeSpin)
            { 
                if (!SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
                    SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
            }
        }
	}
}
