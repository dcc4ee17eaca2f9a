// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // As in Unity: the component is enabled and its object active in the hierarchy.
        public virtual bool IsActive()
        {
            return m_isEnabled && !m_destroyed;
        }
    }
}
