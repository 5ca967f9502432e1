using System.Collections.Generic;
using LitJson;

namespace SytaTo.Slot
{
    /// <summary>
    /// Gold Bomb's slot, written from what GBGame (GBScatterSlot.cs) and GBFreespin read of it: the
    /// flags of the last result's extra 5th reel (101/102 extra spins, 10102-10110 multiplier, 10200
    /// chance) and scatters, the key lock GBGame holds while its own spins run, and ten effect slots
    /// (GBGame reads slot 9).
    /// </summary>
    public class GBSlot : CSlot
    {
        public static bool bBlockKey;
        public static bool SpinSkiped;
        public static bool bPreChance;
        public static bool bMulti;
        public static bool bChance;
        public static bool bExtra;
        public static bool bScatter0, bScatter1, bScatter2, bScatter3;
        public static int PreFreeSpin;
        public static int PreFreeSpin3;
        public static ulong CurSpinTotalPay;

        /// <summary>
        /// The four line reels draw the symbol codes in turn while spinning (their strips are not in
        /// the code; the server picks the result); reel 4 is the extra reel's base strip, as
        /// GBFreespin puts it back after the free game.
        /// </summary>
        public override void setReelStrip()
        {
            EffectCount = new int[10];
            ConstReel = new List<int[]>();
            for (int i = 0; i < 4; i++)
            {
                ConstReel.Add(new int[] { 1, 2, 4, 8, 16, 32 });
            }
            ConstReel.Add(new int[] { 10102, 0x8000, 10103, 0x8000, 10105, 0x8000, 10107, 0x8000, 10110, 0x8000, 10200, 0x8000 });
        }

        /// <summary>
        /// After the reels get the result, the extra reel's middle symbol (FinalValues[2], as GBGame
        /// reads it) and the scatters on the shown rows set the flags GBGame plays by.
        /// </summary>
        public override void ApplyResult(JsonData data)
        {
            base.ApplyResult(data);
            SpinData sd = m_gm.CurrentSpinData;
            if (sd == null)
            {
                return;
            }
            int extra = Reels[4].FinalValues[2];
            bMulti = extra >= 10102 && extra <= 10110;
            bChance = extra == 10200;
            bExtra = extra == 101 || extra == 102;
            bool[] scatter = new bool[4];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 1; j < RowCount - 1; j++)
                {
                    scatter[i] |= Reels[i].FinalValues[j] == 32;
                }
            }
            bScatter0 = scatter[0];
            bScatter1 = scatter[1];
            bScatter2 = scatter[2];
            bScatter3 = scatter[3];
            CurSpinTotalPay = sd.totalPay;
        }

        /// <summary>
        /// Effect slots as GBGame.OnEffectShow routes them: 0 the win lines, 2 the chance spin that
        /// follows (extras[0] == 200 makes it free), 3 the extra spins added in the free game, 8 the
        /// bomb intro of the free game, 4 its result.
        /// </summary>
        public override void CheckWin()
        {
            base.CheckWin();
            SpinData sd = m_gm.CurrentSpinData;
            if (sd.initFreeSpin)
            {
                EffectCount[8] = 1;
            }
            else if (sd.isEndFreeSpin)
            {
                EffectCount[4] = 1;
            }
            else if (sd.isFreeSpin && bExtra)
            {
                EffectCount[3] = 1;
            }
            if (bChance && sd.extras.Length > 0 && sd.extras[0] == 200)
            {
                EffectCount[2] = 1;
            }
        }
    }
}
