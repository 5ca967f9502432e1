/*
 * Declares GDEffect as a CEffect subclass that adds no members of its own.
 */
using SytaTo.Server;
using SytaTo.SlotNSpin;
using UnityEngine;
using DG.Tweening.Core.Easing;
using DG.Tweening;

namespace SytaTo.Slot
{
    public class GDEffect : CEffect
    {
    }
}
