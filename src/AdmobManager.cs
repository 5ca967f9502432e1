using UnityEngine;
using SytaTo;

/// <summary>
/// Placeholder component with no behaviour.
/// </summary>
public class AdmobManager : MonoBehaviour {

    public AdmobManager()
    {
    }

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
