// Stand-in for the Unity engine (UnityEngine): Plane, a plane given by its unit normal and a point on it.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Plane
    {
        Vector3 facing, anchor;

        public Plane(Vector3 inNormal, Vector3 inPoint) { facing = inNormal.normalized; anchor = inPoint; }

        public Vector3 normal => facing;

        // Signed: positive on the side the normal points to.
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(point - anchor, facing);
    }
}
