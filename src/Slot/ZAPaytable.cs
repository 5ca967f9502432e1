/*
 * A MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using SytaTo.Slot;

namespace SytaTo.Slot
{
    public class ZAPaytable : MonoBehaviour {
    }
}
