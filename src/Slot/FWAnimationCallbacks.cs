/*
 * Declares an empty MonoBehaviour component with no members.
 */
using DG.Tweening;
using UnityEngine;

namespace SytaTo.Slot
{
    public class FWAnimationCallbacks : MonoBehaviour
    {
    }
}
