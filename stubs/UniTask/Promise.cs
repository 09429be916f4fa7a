// Stand-in for UniTask v1's promise core: the completion source behind UniTask / UniTask<T> (continuations run inline, on the loop thread).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx.Async.Internal
{
    internal class Promise
    {
        int state; // 0 pending, 1 succeeded, 2 faulted, 3 canceled
        ExceptionDispatchInfo error;
        Action continuation;
        List<Action> more;

        public bool IsCompleted => state != 0;
        public bool IsFaulted => state == 2;
        public bool IsCanceled => state == 3;
        public Exception Error => error?.SourceException;

        public void SetResult() => Complete(1, null);
        public void SetException(Exception e) => Complete(e is OperationCanceledException ? 3 : 2, ExceptionDispatchInfo.Capture(e));

        void Complete(int s, ExceptionDispatchInfo e)
        {
            if (state != 0) return;
            error = e; state = s;
            var c = continuation; var m = more;
            continuation = null; more = null;
            Invoke(c);
            if (m != null) foreach (var k in m) Invoke(k);
        }

        static void Invoke(Action k)
        {
            if (k == null) return;
            try { k(); } catch (Exception e) { Debug.LogException(e); }
        }

        public void OnCompleted(Action k)
        {
            if (state != 0) { k(); return; }
            if (continuation == null) continuation = k;
            else (more ??= new List<Action>()).Add(k);
        }

        public void ThrowIfFailed()
        {
            if (state == 0) throw new InvalidOperationException("UniTask is not yet completed.");
            error?.Throw();
        }

        public void LogFault() { if (state == 2) Debug.LogException(error.SourceException); }

        // Completes target through onSuccess once all sources succeed, or with the first fault/cancellation once all end.
        public static void WhenAll(Promise[] sources, Promise target, Action onSuccess)
        {
            int left = sources.Length + 1;
            Promise failed = null;
            void One(Promise p)
            {
                if (p != null && failed == null && (p.IsFaulted || p.IsCanceled)) failed = p;
                if (--left > 0) return;
                if (failed != null) target.Complete(failed.state, failed.error); else onSuccess();
            }
            foreach (var s in sources)
            {
                if (s == null) One(null); else s.OnCompleted(() => One(s));
            }
            One(null);
        }
    }

    internal sealed class Promise<T> : Promise
    {
        T result;
        public void SetResult(T value) { result = value; SetResult(); }
        public T GetResult() { ThrowIfFailed(); return result; }
    }
}
