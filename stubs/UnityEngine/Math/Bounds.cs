// Stand-in for the Unity engine (UnityEngine): Bounds, an axis-aligned box given by its middle and its size.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Bounds
    {
        Vector3 middle, halfSize;

        public Bounds(Vector3 center, Vector3 size) { middle = center; halfSize = size * 0.5f; }

        public Vector3 center => middle;
        public Vector3 size => halfSize * 2f;

        // A point on a face is inside.
        public bool Contains(Vector3 point)
        {
            Vector3 low = middle - halfSize, high = middle + halfSize;
            for (int axis = 0; axis < 3; axis++)
            {
                if (point[axis] < low[axis] || point[axis] > high[axis]) return false;
            }
            return true;
        }
    }
}
