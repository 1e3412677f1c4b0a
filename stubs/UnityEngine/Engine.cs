// Stand-in for Unity's player loop (Unity is not available here): the host (the example, the tests) steps frames of a
// fixed length; each frame runs pending Start calls, FixedUpdate and the physics step, Update, Invoke timers,
// coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then the deferred Destroy calls. Messages are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime = 1f / 60f;
        public static event Action OnFrame;
        public static event Action OnLateFrame;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal class Invocation
        {
            public string methodName;
            public float at;
            public float repeat;
        }

        static readonly List<Component> s_pendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static float s_fixedAccumulator;
        internal static Action s_endOfFrame;

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void RunFor(float seconds)
        {
            Frames(Mathf.Max(1, Mathf.CeilToInt(seconds / FrameTime - 0.0001f)));
        }

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            Input.BeginFrame();
            RunPendingStarts();

            if (Time.fixedDeltaTime > 0f) s_fixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // At most eight fixed steps run per frame, and any backlog still above one step is
            // then thrown away on the line after the loop, so FixedUpdate can fall behind
            // Time.time. Unity bounds catch-up instead by capping the frame's delta at
            // maximumDeltaTime. Example: with FrameTime 0.25 and fixedDeltaTime 0.02, the
            // accumulator reaches 0.25. Eight steps use 0.16 and leave 0.09, which is reset to 0,
            // so 8 steps run where Unity would run 12.
            for (int steps = 0; Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime && steps < 8; steps++)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeCoroutines(y => y is WaitForFixedUpdate);
            }
            if (s_fixedAccumulator > Time.fixedDeltaTime) s_fixedAccumulator = 0f;
            Time.deltaTime = frameDelta;

            Broadcast("Update");
            OnFrame?.Invoke();
            RunInvokes();
            ResumeCoroutines(y => !(y is WaitForEndOfFrame) && !(y is WaitForFixedUpdate));
            Broadcast("LateUpdate");
            OnLateFrame?.Invoke();
            Broadcast("OnGUI");
            ResumeCoroutines(y => y is WaitForEndOfFrame);
            s_endOfFrame?.Invoke();
            s_endOfFrame = null;
            RunDestroys();
        }

        // empties the scene and resets time, input, the player prefs and the purchase store, for a fresh run
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            s_pendingStart.Clear();
            s_pendingDestroy.Clear();
            s_endOfFrame = null;
            s_fixedAccumulator = 0f;
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            UnityEngine.Purchasing.StandInStore.Reset();
            PlayerPrefs.Reset();
        }

        static IEnumerable<Component> LiveComponents()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c.m_started && !c.m_destroyed && (!(c is Behaviour b) || b.m_enabled) && go.activeInHierarchy) yield return c;
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in LiveComponents())
                if (FindMethod(c.GetType(), message, false) != null) CallMessage(c, message, null, false);
        }

        static void RunPendingStarts()
        {
            for (int guard = 0; s_pendingStart.Count > 0 && guard < 16; guard++)
            {
                bool any = false;
                foreach (Component c in s_pendingStart.ToArray())
                {
                    if (c.m_destroyed) { s_pendingStart.Remove(c); continue; }
                    if (!c.m_gameObject.activeInHierarchy || (c is Behaviour b && !b.m_enabled)) continue;
                    s_pendingStart.Remove(c);
                    c.m_started = true;
                    any = true;
                    CallMessage(c, "Start", null, false);
                }
                if (!any) break;
            }
        }

        internal static void Activate(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                CallMessage(c, "Awake", null, false);
            }
            if (c.m_destroyed || !c.m_gameObject.activeInHierarchy || (c is Behaviour b && !b.m_enabled)) return;
            if (!c.m_enableCalled)
            {
                c.m_enableCalled = true;
                CallMessage(c, "OnEnable", null, false);
            }
            if (!c.m_started && !s_pendingStart.Contains(c)) s_pendingStart.Add(c);
        }

        internal static void Deactivate(Component c)
        {
            if (c.m_enableCalled)
            {
                c.m_enableCalled = false;
                CallMessage(c, "OnDisable", null, false);
            }
            if (c is MonoBehaviour mb && !c.m_gameObject.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void CallDestroy(Component c)
        {
            if (c.m_destroyed) return;
            if (c.m_enableCalled) Deactivate(c);
            if (c.m_awoken) CallMessage(c, "OnDestroy", null, false);
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.m_invokes.Clear();
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> pending in s_pendingDestroy.ToArray())
            {
                if (pending.Value > Time.time) continue;
                s_pendingDestroy.Remove(pending);
                if (pending.Key) pending.Key.DestroyNow();
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            if (s_methods.TryGetValue(key, out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethod) continue;
                    int count = m.GetParameters().Length;
                    if (count == (withArg ? 1 : 0)) { found = m; break; }
                    if (count <= 1 && found == null) found = m;
                }
            }
            s_methods[key] = found;
            return found;
        }

        internal static bool CallMessage(Component c, string name, object value, bool withArg)
        {
            MethodInfo m = FindMethod(c.GetType(), name, withArg);
            if (m == null) return false;
            object result = Call(c, m, value);
            if (result is IEnumerator routine && c is MonoBehaviour mb && mb.m_gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return true;
        }

        internal static object InvokeMethod(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name, value != null);
            return m == null ? null : Call(target, m, value);
        }

        static object Call(object target, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeat)
        {
            mb.m_invokes.Add(new Invocation { methodName = methodName, at = Time.time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                    foreach (Invocation inv in mb.m_invokes.ToArray())
                    {
                        if (inv.at > Time.time || !mb.m_invokes.Contains(inv)) continue;
                        if (inv.repeat >= 0f) inv.at += Mathf.Max(inv.repeat, 0.0001f);
                        else mb.m_invokes.Remove(inv);
                        InvokeMethod(mb, inv.methodName, null);
                    }
                }
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed)
                        foreach (Coroutine co in mb.m_coroutines.ToArray())
                            if (!co.m_done && phase(co.m_current) && co.Ready()) co.Resume();
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// realtimeSinceStartup moves only by the stepped frame length, not by wall-clock time as
        /// in Unity, so WaitForSecondsRealtime counts simulated frames.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        internal static void BeginFrame(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            realtimeSinceStartup += frame;
            deltaTime = Mathf.Min(frame, maximumDeltaTime) * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only 0 or 1, following isDone; Unity's reports values in between while
        /// loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal string m_methodName;
        internal object m_current;
        internal bool m_done;
        float m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
        }

        internal bool Ready()
        {
            object y = m_current;
            if (y is WaitForSeconds) return Time.time >= m_until;
            if (y is Coroutine child) return child.m_done;
            if (y is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (y is AsyncOperation op) return op.isDone;
            if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) return true;
            return Time.frameCount > m_frame;
        }

        internal void Resume()
        {
            while (!m_done)
            {
                bool moved;
                try
                {
                    moved = m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.Report(e);
                    moved = false;
                }
                if (!moved || m_owner.m_destroyed)
                {
                    Finish();
                    return;
                }
                object y = m_routine.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                    y = m_owner.m_gameObject.activeInHierarchy ? m_owner.StartCoroutine(nested) : null;
                m_current = y;
                m_frame = Time.frameCount;
                if (y is WaitForSeconds wait) m_until = Time.time + wait.m_seconds;
                if (y is Coroutine child && child.m_done) continue;
                return;
            }
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        void Finish()
        {
            Stop();
            foreach (Coroutine waiting in m_owner.m_coroutines.ToArray())
                if (waiting.m_current == this && !waiting.m_done) waiting.Resume();
        }
    }
}
