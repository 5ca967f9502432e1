/*
 * Declares an effect type that adds nothing of its own and inherits everything from CEffect.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class GD2Effect : CEffect
    {

    }
}
