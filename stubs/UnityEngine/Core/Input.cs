// Stand-in for the Unity engine (UnityEngine): Input state, set by the player API through internal setters.
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        internal int fingerId { get; set; }
    }

    public static class Input
    {
        static readonly bool[] s_held = new bool[3];
        static readonly bool[] s_up = new bool[3];
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
        }

        public static int touchCount { get { return s_touches.Length; } }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && s_held[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && s_up[button];
        }

        // Player API hooks: press or release a mouse button this frame; set the touches of this frame.
        internal static void SetMouseButton(int button, bool pressed)
        {
            if (s_held[button] == pressed) return;
            s_held[button] = pressed;
            if (!pressed) s_up[button] = true;
        }

        internal static void SetTouches(Touch[] value)
        {
            s_touches = value ?? new Touch[0];
        }

        // Player loop hook, at the end of a frame: a release shows in GetMouseButtonUp for one frame.
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) s_up[i] = false;
        }
    }
}
