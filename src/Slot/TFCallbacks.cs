/*
 * Plugs spin-start behaviour into the shared slot events. Handlers are added in OnEnable and
 * removed in OnDisable, so re-enabling never doubles them. At spin start the dim overlay is
 * hidden, the pay table is checked and highlights are cleared. Random reel-loop and spin-start
 * sounds are then picked from the variants that exist.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using SytaTo.Slot;

namespace SytaTo.Slot
{
	public class TFCallbacks : CSlotCallbacks
	{
		public TFCallbacks ()
		{
		}

		[HideInInspector]
		void OnEnable ()
		{
			slot = SingletonMonoBehaviour<CSlot>.Instance;
			CSlot.OnSpinBeginSound += OnSpinBeginSound;
			CSlot.OnSpinBegin += OnSpinBegin;
			CSlot.OnEffectStart += OnEffectStart;

		}

		void OnDisable ()
		{
			CSlot.OnSpinBeginSound -= OnSpinBeginSound;
			CSlot.OnSpinBegin -= OnSpinBegin;
			CSlot.OnEffectStart -= OnEffectStart;
		}

		void OnEffectStart ()
		{
		}

		void OnSpinBegin ()
		{
			(slot as TFSlot).Dimmed.SetActive (false);
			slot.CheckPayTable ();
			slot.MatchLineHide ();
		}

		void OnSpinBeginSound ()
		{
			SpinData say = CGameManager.Instance.CurrentSpinData;

			// Counts available loop variants, 1 to 3; Range's upper bound is exclusive, so the
			// picked index stays within the count.
			int rolling = 1;
			if (SoundPlayer.Instance.CheckByName ("Reel_Spin_On2")) {
				rolling++;
			}
			if (SoundPlayer.Instance.CheckByName ("Reel_Spin_On3")) {
				rolling++;
			}
			int rindex = UnityEngine.Random.Range (0, rolling);
			// The looping reel sound plays only outside free or choice spins, or on the last free
			// spin, or when there is no spin data.
			if (say == null || (!say.isFreeSpin && !say.isChoice) || say.isEndFreeSpin) {
				if (rolling > 1) {
					SoundPlayer.Instance.SoundPlayByName ("Reel_Spin_On" + (rindex + 1), 0, true);
					slot.reelSpinSoundName = "Reel_Spin_On" + (rindex + 1);
				} else {
					SoundPlayer.Instance.SoundPlayByName ("Reel_Spin_On1", 0, true);
					slot.reelSpinSoundName = "Reel_Spin_On1";
				}
			}

			// Start sounds use the same variant-count rule but play once.
			int tilUnitType = 1;
			if (SoundPlayer.Instance.CheckByName ("ReelSpinStart2")) {
				tilUnitType++;
			}
			if (SoundPlayer.Instance.CheckByName ("ReelSpinStart3")) {
				tilUnitType++;
			}
			int index = UnityEngine.Random.Range (0, tilUnitType);
			if (tilUnitType > 1) {
				SoundPlayer.Instance.SoundPlayByName ("ReelSpinStart" + (index + 1), 0, false);
			} else {
				SoundPlayer.Instance.SoundPlayByName ("ReelSpinStart1", 0, false);
			}
		}


	}
}
