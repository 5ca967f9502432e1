/*
 * Runs the game-level flow for this slot: it turns effect codes into free-spin, general, respin,
 * level-up and coin effects, shows reel acceleration overlays and dims as reels stop, and switches
 * background music around effects. OnEffectShow dispatches an effect code. The matching
 * OnEffectHide then starts SlotEffectHide as a coroutine after a delay, which clears that effect's
 * counter and either moves on to the next effect or starts the next spin. onStartEffect records
 * which background track it stopped in IsFreeGameBG and IsMainGmaeBG, and onEndEffect reads those
 * flags to restart it, so the two work as a pair. Jackpot displays are set from the bet response
 * and from jackpot pays, each at 0.9 of the reported amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using SytaTo.com.Scripts.Slot;

namespace SytaTo.Slot
{
    public class WRGame : CGame
    {
        public FPFreespin freegame;

        /// <summary>
        /// Scatter flags, cleared together in OnReelStop when reel 0 stops.
        /// </summary>
        private bool activeScatter = false;
        private bool activeScatter1 = false;
        private bool activeScatter2 = false;
        private bool activeScatter3 = false;

        /// <summary>
        /// Overlay shown when reel 0 stops while reel 1 holds the predicted rotate distance. It is
        /// hidden again at every reel stop and in initSlot.
        /// </summary>
        public GameObject reelAccel;
		/// <summary>
		/// Overlay shown when reel 1 stops while reel 2 holds the predicted rotate distance.
		/// </summary>
		public GameObject reelAccel1;
        /// <summary>
        /// Index 0 is hidden when reel 0 stops and index 1 when reel 2 stops. initSlot hides both,
        /// so the array needs at least two entries.
        /// </summary>
        public GameObject[] reSpinAccel; // 윗쪽 두개 좌우


        public WRGame(): base ()
        {
        }

        /*********************** Event Handle ************************/

        public override void OnEffectShow(int value)
		{
            Debug.Log("OnEffectShow:" + value);
            SpinData sp = m_gm.CurrentSpinData;

			// Codes 6, 2 and 7 go to the free-spin effect, and 1 and 3 go to the general effect.
			// The branches below handle the respin popup (8), level up (4, 5) and the respin
			// animation (9). Any other code does nothing here.
			if (value == 6 
                || value == 2
                || value == 7)
			{
                IGFreespin.Show(value);
            }
            else if (value == 1
                || value == 3)
            {
                CEffect.Show(value);
            }
            else if (value == 8) {
				(Slot.EffectCount [0]) = 0;

				(CSlot.Instance as WRSlot).Dimmed [0].SetActive (false);
				(CSlot.Instance as WRSlot).Dimmed [1].SetActive (false);
				(CSlot.Instance as WRSlot).Dimmed [2].SetActive (false);

				// The popup opens 0.5 s in. OnEffectHide is called at 1.5 s and adds its own delay
				// before SlotEffectHide closes the popup for code 8.
				DOVirtual.DelayedCall (0.5f, () => {
                    showRespinPopup();
                });

				DOVirtual.DelayedCall (1.5f, () => {
                    OnEffectHide(value);
                });
			}
			else if (value == 4) { // 4: complete Level Up
				(Slot as WRSlot).isLevelUpPopup = true;
                // isLevelUpPopup, set just above, makes OnEffectHide wait 1.5 s or 3.5 s instead
                // of 0.5 s. Only the code-8 hide clears it.
                SlotPopup.Show(5);
			}
			else if (value == 5) { // 5: Show Level Up 
				SlotPopup.Show(6);
			}
			else if (value == 9) { // RESPIN EFFECT
                SoundPlayer.Instance.SoundPlayByName("Respin", 0);
				(Slot as WRSlot).playRespinAni ();              
                // The respin animation gets 0.6 s before code 9 is hidden, and that hide then
                // starts the next spin.
                DOVirtual.DelayedCall(0.6f, () => {
                    OnEffectHide(value);
                });
			}
		}

        public override void initSlot()
        {
            base.initSlot();
            SpinData sp = m_gm.CurrentSpinData;
            // Main music starts 2.5 s after init when there is no current spin or the spin is not
            // in free game. A free-game spin gets no music here.
            if (sp == null)
            {
                DOVirtual.DelayedCall(2.5f, () => {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                });
                
            }
            else if (sp.freegame == 0)
            {
                DOVirtual.DelayedCall(2.5f, () => {
                    SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                });
                
            }
            // All acceleration overlays start hidden, and OnReelStop shows them again when needed.
            reelAccel.SetActive(false);
			reelAccel1.SetActive (false);
            reSpinAccel[0].SetActive(false);
            reSpinAccel[1].SetActive(false);
        }




        public override void OnReelStop(int value)
        {
            SpinData sp = m_gm.CurrentSpinData;
            // Every reel stop hides both acceleration overlays first, so an overlay lasts only
            // until the next reel stops.
            reelAccel.SetActive(false);
			reelAccel1.SetActive (false);

            if (value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
                activeScatter2 = false;
                activeScatter3 = false;
                (CGame.Instance as WRGame).reSpinAccel[0].SetActive(false);
            }
            if (value == 2) {
                (CGame.Instance as WRGame).reSpinAccel[1].SetActive(false);
            }
            
            // The acceleration sound stops on every reel stop and is restarted only by the two
            // branches below, so it never runs past the next stop.
            SoundPlayer.Instance.SoundStopByName("Reel_Acc");
            // When reel 0 stops and reel 1 holds the predicted distance, reel 1's overlay shows
            // and dims 0 and 2 turn on, leaving dim 1 as it was. Reel 0's symbol in row 2 hides
            // its sprite and shows its Accel child instead.
            if (Slot.Reels [1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict && value == 0) {
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0);
				reelAccel.SetActive (true);
				(Slot as WRSlot).Dimmed [0].SetActive (true);
				(Slot as WRSlot).Dimmed [2].SetActive (true);
				Slot.Reels [0].Symbols [2].GetComponent<SpriteRenderer> ().enabled = false;
				ObjectUtil.Find (Slot.Reels [0].Symbols [2], "Accel", true).SetActive (true);
				
			}
			// The same check for reel 2 when reel 1 stops turns dims 0 and 1 on and dim 2 off,
			// then starts the symbol accel animation.
			if (Slot.Reels [2].MinimumRotateDistance == Slot.MinimumRotateDistancePredict && value == 1) {
                SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0);
                reelAccel1.SetActive(true);
				
				(Slot as WRSlot).Dimmed [0].SetActive (true);
				(Slot as WRSlot).Dimmed [1].SetActive (true);
				(Slot as WRSlot).Dimmed [2].SetActive (false);

				(Slot as WRSlot).playSymbolAccelAni (false);
                
			} else {
				// Otherwise, if reel 1 was the one with the predicted distance, all three dims are
				// lifted once reel 1 itself stops.
				if ((Slot as WRSlot).Reels [1].MinimumRotateDistance == Slot.MinimumRotateDistancePredict && value == 1) {
					(Slot as WRSlot).Dimmed [0].SetActive (false);
					(Slot as WRSlot).Dimmed [1].SetActive (false);
					(Slot as WRSlot).Dimmed [2].SetActive (false);
				}
			}
			// Base handling runs last, after this stop's overlays and dims are set.
			base.OnReelStop(value);
        }

        private void showRespinPopup()
        {
            SoundPlayer.Instance.SoundPlayByName("reSpinPopup", 0);
            (Slot as WRSlot).respinPopup.SetActive(true);
        }

        public bool IsWild(int sym)
        {
            // Exact match against one symbol code.
            return sym == 0x20;
        }

        public override void onEndEffect(int Type)
        {
            SpinData sp = CGameManager.Instance.CurrentSpinData;
            Slot.InEffectPopup = false;

            // Restores whichever track onStartEffect stopped, clearing each flag so a later call
            // does not replay it.
            if (IsFreeGameBG) {
                SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
                IsFreeGameBG = false;
            }
            if (IsMainGmaeBG) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                IsMainGmaeBG = false;
            }

            // When free spins end and effect slot 2 is empty, main music starts even if it was not
            // the track that was stopped.
            if (sp.isEndFreeSpin && Slot.EffectCount [2] == 0) {
                SoundPlayer.Instance.SoundPlayByName("Main_BGM", 0, true);
                IsMainGmaeBG = false;
            }

            // jackpot == 1 restarts the jackpot animation once the effect ends.
            if ( sp.jackpot ==1 ) {
                (Slot as WRSlot).initJackpotAni ();
            }            
        }

        public void closeJackpotPopup()
        {
            SpinData sp = CGameManager.Instance.CurrentSpinData;
            // Each pay on the DI jackpot line updates one display at index 3 - bucks, set to 90%
            // of prog and truncated. Example: bucks 1 with prog 1000 sets display 2 to 900.
            for (int i = 0; i < sp.pays.Length; i++)
            {
                if (sp.pays[i].line == (int)CJackpotManager.JACKPOT_WIN.DI)
                {
                    int jpIndex = 3 - sp.pays[i].bucks;
                    (Slot as WRSlot).JackPotTextAnimation[jpIndex].setCurrent((ulong)(sp.pays[i].prog * 0.9));
                }
            }
        }

        public override void onStartEffect(int Type)
        {
            // Both flags are reset first, then each is set only if its track was playing and got
            // stopped, so onEndEffect restarts exactly those tracks.
            IsFreeGameBG = false;
            IsMainGmaeBG = false;
            if (SoundPlayer.Instance.IsSoundPlaying("FreeGame_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("FreeGame_BGM");
                IsFreeGameBG = true;
            }
            if( SoundPlayer.Instance.IsSoundPlaying("Main_BGM"))
            {
                SoundPlayer.Instance.SoundStopByName("Main_BGM");
                IsMainGmaeBG = true;
            }
        }

        public override void OnEffectHide(int value)
        {
			// After a level-up popup, the hide waits 1.5 s if UnLockKind is above 0 or respin is
			// 1, else 3.5 s. Without that popup it waits 0.5 s.
			if ((Slot as WRSlot).isLevelUpPopup) {
				float delayTime = 0;
				SpinData sp = CGameManager.Instance.CurrentSpinData;
				if (sp.UnLockKind > 0 || sp.respin == 1)
				{
					delayTime = 1.5f;
				}
				else {
					delayTime = 3.5f;
				}
				StartCoroutine (SlotEffectHide (value, delayTime));
			} else {
				StartCoroutine(SlotEffectHide(value, 0.5f));
			}
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            // Delays of 0.01 s or less skip the wait, so the body runs as soon as the coroutine
            // starts.
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            // Code 6 clears its counter, sets EffectActive to 10, ends the result state and calls
            // OnButtonSpin("next") to go on to the next spin.
            if (value == 6)
            {
                Slot.EffectCount[value] = 0;
                ++Slot.EffectActive;
                Slot.InEffectShow = false;
                Slot.EffectActive = 10;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
            else if (value == 8) {
				(this.Slot as WRSlot).respinPopup.SetActive (false);
                // Code 8 closes the respin popup, moves to the next effect and clears the level-up
                // flag.
                Slot.EffectCount[value] = 0;
                ++Slot.EffectActive;
                Slot.InEffectShow = false;
				(Slot as WRSlot).isLevelUpPopup = false;
            }
            else if (value == 9) {//RESPIN COMPLETE EFFECT
                // Code 9 clears no counter; it calls OnEffectEnd, ends the result state and starts
                // the next spin.
                Slot.EffectActive = 10;
                Slot.InEffectShow = false;
                OnEffectEnd();
                Slot.InResult = false;
                OnButtonSpin("next");
            } else
            {
                // Every other code clears its own counter and moves EffectActive to the next
                // effect.
                Slot.EffectCount[value] = 0;
                ++Slot.EffectActive;
                Slot.InEffectShow = false;
            }
        }
        
		public override void okBetCallback(JsonData obj)
        {
            ButtonEnable(true);
            UpdateUI(false);
            // progs from the bet response becomes the jackpot list. Display i is set to 90% of
            // list[i], so the list needs at least as many entries as there are displays, and the
            // whole list then goes to setProgressive.
            JsonData progs = obj["progs"];
            long[] list = new long[progs.Count];
            list = JsonMapper.ToObject<long[]>(progs.ToJson());
			for (int i = 0; i < (Slot as WRSlot).JackPotTextAnimation.Count; i++)
            {
				(Slot as WRSlot).JackPotTextAnimation[i].setCurrent((ulong)(list[i] * 0.9));
            }

            (Slot as WRSlot).setProgressive(list);
        }       
        
        private void stopAllAni(GameObject go)
        {
            // Includes inactive children, and deactivates each Animator's GameObject rather than
            // stopping the Animator.
            List<Animator> list = new List<Animator>();
            go.GetComponentsInChildren<Animator>(true, list);
            for (int i = 0; i < list.Count; i++)
            {
                Animator ani = list[i];
                ani.gameObject.SetActive(false);
            }
        }

		public override void OnSpinEnd()
        {
			// Slot cleanup runs first. Dim 0 always clears, and dim 1 clears when the spin is not
			// a respin or when there is a win.
			Slot.OnSpinEnd();
            (Slot as WRSlot).Dimmed [0].SetActive (false);

            SpinData sp = CGameManager.Instance.CurrentSpinData;
			if (sp.respin == 0) {
				(Slot as WRSlot).Dimmed [1].SetActive (false);
			}
			Slot.stopSymbolAni ();


			// For a win, one tween time drives both the balance update and the coin effect.
			// Jackpot wins pass 5 as the last ShowCoin argument and big wins pass -1. Smaller wins
			// only loop the win-count sound.
			if (Slot.GameWin > 0) {
				(Slot as WRSlot).Dimmed [1].SetActive (false);
				UpdateUI(false);
				float tweenTime = getTweenTime(0);
				TopUI.SetCoinBalance ((double)Slot.Balance, 0, tweenTime, false, "Default");
				if (sp != null && sp.jackpot == 1) {
                    onStartEffect(1);
                    CEffect.ShowCoin(sp.isBigwin, tweenTime, 5);
				} else if (sp.isBigwin > 1) {
					CEffect.ShowCoin(sp.isBigwin, tweenTime, -1);
					onStartEffect(1);
				} else if (sp.isBigwin == 1) {
					CEffect.ShowCoin(sp.isBigwin, tweenTime, -1);
					onStartEffect(1);
				}
				else {
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
				}
			}


            // Multiplier and mystery notices are separate popups, and both can open after the same
            // spin.
            if (sp.isChangeMultiplier)
            {
                SlotPopup.Show(SlotPopup.TYPE_MultiplierNotice);
            }
            if (sp.isChangeMystery)
            {
                SlotPopup.Show(SlotPopup.TYPE_MysteryNotice);
            }

            // The debug string is cleared after any base-game spin and after the last free spin,
            // so it stays in place through a free-spin run.
            if (sp != null && sp.isFreeSpin == false)
            {
                CGameManager.Instance.SlotDebugStr = string.Empty;                           
            } else if (sp != null && sp.isFreeSpin == true && sp.isEndFreeSpin == true) {
                CGameManager.Instance.SlotDebugStr = string.Empty;                
            }
		}

		private void showCoin() {
			// Mirrors the win branch of OnSpinEnd but with zero tween time, a first ShowCoin
			// argument of 2, 1 or 0 by win tier, and its own music. isBigwin 2 plays the mega
			// track and values above 2 play the great track.
			SpinData sp = CGameManager.Instance.CurrentSpinData;
			if (Slot.GameWin > 0) {
				if (sp != null && sp.jackpot == 1) {
                    onStartEffect(1);
					CEffect.ShowCoin(2, 0, -1);
					SoundPlayer.Instance.SoundPlayByName("Jackpot BGM", 0, true);
					SoundPlayer.Instance.SoundPlayByName("WinCount", 0, true);
				} else if (sp.isBigwin > 1) {
					CEffect.ShowCoin(1, 0, -1);
					onStartEffect(1);
					if(sp.isBigwin==2) SoundPlayer.Instance.SoundPlayByName("Mega Win BGM", 0, true);
					else SoundPlayer.Instance.SoundPlayByName("Great Win BGM", 0, true);
				} else if (sp.isBigwin == 1) {
					CEffect.ShowCoin(0, 0, -1);
					onStartEffect(1);
					SoundPlayer.Instance.SoundPlayByName("Big Win BGM", 0, true);
				}
			}
		}
    }
}
