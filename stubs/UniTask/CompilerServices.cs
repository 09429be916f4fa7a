// Stand-in for UniTask v1's async method builders (UniRx.Async.CompilerServices): async UniTask / UniTask<T> / UniTaskVoid methods.
using System;
using System.Runtime.CompilerServices;
using UniRx.Async.Internal;
using UnityEngine;

namespace UniRx.Async.CompilerServices
{
    // The state machine is moved to the heap at its first real await; its MoveNext is the continuation given to awaiters.
    internal sealed class StateMachineBox<TStateMachine> where TStateMachine : IAsyncStateMachine
    {
        public TStateMachine StateMachine;
        public readonly Action MoveNext;
        public StateMachineBox() { MoveNext = () => StateMachine.MoveNext(); }

        public static Action Box(ref TStateMachine sm, ref Action moveNext)
        {
            if (moveNext != null) return moveNext;
            var box = new StateMachineBox<TStateMachine>();
            moveNext = box.MoveNext; // set before the copy, so the boxed builder shares it
            box.StateMachine = sm;
            return moveNext;
        }
    }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise promise;
        Action moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;
        public UniTask Task => promise == null ? default : new UniTask(promise);
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult() => promise?.SetResult();
        public void SetException(Exception e) => (promise ??= new Promise()).SetException(e);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise();
            awaiter.UnsafeOnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));
        }
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        Promise<T> promise;
        Action moveNext;
        T result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;
        public UniTask<T> Task => promise == null ? new UniTask<T>(result) : new UniTask<T>(promise);
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult(T value) { if (promise == null) result = value; else promise.SetResult(value); }
        public void SetException(Exception e) => (promise ??= new Promise<T>()).SetException(e);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            promise ??= new Promise<T>();
            awaiter.UnsafeOnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Action moveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine sm) where TStateMachine : IAsyncStateMachine => sm.MoveNext();
        public void SetStateMachine(IAsyncStateMachine sm) { }
        public void SetResult() { }
        public void SetException(Exception e) { if (!(e is OperationCanceledException)) Debug.LogException(e); }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine sm)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(StateMachineBox<TStateMachine>.Box(ref sm, ref moveNext));
    }
}
