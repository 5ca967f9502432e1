/*
 * Declares an empty subclass of CEffect that adds and overrides nothing.
 */
using UnityEngine;

using DG.Tweening;

namespace SytaTo.Slot
{
    public class MREffect : CEffect
    {
    }
}
