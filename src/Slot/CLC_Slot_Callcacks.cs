/*
 * Declares two CSlotCallbacks subclasses that add nothing to the base behaviour.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class SPCallbacks : CSlotCallbacks {
	}

	public class CWCallbacks : CSlotCallbacks {
	}

}
