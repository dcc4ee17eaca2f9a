// Stand-in for the Unity engine (UnityEngine.UI): Button and its onClick event.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Not serialized: a clone gets its own event with no listeners (the code adds them at run time).
        ButtonClickedEvent m_clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_clicked; }
            set { m_clicked = value; }
        }

        // A click raises onClick only while the button is active and interactable, as in Unity.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_clicked.Invoke();
        }
    }
}
