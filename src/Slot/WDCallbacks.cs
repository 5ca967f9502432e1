/*
 * Empty subclass of CSlotCallbacks; everything it does comes from the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace SytaTo.Slot
{
	public class WDCallbacks : CSlotCallbacks
	{
		
	}
}
