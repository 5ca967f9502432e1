// Stand-in for the CurvedUI asset's settings component: keeps the ring fill it is given; nothing is drawn.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        public float RingFill { get; set; } = 1f;
    }
}
