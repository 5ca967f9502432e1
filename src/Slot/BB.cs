/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace SytaTo.Slot
{
	public class BB : MonoBehaviour {	
		
	}
}
