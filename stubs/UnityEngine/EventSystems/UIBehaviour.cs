// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the base of the UI components, with
// overridable OnEnable / OnDisable messages and IsActive.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }
}
