// Stand-in for the Unity engine (UnityEngine.UI): RawImage, a graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] Texture m_shown;

        public Texture texture
        {
            get { return m_shown; }
            set { m_shown = value; }
        }

        // Sizes the rectangle to the texture's pixel size, as Unity does (nothing happens without a texture).
        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_shown == null || rt == null) return;
            rt.sizeDelta = new Vector2(m_shown.width, m_shown.height);
        }
    }
}
