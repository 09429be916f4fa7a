// Stand-in for UniTask v1's UnityAsyncExtensions: awaiting a UnityEngine.ResourceRequest (engine replaced; see README).
using System;
using System.Runtime.CompilerServices;
using UniRx.Async.Internal;
using UnityEngine;

namespace UniRx.Async
{
    public static class UnityAsyncExtensions
    {
        public static ResourceRequestAwaiter GetAwaiter(this ResourceRequest request) => new ResourceRequestAwaiter(request);

        public readonly struct ResourceRequestAwaiter : ICriticalNotifyCompletion
        {
            readonly ResourceRequest request;
            public ResourceRequestAwaiter(ResourceRequest request) { this.request = request; }
            public bool IsCompleted => request.isDone;
            public UnityEngine.Object GetResult() => request.asset;
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            // Checked at each frame's EarlyUpdate; resumes there once the request is done.
            public void UnsafeOnCompleted(Action continuation)
            {
                var r = request;
                LoopRunner.Update.Add(() => { if (!r.isDone) return true; continuation(); return false; });
            }
        }
    }
}
