/*
 * Game controller that routes effect codes to popups, handles bet confirmations with several
 * progressive jackpots, and gives scatter and acceleration feedback as reels stop. OnReelStop runs
 * for each stopping reel. It sets activeScatter when a butterfly lands on reel 0 and
 * activeScatter1 when reel 1 follows. PlaySoundAcc reads activeScatter1 to start the acceleration
 * effect, which is cleared when reel 2 stops. SlotEffectHide clears an effect once its popup
 * closes and, after a free-game win, requests the next spin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SytaTo;
using SytaTo.OBTARO.Constant;
using DG.Tweening;
using OBTARO.Utils;

namespace SytaTo.Slot {
	public class BPGame : CGame {
		public BPFreespin freegame;

		bool activeScatter = false;
		bool activeScatter1 = false;

    public GameObject[] AnyAnimation;

    public GameObject reelAccel;

		public override void initSlot() {
			base.initSlot();
      reelAccel.SetActive(false);
      HideAnyAnimation();
		}

    /// <summary>
    /// Turns off every extra animation and turns every jackpot display of the BPSlot back on.
    /// </summary>
    public void HideAnyAnimation() {
      for(int i = 0; i < AnyAnimation.Length; i++) {
        AnyAnimation[i].SetActive(false);
      }
      BPSlot myRef = (BPSlot)Slot;
      for(int i = 0; i < myRef.JackpotUI.Count; i++) {
        myRef.JackpotUI[i].gameObject.SetActive(true);
      }
    }

		public override void OnEffectShow(int value) {
			if (value == 2 || value == SpinData.WIN_BIG) {
				CEffect.Show(value);
			} 
			else if (value == SpinData.WIN_FREE_GAME || value == SpinData.BONUS_MORE_FREE_GAME || value == SpinData.ENDOF_FREE_GAME) {
				BPFreespin.Show(value);
			}
			else if (value == SpinData.BONUS_START) {
				SlotPopup.Show(SpinData.BONUS_START);
			}
			else if (value == SpinData.WIN_JACKPOT) {
				SlotPopup.Show((int)SpinData.WIN_JACKPOT);
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay) {
			if (fDelay > 0.01f) {
				yield return new WaitForSeconds(fDelay);
			}

			// Clearing the count marks this effect as done, and EffectActive moves on. For a
			// free-game win the sequence jumps ahead and a "next" spin is requested.
			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
			if (value == SpinData.WIN_FREE_GAME) {
				Slot.EffectActive = 9;
				Slot.InResult = false;

				OnButtonSpin("next");
			}
		}

		public override void okBetCallback(LitJson.JsonData obj) {
			// Responses are ignored while GameKind is below 1.
			if (CGameManager.Instance.GameKind < 1) {
				return;
			} else {
				_endTime = Time.realtimeSinceStartup - _startTime;

				AppLogEvent.Instance.SlotLevelOfBetEvent(CGameManager.Instance.GameKind, 
					CGameManager.Instance.BetchansIndex, 
					Slot.Bet + 1,
					(long)Slot.RealBet,
					Slot.Line,
					_endTime);

				ButtonEnable(true);
				UpdateUI(false);

				// Counters are filled in reverse. With three counters, counter 0 gets arrProgs[2]
				// and counter 2 gets arrProgs[0], each starting at 90% of that value before
				// setProgressive runs.
				LitJson.JsonData progs = obj["progs"];
				long[] arrProgs = new long[progs.Count];
				arrProgs = LitJson.JsonMapper.ToObject<long[]>(progs.ToJson());

				for (int i = 0; i < (Slot as BPSlot).JackPotTextAnimation.Count; i++) {
					(Slot as BPSlot).JackPotTextAnimation[i].setCurrent((ulong)(arrProgs[(Slot as BPSlot).JackPotTextAnimation.Count - (i + 1)] * 0.9));
				}
				(Slot as BPSlot).setProgressive(arrProgs);
			}
		}

		public override void PlaySoundAcc(int value) {
      if(value != 1) {
        return;
      }
      // Runs only for value 1, and only after butterflies were seen on reels 0 and 1. It mutes the
      // spin sound and starts the looped acceleration sound and effect.
      if(activeScatter1) {
        if(SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName)) {
          SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
        }
        SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0, true);
        reelAccel.SetActive(true);
        (Slot as BPSlot).ReelAcc();
      }

    }

    public override void onEndEffect(int Type) {
      Slot.InEffectPopup = false;
			if (IsFreeGameBG) {
        Slot.InEffectPopup = false;
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
				IsFreeGameBG = false;
			}

			(Slot as BPSlot).initJackpotAni();
		}

		public override void OnReelStop(int value) {
			SpinData sd = m_gm.CurrentSpinData;
			if (sd == null) return;

			// Reel 0 stopping starts a fresh round of scatter tracking.
			if (value == 0) {
				activeScatter = false;
				activeScatter1 = false;
			}

      if(value == 2) {
        reelAccel.SetActive(false);
        SoundPlayer.Instance.SoundStopByName("Reel_Acc");
      }
      // syms holds three entries per row, so i % 3 is the reel. Only the column of the reel that
      // just stopped is checked, and each later flag needs the earlier one.
      for (int i = 0; i < sd.symn; ++i) {
				if (i % 3 == value) {
					if(sd.syms[i] == (int)SpinData.SYMBOL.BUTTERFLY) {
						if (i % 3 == 0) {
							activeScatter = true;
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol1", 0);
						}

						if (activeScatter && i % 3 == 1) {
							activeScatter1 = true;
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol2", 0);
						}

						if (activeScatter && activeScatter1 && i % 3 == 2) {
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol3", 0);
						}
					}
				}
			}
			
			base.OnReelStop(value);
		}
	}
}
