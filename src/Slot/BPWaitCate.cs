namespace SytaTo.Slot
{
    /// <summary>
    /// BP's effect slots (EffectCount indexes) that BPSlot.CheckWin raises; BPGame shows and
    /// hides them under the SpinData names.
    /// </summary>
    public enum WAIT_CATE
    {
        WIN = 0,
        MORE_FREE = SpinData.BONUS_MORE_FREE_GAME,
        FREEOUT = SpinData.ENDOF_FREE_GAME,
        FREEIN = SpinData.WIN_FREE_GAME
    }
}
