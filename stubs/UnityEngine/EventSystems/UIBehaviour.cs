// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity is not available here): the base of the UI components,
// with Unity's overridable lifecycle hooks; EngineLoop finds Awake/OnEnable/Start/OnDisable/OnDestroy by name.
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

        public virtual bool IsActive() => isActiveAndEnabled;

        public bool IsDestroyed() => this == null;

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnBeforeTransformParentChanged()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }

        protected virtual void OnDidApplyAnimationProperties()
        {
        }

        // Sent by CanvasGroup (by name, as Unity sends it) to the objects under it when one of its settings changes.
        protected virtual void OnCanvasGroupChanged()
        {
        }

        protected virtual void OnCanvasHierarchyChanged()
        {
        }
    }
}
