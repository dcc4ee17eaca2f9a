// Replacement for DOTween (DG.Tweening): the control (Kill) and settings (Append, Insert, SetId, SetEase, SetLoops) extensions.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // complete = true first sends the tween to its end and fires onComplete (not for infinite
        // loops). Nested tweens are controlled by their sequence and are left alone.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.sequenced) return;
            if (complete && t.loops >= 0) t.Goto(t.FullDuration);
            DOTween.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) => s == null ? null : Insert(s, s.Duration, t);

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s == null || t == null || t.sequenced || t.killed || t == s) return s;
            DOTween.Remove(t);
            t.killed = false;
            t.sequenced = true;
            s.Add(atPosition, t);
            return s;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        // loops = -1 repeats forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
