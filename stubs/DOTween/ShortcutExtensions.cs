// Replacement for DOTween (DG.Tweening): the shortcut tweens on Transform and Material, and DOComplete.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Completes the live tweens whose target is this component (onComplete fires); returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            // This stub ignores withCallbacks; in DOTween that argument decides whether the
            // internal callbacks of Sequences fire on completion.
            int n = 0;
            foreach (var t in DOTween.Active)
            {
                if (t.killed || !ReferenceEquals(t.target, target) || t.loops < 0) continue;
                t.Goto(t.FullDuration);
                DOTween.Remove(t);
                n++;
            }
            return n;
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => Lerps.Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Lerps.Float);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.position, v => target.position = v, endValue, duration, Lerps.V3(snapping));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerps.V3(snapping));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.localPosition.x,
                v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, Lerps.F(snapping));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.localPosition.y,
                v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, Lerps.F(snapping));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Lerps.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Lerps.V3(false));

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => Lerps.Make(target, () => target.rotation, v => target.rotation = v, endValue, duration, Quaternion.Slerp);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => Lerps.Make(target, () => target.localRotation, v => target.localRotation = v, endValue, duration, Quaternion.Slerp);
    }

    // Tween construction and the interpolation of each value type.
    internal static class Lerps
    {
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
            => DOTween.Add(new ValueTweener<T>(target, get, set, end, duration, lerp));

        internal static float Float(float a, float b, float f) => a + (b - a) * f;
        static float Snap(float v, bool snap) => snap ? MathF.Round(v) : v;

        internal static Func<float, float, float, float> F(bool snap) => (a, b, f) => Snap(Float(a, b, f), snap);

        internal static Func<Vector3, Vector3, float, Vector3> V3(bool snap) => (a, b, f) =>
            new Vector3(Snap(Float(a.x, b.x, f), snap), Snap(Float(a.y, b.y, f), snap), Snap(Float(a.z, b.z, f), snap));

        internal static Func<Vector2, Vector2, float, Vector2> V2(bool snap) => (a, b, f) =>
            new Vector2(Snap(Float(a.x, b.x, f), snap), Snap(Float(a.y, b.y, f), snap));

        internal static Color ColorLerp(Color a, Color b, float f)
            => new Color(Float(a.r, b.r, f), Float(a.g, b.g, f), Float(a.b, b.b, f), Float(a.a, b.a, f));
    }
}
