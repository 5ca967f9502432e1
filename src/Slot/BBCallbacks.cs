/*
 * Connects the slot's spin-begin events to this machine's own reactions while the component is
 * enabled. OnEnable caches the slot singleton and subscribes; OnDisable unsubscribes the same
 * handlers, so a disabled object gets no callbacks. On spin begin, shown win lines are cleared and
 * the dim overlay and top animation are stopped. A reel-spin sound and a start sound are also
 * picked at random from whichever numbered variants exist.
 */
using UnityEngine;
using SytaTo;
using SytaTo.Slot;

namespace SytaTo.Slot
{
	public class BBCallbacks : CSlotCallbacks {
		
		void OnEnable() {
			slot = CSlot.Instance;
			
			CSlot.OnSpinBegin += OnSpinBegin;
			CSlot.OnSpinBeginSound += OnSpinBeginSound;

		}
		
		void OnDisable() {
			CSlot.OnSpinBegin -= OnSpinBegin;
			CSlot.OnSpinBeginSound -= OnSpinBeginSound;

		}
		
		/// <summary>
		/// Casts to BBSlot and BBGame, so these handlers work only when the slot and game
		/// singletons are those types.
		/// </summary>
		void OnSpinBegin() {
			slot.MatchLineHide ();
			slot.CheckPayTable ();

			(slot as BBSlot).Dimmed.SetActive (false);
			(CGame.Instance as BBGame).stopTopAni ();
		}

		void OnSpinBeginSound() {
			SpinData sd = CGameManager.Instance.CurrentSpinData;
			
			// Counts how many numbered spin loops exist. For example, if only Reel_Spin_On2
			// exists, rndSpin is 2 and random is 0 or 1, giving Reel_Spin_On1 or Reel_Spin_On2.
			int rndSpin = 1;
			if (SoundPlayer.Instance.CheckByName ("Reel_Spin_On2")) {
				rndSpin++;
			}
			if (SoundPlayer.Instance.CheckByName ("Reel_Spin_On3")) {
				rndSpin++;
			}
			int random = Random.Range(0, rndSpin);
			// The looping spin sound starts only with no spin data, in the base game outside a
			// choice, or on the last free spin.
			if (sd == null || (sd != null && (!sd.isFreeSpin && !sd.isChoice) || sd.isEndFreeSpin)) {
				if ( rndSpin > 1 ) {
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On"+(random+1), 0f, true);
					// Stores the chosen loop name so other code can find the playing sound later,
					// as TFGame.PlaySoundAcc does when it mutes it.
					slot.reelSpinSoundName = "Reel_Spin_On"+(random+1);
				} else {
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
					slot.reelSpinSoundName = "Reel_Spin_On1";
				}
			}

			int rndReel = 1;
			if(SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
			{
				rndReel++;
			}
			if(SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
			{
				rndReel++;
			}
			random = Random.Range(0, rndReel);		
			if ( rndReel > 1 ) {
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart"+(random+1));
			} else {
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1");
			}

		}
	}
}
