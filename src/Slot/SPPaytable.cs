/*
 * Declares a CPaytable subclass that adds nothing to the base behaviour.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class SPPaytable : CPaytable 
	{
	}
}
