/*
 * Hooks the slot's static spin-start events to reset this slot's per-spin bonus state and to pick
 * reel sounds at random among the variants that exist. OnEnable caches the slot singleton and
 * subscribes both handlers, and OnDisable removes them, so a disabled object stops receiving them.
 */
using DG.Tweening;
using SytaTo.Common;
using SytaTo.Config;
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
    public class BCCallbacks : CSlotCallbacks
    {
        new void OnEnable()
        {
            slot = SingletonMonoBehaviour<CSlot>.Instance;

            CSlot.OnSpinBegin += OnSpinBegin;
            CSlot.OnSpinBeginSound += OnSpinBeginSound;
        }

        new void OnDisable()
        {
            CSlot.OnSpinBegin -= OnSpinBegin;
            CSlot.OnSpinBeginSound -= OnSpinBeginSound;
        }

        /// <summary>
        /// Runs at each spin start and clears the previous spin's bonus coin win, wild sound flag,
        /// bonus symbol animations and match lines.
        /// </summary>
        private void OnSpinBegin()
        {
            slot.CheckPayTable();

            ((BCSlot)slot).bonusWinCoin = 0;
            ((BCSlot)slot).isWildAniSound = false;
            ((BCSlot)slot).stopBonusSymbolAni(-1);

            slot.MatchLineHide();
        }
        
        private void OnSpinBeginSound()
        {
            SpinData data = CGameManager.Instance.CurrentSpinData;

            // cnt counts the loop variants present, 1 to 3; Random.Range with ints excludes the
            // maximum, so rnd is 0 to cnt-1, e.g. cnt 3 picks On1, On2 or On3.
            int cnt = 1;

            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On2"))
                cnt++;
            if (SoundPlayer.Instance.CheckByName("Reel_Spin_On3"))
                cnt++;

            int rnd = Random.Range(0, cnt);

            if (data == null)
            {
                if (cnt > 1)
                {
                    // The chosen name is stored because BCGame.PlaySoundAcc mutes the looping
                    // sound by this name.
                    slot.reelSpinSoundName = "Reel_Spin_On" + (rnd + 1);
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (rnd + 1), 0, true);
                }
                else
                {
                    slot.reelSpinSoundName = "Reel_Spin_On1";
                    SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0, true);
                }
            }
            else
            {
                // No new loop starts while a free-spin series is running; it starts on normal
                // spins and on the spin that ends free spins.
                if (!data.isFreeSpin || data.isEndFreeSpin)
                {
                    if (cnt > 1)
                    {
                        slot.reelSpinSoundName = "Reel_Spin_On" + (rnd + 1);
                        SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On" + (rnd + 1), 0, true);
                    }
                    else
                    {
                        slot.reelSpinSoundName = "Reel_Spin_On1";
                        SoundPlayer.Instance.SoundPlayByName("Reel_Spin_On1", 0, true);
                    }
                }
            }
            
            // The one-shot start sound picks its variant the same way, but it plays on every spin,
            // free or not.
            cnt = 1;

            if (SoundPlayer.Instance.CheckByName("ReelSpinStart2"))
                cnt++;
            if (SoundPlayer.Instance.CheckByName("ReelSpinStart3"))
                cnt++;

            rnd = Random.Range(0, cnt);

            if (cnt > 1)
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart" + (rnd + 1), 0, false);
            else
                SoundPlayer.Instance.SoundPlayByName("ReelSpinStart1", 0, false);
        }
    }
}
