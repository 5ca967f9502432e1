/*
 * MonoBehaviour base that declares spin and button state enums and an empty, overridable
 * Initialize.
 */
using UnityEngine;


namespace SytaTo.Slot
{
	public class SlotMachine:MonoBehaviour
	{
		public enum SPIN_STATE
		{
			INIT,
			START,
			ING,
			END
		}
		public enum BUTTON_STATE {
			NONE,
			SPIN,
			STOP,
			AUTO
		}

		public virtual void Initialize(GameObject scene, string path) {
			
		}
	}

}
