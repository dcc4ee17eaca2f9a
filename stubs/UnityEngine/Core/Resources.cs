// Stand-in for the Unity engine (UnityEngine): Resources reads the Resources folder beside the assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        internal byte[] m_bytes;

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes ?? new byte[0];
        }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
    }

    public class AsyncOperation
    {
        internal int m_readyFrame;

        // Done from the frame after it was asked for.
        public bool isDone { get { return Time.frameCount >= m_readyFrame; } }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;

        public Object asset { get { return m_asset; } }
    }

    public static class Resources
    {
        static Dictionary<string, string> s_index; // lower-case relative path with its extension -> file
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        // What each extension loads as, in the order they are tried.
        static readonly string[] s_extensions = { ".prefab.json", ".json", ".txt", ".bytes", ".png", ".jpg", ".wav", ".mp3", ".ogg", ".mat" };

        // The Resources folder, copied next to the assemblies.
        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return LoadAsset(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return LoadAsset(path, systemTypeInstance ?? typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return LoadAsset(path, typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync<Object>(path);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { m_asset = LoadAsset(path, typeof(T)), m_readyFrame = Time.frameCount + 1 };
        }

        // The first file of the path whose asset is of the type asked for; null when there is none.
        internal static Object LoadAsset(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            foreach (string ext in s_extensions)
            {
                if (!Index().TryGetValue(key + ext, out string file)) continue;
                Object asset = Cached(key + ext + (type == typeof(Sprite) ? "#sprite" : ""), () => Read(file, ext, type, Path.GetFileName(path)));
                if (asset != null && type.IsInstanceOfType(asset)) return asset;
            }
            return null;
        }

        static Object Cached(string key, Func<Object> make)
        {
            if (s_cache.TryGetValue(key, out Object o) && Object.IsAlive(o)) return o;
            o = make();
            s_cache[key] = o;
            return o;
        }

        static Dictionary<string, string> Index()
        {
            if (s_index != null) return s_index;
            s_index = new Dictionary<string, string>();
            string dir = Root;
            if (!Directory.Exists(dir)) return s_index;
            foreach (string file in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(dir, file).Replace('\\', '/').ToLowerInvariant();
                s_index[rel] = file;
            }
            return s_index;
        }

        static Object Read(string file, string ext, Type type, string name)
        {
            Object asset;
            switch (ext)
            {
                case ".prefab.json":
                    asset = PrefabLoader.Load(file, name);
                    break;
                case ".json":
                case ".txt":
                case ".bytes":
                    asset = new TextAsset(File.ReadAllBytes(file));
                    break;
                case ".png":
                case ".jpg":
                    Texture2D tex = ReadTexture(file);
                    tex.name = name;
                    if (type == typeof(Sprite)) asset = new Sprite { texture = tex };
                    else asset = tex;
                    break;
                case ".mat":
                    asset = ReadMaterial(file);
                    break;
                default:
                    asset = new AudioClip();
                    break;
            }
            if (asset != null) asset.name = name;
            return asset;
        }

        // The size comes from a PNG header; anything else (a blank placeholder) is 0 x 0.
        static Texture2D ReadTexture(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            int w = 0, h = 0;
            if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            }
            return new Texture2D(w, h);
        }

        // A material file may hold a JSON object of float property values.
        static Material ReadMaterial(string file)
        {
            Material m = new Material();
            string text = File.ReadAllText(file).Trim();
            if (!text.StartsWith("{")) return m;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        if (p.Value.ValueKind == JsonValueKind.Number) m.SetFloat(p.Name, p.Value.GetSingle());
                    }
                }
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Material " + file + ": " + e.Message);
            }
            return m;
        }
    }
}
