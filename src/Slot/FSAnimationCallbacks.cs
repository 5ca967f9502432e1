/*
 * Unity component whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class FSAnimationCallbacks : MonoBehaviour
    {
        void Start() { }
        void Update() { }
    }
}
