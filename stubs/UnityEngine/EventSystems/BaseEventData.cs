// Stand-in for UnityEngine.EventSystems.BaseEventData: the data passed with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private bool m_Used;

        public BaseEventData(EventSystem eventSystem)
        {
        }

        public bool used
        {
            get { return m_Used; }
        }

        public void Use()
        {
            m_Used = true;
        }

        public void Reset()
        {
            m_Used = false;
        }
    }
}
