// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of every UI component, with Unity's overridable messages.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's UIBehaviour also has transform-parent, animation and editor messages; not here.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnCanvasGroupChanged() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return !Object.Alive(this); }

        internal void CanvasGroupChanged() { OnCanvasGroupChanged(); }
        internal void RectTransformDimensionsChanged() { OnRectTransformDimensionsChange(); }
    }
}
