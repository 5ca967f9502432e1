namespace SytaTo.Slot
{
    /// <summary>
    /// WJ's symbol codes: the scatter is 1024 (WJSlot.IsScatter).
    /// </summary>
    public class WJEnum
    {
        public enum WJSymbol
        {
            SC = 1024,
        }
    }

    // WJ's effect slots by what they do (WJSlot.EffectType: 0 Line, 1 JackpotfAni, 2 Pick, 5 FreeSpinEnd).
    public enum SLOT_EFFECT_TYPE
    {
        TOTAL_LINE_WIN = 0,
        TOTAL_WIN = 1,
        PICK_BONUS_COUNT = 2,
        FREE_SPIN = 5,
    }
}
