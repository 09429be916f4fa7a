// Stand-in for UniTask v1's player-loop runner: per-timing work lists driven by UnityEngine.EngineLoop (engine replaced; see README).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx.Async.Internal
{
    // Items run once per frame at their timing; an item returning false is removed. Items added while a run is
    // in progress start on the next frame. Shared by the UniRx and Addressables stand-ins.
    internal sealed class LoopRunner
    {
        public static readonly LoopRunner Update = new LoopRunner(), PreLateUpdate = new LoopRunner();
        readonly List<Func<bool>> active = new List<Func<bool>>(), pending = new List<Func<bool>>();

        static LoopRunner()
        {
            EngineLoop.EarlyUpdate += Update.Run;
            EngineLoop.AfterUpdate += PreLateUpdate.Run;
            EngineLoop.ResetHooks += () => { Update.Clear(); PreLateUpdate.Clear(); };
        }

        public static LoopRunner Get(PlayerLoopTiming timing) => timing == PlayerLoopTiming.PreLateUpdate ? PreLateUpdate : Update;

        public void Add(Func<bool> item) => pending.Add(item);

        void Clear() { active.Clear(); pending.Clear(); }

        void Run()
        {
            active.AddRange(pending);
            pending.Clear();
            int n = active.Count, j = 0;
            for (int i = 0; i < n && i < active.Count; i++)
            {
                var item = active[i];
                bool keep;
                try { keep = item(); }
                catch (Exception e) { Debug.LogError(e); keep = false; }
                if (keep && j < active.Count) active[j++] = item;
            }
            if (active.Count >= n) active.RemoveRange(j, n - j);
        }

        // Continues inline when the task completes on the awaiting thread (the loop thread); otherwise posts the
        // continuation to the SynchronizationContext captured at the await (the loop's), never running it on a pool thread.
        public static void OnCompleted(Task task, Action continuation)
        {
            if (task == null) { continuation(); return; }
            var ctx = SynchronizationContext.Current;
            int thread = Environment.CurrentManagedThreadId;
            task.ConfigureAwait(false).GetAwaiter().UnsafeOnCompleted(() =>
            {
                if (ctx == null || Environment.CurrentManagedThreadId == thread) continuation();
                else ctx.Post(s => ((Action)s)(), continuation);
            });
        }

        // Forget(): a fault is reported through Debug.LogError once the task ends; cancellation is ignored.
        public static void Forget(Task task)
        {
            if (task == null) return;
            OnCompleted(task, () => { if (task.IsFaulted) Debug.LogError(task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception); });
        }
    }
}
