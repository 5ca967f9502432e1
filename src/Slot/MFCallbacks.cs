/*
 * Declares a callbacks type that adds nothing to CSlotCallbacks.
 */
using DG.Tweening;

namespace SytaTo.Slot
{

    public class MFCallbacks : CSlotCallbacks
    {
        public MFCallbacks()
        {

        }
    }
}
