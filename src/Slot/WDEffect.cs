/*
 * Empty subclass of CEffect; everything it does comes from the base class.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class WDEffect : CEffect
	{
		
	}
}
