/*
 * Declares GDCallbacks as a CSlotCallbacks subclass that adds no members of its own.
 */
using LitJson;
using UnityEngine;

namespace SytaTo.Slot
{
    public class GDCallbacks : CSlotCallbacks
    {
    }
}
