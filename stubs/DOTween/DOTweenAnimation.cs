// Stand-in for DOTween's DOTweenAnimation component (DOTween is not available here): keeps the set-up of one scale or
// fade animation and builds its tween on CreateTween.
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Scale, Fade }

    public enum TargetType { Unset, SpriteRenderer, Renderer, Image, Text, Light, CanvasGroup }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public DOTweenAnimationType animationType;
        public TargetType targetType;
        public Component target;
        public bool isFrom;
        public float endValueFloat;
        public Vector3 endValueV3;
        public bool optionalBool0;
        [NonSerialized] public Tween tween;

        /// <summary>
        /// Nothing calls this on Awake here, so the component has no tween until other code calls
        /// it, whereas DOTween's own component builds its tween when it wakes.
        /// </summary>
        public void CreateTween()
        {
            Tweener t = null;
            switch (animationType)
            {
                case DOTweenAnimationType.Scale:
                {
                    Transform tr = target != null ? target.transform : transform;
                    t = tr.DOScale(optionalBool0 ? new Vector3(endValueFloat, endValueFloat, endValueFloat) : endValueV3, duration);
                    break;
                }
                case DOTweenAnimationType.Fade:
                    t = CreateFade();
                    break;
            }
            if (t == null) return;
            t.delay = Mathf.Max(0f, delay);
            t.SetEase(easeType);
            if (isFrom) t.From();
            tween = t;
        }

        T Target<T>() where T : Component
        {
            T found = target as T;
            return found != null ? found : GetComponent<T>();
        }

        Tweener Alpha(Object owner, DOGetter<Color> getter, DOSetter<Color> setter)
        {
            Tweener t = DOTween.To(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValueFloat, duration);
            t.target = owner;
            return t;
        }

        Tweener CreateFade()
        {
            switch (targetType)
            {
                case TargetType.SpriteRenderer:
                {
                    SpriteRenderer r = Target<SpriteRenderer>();
                    return r == null ? null : Alpha(r, () => r.color, c => r.color = c);
                }
                case TargetType.Renderer:
                {
                    Renderer r = Target<Renderer>();
                    return r == null ? null : Alpha(r, () => r.material.color, c => r.material.color = c);
                }
                case TargetType.Image:
                case TargetType.Text:
                {
                    Graphic g = Target<Graphic>();
                    return g == null ? null : Alpha(g, () => g.color, c => g.color = c);
                }
                case TargetType.Light:
                {
                    Light l = Target<Light>();
                    return l == null ? null : Alpha(l, () => l.color, c => l.color = c);
                }
                case TargetType.CanvasGroup:
                {
                    CanvasGroup cg = Target<CanvasGroup>();
                    if (cg == null) return null;
                    Tweener t = DOTween.To(() => cg.alpha, a => cg.alpha = a, endValueFloat, duration);
                    t.target = cg;
                    return t;
                }
            }
            return null;
        }
    }
}
