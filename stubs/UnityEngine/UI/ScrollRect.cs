// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect, a scroll view with its content and viewport.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The scroll position is kept as a normalized position (0,0 = bottom left, 1,1 = top right); the
    // content is not moved. It starts at the top left, where a scroll view opens.
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }
    }
}
