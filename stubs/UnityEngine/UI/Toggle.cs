// Stand-in for the Unity engine (UnityEngine.UI): Toggle, an on/off control whose changes raise onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_on;
        [SerializeField] ToggleGroup m_chosenGroup;
        [System.NonSerialized] ToggleGroup m_listedIn; // the group this toggle is listed in while it is active
        // Not serialized: a clone gets its own event with no listeners.
        ToggleEvent m_changed = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_changed; }
            set { m_changed = value; }
        }

        // The group named in the prefab; without one, a ToggleGroup on the parent object (the tab bars' layout).
        public ToggleGroup group
        {
            get { return m_chosenGroup != null ? m_chosenGroup : transform.parent != null ? transform.parent.GetComponent<ToggleGroup>() : null; }
            set { m_chosenGroup = value; if (IsActive()) JoinGroup(); }
        }

        // As in Unity, setting a different value raises onValueChanged with it, whether code or a click sets it;
        // setting the same value raises nothing. In an active group, turning one on turns the others off, and
        // the last one on stays on unless the group allows switching off (then onValueChanged(true) is raised).
        public bool isOn
        {
            get { return m_on; }
            set
            {
                if (m_on == value) return;
                m_on = value;
                ToggleGroup g = m_listedIn;
                if (g != null && g.IsActive() && IsActive() && (m_on || (!g.AnyOn() && !g.allowSwitchOff)))
                {
                    m_on = true;
                    g.TurnOthersOff(this);
                }
                m_changed.Invoke(m_on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        void OnEnable()
        {
            JoinGroup();
        }

        void OnDisable()
        {
            if (m_listedIn != null) m_listedIn.Leave(this);
            m_listedIn = null;
        }

        void JoinGroup()
        {
            if (m_listedIn != null) m_listedIn.Leave(this);
            m_listedIn = group;
            if (m_listedIn == null) return;
            m_listedIn.Join(this);
            if (m_on) m_listedIn.TurnOthersOff(this);
        }
    }
}
