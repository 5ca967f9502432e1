/*
 * Declares a CReel subclass that adds no members of its own.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class GoldReel : CReel
    {
    }
}
