/*
 * Hooks per-spin behaviour for this slot variant into CSlot's static events while the component is
 * enabled, and removes the same handlers when it is disabled so that re-enabling does not register
 * them twice. At spin start it hides match lines, rechecks the pay table and resets the WJSlot and
 * WJGame per-spin flags. At spin-start sound time it picks one of up to three loop sounds and one
 * of up to three start sounds at random.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class WJCallbacks : CSlotCallbacks
    {
        void OnEnable()
        {
            // slot is captured when the component is enabled, so it refers to whatever
            // CSlot.Instance was at that moment.
            slot = CSlot.Instance;

            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnEffectStart += OnEffectStart;
        }

        void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnEffectStart -= OnEffectStart;
        }

		void OnEffectStart()
		{
		}

		void OnSpinBegin()
		{
			slot.MatchLineHide();
			slot.CheckPayTable();

            (CSlot.Instance as WJSlot).skipAddSymbolSound = true;
            (CSlot.Instance as WJSlot).isFreeSpin = false;
            (CSlot.Instance as WJSlot).changeFreeSym();
            (CSlot.Instance as WJSlot).skipAdd = false;

            (CSlot.Instance as WJSlot).istReelMinimumRotateDistance = true;
            (CGame.Instance as WJGame).isPickEnd = false;
        }

		void OnSpinBeginSound()
		{
			SpinData data = CGameManager.Instance.CurrentSpinData;
			// The variant count starts at 1 and grows by one for each extra sound found;
			// Random.Range on ints excludes the upper bound, so with only "Reel_Spin_On2" present
			// the count is 2 and On1 or On2 is played.
			int nReelSpinMax = 1;
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
			{
				nReelSpinMax++;
			}
			if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
			{
				nReelSpinMax++;
			}
			int nReelSpin = Random.Range(0, nReelSpinMax);
			// The loop sound plays when there is no spin data, when the spin is neither free nor a
			// choice round, or when the free spins end.
			if (data == null ||
                (data != null && (!(data.isFreeSpin || data.isChoice)) || data.isEndFreeSpin))
			{
				// Free일때는 해당 소리가 나지 않도록.
				if (nReelSpinMax > 1)
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + ( nReelSpin + 1 ), 0f, true);
				}
				else
				{
					SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
				}
			}

			int nReelSpinSwitchMax = 1;
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
			{
				nReelSpinSwitchMax++;
			}
			if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
			{
				nReelSpinSwitchMax++;
			}
			nReelSpin = Random.Range(0, nReelSpinSwitchMax);
			if (nReelSpinSwitchMax > 1)
			{
				// The start sound plays once without looping, while the spin sound above loops.
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + ( nReelSpin + 1 ), 0f, false);
			}
			else
			{
				SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
			}
        }
    }
}
