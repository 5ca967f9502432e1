namespace SytaTo.Slot
{
    /// <summary>
    /// What CSlot.Spin answers. A spin that starts returns Success; CGame tests it as FALSE and
    /// some machines as OK, so those are the same value.
    /// </summary>
    public enum SlotReturnCode
    {
        Success = 0,
        OK = Success,
        FALSE = Success,
        InSpin = 1,
        InResult = 2,
        NoGold = 3
    }
}
