// Replacement for DOTween (DG.Tweening): the DOTween manager, the enums and the hidden per-frame updater.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutCirc }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static GameObject updater;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Sequence Sequence() => Add(new Sequence());

        // Kills every tween without completing it; destroy also removes the updater object.
        public static void Clear(bool destroy = false)
        {
            foreach (var t in active) t.killed = true;
            active.Clear();
            if (destroy && updater != null) { Object.Destroy(updater); updater = null; }
        }

        // The live (top-level) tweens with this id, or null when there are none.
        public static List<Tween> TweensById(object id, bool playingOnly = false)
        {
            List<Tween> found = null;
            foreach (var t in active)
                if (!t.killed && Equals(t.id, id)) (found ??= new List<Tween>()).Add(t);
            return found;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (updater == null)
            {
                updater = new GameObject("[DOTween]");
                updater.AddComponent<DOTweenUpdater>();
                Object.DontDestroyOnLoad(updater);
            }
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { t.killed = true; active.Remove(t); }

        internal static IEnumerable<Tween> Active => active.ToArray();

        // Steps every live tween by deltaTime; completed tweens fire onComplete and are removed.
        internal static void Update(float deltaTime)
        {
            if (active.Count == 0) return;
            foreach (var t in active.ToArray())
            {
                if (t.killed) continue;
                if (t.HasDestroyedTarget()) { Remove(t); continue; }
                t.elapsed += deltaTime;
                t.Goto(t.loops < 0 ? t.elapsed : System.Math.Min(t.elapsed, t.FullDuration));
                if (t.completed) Remove(t);
            }
        }
    }

    internal class DOTweenUpdater : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }
}

namespace DG.Tweening.Plugins.Options
{
    internal static class PluginOptions { }
}
