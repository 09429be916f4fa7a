using UniRx.Async;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ETModel
{
    /// <summary>
    /// Awaits Addressables handles and Resources requests as UniTasks, polling once a frame so the
    /// result arrives inside the frame loop.
    /// </summary>
    public static class ToTaskExtension
    {
        public static async UniTask<T> ToTask<T>(this AsyncOperationHandle<T> handle)
        {
            while (!handle.IsDone)
                await UniTask.Yield();
            return handle.Result;
        }

        /// <summary>
        /// The loaded asset as a GameObject (null if it is none).
        /// </summary>
        public static UniTask<GameObject> ToTask(this ResourceRequest request)
        {
            return request.ToTask<GameObject>();
        }

        public static async UniTask<T> ToTask<T>(this ResourceRequest request) where T : Object
        {
            while (!request.isDone)
                await UniTask.Yield();
            return request.asset as T;
        }
    }
}
