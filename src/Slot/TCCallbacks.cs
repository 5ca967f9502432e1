/*
 * Subclass of CSlotCallbacks that adds nothing to it.
 */
using UnityEngine;
using LitJson;

namespace SytaTo.Slot
{
    public class TCCallbacks : CSlotCallbacks
    {
    }
}
