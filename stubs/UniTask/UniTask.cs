// Stand-in for UniTask v1 (UniRx.Async): UniTask, UniTask<T>, UniTaskVoid and their async method builders, over System.Threading.Tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UniRx.Async.CompilerServices;
using UniRx.Async.Internal;
using UnityEngine;

namespace UniRx.Async
{
    public enum PlayerLoopTiming { Update, PreLateUpdate }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        readonly Task task; // null: completed

        public UniTask(Task task) { this.task = task; }

        public static UniTask CompletedTask => default;
        public bool IsCompleted => task == null || task.IsCompleted;
        public Task AsTask() => task ?? Task.CompletedTask;
        public Awaiter GetAwaiter() => new Awaiter(task);

        public UniTask<bool> SuppressCancellationThrow() =>
            new UniTask<bool>(AsTask().ContinueWith(t => { if (t.IsCanceled) return true; t.GetAwaiter().GetResult(); return false; },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));

        public void Forget() => LoopRunner.Forget(task);

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

        // Resumes at the next frame's timing (PlayerLoopTiming.Update: EngineLoop.EarlyUpdate; PreLateUpdate: EngineLoop.AfterUpdate).
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var tcs = new TaskCompletionSource<bool>();
            LoopRunner.Get(timing).Add(() => { tcs.TrySetResult(true); return false; });
            return new UniTask(tcs.Task);
        }

        // Resumes after frameCount frames (at least one) of the given timing; the result is the number of frames waited.
        public static UniTask<int> DelayFrame(int frameCount, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var tcs = new TaskCompletionSource<int>();
            int left = Math.Max(1, frameCount), n = 0;
            LoopRunner.Get(timing).Add(() => { n++; if (n < left) return true; tcs.TrySetResult(frameCount); return false; });
            return new UniTask<int>(tcs.Task);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming timing = PlayerLoopTiming.Update) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, timing);

        // Counts game time: Time.deltaTime (or Time.unscaledDeltaTime) of each frame after the call.
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            double total = delayTimeSpan.TotalSeconds, elapsed = 0;
            if (total <= 0) return Yield(timing);
            var tcs = new TaskCompletionSource<bool>();
            LoopRunner.Get(timing).Add(() =>
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsed + 1e-5 < total) return true;
                tcs.TrySetResult(true);
                return false;
            });
            return new UniTask(tcs.Task);
        }

        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => WhenAll((IEnumerable<UniTask<T>>)tasks);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            public Awaiter(Task task) { this.task = task; }
            public bool IsCompleted => task == null || task.IsCompleted;
            public void GetResult() { task?.GetAwaiter().GetResult(); }
            public void OnCompleted(Action continuation) => LoopRunner.OnCompleted(task, continuation);
            public void UnsafeOnCompleted(Action continuation) => LoopRunner.OnCompleted(task, continuation);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task; // null: completed with result
        readonly T result;

        public UniTask(T result) { this.result = result; task = null; }
        public UniTask(Task<T> task) { this.task = task; result = default; }

        public bool IsCompleted => task == null || task.IsCompleted;
        public T Result => task == null ? result
            : task.IsCompleted ? task.GetAwaiter().GetResult() : throw new InvalidOperationException("UniTask is not yet completed.");
        public Task<T> AsTask() => task ?? Task.FromResult(result);
        public Awaiter GetAwaiter() => new Awaiter(this);

        public static implicit operator UniTask(UniTask<T> t) => new UniTask(t.task);

        public UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow() =>
            new UniTask<(bool, T)>(AsTask().ContinueWith(t => t.IsCanceled ? (true, default(T)) : (false, t.GetAwaiter().GetResult()),
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));

        public void Forget() => LoopRunner.Forget(task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> t;
            public Awaiter(UniTask<T> t) { this.t = t; }
            public bool IsCompleted => t.IsCompleted;
            public T GetResult() => t.task == null ? t.result : t.task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => LoopRunner.OnCompleted(t.task, continuation);
            public void UnsafeOnCompleted(Action continuation) => LoopRunner.OnCompleted(t.task, continuation);
        }
    }

    // Fire-and-forget task type: an exception thrown by an async UniTaskVoid method goes to Debug.LogError.
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public static class UniTaskExtensions
    {
        public static UniTask AsUniTask(this Task task) => new UniTask(task);
        public static UniTask<T> AsUniTask<T>(this Task<T> task) => new UniTask<T>(task);
    }
}

namespace UniRx.Async.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder b;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { b = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(b.Task);
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => b.SetStateMachine(sm);
        public void SetResult() => b.SetResult();
        public void SetException(Exception e) => b.SetException(e);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> b;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { b = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(b.Task);
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => b.SetStateMachine(sm);
        public void SetResult(T result) => b.SetResult(result);
        public void SetException(Exception e) => b.SetException(e);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder b;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { b = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => b.Start(ref sm);
        public void SetStateMachine(IAsyncStateMachine sm) => b.SetStateMachine(sm);
        public void SetResult() => b.SetResult();
        public void SetException(Exception e)
        {
            if (!(e is OperationCanceledException)) Debug.LogError(e);
            b.SetResult();
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitOnCompleted(ref a, ref sm);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter a, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => b.AwaitUnsafeOnCompleted(ref a, ref sm);
    }
}
