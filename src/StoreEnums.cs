namespace SytaTo
{
    /// <summary>
    /// What a purchase is for (CPaymentCheck.PayType).
    /// </summary>
    public enum PayType
    {
        Coin,
        DailySpin,
        HeartGift,
        Bingo,
        Store
    }

    /// <summary>
    /// The outcome of a store purchase. OK and OnPayResult_Success are read by some popups where
    /// only Success is ever sent, so they are the same value.
    /// </summary>
    public enum StoreResultCode
    {
        Success = 0,
        OK = Success,
        OnPayResult_Success = Success,
        Cancel = 1,
        Fail = 2
    }
}
