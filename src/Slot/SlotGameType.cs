namespace SytaTo.Slot
{
    /// <summary>
    /// Game kinds used as request codes. CProtocolManager passes Golden16Lines where the other
    /// callers pass the code 16 (MysterySlotMission's default action, BingoGame(16)).
    /// </summary>
    public enum SlotGameType
    {
        Golden16Lines = 16
    }
}
