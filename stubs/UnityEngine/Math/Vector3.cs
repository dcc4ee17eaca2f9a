// Stand-in for the Unity engine (UnityEngine): Vector3, a point or direction in left-handed space.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public partial struct Vector3 : IEquatable<Vector3>
    {
        // Shorter than this a vector has no direction, and two vectors this close count as the same.
        const float Tiny = 1e-5f;

        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        // The components by axis number (0 x, 1 y, 2 z), for code that loops over the axes.
        public float this[int axis]
        {
            get
            {
                if (axis == 0) return x;
                if (axis == 1) return y;
                if (axis == 2) return z;
                throw new ArgumentOutOfRangeException(nameof(axis), axis, "a Vector3 has the axes 0, 1 and 2 only");
            }
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float sqrMagnitude => Dot(this, this);
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);

        // The unit vector along this one; zero for a vector too short to have a direction.
        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                if (length <= Tiny) return zero;
                return new Vector3(x / length, y / length, z / length);
            }
        }

        public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }
        public void Normalize() { this = normalized; }

        public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
            => new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => Blend(a, b, Mathf.Clamp01(t));
        static Vector3 Blend(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        // A step of at most maxDistanceDelta along the straight line to target; target itself once it is that close.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 gap = target - current;
            float remaining = gap.magnitude;
            if (remaining == 0f || remaining <= maxDistanceDelta) return target;
            Vector3 heading = gap / remaining;
            return current + heading * maxDistanceDelta;
        }

        // The part of vector that lies along onNormal (zero when onNormal has no length).
        public static Vector3 Project(Vector3 vector, Vector3 onNormal)
        {
            float length = onNormal.magnitude;
            if (length < 1e-18f) return zero;
            Vector3 along = onNormal / length;
            return along * Dot(along, vector);
        }

        // Directions are interpolated by angle and lengths linearly, as Unity does.
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float lenA = a.magnitude, lenB = b.magnitude;
            if (lenA < Tiny || lenB < Tiny) return Blend(a, b, t);
            Vector3 da = a / lenA, db = b / lenB;
            float angle = (float)Math.Acos(Mathf.Clamp(Dot(da, db), -1f, 1f));
            float len = lenA + (lenB - lenA) * t;
            if (angle < 1e-6f) return Blend(da, db, t).normalized * len;
            return RotateDir(da, db, angle * t) * len;
        }

        // Turns current towards target by at most maxRadiansDelta (away from it when negative, up to
        // the opposite direction) and moves its length by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float lenA = current.magnitude, lenB = target.magnitude;
            if (lenA < Tiny || lenB < Tiny) return MoveTowards(current, target, maxMagnitudeDelta);
            Vector3 da = current / lenA, db = target / lenB;
            float angle = (float)Math.Acos(Mathf.Clamp(Dot(da, db), -1f, 1f));
            float turn = Mathf.Clamp(maxRadiansDelta, angle - (float)Math.PI, angle);
            float len = Mathf.MoveTowards(lenA, lenB, maxMagnitudeDelta);
            return RotateDir(da, db, turn) * len;
        }

        // Unit direction a turned by `radians` in the plane from unit a towards unit b.
        static Vector3 RotateDir(Vector3 a, Vector3 b, float radians)
        {
            Vector3 axis = Cross(a, b);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (Dot(a, b) > 0f) return a;
                axis = Cross(a, Math.Abs(a.y) < 0.99f ? up : right);
            }
            Vector3 perp = Cross(axis.normalized, a);
            return (a * (float)Math.Cos(radians) + perp * (float)Math.Sin(radians)).normalized;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // == is approximate in Unity: two points closer than Tiny are equal. Equals stays exact.
        public static bool operator ==(Vector3 lhs, Vector3 rhs) => (lhs - rhs).magnitude < Tiny;
        public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

        public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object other) => other is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        // Two decimals, invariant culture: "(1.00, 2.50, -3.00)".
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}
