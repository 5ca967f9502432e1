/*
 * Declares a callback type that adds nothing of its own and inherits everything from
 * CSlotCallbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SytaTo.Slot.Net;

namespace SytaTo.Slot
{
    public class GD2Callbacks : CSlotCallbacks
    {
    }
}
