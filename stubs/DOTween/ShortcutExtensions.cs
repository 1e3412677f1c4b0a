// Stand-in for DOTween's shortcut extensions (DOTween is not available here): each one tweens one value of its
// target (scale, local position, alpha, slider value, material float) and stops when the target is destroyed.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 LerpV3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        static float LerpF(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        static Tweener Make<T>(Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            System.Func<T, T, float, T> interpolate)
        {
            Tweener t = new TweenerCore<T>(getter, setter, endValue, duration, interpolate);
            t.target = target;
            return DOTween.Register(t);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpV3);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// DOTween's DOLocalMove and DOLocalMoveX also take an optional snapping flag that rounds
        /// the moved values to whole numbers; these stub versions have no such parameter, so they
        /// always move smoothly.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, LerpV3);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, LerpF);
        }

        // shakes the scale away from where it was and back: `vibrato` swings over the duration, the backward half of
        // each swing scaled by `elasticity` (0..1), all fading out so the scale ends where it started
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Mathf.Max(1, vibrato);
            float back = Mathf.Clamp01(elasticity);
            Tweener t = Make(target, () => target.localScale, v => target.localScale = v, punch, duration, (start, p, k) =>
            {
                float wave = Mathf.Sin(k * swings * 2f * Mathf.PI);
                if (wave < 0f) wave *= back;
                float strength = wave * (1f - k);
                return new Vector3(start.x + p.x * strength, start.y + p.y * strength, start.z + p.z * strength);
            });
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, LerpF);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, LerpF);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.value, v => target.value = snapping ? Mathf.Round(v) : v, endValue, duration, LerpF);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v),
                endValue, duration, LerpF);
        }
    }
}
