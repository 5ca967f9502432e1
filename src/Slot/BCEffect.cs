/*
 * Declares BCEffect as a CEffect subclass that adds no members.
 */
using SytaTo.Common;
using SytaTo.Config;
using UnityEngine;

namespace SytaTo.Slot
{
    public class BCEffect : CEffect
    {
    }
}
