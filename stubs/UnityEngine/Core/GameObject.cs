// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activity, tags and layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live GameObject of the scene, in creation order (prefab assets are not in it).
        internal static readonly List<GameObject> s_sceneObjects = new List<GameObject>();

        internal readonly List<Component> m_components = new List<Component>();
        bool m_activeSelf = true;
        internal bool m_isAsset; // part of a loaded prefab: outside the scene, never active, never awake
        int m_layer;
        string m_tag = "Untagged";

        public GameObject(string name) : this(name, false)
        {
        }

        // An asset root (a loaded prefab) is outside the scene; what is put below it is never active or awake.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            Transform t = new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            m_isAsset = asset;
            if (!asset) s_sceneObjects.Add(this);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }

        public int layer
        {
            get { return m_layer; }
            // Any int is stored; Unity accepts only layers 0 to 31 and logs an error otherwise.
            set { m_layer = value; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any non-empty string is accepted and null or empty becomes Untagged; Unity throws
            // for a tag not defined in the tag manager.
            set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed) return false;
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_isAsset) return false;
                }
                return true;
            }
        }

        // Active along its parents, a prefab asset counting as active: GetComponent(s)InChildren on a loaded prefab
        // finds its active parts, as in Unity (they are never awake all the same).
        internal bool activeForSearch
        {
            get
            {
                if (m_destroyed) return false;
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            m_activeSelf = value;
            RefreshHierarchy();
        }

        internal void SetActiveSilently(bool value)
        {
            m_activeSelf = value;
        }

        // Sends Awake/OnEnable/OnDisable where the activity of this object and its children has changed.
        internal void RefreshHierarchy()
        {
            foreach (Component c in m_components.ToArray()) c.RefreshState();
            foreach (Transform child in transform.m_children.ToArray()) child.m_gameObject.RefreshHierarchy();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.needed != null && req.needed != type && GetComponent(req.needed) == null) AddComponent(req.needed);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            c.RefreshState();
            return c;
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t.m_gameObject = this;
            t.m_localPosition = old.m_localPosition;
            t.m_localRotation = old.m_localRotation;
            t.m_localScale = old.m_localScale;
            t.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = t;
            t.m_children.AddRange(old.m_children);
            foreach (Transform child in t.m_children) child.m_parent = t;
            old.m_children.Clear();
            old.m_parent = null;
            old.m_destroyed = true;
            m_components[0] = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) return t;
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeForSearch) return default(T);
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.m_children)
            {
                found = child.m_gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(list, false);
            return list.ToArray();
        }

        internal void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeForSearch) return;
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed) list.Add(t);
            }
            foreach (Transform child in transform.m_children) child.m_gameObject.CollectInChildren(list, includeInactive);
        }

        // Finds an active object by name, or by path "a/b" ("/Root/Child" starts at a root object).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string path = fromRoot ? name.Substring(1) : name;
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                string rest = slash < 0 ? "" : path.Substring(slash + 1);
                foreach (GameObject go in SceneOrder())
                {
                    if (go.name != first || (fromRoot && go.transform.m_parent != null)) continue;
                    Transform t = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                    if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
                }
                return null;
            }
            foreach (GameObject go in SceneOrder())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        // The scene's objects in hierarchy order: root objects in creation order, each followed by its children.
        internal static List<GameObject> SceneOrder()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_sceneObjects)
            {
                if (go.transform.m_parent == null) AddTree(go, list);
            }
            return list;
        }

        static void AddTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_children) AddTree(child.m_gameObject, list);
        }

        internal void DestroyComponent(Component c)
        {
            if (c is Transform || c.m_destroyed) return;
            if (c.m_isEnabled)
            {
                c.m_isEnabled = false;
                Messages.Send(c, "OnDisable");
            }
            if (c.m_awoken) Messages.Send(c, "OnDestroy");
            if (c is MonoBehaviour mb) mb.StopCoroutinesInternal();
            m_components.Remove(c);
            c.m_destroyed = true;
        }

        // Destroys this object and its children: OnDisable over the hierarchy, then OnDestroy, then the objects go.
        internal void DestroyHierarchy()
        {
            if (m_destroyed) return;
            List<GameObject> all = new List<GameObject>();
            AddTree(this, all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c.m_isEnabled)
                    {
                        c.m_isEnabled = false;
                        Messages.Send(c, "OnDisable");
                    }
                    if (c is MonoBehaviour mb) mb.StopCoroutinesInternal();
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (c.m_awoken && !c.m_destroyed) Messages.Send(c, "OnDestroy");
                }
            }
            Transform t = transform;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            t.m_parent = null;
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components) c.m_destroyed = true;
                go.m_destroyed = true;
                s_sceneObjects.Remove(go);
            }
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers and the game's own ("CLICK_ENTRY", "UIModel").
        static readonly string[] s_layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "CLICK_ENTRY", "UIModel",
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_layerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
