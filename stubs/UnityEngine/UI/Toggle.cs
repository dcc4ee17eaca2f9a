// Stand-in for the Unity engine (UnityEngine.UI): Toggle, an on/off control whose changes raise onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [System.NonSerialized] ToggleGroup m_Listed; // the group this toggle is listed in while it is active
        // Not serialized: a clone gets its own event with no listeners.
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // The group named in the prefab; without one, a ToggleGroup on the parent object (the tab bars' layout).
        public ToggleGroup group
        {
            get { return m_Group != null ? m_Group : transform.parent != null ? transform.parent.GetComponent<ToggleGroup>() : null; }
            set { m_Group = value; if (IsActive()) JoinGroup(); }
        }

        // As in Unity, setting a different value raises onValueChanged with it, whether code or a click sets it;
        // setting the same value raises nothing. In an active group, turning one on turns the others off, and
        // the last one on stays on unless the group allows switching off (then onValueChanged(true) is raised).
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                ToggleGroup g = m_Listed;
                if (g != null && g.IsActive() && IsActive() && (m_IsOn || (!g.AnyTogglesOn() && !g.allowSwitchOff)))
                {
                    m_IsOn = true;
                    g.NotifyToggleOn(this);
                }
                m_OnValueChanged.Invoke(m_IsOn);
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
            if (m_Listed != null) m_Listed.Unregister(this);
            m_Listed = null;
        }

        void JoinGroup()
        {
            if (m_Listed != null) m_Listed.Unregister(this);
            m_Listed = group;
            if (m_Listed == null) return;
            m_Listed.Register(this);
            if (m_IsOn) m_Listed.NotifyToggleOn(this);
        }
    }
}
