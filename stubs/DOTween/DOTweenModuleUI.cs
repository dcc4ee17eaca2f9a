// Replacement for DOTween's UI module (DG.Tweening.DOTweenModuleUI): shortcut tweens on RectTransform, Graphic, Image, Text and ScrollRect.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerps.V2(snapping));

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.anchoredPosition.y,
                v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration, Lerps.F(snapping));

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Lerps.Make(target, () => target.color, v => target.color = v, endValue, duration, Lerps.ColorLerp);

        public static Tweener DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);
        public static Tweener DOFade(this Text target, float endValue, float duration) => Fade(target, endValue, duration);

        static Tweener Fade(Graphic target, float endValue, float duration)
            => Lerps.Make(target, () => target.color.a,
                v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, Lerps.Float);

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
            => Lerps.Make(target, () => target.normalizedPosition, v => target.normalizedPosition = v, endValue, duration, Lerps.V2(snapping));
    }
}
