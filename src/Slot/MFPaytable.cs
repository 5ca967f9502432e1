/*
 * Declares a pay-table subclass with an empty body, inheriting all of CPaytable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot
{
	public class MFPaytable : CPaytable
	{
	}
}
