/*
 * Subscribes to the slot's static spin-begin events while enabled and unsubscribes when disabled,
 * so a disabled instance receives no further callbacks. At spin start one handler resets the
 * DRSlot's per-spin visual state, and the other plays one of up to three reel-start sound
 * variants.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class DRCallbacks : CSlotCallbacks
    {
        private DRSlot drSlot;

        public DRCallbacks()
        {
        }

        private void OnEnable()
        {
            // OnSpinBegin relies on this cast having found a DRSlot.
            drSlot = SingletonMonoBehaviour<CSlot>.Instance as DRSlot;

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
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            SingletonMonoBehaviour<CSlot>.Instance.MatchLineHide();
            SingletonMonoBehaviour<CSlot>.Instance.CheckPayTable();
            drSlot.isCheckBigSymbol = false;
            drSlot.removeStackSymLayer();
            drSlot.removeWinBoxLayer();
            drSlot.isScatterReel = false;
        }

        private void OnSpinBeginSound()
        {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            // Counts the variants present. Range's upper bound is exclusive, so with both extra
            // clips soundCnt is 3, idx is 0 to 2, and the clip played is ReelSpinStart1 to
            // ReelSpinStart3.
            int soundCnt = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
                soundCnt++;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
                soundCnt++;
            
            int idx = UnityEngine.Random.Range(0, soundCnt);
            if (soundCnt > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (idx + 1), 0, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false);
            }
        }
    }
}
