/*
 * Adapts the base game to a three-reel layout. It routes effect numbers to their displays, moves
 * the effect queue forward as each effect hides, and tracks scatters reel by reel as reels stop.
 * OnReelStop sets two chained flags that control the scatter sounds. PlaySoundAcc reads the second
 * flag to swap the spin sound for an acceleration loop. The Title object is hidden while the pay
 * table is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SytaTo.Networking;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class CWGame : CGame
    {
        public CWFreespin freegame;

        /// <summary>
        /// Set when reel 0 stops with a scatter in a counted row; activeScatter1 is set only if
        /// reel 1 then also shows one. Both are cleared when reel 0 stops.
        /// </summary>
        private bool activeScatter;
        private bool activeScatter1;

        public GameObject reelAccel;

        public override void OnEffectShow(int value)
        {
            base.OnEffectShow(value);
            switch (value)
            {
                case (int)CWSlot.E_EFFECT.MEGAWIN:
                    CEffect.Show(value);
                    break;
                case (int)CWSlot.E_EFFECT.RETNRIGGERING:
                case (int)CWSlot.E_EFFECT.ENDFREEGAME:
                case (int)CWSlot.E_EFFECT.BEGINFRESPIN:
                    CWFreespin.Show(value);
                    break;
            }
        }

        public override IEnumerator SlotEffectHide(int value, float fDelay)
        {
            if (fDelay > 0.01f)
            {
                yield return new WaitForSeconds(fDelay);
            }

            // Clears this effect's pending flag and moves EffectActive to the next index of the
            // sequence that CheckWin starts at 0.
            Slot.EffectCount[value] = 0;
            Slot.EffectActive += 1;
            Slot.InEffectShow = false;

            // The free-spin intro ends the sequence early: EffectActive jumps to 9, past every
            // E_EFFECT value, and the next spin is requested.
            if (value == (int)CWSlot.E_EFFECT.BEGINFRESPIN)
            {
                Slot.EffectActive = 9;
                Slot.InResult = false;
                OnButtonSpin("next");
            }
        }

        public override void PlaySoundAcc(int value)
        {
            switch (value)
            {
                // Only the stop signal for reel 1 starts the acceleration loop, and only when
                // scatters were counted on reels 0 and 1; the regular spin sound is muted, not
                // stopped.
                case 1:
                    if (activeScatter1)
                    {
                        if (SoundPlayer.Instance.IsSoundPlaying(Slot.reelSpinSoundName))
                            SoundPlayer.Instance.SoundMute(Slot.reelSpinSoundName, true);

                        SoundPlayer.Instance.SoundPlayByName("Reel_Acc", 0f, true);
                    }
                    break;
            }
        }

        public override void OnReelStop(int value)
        {
            var spd = m_gm.CurrentSpinData;
            reelAccel.SetActive(false);

            if(value == 0)
            {
                activeScatter = false;
                activeScatter1 = false;
            }

            // The acceleration marker is hidden at every stop and shown again only when reel 1
            // stops and ScatterCheck set isAccel.
            if((Slot as CWSlot).isAccel)
                if (value == 1)
                    reelAccel.SetActive(true);

            // syms holds three values per row, so j % 3 is the reel and j / 3 the row; rows 0 and
            // 4 are skipped, as in CWSlot.ScatterCheck. For example, scatters on reels 0 and 2
            // play one sound, because reel 2 counts only after reels 0 and 1 both did.
            for (int j = 0; j < spd.symn; ++j)
            {
                if(value == j % 3)
                {
                    if (j / 3 == 0 || j / 3 == 4)
                        continue;

                    if(IsScatter(spd.syms[j]))
                    {        
                        if(j % 3 == 0)
                        {
                            activeScatter = true;
                            SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0f, false);
                        }
                        if (activeScatter && j % 3 == 1)
                        {
                            activeScatter1 = true;
                            SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0f, false);
                        }  
                        if (activeScatter && activeScatter1 && j % 3 == 2)
                        {
                            SoundPlayer.Instance.SoundPlayByName("ScatterSymbol", 0f, false);
                        }
                    }
                }
            }

            base.OnReelStop(value);
        }

        public bool IsScatter(int sym)
        {
            return sym == 514 || sym == 520 || sym == 528;
        }

        public override void OnButtonPayTable()
        {
            base.OnButtonPayTable();

            ObjectUtil.Find(this.gameObject, "Title", true).SetActive(false);
        }

        public override void closePayTables()
        {
            base.closePayTables();

            ObjectUtil.Find(this.gameObject, "Title", true).SetActive(true);
        }
    }
}
