namespace SytaTo
{
    /// <summary>
    /// Values of GameUser.RateUsBonus: 0 while the rate-us bonus can still be claimed (CRateUsLayer
    /// claims it when the value is 0), 1 once the server says it is done.
    /// </summary>
    public static class RateUsConfirm
    {
        public const int NO = 0;
        public const int YES = 1;
    }

    /// <summary>
    /// Values of Settings.GetRateUsStore: CRateUsLayer.OnButtonYes stores 1; 0 (the unset value)
    /// means the player has not gone to the store yet and is asked again later.
    /// </summary>
    public static class RateUsPopupType
    {
        public const int LATER = 0;
    }
}
