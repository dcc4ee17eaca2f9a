// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect, a scroll view with its content and viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The scroll position is kept as a normalized position (0,0 = bottom left, 1,1 = top right); the
    // content is not moved. It starts at the top left, where a scroll view opens. As in Unity it takes the drags
    // that start on it or on its content (so they reach the other drag handlers on its object, such as a
    // zCenterOnChild); a drag does not scroll it.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_contentRect;
        [SerializeField] RectTransform m_viewRect;
        [SerializeField] Vector2 m_scrolledTo = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_contentRect; }
            set { m_contentRect = value; }
        }

        public RectTransform viewport
        {
            get { return m_viewRect; }
            set { m_viewRect = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_scrolledTo; }
            set { m_scrolledTo = value; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
