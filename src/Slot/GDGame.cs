/*
 * Game controller that adds jet-scatter tracking, reel-stop sounds, acceleration and a single
 * progressive jackpot on top of CGame. OnReelStop checks the stopping reel's column, setting
 * activeScatter for reel 0 and activeScatter1 for reel 1. PlaySoundAcc uses activeScatter1 to
 * start the acceleration effect; reel 2's stop hides it and OnSpinEnd silences its sound. Popups
 * are picked after the base handler runs, and SlotEffectHide or BonusWheelEnd mark an effect as
 * done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SytaTo.OBTARO.Constant;
using DG.Tweening;
using OBTARO.Utils;

namespace SytaTo.Slot {
	public class GDGame : CGame {
		public GDFreespin freegame;

		bool activeScatter = false;
		bool activeScatter1 = false;

    public GameObject reelAccel;

    public override void initSlot() {
      base.initSlot();
      reelAccel.SetActive(false);
    }

		public override void OnEffectShow(int value) {
			// The base handler runs first, then this game adds its own popups.
			base.OnEffectShow(value);

			if (value == SpinData.WIN_BIG) {
				CEffect.Show(value);
			} else if (value == SpinData.WIN_FREE_GAME || value == SpinData.ENDOF_FREE_GAME) {
				GDFreespin.Show(value);
			}
		}

		public override IEnumerator SlotEffectHide(int value, float fDelay) {
			if (fDelay > 0.01f) {
				yield return new WaitForSeconds(fDelay);
			}

			Slot.EffectCount[value] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
			if (value == SpinData.WIN_FREE_GAME) {
				Slot.EffectActive = 9;
				Slot.InResult = false;

				OnButtonSpin("next");
			}
		}

		/// <summary>
		/// Does the same bookkeeping as SlotEffectHide for the free-game effect, but without
		/// waiting or requesting the next spin.
		/// </summary>
		public void BonusWheelEnd() {
			Slot.EffectCount[SpinData.WIN_FREE_GAME] = 0;
			Slot.EffectActive++;
			Slot.InEffectShow = false;
		}

    public override void PlaySoundAcc(int value) {
      if(value != 1) {
        return;
      }
      if(activeScatter1) {
        if(SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName)) {
          SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);
        }
        // OnSpinEnd stops this sound if it is still playing.
        SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0);
        reelAccel.SetActive(true);
      }
    }

		public override void OnReelStop(int value) {
      SpinData data = m_gm.CurrentSpinData;
      // ReelStop1 plays during free spins or while Reel_Spin_On1 is still playing. Otherwise
      // ReelStop2 plays.
      if(data.isFreeSpin) {
        SoundPlayer.Instance.SoundPlayByName("ReelStop1", 0);
      }else if(SoundPlayer.Instance.IsSoundPlaying("Reel_Spin_On1")) {
        SoundPlayer.Instance.SoundPlayByName("ReelStop1", 0);
      } else {
        SoundPlayer.Instance.SoundPlayByName("ReelStop2", 0);
      }
      SpinData sd = m_gm.CurrentSpinData;
      if(value == 2) {
        reelAccel.SetActive(false);
      }
			if (value == 0) {
				activeScatter = false;
				activeScatter1 = false;
			}

			for (int i = 0; i < sd.symn; ++i) {
				if (i % 3 == value) {
					// i / 3 is the row, so rows 0 and 4 are skipped. For example, i = 7 is reel 1,
					// row 2, and is checked.
					if (i / 3 == 0 || i / 3 == 4) {
						continue;
					}

					// Each flag needs the flag of the reel before it, so only an unbroken run of
					// scatters from reel 0 plays sounds and the waiting animation.
					if (IsScatter(sd.syms[i])) {
						if (i % 3 == 0) {
							activeScatter = true;
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0);
							(Slot as GDSlot).playScatterSymbolAni(value);
						}

						if (activeScatter && i % 3 == 1) {
							activeScatter1 = true;
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0);
							(Slot as GDSlot).playScatterSymbolAni(value);
						}

						if (activeScatter && activeScatter1 && i % 3 == 2) {
              SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0);
							(Slot as GDSlot).playScatterSymbolAni(value);
						}
					}
				}
			}
			base.OnReelStop(value);
		}

    public override void OnSpinEnd() {
      base.OnSpinEnd();
      if (SoundPlayer.Instance.IsSoundPlaying("Reel_Acc")) {
        SoundPlayer.Instance.SoundStopByName("Reel_Acc");
      }
    }

		public override void okBetCallback(LitJson.JsonData obj) {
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

				LitJson.JsonData progs = obj["progs"];
				long[] arrProgs = new long[progs.Count];
				// Only the first progressive value is used, and the counter starts at 90% of it.
				arrProgs = LitJson.JsonMapper.ToObject<long[]>(progs.ToJson());

				(Slot as GDSlot).JackPotTextAnimation.setCurrent((ulong)(arrProgs[0] * 0.9));
				(Slot as GDSlot).setProgressive(arrProgs);
			}
		}

		/// <summary>
		/// Only the jet symbol counts as a scatter.
		/// </summary>
		public bool IsScatter(int sym) {
      return sym == (int)SpinData.SYMBOL.JET;
    }

    /// <summary>
    /// Refreshes the jackpot count-up and, if the free-game background music is pending, starts it
    /// looped and clears the flag.
    /// </summary>
    public override void onEndEffect(int Type) {
      Slot.InEffectPopup = false;

			(Slot as GDSlot).initJackpotAni();

			if (IsFreeGameBG) {
        Slot.InEffectPopup = false;
				SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 0, true);
				IsFreeGameBG = false;
			}
		}
	}
}
