// Stand-in for the Unity engine (UnityEngine): the player loop that runs each frame's messages, coroutines, posted work and destroys.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal const float FrameTime = 1f / 30f;
        static readonly LoopContext s_context = new LoopContext();
        internal static bool s_paused;
        internal static bool s_quit;

        // Makes the loop's SynchronizationContext current on the calling thread (the loop's thread).
        internal static void Install()
        {
            s_context.m_thread = Thread.CurrentThread;
            if (SynchronizationContext.Current != s_context) SynchronizationContext.SetSynchronizationContext(s_context);
        }

        // One frame of 1/30 s. While the application is paused no frame runs, but real time goes on.
        internal static void RunFrame()
        {
            if (s_quit) return;
            Install();
            if (s_paused) { Time.realtimeSinceStartup += FrameTime; return; }
            // The frame's time first: the touches and UI events act in it, as they do in Unity's own Update.
            Time.Advance(FrameTime);
            Guard(PointerDriver.BeginFrame);
            // The behaviours that exist now; those created during the frame start in the next one.
            List<MonoBehaviour> frame = Behaviours(false);
            foreach (MonoBehaviour b in frame)
            {
                if (Runs(b) && !b.m_started) StartBehaviour(b);
            }
            foreach (MonoBehaviour b in frame)
            {
                if (Runs(b) && !b.m_started) StartBehaviour(b);
                if (Runs(b)) Messages.Send(b, "Update");
            }
            Guard(Coroutine.TickAll);
            s_context.RunPosted();
            foreach (MonoBehaviour b in frame)
            {
                if (Runs(b) && b.m_started) Messages.Send(b, "LateUpdate");
            }
            Guard(Object.ProcessPendingDestroys);
            Input.EndFrame();
        }

        // OnApplicationPause(pause) to every behaviour that has it; no frame runs while paused.
        internal static void SetPaused(bool pause)
        {
            if (s_quit || s_paused == pause) return;
            Install();
            s_paused = pause;
            SendToAll("OnApplicationPause", pause);
        }

        // OnApplicationQuit to every behaviour that has it, then the loop stops.
        internal static void Quit()
        {
            if (s_quit) return;
            Install();
            SendToAll("OnApplicationQuit");
            s_quit = true;
        }

        static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours(true))
            {
                if (Object.IsAlive(b) && b.m_awoken && b.gameObject.activeInHierarchy) Messages.Send(b, message, args);
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return Object.IsAlive(b) && b.m_isEnabled;
        }

        static void StartBehaviour(MonoBehaviour b)
        {
            b.m_started = true;
            Messages.Send(b, "Start");
        }

        // The scene's behaviours in hierarchy order (only those on active objects unless all are asked for).
        static List<MonoBehaviour> Behaviours(bool all)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.SceneOrder())
            {
                if (!all && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    if (c is MonoBehaviour mb) list.Add(mb);
                }
            }
            return list;
        }

        static void Guard(Action step)
        {
            try { step(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Work posted from other threads (or from the loop itself) runs on the loop's thread, once a frame.
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> m_posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
            internal Thread m_thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                m_posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            // From the loop's thread the call runs at once; from another thread it waits for the next frame.
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == m_thread) { d(state); return; }
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            // Runs what was posted before this call; what it posts in turn runs next frame.
            internal void RunPosted()
            {
                int n = m_posted.Count;
                while (n-- > 0 && m_posted.TryDequeue(out KeyValuePair<SendOrPostCallback, object> item))
                {
                    try { item.Key(item.Value); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
