// Stand-in for the Unity engine (UnityEngine.UI): Image, a sprite graphic with a fill amount.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] float m_filled = 1f;

        // Clamped to 0..1 as in Unity.
        public float fillAmount
        {
            get { return m_filled; }
            set { m_filled = Mathf.Clamp01(value); }
        }
    }
}
