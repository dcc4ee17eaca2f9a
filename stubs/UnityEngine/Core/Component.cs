// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and the message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;     // Awake was sent (the object has been active once)
        internal bool m_isEnabled;  // OnEnable was sent and OnDisable not since

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

        internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; else base.SetName(value); }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

        // True for a Behaviour that is disabled; other components are always on.
        internal virtual bool WantsEnabled { get { return true; } }

        // Brings the component's state in line with its object's activity: Awake once, then OnEnable/OnDisable.
        internal void RefreshState()
        {
            if (m_destroyed || m_gameObject == null) return;
            if (!m_gameObject.activeInHierarchy)
            {
                if (m_isEnabled)
                {
                    m_isEnabled = false;
                    Messages.Send(this, "OnDisable");
                }
                if (this is MonoBehaviour mb) mb.StopCoroutinesInternal();
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                Messages.Send(this, "Awake");
                if (m_destroyed || !m_gameObject.activeInHierarchy) return;
            }
            bool want = WantsEnabled;
            if (want && !m_isEnabled)
            {
                m_isEnabled = true;
                Messages.Send(this, "OnEnable");
            }
            else if (!want && m_isEnabled)
            {
                m_isEnabled = false;
                Messages.Send(this, "OnDisable");
            }
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                RefreshState();
            }
        }

        internal override bool WantsEnabled { get { return m_enabled; } }

        internal void SetEnabledSilently(bool value)
        {
            m_enabled = value;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Start was sent (the player loop sends it before the first Update and sets this).
#pragma warning disable CS0649
        internal bool m_started;
#pragma warning restore CS0649
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine: " + name + " is not active, so the coroutine does not run");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            Coroutine.s_running.Add(co);
            co.Step();
            return co;
        }

        internal void StopCoroutinesInternal()
        {
            foreach (Coroutine co in m_coroutines) co.m_finished = true;
            m_coroutines.Clear();
        }
    }

    // A running coroutine. The first step runs in StartCoroutine; the player loop calls TickAll once a frame.
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();

        readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_waitFor;
        internal bool m_finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool IsWaiting
        {
            get
            {
                if (m_waitFor is AsyncOperation op) return !op.isDone;
                if (m_waitFor is Coroutine co) return !co.m_finished;
                // In this stub, any other yielded value, a WaitForSeconds included, is only held
                // until the next step. Unity waits out the seconds before resuming.
                return false;
            }
        }

        // Advances the coroutine by one step unless it waits for something; false once it has ended.
        internal bool Step()
        {
            if (m_finished) return false;
            if (!Object.IsAlive(m_owner) || !m_owner.gameObject.activeInHierarchy) { Finish(); return false; }
            if (IsWaiting) return true;
            m_waitFor = null;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return false; }
                if (m_finished) return false;
                if (!more) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                m_waitFor = y;
                return true;
            }
            Finish();
            return false;
        }

        void Finish()
        {
            m_finished = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Player loop hook: one step of every running coroutine (those started during this call wait for the next frame).
        internal static void TickAll()
        {
            Coroutine[] now = s_running.ToArray();
            foreach (Coroutine co in now)
            {
                if (!co.m_finished) co.Step();
            }
            s_running.RemoveAll(c => c.m_finished);
        }
    }

    // Calls MonoBehaviour messages (Awake, Start, Update, OnApplicationPause...) by name through reflection.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly object[] s_noArgs = new object[0];

        internal static MethodInfo Find(Type type, string message, int argCount)
        {
            var key = (type, message, argCount);
            if (s_cache.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_cache[key] = found;
            return found;
        }

        internal static bool Has(Component target, string message, int argCount = 0)
        {
            return target is MonoBehaviour && Find(target.GetType(), message, argCount) != null;
        }

        // Sends a message to a MonoBehaviour if it declares it; an exception is logged and swallowed, as Unity does.
        internal static bool Send(Component target, string message, params object[] args)
        {
            if (!(target is MonoBehaviour)) return false;
            if (args == null) args = s_noArgs;
            MethodInfo m = Find(target.GetType(), message, args.Length);
            if (m == null) return false;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
