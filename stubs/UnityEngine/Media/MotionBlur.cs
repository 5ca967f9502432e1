// Stand-in for UnityStandardAssets.ImageEffects.MotionBlur, the standard assets' camera effect
// (CGame turns it off on "ReelCamera" when frames are slow). Nothing is drawn here.
namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : UnityEngine.MonoBehaviour
    {
    }
}
