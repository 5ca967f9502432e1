namespace SytaTo.Slot
{
    /// <summary>
    /// The big-win tiers BFSlot.BigwinType returns, in the numbers CEffect reads (1 big, 2 super,
    /// 3 mega).
    /// </summary>
    public class BigWinPopup
    {
        public enum WinType
        {
            none = 0,
            big = 1,
            super = 2,
            mega = 3
        }
    }
}
