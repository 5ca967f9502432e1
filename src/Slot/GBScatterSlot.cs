/*
 * Runs the client side of a five-reel slot's spin cycle. Spin2 charges the bet, sends a spin,
 * choice or next request to the server and starts the reels. Reel-stop, spin-end and effect
 * callbacks then play scatter, accel and symbol sounds and keep the free-spin counter text
 * current. Effect codes passed to OnEffectShow and OnEffectHide pick popups and coroutines,
 * several of which zero Slot.EffectCount entries, advance Slot.EffectActive and call
 * OnButtonSpin("next") to continue a free-spin run. State is shared with static GBSlot flags such
 * as bBlockKey, the bScatter and symbol flags, and PreFreeSpin3. GBPayLines builds or maps one
 * LineRenderer object per pay line and shows or hides them by index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

namespace SytaTo.Slot
{
	public class GBGame : CGame {
		
        public GBFreespin freegame;
		
		private GBEffect GBEffectInstance;

		/// <summary>
		/// The shown code indexes only elements 0 and 1: PlaySoundAcc turns on element value-1 for
		/// values 1 and 2, and OnReelStop turns both off, so the array needs at least two entries.
		/// </summary>
		public GameObject[] reelAccel;

        public GameObject Chance;

		/// <summary>
		/// Sent as "next" in follow-up free-spin requests. It is reset to 0 on a plain spin or when
		/// the spin data's freegame is 0. Each next request increments it, and it is raised to the
		/// server's freeindx whenever that is larger.
		/// </summary>
		private int  NexSpinIndex; 

		private bool bSpined = false;

        /// <summary>
        /// Set by OnReelStop when the reel of the same index lands a scatter and cleared when reel
        /// 0 stops, so they describe only the current spin; PlaySoundAcc reads them to decide
        /// whether REEL_ACC plays.
        /// </summary>
        private bool activeScatter0 = false;
        private bool activeScatter1 = false;
        private bool activeScatter2 = false;

        /// <summary>
        /// Number of scatters counted so far this spin; it picks which SCATTER_0n sound PlayScatter
        /// plays.
        /// </summary>
        private int activeAcc = 0;

        /// <summary>
        /// Make OnReelStop handle reels 0 to 3 once per spin; OnButtonSpin resets them to false.
        /// Reel 4 has no flag and is handled on every call.
        /// </summary>
        public bool bCalled0 = false;
        public bool bCalled1 = false;
        public bool bCalled2 = false;
        public bool bCalled3 = false;

        /// <summary>
        /// Effect 6 waits 1.5 s when the spin data reports UnLockKind above zero and 3.5 s
        /// otherwise; every other effect hides after 0.5 s. The cleanup itself happens in
        /// SlotEffectHide once the delay passes.
        /// </summary>
        public override void OnEffectHide(int value)
		{
            if(value == 6) {
                float fDelay = 0;
                SpinData sd = CGameManager.Instance.CurrentSpinData;
                if(sd.UnLockKind > 0) {    
                    fDelay = 1.5f;
                } else {
                    fDelay = 3.5f;
                }
                StartCoroutine(SlotEffectHide(value, fDelay));	
            } else {
                StartCoroutine(SlotEffectHide(value, 0.5f));	
            }
		}
		
		public override void OnEffectShow(int value)
		{
			// Only value 1 reaches this branch, and it gets the same handling as value 5 below:
			// result state and buttons are locked before the shared effect shows.
			if(value == 1 && value != 8 && value != 4) {
				Slot.InResult = true;
                ButtonEnable(false);
                CEffect.Show(value);
            }
            else if(value == 5) {
                Slot.InResult = true;
                ButtonEnable(false);
                CEffect.Show(value);
            }
            else if (value == 8 || value == 4 ) { // 프리초이스 떴을때
                // The free-spin panel shows and the bottom UI hides only when the current spin
                // data has freegame 1. For value 4, GBSlot.PreFreeSpin is reset to 0 either way.
                if(m_gm.CurrentSpinData.freegame == 1) {
                    GBFreespin.Show(value);
                    // Hide BottomUI
                    SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                }
                if(value == 4) {  GBSlot.PreFreeSpin = 0; }
			} 			
            else if(value == 2) { // 프리초이스 선택전 안내
				// Spin2 treats a set InResult as a request to skip the result, so it is cleared
				// before the follow-up spin is queued.
				Slot.InResult = false;
				SpinNext();
			}
            else if(value == 6) { // 프리초이스 선택후 안내
                SlotPopup.Show(5);
            }
            else if(value == 7) { // 보너스게임선택후 안내
                SlotPopup.Show(6);
            }
            else if(value == 3) { // 보너스게임끝난후 스핀강제실행
                SpinNext2();
			}
            else if(value == 9) { // 프리스핀부족할때 1스핀뒤에 보여주기
                GBFreespin.Show(value);
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
            }
        }

		IEnumerator FreeSpinAgain()
        {
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Blocks the space key and the buttons, then after 3 s runs ExtraSpinCoroutine for effect
        /// 2, which schedules ForcedSpinNext and releases the key block at its end.
        /// </summary>
        void SpinNext()
        {
            GBSlot.bBlockKey = true;
            ButtonEnable(false);
            StartCoroutine(ExtraSpinCoroutine(2, 3f));
		}
		
		public void ButtonEnable(bool bEnable)
		{
			base.ButtonEnable(bEnable);
		}

		/// <summary>
		/// Same as SpinNext but for effect 3 after 2 s. In that case the coroutine may bring the
		/// bottom UI back instead of scheduling a spin when EffectCount[9] is positive.
		/// </summary>
		void SpinNext2()
		{
            GBSlot.bBlockKey = true;
            ButtonEnable(false);
            StartCoroutine(ExtraSpinCoroutine(3, 2f));
		}

        /// <summary>
        /// Runs the effect-2 extra-spin sequence to completion, including its own inner waits, and
        /// then requests the next free spin directly.
        /// </summary>
        public IEnumerator SpinNextCoroutine(float fDelay)
        {
			yield return ExtraSpinCoroutine(2, 1.5f);
            OnButtonSpin("next");
        }

        /// <summary>
        /// Called by name through Invoke in ExtraSpinCoroutine, so renaming it would make that call
        /// fail without a compile error.
        /// </summary>
        void ForcedSpinNext()
        {
            OnButtonSpin("next");
        }

        public override void PlaySoundAcc(int value) {
            // Values above 2 return at once, which keeps the reel index value+1 used below at 3 or
            // less.
            if (value > 2) { return; }
            // Reel index value+1 is checked for the predicted rotate distance, but the accel
            // object used is value-1, so value 0 is skipped here;
            // only values 1 and 2 map onto the two accel objects that OnReelStop clears.
            if (value > 0 && Slot.Reels[value+1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict)
            {
                reelAccel[value-1].SetActive(true);
            }
            // A scatter on reel 0 counts for values 0 and 1, and one on reel 1 or 2 counts for
            // values up to 2. For example, value 2 plays REEL_ACC only if reel 1 or reel 2 had a
            // scatter.
            if((activeScatter0 && (value < 2) || activeScatter1 && (value < 3) || activeScatter2 && (value < 4)))
            {
                SoundPlayer.Instance.SoundPlayByName("REEL_ACC");
            }
        }

        /// <summary>
        /// Waits fDelay, refreshes the free-spin counter text, then zeroes EffectCount[value] and
        /// advances EffectActive. For values 2, 3 and 9 it then shows the bottom UI or schedules
        /// the next spin. Reel 4's middle symbol (FinalValues[2]) equal to 101 or 102 triggers the
        /// FREEGAME_EXTRA_ADDED sound and the extra-spin counting below.
        /// </summary>
        public IEnumerator ExtraSpinCoroutine(int value, float fDelay) {
            yield return new WaitForSeconds(fDelay);
            SpinData sd = m_gm.CurrentSpinData;

            if (Slot.Reels[4].FinalValues[2] == 101 || Slot.Reels[4].FinalValues[2] == 102) {
                SoundPlayer.Instance.SoundPlayByName("FREEGAME_EXTRA_ADDED");
            }
            if (value == 3 && (Slot.Reels[4].FinalValues[2] == 101 || Slot.Reels[4].FinalValues[2] == 102)) {
                if(sd.freeindx == 0) {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
                } else {
                    // For effect 3 the total shown is PreFreeSpin3 plus 1 for symbol 101 or plus 2
                    // for 102, provided sd.freespin exceeds PreFreeSpin3 by at least 6; that total
                    // is stored back. For example, PreFreeSpin3 10, freespin 16 and symbol 102
                    // give 12. Otherwise the server's freespin total is shown unchanged.
                    int value2 = GBSlot.PreFreeSpin3;
                    if(sd.freespin - GBSlot.PreFreeSpin3 >= 6) {
                        if (Slot.Reels[4].FinalValues[2] == 101) {
                            value2++;
                        }
                        else if (Slot.Reels[4].FinalValues[2] == 102) {
                            value2+=2;
                        }
                        // On this path effect 3's count is zeroed and EffectActive advanced here,
                        // and the same two steps run again after the wait below, so EffectActive
                        // rises by two.
                        Slot.EffectCount[3] = 0;
                        Slot.EffectActive++;
                        GBSlot.PreFreeSpin3 = value2;
                    } else {
                        value2 = sd.freespin;
                    }
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx.ToString() + "/" + value2.ToString();
                }
            } else {
                // freeindx 0 is shown as 1, so the counter starts at 1/total.
                if(sd.freeindx == 0) {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
                } else {
                    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx.ToString() + "/" + sd.freespin.ToString();
                }
            }
            // Any delay above 0.01 s adds a fixed 1.5 s wait, whatever fDelay's size.
            if (fDelay > 0.01f) {
				yield return new WaitForSeconds(1.5f);
            }
			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
            
            // 다시 스핀
			if(value == 3 || value == 9 || value == 2) {
                
			    // For effect 3 with a pending effect 9 (EffectCount[9] above 0), only the bottom
			    // UI is shown again. In every other case EffectActive is set to 10, InResult is
			    // cleared and ForcedSpinNext is scheduled 1 s later.
			    if(value == 3 && Slot.EffectCount[9] > 0) {
				    SingletonMonoBehaviour<CBottomUI>.Instance.AnimationShow();
			    } else {
                    Slot.EffectActive = 10;
                    Slot.InResult = false;
                    Invoke("ForcedSpinNext", 1f);
                }
			}
            // Released only at the end, so key input stays blocked through both waits.
            GBSlot.bBlockKey = false;
        }
        /// <summary>
        /// Returns InSpin while reels turn. While a result is shown, it skips the result and
        /// returns InResult instead of spinning. Otherwise it charges the bet where required, sends
        /// the request named by prototype, starts every reel, plays start sounds and returns
        /// Success.
        /// </summary>
        public SlotReturnCode Spin2(string prototype)
        {
            if (Slot.InSpin) return SlotReturnCode.InSpin;
            if (Slot.InResult)
            {
                Slot.SkipResult();
                return SlotReturnCode.InResult;
            }

            SpinData lastSpinData = m_gm.CurrentSpinData;

            // Check NoGold
            bool bForcedSpin = false;
            // A previous spin whose first extra value is 200 is treated as forced, and the
            // charging block below is skipped for this spin.
            if(lastSpinData != null && lastSpinData.extras.Length > 0 && lastSpinData.extras[0] == 200) {
                bForcedSpin = true;
            }

            if(lastSpinData == null && Slot.Balance < Slot.TotalBet) {
                return SlotReturnCode.NoGold;
            }

            // TotalBet is charged when there is no previous spin, when the previous spin was not a
            // free spin, or when it ended a free-spin run; the first and last cases also reset
            // FreeSpinTotalWins. A running free-spin sequence is not charged. Short balance
            // returns NoGold before any request is sent.
            if(lastSpinData != null) {
                if(bForcedSpin == false) {
                    if(lastSpinData.isEndFreeSpin) {
                        if(Slot.Balance < Slot.TotalBet)
                            return SlotReturnCode.NoGold;
                        Slot.Balance -= Slot.TotalBet;
                        Slot.FreeSpinTotalWins = 0;
                    }
                    else if (!lastSpinData.isFreeSpin) {
                        if(Slot.Balance < Slot.TotalBet)
					        return SlotReturnCode.NoGold;
                        Slot.Balance -= Slot.TotalBet;
				    }
                }
            }
            else {
                if(Slot.Balance < Slot.TotalBet)
					return SlotReturnCode.NoGold;
                Slot.Balance -= Slot.TotalBet;
                Slot.FreeSpinTotalWins = 0;
            }
            
			Slot.GameWin = 0;
			Slot.ReelEffectActive (true);

            Hashtable param = new Hashtable();		    
            param.Add ("proto", prototype);
            param.Add ("kind", CGameManager.Instance.GameKind.ToString());
            param.Add ("userid", GameUser.Instance.Id);
            param.Add ("chan", CGameManager.Instance.BetchansIndex);
            param.Add ("bet", Slot.RealBet.ToString ());
            param.Add ("line", Slot.Line.ToString ());            
            param.Add ("autospin", 0);

            int iFreegame = 0;
            if(CGameManager.Instance.CurrentSpinData != null) {
                iFreegame = CGameManager.Instance.CurrentSpinData.freegame;
            }
            // No spin data or freegame 0 means the next-spin index restarts from 0.
            if(iFreegame == 0 ) {
                NexSpinIndex = 0;
            }

            if (prototype=="spin")
            {
                NexSpinIndex = 0;
                // A non-empty debug string is forwarded with spin and next requests; OnSpinEnd
                // clears it once a normal spin or free-spin run finishes.
                if(CGameManager.Instance.SlotDebugStr != string.Empty) {
                    param.Add ("debug", CGameManager.Instance.SlotDebugStr);
                }
                param.Add ("next", 0);
                if (CGameManager.Instance.TourneyId > 0) {
                    param.Add ("tourneyid", CGameManager.Instance.TourneyId);
                }

                CSlotProtocol.Spin(param).Call(Slot.ApplyResult, Slot.ErrorCallBack);
			}
            else if (prototype=="choice")
            {
                param.Add ("choice", Slot.ChoiceNum);
                if (CGameManager.Instance.TourneyId > 0) {
                    param.Add ("tourneyid", CGameManager.Instance.TourneyId);
                }

                CSlotProtocol.Choice(param).Call(Slot.ApplyResult, Slot.ErrorCallBack);
            }
            else if(prototype=="next")
            {
                // The index grows by one per request but never falls below the server's freeindx;
                // for example, local index 2 with freeindx 5 sends 5.
                NexSpinIndex++;
                if(CGameManager.Instance.SlotDebugStr != string.Empty) {
                    param.Add ("debug", CGameManager.Instance.SlotDebugStr);
                }
                // CurrentSpinData and lastSpinData are dereferenced without a null check, so a
                // next request requires spin data from an earlier spin.
                if(CGameManager.Instance.CurrentSpinData.freeindx > NexSpinIndex) {
                    NexSpinIndex = CGameManager.Instance.CurrentSpinData.freeindx;
                }
                param.Add ("next", NexSpinIndex);
                // Saves game kind, channel, bet, line count and the previous freeindx plus 2 under
                // the key FreespinIndex, joined by '|'.
                PlayerPrefs.SetString("FreespinIndex", CGameManager.Instance.GameKind + "|" + CGameManager.Instance.BetchansIndex + "|" + Slot.RealBet.ToString() + "|" + Slot.Line.ToString() + "|" + (lastSpinData.freeindx + 2));
                if (CGameManager.Instance.TourneyId > 0) {
                    param.Add ("tourneyid", CGameManager.Instance.TourneyId);
                }
                
                CSlotProtocol.Next(param).Call(Slot.ApplyResult, Slot.ErrorCallBack);
            }
			Slot.CheckPayTable();
			
			// Every reel spins, but only indices 0 to 4 get their background animator set to
			// moving. The default frame's animators are used while DefaultFrame is active,
			// otherwise the free-spin frame's.
			for (int i = 0; i < Slot.Reels.Count; i++) {
				Slot.Reels[i].SymbolScaleReset();
				Slot.Reels[i].Spin();
                if(i <= 4) {
                    if(Slot.DefaultFrame  && Slot.DefaultFrame.activeSelf) {
                        if(Slot.DefaultReelBG.Count > 0 && Slot.DefaultReelBG[i])
                            Slot.DefaultReelBG[i].SetBool("IsMove", true);
                    } else {
                        if(Slot.FreeSpinFrameReelBG.Count > 0 && Slot.FreeSpinFrameReelBG[i])
                            Slot.FreeSpinFrameReelBG[i].SetBool("IsMove", true);
                    }
                }
			}
		  

			Slot.SpinAge = 0;
			Slot.ActiveReel = -1;
			Slot.InSpin = true;
			Slot.InResult = false;
            Chance.SetActive(false);

            // The bottom UI hides only when a previous spin exists, it was not free, and auto spin
            // is off.
            if(lastSpinData != null && !lastSpinData.isFreeSpin && !SingletonMonoBehaviour<CGame>.Instance.IsAutoSpin()) {
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
            }

			// Play Sound
			int nMax = 1;
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2")) {
				nMax ++;
			}
			int nSel = UnityEngine.Random.Range(1, nMax);
			// The looping reel sound starts only when there is no previous spin, the previous spin
			// was not free, or it ended a free-spin run; during a free-spin run it is not
			// restarted.
			if(lastSpinData == null 
                || (lastSpinData != null && (lastSpinData.isFreeSpin == false || lastSpinData.isEndFreeSpin))
            )
				SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + nSel, 0, true);

			// Counts the available ReelSpinStart2 and ReelSpinStart3 sounds and plays one variant
			// at random. Random.Range with int bounds excludes nMax, so nMax 3 yields nSel 0 to 2
			// and plays ReelSpinStart1 to 3.
			nMax = 1;
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart2")) {
				nMax ++;
			}
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart3")) {
				nMax ++;
			}
			nSel = UnityEngine.Random.Range(0, nMax);
            if (nMax > 1) { SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (nSel+1), 0, false);}
            else { SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false); }
			
			// Zeroes every effect counter so effects from the previous spin do not carry into this
			// one.
			Array.Clear(Slot.EffectCount, 0, Slot.EffectCount.Length);
			return SlotReturnCode.Success;
        }

		/// <summary>
		/// True only with enough balance, no spin or result in progress, the slot initialised and
		/// auto-sleep off.
		/// </summary>
		public bool Spinable()
		{
			return (Slot.Balance >= Slot.TotalBet && !Slot.InSpin && !Slot.InResult && Slot.InInit && !Slot.InAutoSleep) ? true : false;
		}

        /// <summary>
        /// Resumes FreeGame_BGM if onStartEffect stopped it and it is not already playing. It then
        /// plays at most one symbol sound, checked in the order multiplier, chance, extra.
        /// </summary>
        public override void onEndEffect(int Type)
        {
            Slot.InEffectPopup = false;

            if(IsFreeGameBG && SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM") == false)
            {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                IsFreeGameBG = false;
            }
            if (GBSlot.bMulti) {
                SoundPlayer.Instance.SoundPlayByName("MULTIPLIER_SYMBOL");
            }
            else if (GBSlot.bChance) {
                Chance.SetActive(true);
                SoundPlayer.Instance.SoundPlayByName("CHANCE_SYMBOL");
            }
            else if (GBSlot.bExtra) {
                SoundPlayer.Instance.SoundPlayByName("EXTRASPIN_SYMBOL");
            }

        }
        /// <summary>
        /// Records in IsFreeGameBG whether free-game music was playing and stops it, so onEndEffect
        /// can resume it afterwards.
        /// </summary>
        public override void onStartEffect(int Type)
        {
            IsFreeGameBG = false;
            if(SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
				SoundPlayer.Instance.SoundStopByName ("FreeGame_BGM");
                IsFreeGameBG = true;
            }
        }

        public override void Update()
        {
            // Nothing runs while a top-scene popup is open during a scene replacement, or while
            // GameKind is below 1.
            if (null != CTopScene.Instance && CTopScene.Instance.IsPopupNow() && CSceneManager.Instance.ReplaceScene)
                return;
            if(CGameManager.Instance.GameKind < 1)
                return;
            CheckPaytable();
            CheckScreen();
            
            if(CheckUI()) {
                isInit = 1;
                initSlot();
            }

            // AutoSpin 체크
            if(IsAutoSpin() || Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss) {
                // Automatic spins wait while EffectCount[2] equals 1. Free spins and missed spin
                // data use the free-spin delay; ordinary auto spin uses the auto-spin delay.
                if(Slot.Spinable() && Slot.EffectCount[2] != 1) {
                    if(Slot.InFreeSpin() || CGameManager.Instance.MissSpindata.IsMiss) {
                        this.FreeSpinDelayCall();
                    } else {
                        this.AutoSpinDelayCall();
                    }
                }
            }

            // Any key held while a top-UI popup is open ends the frame here, so the space handling
            // below does not reach the slot.
            if (Input.anyKey && TopUI.IsPopupNow())
            {
				return;
            }           
            
            // Space acts on the current state: it starts a spin, snaps spinning reels or skips a
            // shown result. GBSlot.bBlockKey, set by the extra-spin coroutines, suppresses all
            // three.
            if(!GBSlot.bBlockKey)
            {
                if(Input.GetKeyDown(KeyCode.Space))
                {
                    GBSlot.bPreChance = false;
                    //공백인경우
                    if(Slot.Spinable())
                    {
                        OnButtonSpin();
                    }
                    //돌아가는중인 경우
                    else if(Slot.InSpin)
                    {
                        Slot.ReelSnap();
                    }
                    //결과 보여주는 중인 경우
                    else if(Slot.InResult)
                    {
                        Slot.SkipResult();
                    }
                }
            }
        }

        /// <summary>
        /// Clears per-spin state (reel-stop flags, match lines, Win and Waiting overlays), records
        /// PreFreeSpin3, then calls Spin2 and reacts to its return code. InSpin and InResult need
        /// no further action here.
        /// </summary>
        public override void OnButtonSpin(string type)
        {
            Slot.InAutoSleep = false;
            SpinData sd = CGameManager.Instance.CurrentSpinData;
            Slot.MatchLineHide();
            bSpined = false;
            bCalled0 = false;
            bCalled1 = false;
            bCalled2 = false;
            bCalled3 = false;
            GBSlot.SpinSkiped = false;

            // The loop stops before the last reel, so symbols on the final reel keep their
            // overlays and active state.
            for (int i=0; i<Slot.Reels.Count-1; i++)
            {
                for (int j=0; j<Slot.Reels[i].Symbols.Length;j++)
                {
                    Slot.Reels[i].Symbols[j].GetComponent<UnityEngine.SpriteRenderer>().gameObject.SetActive(true);
                    if(ObjectUtil.Find(Slot.Reels[i].Symbols[j], "Win", true)) {
                        ObjectUtil.Find(Slot.Reels[i].Symbols[j], "Win", true).SetActive(false);
                    }
                    if(ObjectUtil.Find(Slot.Reels[i].Symbols[j], "Waiting", true)) {
                        ObjectUtil.Find(Slot.Reels[i].Symbols[j], "Waiting", true).SetActive(false);
                    }
                }
            }
            // PreFreeSpin3 becomes 0 when freeindx equals freespin and otherwise takes the current
            // free-spin total; ExtraSpinCoroutine adds extra-spin awards on top of it.
            if (m_gm.CurrentSpinData != null && m_gm.CurrentSpinData.freeindx == m_gm.CurrentSpinData.freespin) {
                GBSlot.PreFreeSpin3 = 0; // reverse for bonus game user setting
            } else if(m_gm.CurrentSpinData != null) {
                GBSlot.PreFreeSpin3 = m_gm.CurrentSpinData.freespin; // reverse for bonus game user setting
            }

            SlotReturnCode res = Spin2(type);
			if(res == SlotReturnCode.Success) {
                ButtonEnable(false);
				UpdateUI(true);
				TopUI.SetCoinBalance((double)this.Slot.Balance, 0, 0f, false, "Default");
                if(type == "choice") {
					this.Slot.setChoicefromInfo();
				} else{
                    try {
                        // sd was read before Spin2, so this shows the upcoming free-spin number;
                        // for example, freeindx 3 of 10 becomes 4/10. Any exception while setting
                        // the text is swallowed.
                        if(sd != null && sd.isFreeSpin && !sd.initFreeSpin && !CGameManager.Instance.MissSpindata.IsMiss) {
						    SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = (sd.freeindx+1) + "/" + sd.freespin;
					    }
				    } catch (Exception) {

				    }
                }
			}
			else if(res == SlotReturnCode.InSpin) {}
			else if(res == SlotReturnCode.NoGold) {
				// Stops auto spin and opens the deal popup if the user has a deal, welcome offer
				// or first-purchase flag, otherwise the coin shop. It then re-enables the buttons
				// and logs the popup with allin Y.
				TopUI.setIsPopupNow(true);
				setAutoSpin(false);
                
                if(GameUser.Instance.IsDeal || GameUser.Instance.IsWelcomeOffer || GameUser.Instance.IsFirstPurchase) {
				    TopUI.OnButtonDeal();
			    } else {
				    TopUI.OnButtonBuyCoin();
			    }
				ButtonEnable(true);
				Hashtable param = new Hashtable();
				param.Add("allin", "Y");
				AppLogEvent.Instance.SendLogEvent(1, CGameManager.Instance.GameKind, "popup", "coinshop", "open", param);
			}
			else if(res == SlotReturnCode.InResult) {}
        }
		/// <summary>
		/// Applies a finished spin: marks the spin data ended, then sets the displayed and stored
		/// balance to sd.coin. During a free-spin run it updates the counter; otherwise it
		/// re-enables betting.
		/// </summary>
		public void OnEffectEnd()
        {
			
			SpinData sd = m_gm.CurrentSpinData;
			if (sd == null)
				return;


			if (sd != null && sd.isChangeBingo) {
				SingletonMonoBehaviour<CSlot> .Instance.UpdateBingoBanner ();
				sd.isChangeBingo = false;
			}

			CGameManager.Instance.setEndSpinData ();
            // 획득한 코인값 반영
			TopUI.Balance.UpdateImmediate((ulong)sd.coin);
			Slot.Balance = (ulong)sd.coin;

			// 프리스핀이 아직 남아있는 경우 statusbar
			if (sd.isFreeSpin && !sd.isEndFreeSpin) {
				if (sd.freeindx == 0) {
					SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = "1/" + sd.freespin;
				}
                else if(Slot.Reels[4].FinalValues[2] != 101 && Slot.Reels[4].FinalValues[2] != 102) {
					SingletonMonoBehaviour<CBottomUI>.Instance.InfoText.text = sd.freeindx + "/" + sd.freespin;
				}
			}
            // 베팅 상태로 만들기
            else {
				ButtonEnable(true);
            }
        }
		
		/// <summary>
		/// After the delay, retires effect value by zeroing its count and advancing EffectActive.
		/// Effects 8 and 2 then request the next free spin; effect 2 first resets EffectActive to 0
		/// and clears InResult so Spin2 does not just skip a result.
		/// </summary>
		public override IEnumerator SlotEffectHide(int value, float fDelay)
		{
			if (fDelay > 0.01f) {
				yield return new WaitForSeconds(fDelay);
            }
			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
			if(value == 8 || value == 2) {
                if(value == 2 ) {
					Slot.EffectCount[value] = 0;

					Slot.EffectActive = 0;

					Slot.InResult = false;
				}
				OnButtonSpin("next");
			}
		}

        /// <summary>
        /// Retires effect 8 the way SlotEffectHide does, without requesting a next spin.
        /// </summary>
        public void BonusGameEnd()
		{
            Slot.EffectCount[8] = 0;
			Slot.EffectActive++;
            Slot.InEffectShow = false;
        }

        /// <summary>
        /// Each handled stop silences REEL_ACC and hides both accel objects, updates scatter
        /// tracking, and lets PlaySoundAcc turn them back on for the next reel when the conditions
        /// there hold.
        /// </summary>
        public override void OnReelStop(int value)
        {
            if((!bCalled0 && value == 0) || (!bCalled1 && value == 1) || (!bCalled2 && value == 2) || (!bCalled3 && value == 3) || (value == 4)) {

                if(value == 0) bCalled0 = true;
                if(value == 1) bCalled1 = true;
                if(value == 2) bCalled2 = true;
                if(value == 3) bCalled3 = true;
                if(value == 4) {
                        // On reel 4 the middle symbol's Win overlay turns on for a multiplier only
                        // when the spin paid, and for chance or extra regardless of pay.
                        if (GBSlot.CurSpinTotalPay > 0)
                        {
                            if (ObjectUtil.Find(Slot.Reels[4].Symbols[2], "Win", true)) { // Multi
                                if (GBSlot.bMulti)
                                {
                                    ObjectUtil.Find(Slot.Reels[4].Symbols[2], "Win", true).SetActive(true);
                                }
                            }
                        }
                        if (ObjectUtil.Find(Slot.Reels[4].Symbols[2], "Win", true))
                        { // FreeSpin or ExtraSpin
                            if (GBSlot.bChance || GBSlot.bExtra)
                            {
                                ObjectUtil.Find(Slot.Reels[4].Symbols[2], "Win", true).SetActive(true);
                            }
                        }
                }

               
				SoundPlayer.Instance.SoundStopByName ("REEL_ACC");
			
                reelAccel[0].SetActive(false);
			    reelAccel[1].SetActive(false);
            
                // Reel 0 stops first in a spin, so it clears the scatter flags and counter left
                // over from the previous spin.
                if(value == 0) {
                    activeScatter0 = false;
                    activeScatter1 = false;
                    activeScatter2 = false;
                    activeAcc = 0;
                }
                if(GBSlot.bScatter0 && value == 0) {
					activeScatter0 = true;
                    activeAcc++;
                    PlayScatter(activeAcc);
                    
                }
                if(GBSlot.bScatter1 && value == 1) {
					activeScatter1 = true;
                    activeAcc++;
                    PlayScatter(activeAcc);
                    
                }
                // A reel-2 scatter counts only if reel 0 or 1 also had one, and a reel-3 scatter
                // only if two of reels 0 to 2 did. For example, scatters on reels 0, 2 and 3 raise
                // activeAcc to 1, 2 and 3 and play SCATTER_01 to SCATTER_03. A reel-3 scatter sets
                // no flag.
                if(GBSlot.bScatter2 && value == 2) {
					if(activeScatter0 || activeScatter1) {
						activeScatter2 = true;
                        activeAcc++;
                        PlayScatter(activeAcc);
                        
					}
                }
                  if(GBSlot.bScatter3 && value == 3) {
                            if(activeScatter1  && activeScatter2 || activeScatter0  && activeScatter2 || activeScatter0  && activeScatter1) {
                                 activeAcc++;
                                PlayScatter(activeAcc);
                            }
                }
                PlaySoundAcc(value);
            }
        }

        /// <summary>
        /// Tweens the balance over getTweenTime(0) when the spin won, then picks the coin effect.
        /// Jackpot (sd.jackpot 1) uses type 5 with the looping BigWinCount sound. isBigwin above 1,
        /// or equal to 1, uses type -1. Any other win plays the symbol sound and WinCount. Then
        /// notices are shown and the debug string is cleared.
        /// </summary>
        public override void OnSpinEnd()
        {
			UpdateUI(false);
			Slot.OnSpinEnd();

            SpinData sd = CGameManager.Instance.CurrentSpinData;
            if(Slot.GameWin > 0)
            {
				float TweenTime = getTweenTime(0);
			    TopUI.SetCoinBalance((double)this.Slot.Balance, 0, TweenTime, false, "Default");
                if(sd != null && sd.jackpot == 1) {
                    onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, TweenTime, 5); // jackpot
					SoundPlayer.Instance.SoundPlayByName("BigWinCount", 0, true);

                }
                else if(sd.isBigwin > 1)
				{
					onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, TweenTime, -1); // big win
                }
                else if(sd.isBigwin==1)
				{
					onStartEffect(1);
                    CEffect.ShowCoin(sd.isBigwin, TweenTime, -1); // small win
				}
                else {
                        if (GBSlot.bMulti)
                        {
                            SoundPlayer.Instance.SoundPlayByName("MULTIPLIER_SYMBOL");
                        }
                        else if (GBSlot.bChance)
                        {
                            Chance.SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("CHANCE_SYMBOL");
                        }
                        else if (GBSlot.bExtra)
                        {
                            SoundPlayer.Instance.SoundPlayByName("EXTRASPIN_SYMBOL");
                        }

                    SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
                }
            }
            else {
                      if (GBSlot.bMulti)
                        {
                            SoundPlayer.Instance.SoundPlayByName("MULTIPLIER_SYMBOL");
                        }
                        else if (GBSlot.bChance)
                        {
                            Chance.SetActive(true);
                            SoundPlayer.Instance.SoundPlayByName("CHANCE_SYMBOL");
                        }
                        else if (GBSlot.bExtra)
                        {
                            SoundPlayer.Instance.SoundPlayByName("EXTRASPIN_SYMBOL");
                        }
            }
            // sd is used here without the null checks made above, so spin data must exist when a
            // spin ends.
            if(sd.isChangeMultiplier) {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if(sd.isChangeMystery) {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }
            // The debug string is cleared after a spin that is neither free nor a choice, or after
            // the last spin of a free-spin run.
            if(sd != null && !sd.isFreeSpin && !sd.isChoice) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
            else if(sd != null && sd.isFreeSpin && sd.isEndFreeSpin) {
                CGameManager.Instance.SlotDebugStr = string.Empty;
            }
        }
        
        /// <summary>
        /// Counts outside 1 to 4 play nothing.
        /// </summary>
        void PlayScatter(int activeAcc) {
            if(activeAcc == 1)
            {
				SoundPlayer.Instance.SoundPlayByName ("SCATTER_01");
            }
            else if(activeAcc == 2)
            {
                SoundPlayer.Instance.SoundPlayByName ("SCATTER_02");
            }
            else if(activeAcc == 3)
            {
                SoundPlayer.Instance.SoundPlayByName ("SCATTER_03");
            }
            else if(activeAcc == 4)
            {
                SoundPlayer.Instance.SoundPlayByName ("SCATTER_04");
            }
        }
		
		
		
		
		public bool IsScatter(int sym)
		{
			// Symbol id 32 is the only one treated as scatter here.
			return sym == 32;
		}
    }
	
	
	
	/// <summary>
	/// Holds one GameObject per pay line in lineRenderers, with each list index equal to its pay
	/// line number.
	/// </summary>
	public class GBPayLines : CPayLines
	{
		private GameObject lineContainer;
        private List<GameObject> lineRenderers = new List<GameObject>();
		
		private void Start ()
		{
			
		}
		
		/// <summary>
		/// Reuses an existing Lines child if one is found, otherwise builds the whole line
		/// hierarchy.
		/// </summary>
		public void createPaylines()
		{
            if(ObjectUtil.Find(gameObject, "Lines", true))
            {
                 MappingLine();
            }
            else  {
                createLine();
            }
		}

        /// <summary>
        /// Expects children named Line0 up to Line(n-1), each with a LineRenderer, for every line
        /// in CSlot.Line. Each is moved to the UI sorting layer and stored, then all are hidden.
        /// </summary>
        public void MappingLine()
        {
            for (int i=0; i<SingletonMonoBehaviour<CSlot>.Instance.Line; i++)
            {
                GameObject parent = ObjectUtil.Find(gameObject, "Line"+i, true);
                LineRenderer lineRenderer = parent.GetComponent<LineRenderer>();
                lineRenderer.sortingLayerName = "UI";
                lineRenderer.sortingOrder = sortingOrder;
                lineRenderers.Add(ObjectUtil.Find(gameObject, "Line"+i, true));
            }
            hideLine();
        }

        /// <summary>
        /// Creates a Lines container and, per pay line, a hidden LineN child that is added to
        /// lineRenderers before createLineRenderer looks it up by the same index.
        /// </summary>
        public void createLine()
        {
            lineContainer = new GameObject ();
            lineContainer.name = "Lines";
            lineContainer.layer = gameObject.layer;
            lineContainer.transform.parent = transform;
            lineContainer.transform.position = new Vector3(0,0,0);
            lineContainer.transform.localPosition = new Vector3(0,0,0);
            
            for (int i=0; i<SingletonMonoBehaviour<CSlot>.Instance.Line; i++)
            {
                List<Vector3> points = createPoints(i);

                GameObject parent = new GameObject("Line"+i);
                parent.layer = gameObject.layer;
                parent.transform.parent = lineContainer.transform;
                parent.transform.position = new Vector3(0,0,0.5f);
                parent.transform.localPosition = new Vector3(0,0,0.5f);
                lineRenderers.Add(parent);
                parent.SetActive(false);
                createLineRenderer(i, points, payLineWidth, LineColor.color(i), LineColor.color(i));
            }
        }

        /// <summary>
        /// numPositions is the pay line's length plus 2, matching the extra lead-in and lead-out
        /// points from createPoints; for example, a 5-entry line gets 7 positions.
        /// </summary>
        void createLineRenderer(int lineNumber, List<Vector3> points, float width, Color c1, Color c2) 
        {
            int[] reels = CGameManager.Instance.Paylines.paylines[lineNumber];
            GameObject objContainer = lineRenderers[lineNumber];
            LineRenderer lineRenderer = objContainer.AddComponent<LineRenderer>();
            //Set the mat Line
            if (lineMaterial != null)
            {
              lineRenderer.material = lineMaterial;  
            }

            lineRenderer.receiveShadows = false;
            lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            lineRenderer.startColor = c1;
            lineRenderer.endColor = c2;
            lineRenderer.startWidth = width;
            lineRenderer.endWidth = width;
            lineRenderer.useWorldSpace = false;
            lineRenderer.numPositions = reels.Length+2;
            lineRenderer.sortingOrder = sortingOrder;
            lineRenderer.sortingLayerName = "UI";
            for(var k = 0; k < points.Count; k++){
                lineRenderer.SetPosition(k, points[k]); 
            }
        }

        List<Vector3> createPoints(int lineNumber)
        {
            CSlot slot = SingletonMonoBehaviour<CSlot>.Instance;
            //Pay line data
            int[] reels = CGameManager.Instance.Paylines.paylines[lineNumber];
            //Iniciamos la lista de puntos por donde se realiza la linea
            List<Vector3> pointsPos = new List<Vector3>();
            for (int i=0; i<reels.Length; i++)
            {
                int _r = reels[i];
                // Each pay line entry is split as column = entry mod 4 and symbol index = |entry/4
                // - (RowCount-1)|. For example, with RowCount 3, entry 9 gives reel 1 and symbol
                // |2 - 2| = 0.
                int r = _r%4;
                int rr = Mathf.Abs(_r/4-(slot.RowCount-1));
                Vector3 symPos = slot.transform.InverseTransformPoint(slot.Reels[r].Symbols[rr].transform.position);
                // Add 1st  point
                if(i == 0) {
                    // The first point is shifted one SymbolWidth left, and the last gets a point
                    // one SymbolWidth right, so the line extends past the outer symbols.
                    pointsPos.Add(new Vector2(symPos.x-slot.SymbolWidth, symPos.y));
                }
                pointsPos.Add(new Vector2(symPos.x, symPos.y));
                if(i==reels.Length-1) {
                    pointsPos.Add(new Vector2(symPos.x+slot.SymbolWidth, symPos.y));
                }
            }
            return pointsPos;
        }

        /// <summary>
        /// Hides every line except index; the default -1 matches none, so all are hidden.
        /// </summary>
        public void hideLine(int index = -1)
        {
            for (int i = 0; i < lineRenderers.Count; i++)
            {
                if (i == index)
                {
                    continue;
                }
                lineRenderers[i].SetActive(false);
            }
        }

        public void ShowLine(int index)
        {
            ShowLine(index, true);
        }

        /// <summary>
        /// With hide true, all other lines are hidden first. lineRenderers must already be filled
        /// by createPaylines.
        /// </summary>
        public void ShowLine(int index, bool hide)
        {
            if (hide)
            {
                hideLine();
            }
            lineRenderers[index].SetActive(true);
        }
	}
	
	/// <summary>
	/// Adds nothing to CPaytable.
	/// </summary>
	class GBPaytable : CPaytable
	{
		
	}
}
