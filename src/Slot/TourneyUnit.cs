/*
 * Declares TourneyUnit, a MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace SytaTo.Slot
{
    public class TourneyUnit : MonoBehaviour
    {
        
    }
}
