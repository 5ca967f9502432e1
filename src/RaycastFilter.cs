using UnityEngine;

namespace SytaTo
{
    /// <summary>
    /// Added to the lobby and top-bar buttons to mark them as shaped hit areas. Nothing here draws
    /// or hit-tests shapes, so it holds no state; a tap on the button reaches it as before.
    /// </summary>
    public class RaycastFilter : MonoBehaviour
    {
    }
}
