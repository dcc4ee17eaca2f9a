// Stand-in for the Unity engine (UnityEngine): Camera with a perspective projection.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_all = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>
        /// Stored only; nothing is rendered into it, unlike Unity.
        /// </summary>
        public RenderTexture targetTexture { get; set; }

        internal Camera()
        {
            s_all.Add(this);
        }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => c.m_destroyed);
                foreach (Camera c in s_all)
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        internal float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        internal float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float aspect { get { return pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } }
        /// <summary>
        /// The projection is always perspective from fieldOfView; Unity's orthographic mode is not
        /// modelled here.
        /// </summary>
        float halfHeightAtUnit { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // x and y in 0..1 across the view, z the distance in front of the camera along its forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = halfHeightAtUnit * local.z;
            if (Mathf.Abs(h) < 1e-12f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * h * aspect), 0.5f + local.y / (2f * h), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float h = halfHeightAtUnit * position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return t.position + t.rotation * local;
        }

        // A ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float vx = pixelWidth > 0 ? pos.x / pixelWidth : 0.5f;
            float vy = pixelHeight > 0 ? pos.y / pixelHeight : 0.5f;
            Vector3 origin = ViewportToWorldPoint(new Vector3(vx, vy, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
    }
}
