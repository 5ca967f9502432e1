// Stand-in for UnityEngine.EventSystems.BaseRaycaster: the base of the raycaster components
// (GraphicRaycaster). Nothing is cast here: the Player finds tapped objects by path.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
