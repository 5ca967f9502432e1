/*
 * Unity component whose Start and Update methods are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SytaTo.Slot {
	public class ASFreespin : MonoBehaviour {
		
		private void Start () {
			
		}
		
		private void Update () {
			
		}
	}
}
