// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect, a scroll view that moves its content within its viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The content (a child of the viewport) moves inside the viewport no further than its bounds let it: its own
    // rect together with its active rows, so that the last row of a list longer than its rect can be brought into
    // view. Along an axis where the bounds fit in the viewport it does not move. The normalized position tells where
    // the bounds stand (0,0: their bottom left corner showing, 1,1: their top right corner); setting it moves the
    // content there. A drag that starts on it or on a row moves the content with the finger, and the drag reaches
    // the other drag handlers on its object (such as a zCenterOnChild). As the viewport's mask does on a device, it
    // lets no raycast reach what lies outside the viewport.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, ICanvasRaycastFilter
    {
        [SerializeField] RectTransform m_contentRect;
        [SerializeField] RectTransform m_viewRect;
        Vector2 m_fingerAtGrab;
        Vector3 m_contentAtGrab;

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
            get
            {
                if (!Measure(out Rect view, out Rect bounds)) return Vector2.zero;
                return new Vector2(Part(view.xMin - bounds.xMin, bounds.width - view.width), Part(view.yMin - bounds.yMin, bounds.height - view.height));
            }
            set
            {
                if (!Measure(out Rect view, out Rect bounds)) return;
                float x = view.xMin - Mathf.Clamp01(value.x) * (bounds.width - view.width);
                float y = view.yMin - Mathf.Clamp01(value.y) * (bounds.height - view.height);
                Shift(new Vector2(x - bounds.xMin, y - bounds.yMin));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (m_contentRect == null) return;
            m_fingerAtGrab = Finger(eventData);
            m_contentAtGrab = m_contentRect.localPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_contentRect == null) return;
            Vector3 wanted = m_contentAtGrab + (Vector3)(Finger(eventData) - m_fingerAtGrab);
            Vector3 now = m_contentRect.localPosition;
            Shift(new Vector2(wanted.x - now.x, wanted.y - now.y));
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return m_viewRect == null
                || RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewRect, sp, eventCamera, out Vector2 local) && m_viewRect.rect.Contains(local);
        }

        // The viewport's rect and the content's bounds, both in the viewport's space.
        bool Measure(out Rect view, out Rect bounds)
        {
            view = bounds = new Rect();
            if (m_contentRect == null || m_viewRect == null) return false;
            view = m_viewRect.rect;
            Rect own = m_contentRect.rect;
            float left = own.xMin, bottom = own.yMin, right = own.xMax, top = own.yMax;
            foreach (Transform child in m_contentRect.m_children)
            {
                RectTransform row = child as RectTransform;
                if (row == null || !child.gameObject.activeSelf) continue;
                Vector3 at = row.localPosition;
                Rect r = row.rect;
                left = Mathf.Min(left, at.x + r.xMin);
                bottom = Mathf.Min(bottom, at.y + r.yMin);
                right = Mathf.Max(right, at.x + r.xMax);
                top = Mathf.Max(top, at.y + r.yMax);
            }
            Vector3 offset = m_contentRect.localPosition;
            bounds = new Rect(left + offset.x, bottom + offset.y, right - left, top - bottom);
            return true;
        }

        static float Part(float scrolled, float hidden)
        {
            return hidden > 0f ? scrolled / hidden : 0f;
        }

        // Moves the content by an offset, as far as the bounds still cover the viewport along each axis.
        void Shift(Vector2 offset)
        {
            if (!Measure(out Rect view, out Rect bounds)) return;
            offset.x = Keep(offset.x, view.xMin - bounds.xMin, view.xMax - bounds.xMax);
            offset.y = Keep(offset.y, view.yMin - bounds.yMin, view.yMax - bounds.yMax);
            m_contentRect.localPosition += new Vector3(offset.x, offset.y, 0f);
        }

        // An offset along one axis between the furthest the bounds may go towards the max side (toMin: their min edge
        // reaches the view's) and towards the min side (toMax); none where they fit in the view.
        static float Keep(float offset, float toMin, float toMax)
        {
            return toMax > toMin ? 0f : Mathf.Clamp(offset, toMax, toMin);
        }

        // The finger's point in the viewport's space.
        Vector2 Finger(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewRect, eventData.position, GraphicRaycaster.EventCameraOf(gameObject), out Vector2 local);
            return local;
        }
    }
}
