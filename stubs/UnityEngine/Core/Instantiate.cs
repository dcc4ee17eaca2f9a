// Stand-in for the Unity engine (UnityEngine): the cloning behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Clones a GameObject hierarchy with its components' serialized fields (public or [SerializeField] in game
    // scripts, the kept state of engine components); references into the original hierarchy point at the clones.
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_engine = typeof(Object).Assembly;
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("Instantiate: the original is null or destroyed");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // An object that is neither a GameObject, a component nor a Material gets a
                // memberwise copy in this stub, so its arrays, lists and nested objects stay
                // shared with the original; Unity clones such an object through serialization,
                // giving the copy its own.
                Object copy = original is Material mat ? mat.Copy() : (Object)ShallowCopy(original);
                copy.m_destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(go, map, pairs);
            root.name = go.name + "(Clone)";
            foreach (var pair in pairs) CopyComponent(pair.Key, pair.Value, map);

            Transform src = go.transform, dst = root.transform;
            if (parent == null || worldPositionStays)
            {
                dst.m_localPosition = src.position;
                dst.m_localRotation = src.rotation;
                dst.m_localScale = parent == null ? src.m_localScale : src.lossyScale;
                if (parent != null) dst.SetParent(parent, true);
            }
            else
            {
                dst.m_parent = parent;
                parent.m_children.Add(dst);
            }

            // Built inactive, so that nothing wakes before every field is in place; now wake the active ones.
            root.SetActive(go.activeSelf);
            return map[original];
        }

        static object ShallowCopy(Object o)
        {
            MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return mc.Invoke(o, null);
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst.SetActiveSilently(false);
            dst.layer = src.layer;
            dst.tag = src.tag;
            if (src.transform is RectTransform srt)
            {
                RectTransform rt = new RectTransform();
                dst.ReplaceTransform(rt);
                rt.m_sizeDelta = srt.m_sizeDelta;
                rt.m_pivot = srt.m_pivot;
            }
            Transform st = src.transform, dt = dst.transform;
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            map[src] = dst;
            map[st] = dt;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = dst;
                dst.m_components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_children)
            {
                GameObject childCopy = CloneTree(child.m_gameObject, map, pairs);
                childCopy.SetActiveSilently(child.m_gameObject.activeSelf);
                childCopy.transform.m_parent = dt;
                dt.m_children.Add(childCopy.transform);
            }
            return dst;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).SetEnabledSilently(sb.enabled);
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == s_engine;
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = Copy(f.GetValue(src), f.FieldType, map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        // The serialized copy of a value; Skip for what Unity does not serialize (the clone keeps its own value).
        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                if (ReferenceEquals(o, null)) return null;
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return value;
            if (depth > 10) return Skip;
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                // A null array, like a null List further down, stays null in the clone here, where
                // Unity's serialization turns it into an empty one.
                if (value == null) return null;
                Type et = type.GetElementType();
                if (!IsSerializableType(et)) return Skip;
                Array a = (Array)value;
                Array b = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), et, map, depth + 1), i);
                return b;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (value == null) return null;
                Type et = type.GetGenericArguments()[0];
                if (!IsSerializableType(et)) return Skip;
                IList a = (IList)value;
                IList b = (IList)Activator.CreateInstance(type);
                foreach (object e in a) b.Add(Copy(e, et, map, depth + 1));
                return b;
            }
            if (type.IsValueType)
            {
                // A struct of the game's own without [Serializable] is copied whole here, while
                // Unity does not serialize it and the clone keeps its own value.
                if (type.Assembly == s_engine || !type.IsDefined(typeof(SerializableAttribute), false)) return value;
                return CopyFields(value, type, map, depth);
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != s_engine
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsAbstract && type.Namespace?.StartsWith("System") != true)
            {
                // A null field stays null here, unlike Unity, which gives the clone a new
                // instance; and the copy takes the value's runtime type, where Unity serializes by
                // the field's declared type and drops a derived class's extra fields.
                if (value == null) return null;
                return CopyFields(value, value.GetType(), map, depth);
            }
            return Skip;
        }

        static bool IsSerializableType(Type t)
        {
            return !(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)));
        }

        static object CopyFields(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            // Made by its parameterless constructor where there is one, as Unity does; otherwise the fields
            // that are not serialized keep the original's values, so the object is never half-built.
            bool constructed = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            object copy = constructed ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (f.IsLiteral) continue;
                    bool serialized = !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
                    object v = serialized ? Copy(f.GetValue(value), f.FieldType, map, depth + 1) : Skip;
                    if (v != Skip) f.SetValue(copy, v);
                    else if (!constructed) f.SetValue(copy, f.GetValue(value));
                }
            }
            return copy;
        }
    }
}
