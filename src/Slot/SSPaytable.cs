/*
 * Slot paytable that adds nothing to CPaytable.
 */
using UnityEngine;
using SmartLocalization;

namespace SytaTo.Slot
{
	public class SSPaytable : CPaytable
	{
	}
}
