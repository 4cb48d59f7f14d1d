// Stand-in for UnityEngine.UI.Selectable (Unity UI): interactable (with the parents' CanvasGroups),
// Select, and selection on pointer down, as Unity's controls have.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(transform, true); }

        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) Select();
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }
}
