// Replacement for DOTween (DG.Tweening): Tween, Tweener and Sequence, with eases, loops and nesting.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target;
        public object id;
        public TweenCallback onComplete;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float elapsed;
        internal bool started, completed, killed, sequenced;
        int curLoop;

        internal abstract float Duration { get; }   // one loop
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : Duration * loops;
        internal virtual void Startup() { }
        internal abstract void Apply(float pos);     // position inside one loop
        internal virtual void LoopChanged(int from, int to) { }
        internal virtual bool HasDestroyedTarget() => IsDestroyed(target);

        internal static bool IsDestroyed(object o) => o is UnityEngine.Object u && u == null;

        /// <summary>
        /// Only Linear and OutCirc are computed; every other ease, which DOTween evaluates by its
        /// own curve, is treated here as OutQuad.
        /// </summary>
        internal static float Evaluate(Ease e, float t) => e switch
        {
            Ease.Linear => t,
            Ease.OutCirc => MathF.Sqrt(1f - (t - 1f) * (t - 1f)),
            _ => t * (2f - t),   // OutQuad
        };

        // Sends the tween to position p on its whole timeline (all loops); fires onComplete on
        // first reaching the end.
        internal void Goto(float p)
        {
            if (!started) { started = true; Startup(); }
            float d = Duration, pos = 0f;
            int loop = 0;
            bool atEnd = loops >= 0 && p >= FullDuration;
            if (d > 0f)
            {
                if (atEnd) { loop = loops - 1; pos = d; }
                else { loop = (int)(p / d); pos = p - loop * d; }
                if (loopType == LoopType.Yoyo && (loop & 1) == 1) pos = d - pos;
            }
            if (loop != curLoop) { LoopChanged(curLoop, loop); curLoop = loop; }
            Apply(pos);
            if (!atEnd) { completed = false; return; }
            if (completed) return;
            completed = true;
            if (onComplete == null) return;
            try { onComplete(); }
            catch (Exception e) { UnityEngine.Debug.LogError(e); }
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener() { ease = Ease.OutQuad; }   // DOTween's default ease
    }

    // A tween of one value reached through a getter and a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        readonly float duration;
        T startValue;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter;
            this.endValue = endValue; this.duration = Math.Max(0f, duration); this.lerp = lerp;
        }

        internal override float Duration => duration;
        internal override void Startup() { if (!IsDestroyed(target)) startValue = getter(); }
        internal override void Apply(float pos)
        {
            if (IsDestroyed(target)) return;
            setter(lerp(startValue, endValue, duration > 0f ? Evaluate(ease, pos / duration) : 1f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float seqPos;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration
        {
            get { float d = 0f; foreach (var (s, t) in items) d = Math.Max(d, s + t.FullDuration); return d; }
        }

        internal void Add(float start, Tween t)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > start) i--;   // keep sorted by start, stable
            items.Insert(i, (start, t));
        }

        internal override bool HasDestroyedTarget()
        {
            if (IsDestroyed(target)) return true;
            foreach (var (_, t) in items) if (t.HasDestroyedTarget()) return true;
            return false;
        }

        internal override void LoopChanged(int from, int to)
        {
            if (loopType == LoopType.Yoyo) return;
            float d = Duration;
            if (to > from) { Move(d); Move(0f); }   // finish the loop, then rewind every part
            else { Move(0f); Move(d); }
        }

        internal override void Apply(float pos)
        {
            float d = Duration;
            if (ease != Ease.Linear && d > 0f) pos = d * Evaluate(ease, pos / d);
            Move(pos);
        }

        // Moves the timeline from seqPos to 'to', updating the parts whose span it crosses: in
        // order going forward, in reverse order going back.
        void Move(float to)
        {
            float from = seqPos;
            seqPos = to;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var (s, t) = items[i];
                    float full = t.FullDuration;
                    if (s > to || s + full < from) continue;
                    t.Goto(Math.Clamp(to - s, 0f, full));
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var (s, t) = items[i];
                    float full = t.FullDuration;
                    if (!t.started || s > from || s + full < to) continue;
                    t.Goto(Math.Clamp(to - s, 0f, full));
                }
            }
        }
    }
}
