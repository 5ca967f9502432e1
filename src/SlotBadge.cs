/*
 * Holds badge string constants; COMINGSOON is the only one.
 */
namespace SytaTo
{
    public class SlotBadge
    {
        public const string COMINGSOON = "comingsoon";         //COMING SOON
    }
}
