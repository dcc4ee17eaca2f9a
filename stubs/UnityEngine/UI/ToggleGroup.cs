// Stand-in for the Unity engine (UnityEngine.UI): ToggleGroup, which keeps at most one of its toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The active toggles of the group list themselves here (see Toggle.group).
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_allOffAllowed;
        readonly List<Toggle> m_members = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_allOffAllowed; }
            set { m_allOffAllowed = value; }
        }

        internal void Join(Toggle toggle)
        {
            if (!m_members.Contains(toggle)) m_members.Add(toggle);
        }

        internal void Leave(Toggle toggle)
        {
            m_members.Remove(toggle);
        }

        // Turns every other toggle of the group off (each raises its onValueChanged(false)).
        internal void TurnOthersOff(Toggle toggle)
        {
            foreach (Toggle t in m_members.ToArray())
            {
                if (t != toggle) t.isOn = false;
            }
        }

        internal bool AnyOn()
        {
            return m_members.Exists(t => t.isOn);
        }

        // As in Unity when the group starts: with none on (and switching off not allowed) the first is turned on;
        // with several on, only the first stays on.
        void Start()
        {
            if (!m_allOffAllowed && !AnyOn() && m_members.Count != 0) m_members[0].isOn = true;
            Toggle first = m_members.Find(t => t.isOn);
            foreach (Toggle t in m_members.ToArray())
            {
                if (t != first && t.isOn) t.isOn = false;
            }
        }
    }
}
