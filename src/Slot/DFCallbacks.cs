/*
 * Declares DFCallbacks, a subclass of CSlotCallbacks with no members of its own.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
namespace SytaTo.Slot
{
    public class DFCallbacks : CSlotCallbacks
    {

    }
    
}
