// Stand-in for the Unity engine (UnityEngine.EventSystems): RaycastResult, one UI object found under the pointer.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition { get; set; }
    }
}
