// Stand-in for UnityEngine.Canvas (namespace UnityEngine, kept with the UI): keeps its camera
// and sorting; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private Camera m_WorldCamera;
        private int m_SortingOrder;
        private string m_SortingLayerName = "Default";
        private bool m_OverrideSorting;

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }
    }
}
