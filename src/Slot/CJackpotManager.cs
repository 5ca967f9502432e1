namespace SytaTo.Slot
{
    /// <summary>
    /// The pay line that carries a jackpot win (pays[].line == -2, as the other machines read it).
    /// </summary>
    public class CJackpotManager
    {
        public enum JACKPOT_WIN
        {
            DI = -2,
        }
    }
}
