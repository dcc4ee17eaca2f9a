// Stand-in for the Unity engine (UnityEngine): ICanvasRaycastFilter, a component's say over whether a UI raycast hits it.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
