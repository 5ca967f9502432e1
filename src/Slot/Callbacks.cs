/*
 * Declares two empty classes that derive from MonoBehaviour and CSlotCallbacks and add no members.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class TRAnimationCallbacks : MonoBehaviour
    {

    }

    public class TRCallbacks : CSlotCallbacks
    {

    }
}
