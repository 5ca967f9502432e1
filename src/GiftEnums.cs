namespace SytaTo
{
    /// <summary>
    /// The kind of a gift in the inbox (SevenGift.kind, GiftClaim.kind). GiftManager sorts by its
    /// number.
    /// </summary>
    public enum GiftType
    {
        sytato,
        facebook,
        heart,
        HELP
    }

    public enum GiftState
    {
        INIT,
        DISABLED
    }

    /// <summary>
    /// The tab CGiftsLayer opens on.
    /// </summary>
    public enum GiftInitShowType
    {
        inbox = 0,
        collect,
        sendgift,
        invite
    }
}
