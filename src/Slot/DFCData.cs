namespace SytaTo.Slot
{
    /// <summary>
    /// DF's symbol names that DFReel reads: WILD is the filler it puts on every other row, DF's
    /// blank (DFSlot.DFJEWEL_BLANK).
    /// </summary>
    public class CData
    {
        public enum Symbols
        {
            WILD = 0x8000
        }
    }
}
