// Stand-in for UniTask v1 (UniRx.Async): UniTask, UniTask<T>, UniTaskVoid, their async method builders and the frame-loop waits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UniRx.Async.CompilerServices;
using UniRx.Async.Internal;
using UnityEngine;

namespace UniRx.Async
{
    /// <summary>
    /// UniTask's PlayerLoopTiming has many more entries, from Initialization through
    /// PostLateUpdate; this stub has only these two.
    /// </summary>
    public enum PlayerLoopTiming { Update, PreLateUpdate }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Promise promise; // null: completed successfully

        internal UniTask(Promise promise) { this.promise = promise; }

        public static UniTask CompletedTask => default;

        public bool IsCompleted => promise == null || promise.IsCompleted;
        public Awaiter GetAwaiter() => new Awaiter(promise);

        public UniTask<bool> SuppressCancellationThrow()
        {
            if (promise == null) return new UniTask<bool>(false);
            var src = promise;
            var p = new Promise<bool>();
            src.OnCompleted(() => { if (src.IsCanceled) p.SetResult(true); else if (src.IsFaulted) p.SetException(src.Error); else p.SetResult(false); });
            return new UniTask<bool>(p);
        }

        public void Forget() => promise?.OnCompleted(promise.LogFault);

        // Resumes at the next run of the timing (Update: EngineLoop.EarlyUpdate; PreLateUpdate: EngineLoop.AfterUpdate), which
        // for PreLateUpdate asked during Update is later in the same frame.
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var p = new Promise();
            LoopRunner.Get(timing).Add(() => { p.SetResult(); return false; });
            return new UniTask(p);
        }

        // Resumes after frameCount frames (at least one) of the timing; the result is frameCount.
        public static UniTask<int> DelayFrame(int frameCount, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var p = new Promise<int>();
            int n = 0;
            LoopRunner.Get(timing).Add(() => { if (++n < Math.Max(1, frameCount)) return true; p.SetResult(frameCount); return false; });
            return new UniTask<int>(p);
        }

        /// <summary>
        /// UniTask's Delay, DelayFrame and Yield also take a CancellationToken; these waits have
        /// none, so they cannot be cancelled.
        /// </summary>
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming timing = PlayerLoopTiming.Update) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, timing);

        // Counts game time: the Time.deltaTime (or unscaledDeltaTime) of each frame after the call.
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            double total = delayTimeSpan.TotalSeconds, elapsed = 0;
            if (total <= 0) return Yield(timing);
            var p = new Promise();
            LoopRunner.Get(timing).Add(() =>
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsed + 1e-5 < total) return true;
                p.SetResult();
                return false;
            });
            return new UniTask(p);
        }

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);
        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            var p = new Promise();
            Promise.WhenAll(tasks.Select(t => t.promise).ToArray(), p, () => p.SetResult());
            return p.IsCompleted && !p.IsFaulted && !p.IsCanceled ? default : new UniTask(p);
        }

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            var arr = tasks.ToArray();
            var p = new Promise<T[]>();
            Promise.WhenAll(arr.Select(t => (Promise)t.promise).ToArray(), p, () => p.SetResult(arr.Select(t => t.Result).ToArray()));
            return new UniTask<T[]>(p);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Promise promise;
            internal Awaiter(Promise promise) { this.promise = promise; }
            public bool IsCompleted => promise == null || promise.IsCompleted;
            public void GetResult() => promise?.ThrowIfFailed();
            public void OnCompleted(Action continuation) { if (promise == null) continuation(); else promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Promise<T> promise; // null: completed with result
        readonly T result;

        public UniTask(T result) { this.result = result; promise = null; }
        internal UniTask(Promise<T> promise) { this.promise = promise; result = default; }

        public bool IsCompleted => promise == null || promise.IsCompleted;
        public T Result => promise == null ? result : promise.GetResult();
        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> task) => new UniTask(task.promise);

        public UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow()
        {
            if (promise == null) return new UniTask<(bool, T)>((false, result));
            var src = promise;
            var p = new Promise<(bool, T)>();
            src.OnCompleted(() => { if (src.IsCanceled) p.SetResult((true, default)); else if (src.IsFaulted) p.SetException(src.Error); else p.SetResult((false, src.GetResult())); });
            return new UniTask<(bool, T)>(p);
        }

        public void Forget() => promise?.OnCompleted(promise.LogFault);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;
            internal Awaiter(UniTask<T> task) { this.task = task; }
            public bool IsCompleted => task.IsCompleted;
            public T GetResult() => task.Result;
            public void OnCompleted(Action continuation) { if (task.promise == null) continuation(); else task.promise.OnCompleted(continuation); }
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }

    // Fire-and-forget task type: an exception thrown by an async UniTaskVoid method goes to Debug.LogException (an error log).
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }
}
