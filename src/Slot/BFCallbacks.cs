/*
 * Slot callbacks that hook the static CSlot spin-begin events while the component is enabled. When
 * a spin starts, they reset wild sprites, recheck the pay table, hide the match lines and set
 * lighting mode 2. They also pick a random reel-spin loop and a start sound from whichever
 * numbered variants SoundPlayer has.
 */
using System;
using UnityEngine;
namespace SytaTo.Slot
{
    public class BFCallbacks : CSlotCallbacks
    {
        void OnEnable()
        {
            // Caches the slot singleton in the inherited field before the handlers that use it can
            // fire.
            slot = SingletonMonoBehaviour<CSlot>.Instance;
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;

        }
        void OnDisable()
        {
            // CSlot's events are static, so unsubscribing here keeps a re-enabled component from
            // having its handlers run twice per spin.
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
        }

        void OnEffectStart()
        {

        }

        void OnSpinBegin()
        {
            (slot as BFSlot).initWildSprite();
            slot.CheckPayTable();
            slot.MatchLineHide();
            (slot as BFSlot).setlightingEffect(2);
            BFGames game = ((BFGames)SingletonMonoBehaviour<CGame>.Instance);
        }

        void OnSpinBeginSound()
        {
            SpinData mdata = CGameManager.Instance.CurrentSpinData;
            // rand counts the available variants: variant 1 is assumed, and each of variants 2 and
            // 3 adds one if SoundPlayer has it.
            int rand = 1;

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
                rand++;

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
                rand++;

            // Random.Range with int bounds excludes the upper bound, so with rand 3 the index is 0
            // to 2 and names Reel_Spin_On1 to Reel_Spin_On3.
            int randIndex = UnityEngine.Random.Range(0, rand);

            // && binds tighter than ||, so the looping spin sound starts with no spin data, on an
            // ordinary spin that is neither free nor choice, or on the spin that ends free spins.
            if (mdata == null || (mdata != null && !mdata.isFreeSpin && !mdata.isChoice || mdata.isEndFreeSpin))
            {
                if (rand > 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (randIndex + 1), 0f, true);
                    // The chosen name is stored on the slot so the same loop can be addressed by
                    // name later.
                    slot.reelSpinSoundName = "Reel_Spin_On" + (randIndex + 1);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                }

            }


            rand = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
                rand++;

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
                rand++;

            randIndex = UnityEngine.Random.Range(0, rand);

            // The start sound uses the same variant count, but it always plays and does not loop.
            if (rand > 1)
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (randIndex + 1), 0f, false);
            else
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);




        }
    }
}
