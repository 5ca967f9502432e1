namespace SytaTo.Slot
{
    /// <summary>
    /// TR's symbol codes, sort orders and title panels as TRReel and TRGames name them.
    /// </summary>
    public enum Symbol_Index
    {
        WILD = 64,
    }

    // Blurred wilds are drawn above the other blurred symbols.
    public enum SortOrder
    {
        BLURED = 1,
        BLURED_WILD = 2,
    }

    // Indexes into TRGames.titleRolling: 0 normal, 1 free game start (TRSlot.StartFreeSpin), 2 free game (TRFreespin).
    public enum TitleType
    {
        NORMAL = 0,
    }
}
