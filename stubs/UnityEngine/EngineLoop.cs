// Stand-in for Unity's player loop (engine replaced; see README): one thread, fixed 1/60 s frames, deterministic.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new();
        internal static readonly List<MonoBehaviour> s_Behaviours = new();
        internal static readonly List<Coroutine> s_Coroutines = new();
        internal static readonly List<(Object obj, double time)> s_PendingDestroy = new();
        internal static int s_Suspend;
        static readonly LoopContext s_Context = new();

        static EngineLoop() { if (SynchronizationContext.Current == null) SynchronizationContext.SetSynchronizationContext(s_Context); }

        public static event Action EarlyUpdate;
        public static event Action AfterUpdate;
        public static event Action ResetHooks;
        public static SynchronizationContext Context => s_Context;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            Time.Advance();
            while (Time.NextFixedStep())
            {
                ForEachBehaviour(mb => { if (mb.m_Started) mb.Send("FixedUpdate"); });
                RunCoroutines(2);
                Physics.Step();
                Time.EndFixedStep();
            }
            s_Context.Pump();
            Resources.CompletePending();
            Raise(EarlyUpdate);
            ForEachBehaviour(mb => { if (!mb.m_Started) { mb.m_Started = true; mb.Send("Start"); } });
            ForEachBehaviour(mb => { if (mb.m_Started) mb.Send("Update"); });
            RunCoroutines(0);
            s_Context.Pump();
            Raise(AfterUpdate);
            ForEachBehaviour(mb => { if (mb.m_Started) mb.Send("LateUpdate"); });
            RunCoroutines(1);
            FlushDestroys();
        }

        static void ForEachBehaviour(Action<MonoBehaviour> act)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && mb.m_GameObject.IsLive) act(mb);
        }

        static void RunCoroutines(int phase)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject.IsLive && co.Ready(phase)) co.Step();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
                try { h(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            else if (c is Collider col) Physics.s_Colliders.Add(col);
            else if (c is Rigidbody rb) Physics.s_Bodies.Add(rb);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_PendingDestroy.Add((obj, Time.timeAsDouble + delay));

        static void FlushDestroys()
        {
            for (int i = 0; i < s_PendingDestroy.Count; i++)
            {
                var (obj, t) = s_PendingDestroy[i];
                if (t > Time.timeAsDouble + 1e-9) continue;
                s_PendingDestroy.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.IsLive) GameObject.Propagate(go, false);
                    DestroyTree(go);
                    go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                    go.m_Transform.m_Parent = null;
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) { mb.Deactivate(); if (mb.m_Awoken) mb.Send("OnDestroy"); }
                    c.m_GameObject.m_Components.Remove(c);
                    Forget(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { mb.StopAllCoroutines(); mb.Send("OnDestroy"); }
            foreach (var c in go.m_Components) Forget(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); mb.StopAllCoroutines(); }
            else if (c is Collider col) Physics.s_Colliders.Remove(col);
            else if (c is Rigidbody rb) Physics.s_Bodies.Remove(rb);
        }

        // Destroys every object not marked DontDestroyOnLoad (or every one), with OnDisable/OnDestroy.
        internal static void DestroyScene(bool all)
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && (all || (!go.m_DontDestroyOnLoad && !go.m_IsAsset))) DestroyNow(go);
            s_PendingDestroy.RemoveAll(p => Object.IsNull(p.obj));
        }

        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(s_Context);
            DestroyScene(true);
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear(); s_Suspend = 0;
            s_Context.Clear();
            Time.ResetClock();
            Random.InitState(0);
            Physics.ResetState();
            Resources.ResetState();
            Application.ResetState();
            Input.ResetState();
            RemoteSettings.ResetState();
            Screen.ResetState();
            SceneManagement.SceneManager.ResetState();
            Raise(ResetHooks);
        }

        sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback cb, object state)> m_Queue = new();
            public override void Post(SendOrPostCallback d, object state) { lock (m_Queue) m_Queue.Enqueue((d, state)); }
            /// <summary>
            /// Send runs the callback at once on whatever thread calls it. Unity's context queues
            /// it from other threads and waits for the main thread to run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            internal void Clear() { lock (m_Queue) m_Queue.Clear(); }
            internal void Pump()
            {
                int n; lock (m_Queue) n = m_Queue.Count;
                for (int i = 0; i < n; i++)
                {
                    (SendOrPostCallback cb, object state) item;
                    lock (m_Queue) { if (m_Queue.Count == 0) return; item = m_Queue.Dequeue(); }
                    try { item.cb(item.state); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public static class Time
    {
        const double FrameTime = 1.0 / 60.0;
        static double s_Time, s_Unscaled, s_FixedTime, s_Delta;
        static bool s_InFixed;
        public static float timeScale { get; set; } = 1f;
        static double s_FixedDt = FrameTime;
        public static float fixedDeltaTime { get => (float)s_FixedDt; set => s_FixedDt = value; }
        public static int frameCount { get; private set; }
        public static double timeAsDouble => s_InFixed ? s_FixedTime : s_Time;
        public static float time => (float)timeAsDouble;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : (float)s_Delta;
        public static float unscaledDeltaTime => frameCount > 0 ? (float)FrameTime : 0f;
        public static float realtimeSinceStartup => (float)s_Unscaled;

        /// <summary>
        /// Every frame lasts exactly 1/60 s, scaled by timeScale, where Unity measures real elapsed
        /// time. So after 60 frames at timeScale 0.5, time reads 0.5 and realtimeSinceStartup 1.0,
        /// however fast the frames actually ran.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            s_Delta = FrameTime * timeScale;
            s_Time += s_Delta;
            s_Unscaled += FrameTime;
        }
        internal static bool NextFixedStep()
        {
            // There is no maximumDeltaTime cap as in Unity. At timeScale 4 each frame adds 4/60 s
            // and runs four fixed steps of 1/60 s.
            if (s_FixedDt <= 0 || s_FixedTime + s_FixedDt > s_Time + 1e-9) return false;
            s_FixedTime += s_FixedDt;
            s_InFixed = true;
            return true;
        }
        internal static void EndFixedStep() => s_InFixed = false;
        internal static void ResetClock()
        {
            s_Time = s_Unscaled = s_FixedTime = s_Delta = 0; s_InFixed = false;
            frameCount = 0; timeScale = 1f; s_FixedDt = FrameTime;
        }
    }
}
