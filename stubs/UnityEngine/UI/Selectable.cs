// Stand-in for the Unity engine (UnityEngine.UI): Selectable, the base of the controls that can be made non-interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // As in Unity a Selectable takes the pointer down/up/enter/exit events itself (so they stop at it on their way
    // up the hierarchy); it draws no transition, so it does nothing with them.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] bool m_canInteract = true;

        public bool interactable
        {
            get { return m_canInteract; }
            set { m_canInteract = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_canInteract;
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }
}
