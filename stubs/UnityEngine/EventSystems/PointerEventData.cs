// Stand-in for UnityEngine.EventSystems.PointerEventData: where a pointer (a tap here) is and
// what it touched. The Player fills it for each tap; the game reads position and hovered.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick;
        public int pointerId = -1;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public Vector2 scrollDelta;
        public float clickTime;
        public int clickCount;
        public bool useDragThreshold = true;
        public bool dragging;
        public InputButton button = InputButton.Left;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0.0f;
        }

        public bool IsScrolling()
        {
            return scrollDelta.sqrMagnitude > 0.0f;
        }
    }
}
