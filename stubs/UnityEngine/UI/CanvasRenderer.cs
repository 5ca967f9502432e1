// Stand-in for UnityEngine.CanvasRenderer (namespace UnityEngine, kept with the UI): the
// renderer beside each Graphic; it keeps the alpha (a Toggle's checkmark fades through it).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private float m_Alpha = 1.0f;

        public void SetAlpha(float alpha)
        {
            m_Alpha = alpha;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }
    }
}
