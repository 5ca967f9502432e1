// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, with the
// lifecycle messages as protected virtual methods that the UI classes override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>True when the component is enabled and its object is active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        /// <summary>True once the component has been destroyed.</summary>
        public bool IsDestroyed()
        {
            return this == null;
        }
    }
}
