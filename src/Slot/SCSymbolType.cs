namespace SytaTo.Slot
{
    /// <summary>
    /// SC's special symbol codes: the scatter (once per strip at position 2) and the jackpot
    /// symbol (SCSlot's strips).
    /// </summary>
    public enum eSlotSymbolType
    {
        Scatter = 1024,
        Jackpot = 8192,
    }
}
