// Stand-in for the Unity engine (UnityEngine): the prefab reader, turning a prefab description (<path>.prefab.json) into an asset hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    // The format: one JSON node per GameObject (name, active, tag, layer, position,
    // rotation in Euler degrees, local scale, components, children); a component is a type name or an object
    // with "type" and member values. Object references are resolved once the whole tree is built.
    internal static class PrefabLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static Dictionary<string, Type> s_types;
        static int s_assemblyCount;

        internal static GameObject Load(string file, string name)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                {
                    var values = new List<KeyValuePair<Component, JsonElement>>();
                    GameObject root = Build(doc.RootElement, null, values, file);
                    foreach (var v in values) SetMembers(v.Key, v.Value, root, file);
                    return root;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + file + ": " + e.Message);
                return null;
            }
        }

        static GameObject Build(JsonElement node, Transform parent, List<KeyValuePair<Component, JsonElement>> values, string file)
        {
            GameObject go = new GameObject(Str(node, "name") ?? "GameObject", true);
            if (node.TryGetProperty("active", out JsonElement active)) go.SetActiveSilently(active.GetBoolean());
            if (Str(node, "tag") != null) go.tag = Str(node, "tag");
            if (Str(node, "layer") != null)
            {
                int layer = LayerMask.NameToLayer(Str(node, "layer"));
                if (layer < 0) Debug.LogWarning("Prefab " + file + ": unknown layer " + Str(node, "layer"));
                else go.layer = layer;
            }
            if (node.TryGetProperty("components", out JsonElement comps))
            {
                var listed = new HashSet<Component>();
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.ValueKind == JsonValueKind.String ? c.GetString() : Str(c, "type");
                    Type type = FindType(typeName);
                    if (type == null) { Debug.LogError("Prefab " + file + ": unknown component " + typeName); continue; }
                    // One that [RequireComponent] has already added is taken rather than doubled.
                    Component comp = go.GetComponent(type);
                    if (comp == null || comp.GetType() != type || listed.Contains(comp)) comp = go.AddComponent(type);
                    if (comp == null) continue;
                    listed.Add(comp);
                    if (c.ValueKind == JsonValueKind.Object) values.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            }
            Transform t = go.transform;
            if (node.TryGetProperty("position", out JsonElement pos)) t.m_localPosition = (Vector3)Convert(pos, typeof(Vector3), null, file);
            if (node.TryGetProperty("rotation", out JsonElement rot)) t.m_localRotation = Quaternion.Euler((Vector3)Convert(rot, typeof(Vector3), null, file));
            if (node.TryGetProperty("scale", out JsonElement scale)) t.m_localScale = (Vector3)Convert(scale, typeof(Vector3), null, file);
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }
            if (node.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray()) Build(child, t, values, file);
            }
            return go;
        }

        static string Str(JsonElement e, string prop)
        {
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(prop, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        // A component type by full name or simple name: game types first, then engine types, then any other.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_types != null && s_types.TryGetValue(name, out Type found)) return found;
            // Built again when assemblies have been loaded since (the game's own is loaded when its code first runs).
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (s_types != null && s_assemblyCount == assemblies.Length) return null;
            s_assemblyCount = assemblies.Length;
            s_types = new Dictionary<string, Type>();
            var ranked = new Dictionary<string, int>();
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, x => x != null); }
                foreach (Type t in types)
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                    int rank = (t.IsNested ? 4 : 0) + (a == typeof(Object).Assembly ? 1 : string.IsNullOrEmpty(t.Namespace) ? 0 : 2);
                    s_types[t.FullName] = t;
                    if (!ranked.TryGetValue(t.Name, out int old) || rank < old)
                    {
                        ranked[t.Name] = rank;
                        s_types[t.Name] = t;
                    }
                }
            }
            return s_types.TryGetValue(name, out found) ? found : null;
        }

        static void SetMembers(Component comp, JsonElement values, GameObject root, string file)
        {
            foreach (JsonProperty p in values.EnumerateObject())
            {
                if (p.Name == "type") continue;
                try
                {
                    if (!SetMember(comp, comp.GetType(), p.Name, p.Value, root, file))
                        Debug.LogWarning("Prefab " + file + ": " + comp.GetType().Name + " has no member " + p.Name);
                }
                catch (Exception e)
                {
                    Debug.LogError("Prefab " + file + ": " + comp.GetType().Name + "." + p.Name + ": " + (e.InnerException ?? e).Message);
                }
            }
        }

        // Sets a field or a property with a setter, by its name.
        static bool SetMember(object target, Type type, string name, JsonElement value, GameObject root, string file)
        {
            FieldInfo f = FindField(type, name);
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root, file)); return true; }
            PropertyInfo prop = type.GetProperty(name, Members);
            // Settable properties are filled too, running their setter code, which Unity's
            // serializer never does because it writes fields only.
            if (prop != null && prop.GetSetMethod(true) != null && prop.GetIndexParameters().Length == 0)
            {
                prop.SetValue(target, Convert(value, prop.PropertyType, root, file));
                return true;
            }
            return false;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                // Any instance field that is neither const nor readonly is filled here, whether
                // public or private and whether marked [SerializeField] or [NonSerialized].
                // Unity's prefab data covers only public fields and fields marked
                // [SerializeField], and never [NonSerialized] ones.
                if (f != null && !f.IsLiteral && !f.IsInitOnly) return f;
            }
            return null;
        }

        static float[] Floats(JsonElement e)
        {
            var list = new List<float>();
            foreach (JsonElement x in e.EnumerateArray()) list.Add(x.GetSingle());
            return list.ToArray();
        }

        static float At(float[] v, int i, float otherwise)
        {
            return i < v.Length ? v[i] : otherwise;
        }

        // The value of a JSON element as the type asked for.
        static object Convert(JsonElement e, Type type, GameObject root, string file)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference(e.GetString(), type, root, file);
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number) return Enum.ToObject(type, e.GetInt64());
                return Enum.Parse(type, e.GetString().Replace('|', ','), true);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                object n = e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble();
                return System.Convert.ChangeType(n, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                if (type == typeof(Vector2)) { float[] v = Floats(e); return new Vector2(At(v, 0, 0f), At(v, 1, 0f)); }
                if (type == typeof(Vector3)) { float[] v = Floats(e); return new Vector3(At(v, 0, 0f), At(v, 1, 0f), At(v, 2, 0f)); }
                if (type == typeof(Vector4)) { float[] v = Floats(e); return new Vector4(At(v, 0, 0f), At(v, 1, 0f), At(v, 2, 0f), At(v, 3, 0f)); }
                if (type == typeof(Color)) { float[] v = Floats(e); return new Color(At(v, 0, 0f), At(v, 1, 0f), At(v, 2, 0f), At(v, 3, 1f)); }
                if (type == typeof(Rect)) { float[] v = Floats(e); return new Rect(At(v, 0, 0f), At(v, 1, 0f), At(v, 2, 0f), At(v, 3, 0f)); }
                if (type == typeof(Quaternion))
                {
                    float[] v = Floats(e);
                    return v.Length >= 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(new Vector3(At(v, 0, 0f), At(v, 1, 0f), At(v, 2, 0f)));
                }
                if (type.IsArray)
                {
                    Type et = type.GetElementType();
                    Array a = Array.CreateInstance(et, e.GetArrayLength());
                    int i = 0;
                    foreach (JsonElement x in e.EnumerateArray()) a.SetValue(Convert(x, et, root, file), i++);
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type et = type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, et, root, file));
                    return list;
                }
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                // Any type that reaches this point is built, whether it is marked [Serializable]
                // or not, while Unity serializes nested class values only for types marked
                // [Serializable].
                object o = Activator.CreateInstance(type, true);
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    if (!SetMember(o, type, p.Name, p.Value, root, file))
                        Debug.LogWarning("Prefab " + file + ": " + type.Name + " has no member " + p.Name);
                }
                return o;
            }
            throw new FormatException("cannot read " + e.GetRawText() + " as " + type.Name);
        }

        // "res:<path>" is a Resources asset; otherwise a node path in the prefab ("." the root), from which the
        // component of the field's type, or the GameObject, is taken.
        static Object Reference(string s, Type type, GameObject root, string file)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (s.StartsWith("res:"))
            {
                Object asset = Resources.LoadAsset(s.Substring(4), type);
                if (asset == null) Debug.LogWarning("Prefab " + file + ": no " + type.Name + " at " + s);
                return asset;
            }
            Transform t = s == "." ? root.transform : root.transform.Find(s);
            if (t == null && s.StartsWith(root.name + "/")) t = root.transform.Find(s.Substring(root.name.Length + 1));
            if (t == null) { Debug.LogWarning("Prefab " + file + ": no node " + s); return null; }
            if (type.IsAssignableFrom(typeof(GameObject))) return t.gameObject;
            Object c = t.gameObject.GetComponent(type);
            if (c == null) Debug.LogWarning("Prefab " + file + ": no " + type.Name + " on " + s);
            return c;
        }
    }
}
