/*
 * Declares an empty MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class GoldAnimationCallbacks : MonoBehaviour
    {
    }
}
