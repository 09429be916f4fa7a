/*
 * Pools Stack<T> instances per element type. Spares sit on a stack of stacks and handed-out ones
 * in a busy set, both guarded by one lock. Free accepts only a stack that is currently handed out,
 * clears it and makes it a spare again.
 */
using System;
using System.Collections.Generic;


namespace ETModel.Core
{
    public static class StackPool<T>
    {
        private static readonly object lock_object = new object();

        private static readonly Stack<Stack<T>> free =
                new Stack<Stack<T>>();

        private static readonly HashSet<Stack<T>> busys =
                new HashSet<Stack<T>>();

        public static Stack<T> New()
        {
            lock (lock_object)
            {
                if (free.Count == 0) free.Push(new Stack<T>());

                var stack = free.Pop();

                busys.Add(stack);

                return stack;
            }
        }

        public static void Free(Stack<T> stack)
        {
            lock (lock_object)
            {
                if (!busys.Contains(stack)) throw new ArgumentException("The stack to free is not in use by the pool.", "stack");

                stack.Clear();

                busys.Remove(stack);

                free.Push(stack);
            }
        }
    }

    public static class XStackPool
    {
        public static Stack<T> ToStackPooled<T>(this IEnumerable<T> source)
        {
            var stack = StackPool<T>.New();

            // Pushing in enumeration order reverses that order: from 1, 2, 3 the first Pop returns
            // 3.
            foreach (var item in source) stack.Push(item);

            return stack;
        }

        public static void Free<T>(this Stack<T> stack) => StackPool<T>.Free(stack);
    }
}
