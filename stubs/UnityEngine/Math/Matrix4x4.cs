// Stand-in for the Unity engine (UnityEngine): Matrix4x4, a transform matrix that SetTRS fills (nothing reads it back).
using System;

namespace UnityEngine
{
    [Serializable]
    public partial struct Matrix4x4
    {
        // The four columns: the scaled and rotated x, y and z axes (w 0), then the translation (w 1).
        internal Vector4 axisX, axisY, axisZ, offset;

        // Translation * rotation * scale, as Graphics.DrawMeshInstanced takes each instance's placement.
        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 ax = q * Vector3.right * s.x, ay = q * Vector3.up * s.y, az = q * Vector3.forward * s.z;
            axisX = new Vector4(ax.x, ax.y, ax.z, 0f);
            axisY = new Vector4(ay.x, ay.y, ay.z, 0f);
            axisZ = new Vector4(az.x, az.y, az.z, 0f);
            offset = new Vector4(pos.x, pos.y, pos.z, 1f);
        }
    }
}
