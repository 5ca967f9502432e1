/*
 * Subscribes to the slot's static spin events while enabled: at spin start it refreshes the pay
 * table, hides match lines and clears the win-check and pick-end flags, and it plays a random
 * looping reel sound and a one-shot start sound from whichever numbered variants exist.
 */
namespace SytaTo.Slot
{
    public class IGCallbacks : CSlotCallbacks
    {
        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the static events from calling
            // a disabled component.
            slot = SingletonMonoBehaviour<CSlot>.Instance;
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
            CSlot.OnSpinBegin += OnSpinBegin;
        }

        void OnDisable()
        {
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
            CSlot.OnSpinBegin -= OnSpinBegin;
        }

        void OnSpinBegin()
        {
            slot.CheckPayTable();
            slot.MatchLineHide();
            (slot as IGSlot).isCheckWin = false;
            (SingletonMonoBehaviour<CGame>.Instance as IGGame).isPickEnd = false;
        }

        void OnSpinBeginSound()
        {
            SpinData iGSpinData = CGameManager.Instance.CurrentSpinData;
            // Starts at 1 and adds one per extra variant found; with all three present
            // Random.Range(0, 3) yields 0 to 2, naming Reel_Spin_On1 to Reel_Spin_On3.
            int randCount = 1;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
            {
                randCount++;
            }
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
            {
                randCount++;
            }
            int rand = UnityEngine.Random.Range(0, randCount);
            // The looping reel sound plays only with no spin data, on a spin neither free nor a
            // choice, or on the spin ending free spins.
            if (iGSpinData == null || (iGSpinData != null && (!iGSpinData.isFreeSpin && !iGSpinData.isChoice || iGSpinData.isEndFreeSpin)))
            {
                if (randCount > 1)
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (rand + 1), 0f, true);
                }
                else
                {
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0f, true);
                }
            }

            int randCount2 = 1;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
            {
                randCount2++;
            }
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
            {
                randCount2++;
            }
            // The start sound uses the same variant choice but plays once.
            rand = UnityEngine.Random.Range(0, randCount2);
            // 스핀사운드
            if (randCount2 > 1)
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (rand + 1), 0f, false);
            }
            else
            {
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0f, false);
            }
        }
    }
}
