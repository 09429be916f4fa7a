using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine;

namespace ETModel.Rensato
{
    /// <summary>
    /// Pool whose instances are made by an async factory. RentAsync reuses a returned instance or
    /// awaits the factory, then calls onRent; Return calls onReturn and keeps the instance.
    /// </summary>
    public class UniAsyncObjectPool<T> where T : Component
    {
        readonly Func<UniTask<T>> factory;
        readonly Action<T> onRent;
        readonly Action<T> onReturn;
        readonly Stack<T> idle = new Stack<T>();

        /// <param name="preload">Start making one instance at once, so the first rent finds it
        /// ready. Owners built before assets can load (a component constructor) pass false.</param>
        public UniAsyncObjectPool(Func<UniTask<T>> factory, bool preload, Action<T> onRent, Action<T> onReturn)
        {
            this.factory = factory;
            this.onRent = onRent;
            this.onReturn = onReturn;
            if (preload)
                Preload().Forget();
        }

        async UniTaskVoid Preload()
        {
            Return(await factory());
        }

        public async UniTask<T> RentAsync()
        {
            T item = null;
            while (idle.Count > 0 && !item)
                item = idle.Pop();
            if (!item)
                item = await factory();
            onRent?.Invoke(item);
            return item;
        }

        /// <summary>
        /// Destroyed (null) instances are ignored.
        /// </summary>
        public void Return(T item)
        {
            if (!item || idle.Contains(item)) return;
            onReturn?.Invoke(item);
            idle.Push(item);
        }
    }
}
