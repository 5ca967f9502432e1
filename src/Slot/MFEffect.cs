/*
 * Declares an effect type that adds nothing to its CEffect base.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class MFEffect : CEffect
    {
        public MFEffect()
        {

        }
    }
}
