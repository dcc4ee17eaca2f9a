// Stand-in for the Unity engine (UnityEngine): simulated Time, advanced by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        internal static float time { get; set; }
        internal static int frameCount { get; set; }

        // Player loop hook: one frame of dt seconds has passed.
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            unscaledDeltaTime = dt;
            time += dt;
            realtimeSinceStartup += dt;
            timeSinceLevelLoad += dt;
        }
    }
}
