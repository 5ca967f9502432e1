/*
 * Subclass of CSlotCallbacks whose Start and Update hooks are empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot {
	public class ASCallbacks: CSlotCallbacks {
		private void Start () {
		}
		
		private void Update () {

		}
	}
}
