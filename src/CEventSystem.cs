using UnityEngine;
using UnityEngine.EventSystems;

public class CEventSystem : MonoBehaviour
{
	private const float inchToCm = 2.54f;
	[SerializeField]
	private EventSystem eventSystem;
	[SerializeField]
	private float dragThresholdCM = 0.5f;

	private void SetDragThreshold()
	{
		if (this.eventSystem != null)
		{
			this.eventSystem.pixelDragThreshold = (int)(this.dragThresholdCM * Screen.dpi / inchToCm);
		}
	}
	private void Awake()
	{
		this.eventSystem = this.gameObject.GetComponent<EventSystem>();
		SetDragThreshold();

#if UNITY_ANDROID || UNITY_IOS
		Input.multiTouchEnabled = false;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
#endif
	}
}
