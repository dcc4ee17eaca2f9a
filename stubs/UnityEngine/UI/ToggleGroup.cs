// Stand-in for the Unity engine (UnityEngine.UI): ToggleGroup, which keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The active toggles of the group list themselves here (see Toggle.group).
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void Register(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        // Turns every other toggle of the group off (each raises its onValueChanged(false)).
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle) t.isOn = false;
            }
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Exists(t => t.isOn);
        }

        void Start()
        {
            EnsureValidState();
        }

        // As in Unity when the group starts: with none on (and switching off not allowed) the first is turned on;
        // with several on, only the first stays on.
        public void EnsureValidState()
        {
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) m_Toggles[0].isOn = true;
            Toggle first = m_Toggles.Find(t => t.isOn);
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != first && t.isOn) t.isOn = false;
            }
        }
    }
}
