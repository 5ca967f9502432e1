/*
 * Declares a slot-callback subclass with an empty body, so it inherits all of CSlotCallbacks
 * unchanged.
 */
using UnityEngine;

namespace SytaTo.Slot
{ 
	public class GBCallbacks : CSlotCallbacks
	{


	}
}
