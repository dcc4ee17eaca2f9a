// Stand-in for the Unity engine (UnityEngine.UI): RawImage, a graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        // Sizes the rectangle to the texture's pixel size, as Unity does (nothing happens without a texture).
        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null) return;
            rt.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }
}
