// Stand-in for UnityEngine.UI.GraphicRaycaster: the component that lets a canvas receive
// pointer events. Nothing is cast here: the Player finds tapped objects by path.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
