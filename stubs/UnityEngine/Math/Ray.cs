// Stand-in for the Unity engine (UnityEngine): Ray, a starting point and a unit direction.
namespace UnityEngine
{
    public partial struct Ray
    {
        readonly Vector3 start, heading;

        public Ray(Vector3 origin, Vector3 direction) { start = origin; heading = direction.normalized; }

        public Vector3 origin => start;
        public Vector3 direction => heading;
    }
}
