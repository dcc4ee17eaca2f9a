// Stand-in for the Unity engine (UnityEngine.Events): UnityEventBase, the listener list behind every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // Only runtime listeners exist here (no persistent, inspector-made ones). As in Unity, Invoke calls the
    // listeners in the order they were added, from a snapshot: listeners added or removed during an Invoke
    // take effect from the next Invoke. An exception thrown by a listener is not caught here.
    public abstract class UnityEventBase
    {
        readonly List<Delegate> m_calls = new List<Delegate>();
        Delegate[] m_snapshot;

        private protected void AddCall(Delegate call)
        {
            if (call == null) return;
            m_calls.Add(call);
            m_snapshot = null;
        }

        private protected Delegate[] Calls
        {
            get { return m_snapshot ??= m_calls.ToArray(); }
        }

        public void RemoveAllListeners()
        {
            m_calls.Clear();
            m_snapshot = null;
        }
    }
}
