namespace SytaTo
{
    /// <summary>
    /// The "code" a web reply carries when it succeeded (CMysterySlotListLayer compares with "ok").
    /// </summary>
    public static class CWebCmd
    {
        public const string OK = "ok";
    }

    /// <summary>
    /// Web request roles; WEB_ROLE_INBOX is the issue target other callers of
    /// CWebProtocol.MysterySlotMission pass as "INBOX" (LobbyMysteryPrize.INBOX).
    /// </summary>
    public static class CHttpConnect
    {
        public const string WEB_ROLE_INBOX = "INBOX";
    }
}
