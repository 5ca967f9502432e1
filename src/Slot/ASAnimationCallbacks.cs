/*
 * Unity component with empty Start and Update, so it adds no behaviour.
 */
using UnityEngine;

namespace SytaTo.Slot {	
	public class ASAnimationCallbacks : MonoBehaviour {
		
		private void Start () {}
		private void Update () {}
	}
}
