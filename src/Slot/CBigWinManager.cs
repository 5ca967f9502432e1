namespace SytaTo.Slot
{
    /// <summary>
    /// The big-win popup kinds that TRSlot.getBigWinPay tells apart: the effect slots that show
    /// them (TRSlot.EffectType: 4 FreeSpinEnd, 5 FreeSpinBigwin).
    /// </summary>
    public class CBigWinManager
    {
        public enum BigwinPopupType
        {
            SLOT_FREE = 4,
            SLOT_CHANCE_BIG_WIN = 5,
        }
    }
}
