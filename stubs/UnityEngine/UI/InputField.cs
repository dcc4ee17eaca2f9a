// Stand-in for the Unity engine (UnityEngine.UI): InputField, an editable text box.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] string m_typed = "";

        public string text
        {
            get { return m_typed; }
            set { m_typed = value ?? ""; }
        }
    }
}
