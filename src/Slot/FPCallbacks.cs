/*
 * Empty subclass of CSlotCallbacks with only a parameterless constructor.
 */
using LitJson;
using UnityEngine;


namespace SytaTo.Slot
{
	public class FPCallbacks : CSlotCallbacks
	{
		public FPCallbacks()
		{
		}
	}
}
