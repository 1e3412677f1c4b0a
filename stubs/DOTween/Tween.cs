// Stand-in for DOTween's Tween, Tweener and Sequence (DOTween is not available here): a tween runs its delay, then
// eases its target from the start value to the end value over its duration; a sequence runs its tweens on its own time.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A tween here keeps no loop count or loop type, so it always plays through once; DOTween
    /// tweens can also repeat through SetLoops.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal Object target;
        internal bool unscaled;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool setUp;
        internal bool completed;
        internal float elapsed;

        internal abstract float Duration { get; }
        internal float FullDuration { get { return delay + Duration; } }

        internal virtual void Startup() { }
        internal abstract void Render(float position, bool nestedCallbacks);

        internal bool TargetGone { get { return !ReferenceEquals(target, null) && !target; } }

        // moves the tween to the given time (delay included), firing OnStart / OnComplete when reached
        internal void Goto(float time, bool callbacks, bool nestedCallbacks)
        {
            elapsed = Mathf.Clamp(time, 0f, FullDuration);
            if (completed || time < delay) return;
            if (!setUp)
            {
                setUp = true;
                Startup();
            }
            if (!started)
            {
                started = true;
                if (callbacks && onStart != null) onStart();
            }
            Render(elapsed - delay, nestedCallbacks);
            if (elapsed >= FullDuration && !completed)
            {
                completed = true;
                if (callbacks && onComplete != null) onComplete();
            }
        }

        internal void Rewind()
        {
            elapsed = 0f;
            completed = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void MakeFrom();
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_getter;
        readonly DOSetter<T> m_setter;
        readonly Func<T, T, float, T> m_interpolate;
        readonly float m_duration;
        T m_start;
        T m_end;
        bool m_isFrom;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            m_getter = getter;
            m_setter = setter;
            m_end = endValue;
            m_duration = Mathf.Max(0f, duration);
            m_interpolate = interpolate;
        }

        internal override float Duration { get { return m_duration; } }

        internal override void Startup()
        {
            if (!m_isFrom) m_start = m_getter();
        }

        internal override void Render(float position, bool nestedCallbacks)
        {
            float t = m_duration > 0f ? Mathf.Clamp01(position / m_duration) : 1f;
            m_setter(m_interpolate(m_start, m_end, Easing.Evaluate(ease, t)));
        }

        // the given end value becomes the start, the current value the end; the target jumps to the start at once
        internal override void MakeFrom()
        {
            if (m_isFrom || setUp) return;
            m_isFrom = true;
            m_start = m_end;
            m_end = m_getter();
            m_setter(m_start);
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_children = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override float Duration
        {
            get
            {
                float end = 0f;
                foreach (KeyValuePair<float, Tween> child in m_children)
                    end = Mathf.Max(end, child.Key + child.Value.FullDuration);
                return end;
            }
        }

        internal void Add(float atPosition, Tween t)
        {
            t.parent = this;
            t.active = true;
            t.Rewind();
            m_children.Add(new KeyValuePair<float, Tween>(atPosition, t));
        }

        internal override void Render(float position, bool nestedCallbacks)
        {
            foreach (KeyValuePair<float, Tween> child in m_children.ToArray())
            {
                Tween t = child.Value;
                if (!t.active || position < child.Key) continue;
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                t.Goto(position - child.Key, nestedCallbacks, nestedCallbacks);
            }
        }

        internal void KillChildren()
        {
            foreach (KeyValuePair<float, Tween> child in m_children)
            {
                child.Value.active = false;
                child.Value.parent = null;
                if (child.Value is Sequence s) s.KillChildren();
            }
        }
    }
}
