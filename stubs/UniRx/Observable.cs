// Stand-in for UniRx (namespace UniRx): Observable.TimerFrame, Where and Subscribe, with frames counted by UnityEngine.EngineLoop.
using System;
using System.Collections.Generic;
using UniRx.Async.Internal;

namespace UniRx
{
    public static class Observable
    {
        // Emits 0 after dueTimeFrameCount frames, then 1, 2, … every periodFrameCount frames, until disposed.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, int periodFrameCount) =>
            new AnonymousObservable<long>(o =>
            {
                bool disposed = false;
                long frames = 0, value = 0, next = Math.Max(1, dueTimeFrameCount);
                LoopRunner.Update.Add(() =>
                {
                    if (disposed) return false;
                    if (++frames < next) return true;
                    o.OnNext(value++);
                    next += Math.Max(1, periodFrameCount);
                    return !disposed;
                });
                return new ActionDisposable(() => disposed = true);
            });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            new AnonymousObservable<T>(o => source.Subscribe(new ActionObserver<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new ActionObserver<T>(onNext, e => throw e, () => { }));
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    internal sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext; readonly Action<Exception> onError; readonly Action onCompleted;
        public ActionObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted) { this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted; }
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => onError(error);
        public void OnCompleted() => onCompleted();
    }

    internal sealed class ActionDisposable : IDisposable
    {
        Action dispose;
        public ActionDisposable(Action dispose) { this.dispose = dispose; }
        public void Dispose() { dispose?.Invoke(); dispose = null; }
    }

    // Pushes each value to the observers subscribed at that moment; completion ends them.
    internal sealed class Subject<T> : IObservable<T>
    {
        /// <summary>
        /// UniRx's Subject is public and also takes OnError, and a subscriber added after
        /// completion is completed at once; this one is internal, has no OnError, and simply keeps
        /// a late subscriber.
        /// </summary>
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        public void OnNext(T value) { foreach (var o in observers.ToArray()) o.OnNext(value); }
        public void OnCompleted() { var all = observers.ToArray(); observers.Clear(); foreach (var o in all) o.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new ActionDisposable(() => observers.Remove(observer));
        }
    }
}
