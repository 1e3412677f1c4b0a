// Stand-in for DOTween's static side (DOTween is not available here): creates tweens and sequences, advances the
// playing ones once per frame (scaled time, or unscaled time after SetUpdate(true)) and kills them by id; as in DOTween, a
// sequence takes no killed tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> s_active = new List<Tween>();
        static int s_lastFrame;

        static DOTween()
        {
            EngineHost.OnFrame += Update;
        }

        // the frame count going back means the host reset the engine for a fresh run: the old tweens go with the scene
        static void CheckReset()
        {
            if (Time.frameCount < s_lastFrame) s_active.Clear();
            s_lastFrame = Time.frameCount;
        }

        internal static T Register<T>(T t) where T : Tween
        {
            CheckReset();
            s_active.Add(t);
            return t;
        }

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Register(new TweenerCore<int>(getter, setter, endValue, duration,
                (a, b, t) => (int)System.Math.Round(a + (b - a) * (double)t, System.MidpointRounding.AwayFromZero)));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in s_active.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (!Equals(t.id, targetOrId) && !ReferenceEquals(t.target, targetOrId)) continue;
                if (complete) Finish(t, true);
                Kill(t);
                killed++;
            }
            return killed;
        }

        internal static void Kill(Tween t)
        {
            t.active = false;
            if (t is Sequence s) s.KillChildren();
            s_active.Remove(t);
        }

        internal static void Finish(Tween t, bool nestedCallbacks)
        {
            t.Goto(t.FullDuration, true, nestedCallbacks);
        }

        // an exception from a target or a callback is reported like the engine's own and ends that tween
        static void Update()
        {
            CheckReset();
            foreach (Tween t in s_active.ToArray())
            {
                if (!t.active || t.parent != null)
                {
                    s_active.Remove(t);
                    continue;
                }
                if (!t.playing) continue;
                if (t.TargetGone)
                {
                    Kill(t);
                    continue;
                }
                float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Goto(t.elapsed + dt, true, true);
                }
                catch (Exception e)
                {
                    EngineHost.Exceptions.Add(e);
                    Debug.LogException(e);
                    Kill(t);
                    continue;
                }
                if (t.completed) Kill(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (t == null || t == s || !t.active || (t.parent != null && t.parent.active)) return s;
            s.Add(atPosition, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween throws here, and a killed tween only gets its flag set, whereas DOTween
        /// logs a warning for either and returns.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static void Kill(this Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            DOTween.Kill(t);
        }

        /// <summary>
        /// A null tween throws here, whereas DOTween logs a warning and returns. The completed
        /// tween is then always killed, as DOTween does for a tween left on its default auto-kill.
        /// </summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!t.active || t.parent != null) return;
            DOTween.Finish(t, withCallbacks);
            DOTween.Kill(t);
        }
    }
}
