// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): at most one of its toggles is on; with
// allowSwitchOff false, one stays on (the first is turned on at Start when none is).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void Register(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) { m_Toggles.Remove(toggle); }
        internal bool AnyOtherOn(Toggle toggle) { return m_Toggles.Any(t => t && t != toggle && t.isOn); }

        /// <summary>
        /// A toggle that was never registered is accepted here, unlike Unity, whose NotifyToggleOn
        /// throws ArgumentException for it.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (t && t != toggle && t.isOn) t.Set(false, sendCallback);
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t && t.isOn); }

        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t && t.isOn).ToArray(); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray()) if (t) t.Set(false, sendCallback);
            allowSwitchOff = old;
        }

        private void Start()
        {
            Toggle first = m_Toggles.FirstOrDefault(t => t && t.isOn);
            if (first != null) NotifyToggleOn(first);
            else if (!allowSwitchOff && m_Toggles.Count > 0) m_Toggles[0].isOn = true;
        }
    }
}
