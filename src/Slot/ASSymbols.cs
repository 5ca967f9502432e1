namespace SytaTo.Slot
{
    /// <summary>
    /// AS's symbol codes that ASSlot names: the jackpot seven (32, also the wild) and a scatter
    /// that its strips never hold.
    /// </summary>
    public enum SlotSym
    {
        JACKPOT = 32,
        SCATTER = 64
    }

    /// <summary>
    /// Slot kinds that ASGame compares CGameManager.GameKind with.
    /// </summary>
    public enum GameKind
    {
        AS = ASSlot.AS5Kind
    }

    /// <summary>
    /// The effect types ASGame passes to onStartEffect (1 is the win count-up, as the other
    /// games pass it).
    /// </summary>
    public static class Effect
    {
        public const int WIN_BIG = 1;
    }
}
