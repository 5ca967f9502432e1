/*
 * MonoBehaviour with no members and no behavior of its own.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class WDFreespin : MonoBehaviour
	{
		
	}
}
