// Stand-in for the Unity engine (UnityEngine): Rect, a 2D rectangle given by its lowest corner and its size.
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Rect
    {
        // The corner with the smallest coordinates, and the extent along x and y.
        float left, bottom, spanX, spanY;

        public Rect(float x, float y, float width, float height) { left = x; bottom = y; spanX = width; spanY = height; }

        public float x => left;
        public float y => bottom;
        public float width => spanX;
        public float height => spanY;

        public float xMin => left;
        public float yMin => bottom;
        public float xMax => left + spanX;
        public float yMax => bottom + spanY;

        public Vector2 min => new Vector2(left, bottom);
        public Vector2 max => new Vector2(xMax, yMax);

        // Setting the size keeps the lowest corner where it is.
        public Vector2 size
        {
            get => new Vector2(spanX, spanY);
            set { spanX = value.x; spanY = value.y; }
        }

        // Moving the centre keeps the size.
        public Vector2 center
        {
            get => new Vector2(left + spanX * 0.5f, bottom + spanY * 0.5f);
            set { left = value.x - spanX * 0.5f; bottom = value.y - spanY * 0.5f; }
        }

        // The lowest edges belong to the rectangle, the highest do not; with a negative size nothing is inside.
        public bool Contains(Vector2 point)
        {
            bool insideX = point.x >= left && point.x < xMax;
            bool insideY = point.y >= bottom && point.y < yMax;
            return insideX && insideY;
        }
    }
}
