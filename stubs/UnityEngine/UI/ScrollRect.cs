// Stand-in for UnityEngine.UI.ScrollRect: keeps its content, viewport, direction flags,
// velocity and normalized position (0 = left/bottom, 1 = right/top); nothing is laid out, so
// the position is the state last set rather than one measured from the content. As in Unity,
// onValueChanged is raised in LateUpdate of a frame in which the position changed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_NormalizedPosition = new Vector2(0.0f, 1.0f);
        private Vector2 m_PrevNormalizedPosition = new Vector2(0.0f, 1.0f);
        private Vector2 m_Velocity;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { m_NormalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        /// <summary>
        /// Unlike Unity's LateUpdate, which returns when content is null and otherwise moves the
        /// content by its velocity, this one raises the event even without content and never
        /// applies or decays velocity.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (m_NormalizedPosition != m_PrevNormalizedPosition)
            {
                m_PrevNormalizedPosition = m_NormalizedPosition;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        /// <summary>
        /// Unity's OnDisable also unhooks its scrollbars and marks the layout for rebuild; here
        /// only the velocity is cleared.
        /// </summary>
        protected override void OnDisable()
        {
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
