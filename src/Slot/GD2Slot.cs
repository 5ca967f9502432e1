/*
 * Slot rules for the three-reel game. It defines the reel strips, where symbols alternate with
 * GD_BLANK. CheckWin applies each spin's result and sets the EffectCount entries that the game's
 * effect handling later clears. The class also starts and shows free spins and marks reels for
 * predicted-scatter handling. Free-spin wins build up in FreeSpinTotalWins, which GD2Freespin
 * shows at the end of the run.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SytaTo.Slot.Net;

namespace SytaTo.Slot
{
    public class GD2Slot : CSlot
    {
        public Text jeckpotText;
        public const int GD_BLANK = 0x8000;
        private float payWinAge;

        
        public override void setReelStrip()
        {
            // There are three strips, one for each reel. Each has 22 entries, with a symbol at
            // every even position and GD_BLANK at every odd one.
            ConstReel = new System.Collections.Generic.List<int[]>();

            ConstReel.Add(new int[] { 1, GD_BLANK, 32, GD_BLANK, 64, GD_BLANK, 32, GD_BLANK, 16, GD_BLANK, 64, GD_BLANK, 8, GD_BLANK, 4, GD_BLANK, 16, GD_BLANK, 2, GD_BLANK, 32, GD_BLANK });


            ConstReel.Add(new int[] { 2, GD_BLANK, 32, GD_BLANK, 16, GD_BLANK, 64, GD_BLANK, 32, GD_BLANK, 64, GD_BLANK, 4, GD_BLANK, 16, GD_BLANK, 1, GD_BLANK, 16, GD_BLANK, 8, GD_BLANK });

            ConstReel.Add(new int[] { 4, GD_BLANK, 8, GD_BLANK, 64, GD_BLANK, 4, GD_BLANK, 64, GD_BLANK, 8, GD_BLANK, 1, GD_BLANK, 2, GD_BLANK, 8, GD_BLANK, 32, GD_BLANK, 16, GD_BLANK });
        }

        public override void StartMissFreeSpin(SpinData sd)
        {
            // Free spins start here only when freegame equals PLAYER_FREEGAME_FREESPIN.
            if(sd.freegame == SpinData.PLAYER_FREEGAME_FREESPIN)
                StartFreeSpin();
        }

        public override void StartFreeSpin()
        {

            SoundPlayer.Instance.SoundPlayByName("FreeGame_BGM", 1f, true);

            CBottomUI.Instance.AnimationShow();
            CSlot.Instance.FreeSpinFrame.SetActive(true);
        }

        public void playScatterSymbolAni(int reel)
        {
            // Covers rows 1 to RowCount-2, skipping the first and last slots. A symbol that has a
            // "Waiting" child has its sprite hidden and the child shown.
            for(int i = 1; i < RowCount - 1; i++)
            {
                if (ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting") != null)
                {
                    Reels[reel].Symbols[i].GetComponent<SpriteRenderer>().enabled = false;
                    ObjectUtil.Find(Reels[reel].Symbols[i], "Waiting").SetActive(true);
                }
            }
        }

        public override void CheckWin()
        {
            WinOffset = 0;
            WinShowAge = 0;
            payWinAge = 0;

            ReelEffectActive(false);

            SpinData sd = m_gm.CurrentSpinData;

            // The payout is added to Balance and GameWin at the same time. During free spins it is
            // also added to the run total, and the counter shows the spin index and the number of
            // spins.
            Balance += sd.totalPay;
            GameWin += sd.totalPay;

            if (sd.isFreeSpin)
            {
                FreeSpinTotalWins += sd.totalPay;
                CBottomUI.Instance.InfoText.text = sd.freeindx.ToString() + "/" + sd.freespin.ToString();
            }

            // The 0.001 threshold ignores float rounding when deciding whether the win effect
            // runs.
            if (sd.totalPay > 0.001f)
                EffectCount[0] = 1;

            // Free-spin index 0 marks the first spin of a run, so the start popup is set only once
            // per run.
            if (sd.freegame == 1 && sd.freeindx == 0)
            {
                EffectCount[CGame.EFFECT_START_FREESPIN] = 1;
            }

            if (sd.isEndFreeSpin)
            {
                EffectCount[CGame.EFFECT_MISS] = 1;
            }

            InResult = true;
            // EffectActive starts at zero, and SlotEffectHide adds one for each effect that
            // finishes.
            EffectActive = 0;
        }

        private bool IsScatter(int sym)
        {
            // Compares the symbol with a single fixed code.
            return (sym == 512) ? true : false;
        }

        public override void ScatterCheck()
        {
            SpinData sd = CGameManager.Instance.CurrentSpinData;

            int totalScatterCount = 0;
            bool multiplierBonusPredicted = false;
            for (int col = 0; col < Reels.Count; col++)
            {
                // This check runs before column 2's own rows are counted, so only scatters in
                // columns 0 and 1 count. If there are two or more, reel 2 gets
                // MinimumRotateDistancePredict, and bSlotIndicateFirst is set once.
                if (totalScatterCount >= 2 && col == 2)
                {
                    Reels[col].MinimumRotateDistance = MinimumRotateDistancePredict;

                    if (multiplierBonusPredicted == false)
                    {
                        Reels[col].bSlotIndicateFirst = true;
                        multiplierBonusPredicted = true;
                    }
                }

                for (int row = 0; row < RowCount; row++)
                {
                    if (row == 0 || row == 4)
                    {
                        continue;
                    }

                    // Symbols are stored row by row, so with three reels row 2, column 1 is index
                    // 7. Rows 0 and 4 are never counted.
                    int sym = sd.syms[(Reels.Count * row) + col];

                    if (IsScatter(sym))
                    {
                        totalScatterCount++;
                    }
                }
            }
        }
    }
}
