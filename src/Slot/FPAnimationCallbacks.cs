using UnityEngine;


namespace SytaTo.Slot
{
	/// <summary>
	/// Empty component; nothing in its methods runs any logic.
	/// </summary>
	public class FPAnimationCallbacks : MonoBehaviour
	{
		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}
	}
}
