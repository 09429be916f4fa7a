/*
 * Pools Queue<T> instances per element type under one lock. New pops a spare queue or creates one
 * and marks it busy. Free checks the queue was handed out, clears it and pushes it back. The
 * extension method fills a pooled queue in enumeration order, so the first item is dequeued first.
 */
using System;
using System.Collections.Generic;


namespace ETModel.Core
{
    public static class QueuePool<T>
    {
        private static readonly object lock_object = new object();

        private static readonly Stack<Queue<T>> stack =
                new Stack<Queue<T>>();

        private static readonly HashSet<Queue<T>> busys =
                new HashSet<Queue<T>>();

        public static Queue<T> New()
        {
            lock (lock_object)
            {
                if (stack.Count == 0) stack.Push(new Queue<T>());

                var queue = stack.Pop();

                busys.Add(queue);

                return queue;
            }
        }

        public static void Free(Queue<T> queue)
        {
            lock (lock_object)
            {
                // A queue freed twice, or never taken from New, throws instead of being pushed
                // onto the spare stack again.
                if (!busys.Contains(queue)) throw new ArgumentException("The queue to free is not in use by the pool.", "queue");

                queue.Clear();

                busys.Remove(queue);

                stack.Push(queue);
            }
        }
    }

    public static class XQueuePool
    {
        public static Queue<T> ToQueuePooled<T>(this IEnumerable<T> source)
        {
            var queue = QueuePool<T>.New();

            foreach (var item in source) queue.Enqueue(item);

            return queue;
        }

        public static void Free<T>(this Queue<T> queue) => QueuePool<T>.Free(queue);
    }
}
