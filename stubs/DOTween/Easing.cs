// Stand-in for DOTween's Ease (DOTween is not available here): the ease curves the game picks, computed plainly.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only five of DOTween's ease types exist in this stub; DOTween's Ease has many more, such as
    /// InSine, OutElastic or OutBounce.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutBack,
        InOutBack
    }

    internal static class Easing
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    float u = t * 2f;
                    if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                default:
                    return t;
            }
        }
    }
}
