// Stand-in for the Unity engine (UnityEngine.UI): Graphic, the base of the drawn UI elements (colour, material).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn: a Graphic keeps its colour and material for the code and the screen print.
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_tint = Color.white;
        [SerializeField] Material m_ownMaterial;
        [SerializeField] bool m_takesRaycasts = true;
        static Material s_defaultMaterial;

        static Material DefaultMaterial
        {
            get { return s_defaultMaterial ??= new Material { name = "Default UI Material" }; }
        }

        public Color color
        {
            get { return m_tint; }
            set { m_tint = value; }
        }

        // As in Unity, a Graphic without a material of its own reports the default UI material.
        public Material material
        {
            get { return m_ownMaterial != null ? m_ownMaterial : DefaultMaterial; }
            set { m_ownMaterial = value; }
        }

        // Whether the UI raycast can hit this graphic (GraphicRaycaster).
        public bool raycastTarget
        {
            get { return m_takesRaycasts; }
            set { m_takesRaycasts = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize() { }
    }
}
