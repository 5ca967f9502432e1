/*
 * Supplies three fixed reel strips and the result bookkeeping. CheckWin credits the pay at once
 * and raises flags in EffectCount, which the game works through starting from the normal effect. A
 * free-spin start also seeds FreeSpinTotalWins. StartMissFreeSpin opens the bonus game when the
 * spin data reports a pending free game.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace SytaTo.Slot
{
    /// <summary>
    /// 심볼 이벤트 처리
    /// </summary>
    public class MFSlot : CSlot
    {
        /// <summary>
        /// Filler placed at every odd index of each strip.
        /// </summary>
        public const int MF_BLANK = 32768;


        public override void StartMissFreeSpin(SpinData sd)
        {
            // Enters result mode with the free-game effect active, then opens the bonus game with
            // value 9.
            if (sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
            {
                InResult = true;
                EffectActive = (int)Symbol.freegame;
                InEffectShow = true;
                SingletonMonoBehaviour<CBottomUI>.Instance.AnimationHide();
                MFBonusGame.Show(9);
            }
        }

        /// <summary>
        /// Empty override, so calling it does nothing.
        /// </summary>
        public override void StartFreeSpin()
        {

        }

        public override void setReelStrip()
        {
            // Each strip has 22 entries, symbols at even indices and MF_BLANK at odd; only the
            // third holds the raw code 64, at index 18.
            ConstReel = new List<int[]>();
            ConstReel.Add(new int[] {(int)Symbol.redstarzz, MF_BLANK, (int)Symbol.bp, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.srs, MF_BLANK,
                                      (int)Symbol.blueplanet, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.bp, MF_BLANK, (int)Symbol.blueplanet, MF_BLANK,
                                      (int)Symbol.redstarzz, MF_BLANK, (int)Symbol.srs, MF_BLANK, (int)Symbol.wstarz, MF_BLANK});
            ConstReel.Add(new int[] {(int)Symbol.redstarzz, MF_BLANK, (int)Symbol.bp, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.srs, MF_BLANK,
                                      (int)Symbol.blueplanet, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.bp, MF_BLANK, (int)Symbol.blueplanet, MF_BLANK,
                                      (int)Symbol.redstarzz, MF_BLANK, (int)Symbol.srs, MF_BLANK, (int)Symbol.wstarz, MF_BLANK});
            ConstReel.Add(new int[] {(int)Symbol.srs, MF_BLANK, (int)Symbol.blueplanet, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.bp, MF_BLANK,
                                      (int)Symbol.blueplanet, MF_BLANK, (int)Symbol.redstarzz, MF_BLANK, (int)Symbol.twoX, MF_BLANK, (int)Symbol.bp, MF_BLANK,
                                      (int)Symbol.redstarzz, MF_BLANK, 64, MF_BLANK, (int)Symbol.wstarz, MF_BLANK});
        }

        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0f;

            FreeSpinTotalWins = 0;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;

            Balance += sd.totalPay;
            GameWin += sd.totalPay;
            // The normal effect is flagged when anything was paid or any pay entry exists.
            if (sd.totalPay > 0.001f || (sd.pays != null && sd.pays.Length > 0))
            {
                EffectCount[(int)Symbol.normal] = 1;
            }


            // Flags the free-game effect, which MFGame.SlotEffectHide completes by adding the
            // bonus payout.
            if (sd.initFreeSpin == true)
            {
                FreeSpinTotalWins += sd.totalPay;
                EffectCount[(int)Symbol.freegame] = 1;
            }

            InResult = true;
            EffectActive = (int)Symbol.normal;
        }


    }
}
