/*
 * Declares an empty subclass of CSlotCallbacks that adds no members.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class MRCallbacks : CSlotCallbacks
    {
    }
}
