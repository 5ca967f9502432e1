/*
 * Plays reel-start sounds and resets the slot display when a spin begins. It does this by handling
 * the static CSlot events while the component is enabled. OnEnable stores the CSlot singleton in
 * slot before it subscribes, so OnSpinBegin can use it, and OnDisable removes the same handlers.
 */
using UnityEngine;



namespace SytaTo.Slot
{
    public class QACallbacks : CSlotCallbacks
    {
        /// <summary>
        /// Counts the normal-spin sounds played so far and rotates the choice through five numbered
        /// reel-spin sound names.
        /// </summary>
        private int cnt;

        public QACallbacks()
        {
        }

        private void OnEnable()
        {
            this.slot = SingletonMonoBehaviour<CSlot>.Instance;
            CSlot.OnSpinBeginSound += new System.Action(this.OnSpinBeginSound);
            CSlot.OnSpinBegin += new System.Action(this.OnSpinBegin);
            CSlot.OnEffectStart += new System.Action(this.OnEffectStart);
        }

        private void OnDisable()
        {
            CSlot.OnSpinBeginSound -= new System.Action(this.OnSpinBeginSound);
            CSlot.OnSpinBegin -= new System.Action(this.OnSpinBegin);
            CSlot.OnEffectStart -= new System.Action(this.OnEffectStart);
        }

        private void OnEffectStart()
        {
        }

        private void OnSpinBegin()
        {
            this.slot.MatchLineHide();
            this.slot.CheckPayTable();
            // The cast throws InvalidCastException unless the CSlot singleton is a QASlot.
            QASlot q = (QASlot)this.slot;
            q.HideWild();
        }

        private void OnSpinBeginSound()
        {
            SpinData spinData = CGameManager.Instance.CurrentSpinData;
            // This is true when there is no spin data, when the spin is neither free nor choice,
            // or when it is the spin that ends free spins. For example, cnt 0 plays Reel_Spin_On1
            // and cnt 6 plays Reel_Spin_On2.
            if (spinData == null || (spinData != null && !(spinData.isFreeSpin || spinData.isChoice) || (spinData != null && spinData.isEndFreeSpin)))
            {
                SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (this.cnt % 5 + 1), 0f, false);
                this.cnt++;
            }
            // The upper bound of 10 is excluded, so 0–4 (5 in 10) plays ReelSpinStart1, 5–8 (4 in
            // 10) plays ReelSpinStart2 and 9 (1 in 10) plays ReelSpinStart3.
            int randnum = UnityEngine.Random.Range(0, 10);
            if (spinData == null || (spinData != null && !(spinData.isFreeSpin || spinData.isChoice) || (spinData != null && spinData.isEndFreeSpin)))
            {
                if (randnum < 5)
                {
                    SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
                }
                else if (randnum < 9)
                {
                    SoundPlayer.Instance.SoundPlayByName("ReelSpinStart2", 0f, false);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("ReelSpinStart3", 0f, false);
                }
            }
            else
            {
                // Free or choice spins that are not the last free spin get one fixed start sound.
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStartFree", 0f, false);
            }
        }
    }
}
