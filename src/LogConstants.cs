namespace SytaTo
{
    /// <summary>
    /// The "place" argument of AppLogEvent.SendLogEvent (an int) for lobby logs.
    /// </summary>
    public static class LogState
    {
        public const int AsByParam = 0;
        public const int Download = 1;
        public const int Clicked = 2;
    }

    /// <summary>
    /// The "room" argument of AppLogEvent.SendLogEvent (an int) for lobby logs.
    /// </summary>
    public static class LogKind
    {
        public const int AsByParam = 0;
        public const int WebGL = 1;
    }
}
