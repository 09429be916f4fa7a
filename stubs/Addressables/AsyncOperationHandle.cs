// Stand-in for Unity ResourceManagement's AsyncOperationHandle / AsyncOperationHandle<T> (Addressables package replaced; see README).
using System;
using System.Threading.Tasks;
using UniRx.Async.Internal;
using UnityEngine;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal abstract class OperationBase
    {
        public AsyncOperationStatus Status;
        public Exception Exception;
        public bool Released;
        public readonly TaskCompletionSource<object> ObjectTask = new TaskCompletionSource<object>();
        public abstract object ResultObject { get; }
    }

    // Runs its work at the next frame's EngineLoop.EarlyUpdate: a result means Succeeded, an exception Failed
    // (logged through Debug.LogException, the Task then ends with the default result as in Addressables).
    internal sealed class Operation<T> : OperationBase
    {
        public T Result;
        public readonly TaskCompletionSource<T> Task = new TaskCompletionSource<T>();
        public Action<AsyncOperationHandle<T>> Completed;
        public override object ResultObject => Result;

        public Operation(Func<T> work)
        {
            LoopRunner.Update.Add(() =>
            {
                try { Result = work(); Status = AsyncOperationStatus.Succeeded; }
                catch (Exception e) { Exception = e; Status = AsyncOperationStatus.Failed; Debug.LogException(e); }
                var done = Completed; Completed = null;
                done?.Invoke(new AsyncOperationHandle<T>(this));
                Task.TrySetResult(Result);
                ObjectTask.TrySetResult(Result);
                return false;
            });
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly Operation<TObject> op;
        internal AsyncOperationHandle(Operation<TObject> op) { this.op = op; }
        internal AsyncOperationHandle(Func<TObject> work) { op = new Operation<TObject>(work); }

        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op != null && op.Status != AsyncOperationStatus.None;
        /// <summary>
        /// Only 0 or 1 in this stub, whereas Addressables reports fractional progress while an
        /// operation runs.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public TObject Result => op == null ? default : op.Result;
        public Exception OperationException => op?.Exception;
        public Task<TObject> Task => op?.Task.Task;
        public bool IsValid() => op != null && !op.Released;
        /// <summary>
        /// Only marks the handle invalid in this stub, so Result and Status stay readable.
        /// Addressables releases the operation and throws on later use of the handle.
        /// </summary>
        internal void Release() { if (op != null) op.Released = true; }

        // A handler added after completion runs at once.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) value(this); else op.Completed += value; }
            remove { if (op != null) op.Completed -= value; }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.op);
    }

    public struct AsyncOperationHandle
    {
        readonly OperationBase op;
        internal AsyncOperationHandle(OperationBase op) { this.op = op; }

        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op != null && op.Status != AsyncOperationStatus.None;
        public float PercentComplete => IsDone ? 1f : 0f;
        public object Result => op?.ResultObject;
        public Exception OperationException => op?.Exception;
        public Task<object> Task => op?.ObjectTask.Task;
        public bool IsValid() => op != null && !op.Released;
        internal void Release() { if (op != null) op.Released = true; }
    }
}
