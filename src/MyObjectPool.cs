using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Pool of scene objects: Rent reuses a returned instance (switched back on) or makes a new one,
    /// Return switches it off and keeps it. Returned instances destroyed meanwhile are skipped.
    /// </summary>
    [Serializable]
    public abstract class MyObjectPool<T> where T : Component
    {
        [NonSerialized]
        private Queue<T> idle;

        protected abstract T CreateInstance();

        public T Rent()
        {
            if (idle != null)
            {
                while (idle.Count > 0)
                {
                    T item = idle.Dequeue();
                    if (item)
                    {
                        item.gameObject.SetActive(true);
                        return item;
                    }
                }
            }
            return CreateInstance();
        }

        public void Return(T instance)
        {
            if (!instance) return;
            instance.gameObject.SetActive(false);
            idle = idle ?? new Queue<T>();
            if (!idle.Contains(instance))
                idle.Enqueue(instance);
        }
    }
}
