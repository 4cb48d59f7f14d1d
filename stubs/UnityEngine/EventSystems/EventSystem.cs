// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): EventSystem.current (the enabled one,
// or one made on demand), the selected object, and whether the pointer is over the UI (the object
// the host's pointer last pressed, while the pointer stays where it pressed).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        static EventSystem() { Stubs.Engine.Resetting += () => s_Current = null; }

        public static EventSystem current
        {
            get
            {
                if (!s_Current)
                {
                    EventSystem made = new GameObject("EventSystem").AddComponent<EventSystem>();
                    if (!s_Current) s_Current = made;
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }

        public bool IsPointerOverGameObject() { return Stubs.Pointer.IsOverUI(); }
        public bool IsPointerOverGameObject(int pointerId) { return Stubs.Pointer.IsOverUI(); }

        protected override void OnEnable()
        {
            if (!s_Current || !s_Current.isActiveAndEnabled) s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
        }
    }
}
