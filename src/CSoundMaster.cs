namespace SytaTo
{
    /// <summary>
    /// Names of lobby sounds for SoundPlayer.SoundPlayByName. The names are the clip names the
    /// other callers pass as literals; the last three have no literal twin and are named after
    /// their constant.
    /// </summary>
    public static class CSoundMaster
    {
        public const string SOUND_LOBBY_BUTTONCLICK = "LobbyButtonClick";
        public const string SOUND_COMMON_BUTTONCLICK = "CommonButtonClick";
        public const string SOUND_ARROW_LEFT = "ArrowLeft";
        public const string SOUND_ARROW_RIGHT = "ArrowRight";
        public const string SOUND_LOBBY_POPUP = "CommonPopup";
        public const string SOUND_MYSTERYOPEN = "MysteryOpen";
        public const string SOUND_SLOT_SELECT = "SlotSelect";
    }
}
