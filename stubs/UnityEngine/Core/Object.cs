// Stand-in for the Unity engine (UnityEngine): the base Object with Unity's null semantics, Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string m_name;
        internal bool m_destroyed;

        // Objects whose Destroy was asked for; the player loop destroys them at the end of the frame.
        internal static readonly List<Object> s_pendingDestroy = new List<Object>();

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name ?? ""; }
        internal virtual void SetName(string value) { m_name = value; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && m_destroyed);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays);
        }

        // Destroy takes effect at the end of the frame (ProcessPendingDestroys, called by the player loop).
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj) || s_pendingDestroy.Contains(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroy: a Transform goes only with its GameObject"); return; }
            s_pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene only: nothing is unloaded.
        }

        // Player loop hook: destroy everything asked for during the frame.
        internal static void ProcessPendingDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object o = s_pendingDestroy[0];
                s_pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else if (obj is Component c) c.gameObject.DestroyComponent(c);
            else obj.m_destroyed = true;
        }
    }
}
