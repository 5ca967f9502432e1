namespace SytaTo.Slot
{
    /// <summary>
    /// ZA's symbol kinds. H4 is the stacked big symbol of the strips, H4X2/H4X3 its two- and
    /// three-high prefabs, JACKPOT the jackpot symbol (2048 + s marks symbol s), WILD the scatter
    /// wild (16384, ZAGame.IsScatter). STICK is the sticky-wild kind and the spin-count pick kind
    /// (61440, ZAFreespin); STICK + ZAMUL is the multiplier pick kind (61441).
    /// </summary>
    public class SlotSymbol
    {
        public enum EnumKind
        {
            ZAMUL = 1,
            JACKPOT = 2048,
            H4 = 4096,
            H4X2 = 4098,
            H4X3 = 4099,
            WILD = 16384,
            STICK = 61440,
        }

        // extras[0..14]: a cell holding STICK has a sticky wild.
        public enum EnumSpinMode
        {
            STICK = 1,
        }

        // The effect slots whose pay getBigWinPay gives (ZASlot.EffectType: 1 BigWin, 5 FreeSpinBigwin).
        public enum EnumBigWinType
        {
            Normal = 1,
            Freespin = 5,
        }
    }

    /// <summary>
    /// Names of the children a ZA symbol object carries for its states.
    /// </summary>
    public class MachineSymbolBase
    {
        public const string E_WIN = "Win";
        public const string E_WAITING = "Waiting";
        public const string E_JACKPOT = "Jackpot";
        public const string E_ANI = "Ani";
        public const string E_ADD = "Add";
        public const string E_WINBOX_ADD = "WinBoxAdd";
    }
}
