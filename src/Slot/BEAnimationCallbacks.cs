using UnityEngine;

namespace SytaTo.Slot
{
/// <summary>
/// A MonoBehaviour with no behaviour.
/// </summary>
public class BEAnimationCallbacks : MonoBehaviour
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
