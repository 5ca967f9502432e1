/*
 * Empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class TCAnimationCalbacks : MonoBehaviour
    {
    }
}
