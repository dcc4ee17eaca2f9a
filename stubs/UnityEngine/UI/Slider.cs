// Stand-in for the Unity engine (UnityEngine.UI): Slider, a 0..1 value with the rectangle that shows its fill.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_amount;
        [SerializeField] RectTransform m_fillShown;

        // The range is Unity's default 0..1; a value outside it is clamped, as Unity does.
        public float value
        {
            get { return m_amount; }
            set { m_amount = Mathf.Clamp01(value); }
        }

        public RectTransform fillRect
        {
            get { return m_fillShown; }
            set { m_fillShown = value; }
        }
    }
}
