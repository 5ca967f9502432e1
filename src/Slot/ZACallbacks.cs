/*
 * Callbacks for the ZA slot that run when a spin begins. While enabled, they subscribe to the
 * static spin-begin events of CSlot. One handler clears the previous spin's lines and layers and
 * restarts the symbol animations. The other plays the reel-spin sound and a reel-start sound
 * chosen at random.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SytaTo.Slot.Net;

namespace SytaTo.Slot
{
    public class ZACallbacks : CSlotCallbacks
    {
        private ZASlot zaSlot;

        private void OnEnable()
        {
            zaSlot = CSlot.Instance as ZASlot;

            // Every subscription here is removed in OnDisable. Without this, each re-enable would
            // add another copy of the handlers to the static events.
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
        }

        private void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
        }

        private void OnSpinBegin()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            CSlot.Instance.MatchLineHide();
            CSlot.Instance.CheckPayTable();
            // The high wild layer is removed only when the spin data marks the end of free spins.
            // The other two layers are removed on every spin.
            if (sd != null && sd.isEndFreeSpin)
            {
                ((CSlot.Instance as ZASlot) as ZASlot).removeWildHighLayer();
            }
            (CSlot.Instance as ZASlot).removeWildHigh1Layer();
            (CSlot.Instance as ZASlot).removeWinboxLayer();
            ((CSlot.Instance as ZASlot) as ZASlot).addSymbolAniPlay();
        }

        private void OnSpinBeginSound()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            // An index above 7 goes back to 0. n runs from 1 to 4; for example, index 5 gives n =
            // 2 and "Reel_Spin_On2". This method never changes the index itself.
            if (zaSlot.startOnSoundIndex > 7)
            {
                zaSlot.startOnSoundIndex = 0;
            }
            int n = (zaSlot.startOnSoundIndex % 4) + 1;
            if (sd == null)
            {
                SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + n.ToString());
            }
            else if(sd != null && ((!sd.isFreeSpin && !sd.initFreeSpin) || sd.isEndFreeSpin) )
            {
                SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + n.ToString());
            }

            // count goes up by one for each of "ReelSpinStart2" and "ReelSpinStart3" that
            // CheckByName finds. Random.Range excludes its upper bound, so a count of 3 picks
            // index 0 to 2, which gives "ReelSpinStart1" to "ReelSpinStart3".
            int count = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                count += 1;
            }

            if(SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
                count += 1;

            int value = UnityEngine.Random.Range(0, count);

            if(count > 1)
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (value + 1));
            else
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1");
        }
    }
}
