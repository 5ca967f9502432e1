/*
 * Declares a CSlotCallbacks subclass that adds no members of its own.
 */
namespace SytaTo.Slot
{
    public class GoldCallbacks : CSlotCallbacks
    {
    }
}
