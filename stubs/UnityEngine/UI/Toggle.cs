// Stand-in for UnityEngine.UI.Toggle (Unity UI): isOn, flipped by a click; a change fires
// onValueChanged (not with SetIsOnWithoutNotify); in a ToggleGroup, turning one on turns the others off.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;
        private ToggleGroup m_Group;
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group == value) return;
                if (m_Group) m_Group.Unregister(this);
                m_Group = value;
                if (m_Group && IsActive()) JoinGroup();
            }
        }

        private bool InLiveGroup { get { return m_Group && m_Group.isActiveAndEnabled && IsActive(); } }

        private void JoinGroup()
        {
            m_Group.Register(this);
            if (m_IsOn && m_Group.isActiveAndEnabled) m_Group.NotifyToggleOn(this);
        }

        internal void Set(bool value, bool notify)
        {
            // The last toggle on in a group that does not allow switching off stays on.
            if (!value && m_IsOn && InLiveGroup && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) value = true;
            // When the last toggle that is on in a group without allowSwitchOff is switched off,
            // this stub keeps it on and fires no onValueChanged, unlike Unity, which still invokes
            // it with true.
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_IsOn && InLiveGroup) m_Group.NotifyToggleOn(this, notify);
            if (notify) m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group) JoinGroup();
        }

        protected override void OnDisable()
        {
            if (m_Group) m_Group.Unregister(this);
            base.OnDisable();
        }
    }
}
