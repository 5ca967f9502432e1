using UnityEngine;

/// <summary>
/// Empty component with no behaviour yet.
/// </summary>
public class SlotEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
