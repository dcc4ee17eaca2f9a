// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): renderers, meshes, materials and textures keep what they are told and draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_enabled = true;
        Material m_sharedMaterial;
        bool m_ownsMaterial;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; m_ownsMaterial = false; }
        }

        // As in Unity, the first read makes a copy of the shared material that belongs to this renderer.
        public Material material
        {
            get
            {
                if (!m_ownsMaterial && m_sharedMaterial != null)
                {
                    m_sharedMaterial = m_sharedMaterial.Copy();
                    m_ownsMaterial = true;
                }
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; m_ownsMaterial = true; }
        }

        public int sortingOrder { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;

        public void Clear()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class Material : Object
    {
        internal readonly Dictionary<string, Vector4> m_values = new Dictionary<string, Vector4>();

        internal Material() { }

        internal Material Copy()
        {
            Material m = new Material();
            m.name = name + " (Instance)";
            foreach (var kv in m_values) m.m_values[kv.Key] = kv.Value;
            return m;
        }

        // The shader's properties are those the material was given (by its asset or by code).
        public bool HasProperty(string nameID)
        {
            return m_values.ContainsKey(nameID);
        }

        public void SetFloat(string nameID, float value)
        {
            m_values[nameID] = new Vector4(value, 0f, 0f, 0f);
        }

        public float GetFloat(string nameID)
        {
            return m_values.TryGetValue(nameID, out Vector4 v) ? v.x : 0f;
        }

        public void SetVector(string nameID, Vector4 value)
        {
            m_values[nameID] = value;
        }
    }

    public sealed class MaterialPropertyBlock
    {
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        internal int width { get; set; }
        internal int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D(int w, int h)
        {
            width = w;
            height = h;
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D texture { get; set; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture();
            rt.width = width;
            rt.height = height;
            rt.name = "TempBuffer";
            return rt;
        }

        // Nothing is drawn, so a texture holds no memory to give back.
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count,
            MaterialPropertyBlock properties, Rendering.ShadowCastingMode castShadows, bool receiveShadows)
        {
            if (count > 1023) throw new System.ArgumentOutOfRangeException(nameof(count), "DrawMeshInstanced draws at most 1023 instances");
        }
    }

    public static class GeometryUtility
    {
        // The six planes of the camera's view: left, right, bottom, top, near, far, normals pointing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 n0 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.nearClipPlane));
            Vector3 n1 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, camera.nearClipPlane));
            Vector3 n2 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, camera.nearClipPlane));
            Vector3 f0 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, camera.farClipPlane));
            Vector3 f1 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, camera.farClipPlane));
            Vector3 f2 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, camera.farClipPlane));
            Vector3 f3 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, camera.farClipPlane));
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (camera.nearClipPlane + camera.farClipPlane) * 0.5f));
            return new[]
            {
                InwardPlane(n0, f0, f2, inside),
                InwardPlane(n1, f1, f3, inside),
                InwardPlane(n0, f0, f1, inside),
                InwardPlane(n2, f2, f3, inside),
                InwardPlane(n0, n1, n2, inside),
                InwardPlane(f0, f1, f2, inside),
            };
        }

        static Plane InwardPlane(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            if (Vector3.Dot(n, inside - a) < 0f) n = -n;
            return new Plane(n, a);
        }

        // False when the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.size * 0.5f;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (p.GetDistanceToPoint(c) + r < 0f) return false;
            }
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
