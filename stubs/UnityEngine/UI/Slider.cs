// Stand-in for the Unity engine (UnityEngine.UI): Slider, a 0..1 value with the rectangle that shows its fill.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        [SerializeField] RectTransform m_FillRect;

        // The range is Unity's default 0..1; a value outside it is clamped, as Unity does.
        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }

        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set { m_FillRect = value; }
        }
    }
}
