/*
 * Pools arrays per element type and exact length. New pops a spare array of that length or
 * allocates one, then marks it busy; Free zeroes it and puts it back on its length's stack. One
 * lock guards the stacks and the busy set, so calls from several threads do not interleave. The
 * extension class copies a sequence into a pooled array and frees one through the same pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ETModel.Core
{
    public static class ArrayPool<T>
    {
        private static readonly object lock_object  = new object();

        /// <summary>
        /// Keyed by exact length, so a request for 10 never reuses an array of 12; a length gets
        /// its stack the first time it is asked for.
        /// </summary>
        private static readonly Dictionary<int, Stack<T[]>> dictionary =
                new Dictionary<int, Stack<T[]>>();

        private static readonly HashSet<T[]> busys = new HashSet<T[]>();

        public static T[] New(int length)
        {
            lock(lock_object)
            {
                Stack<T[]> stack;

                if(!dictionary.TryGetValue(length, out stack))
                {
                    stack = new Stack<T[]>();

                    dictionary.Add(length, stack);
                }

                if(stack.Count == 0)
                {
                    stack.Push(new T[length]);
                }

                var array = stack.Pop();

                busys.Add(array);

                return array;
            }
        }

        public static void Free(T[] array)
        {
            lock(lock_object)
            {
                // Freeing an array twice, or one not taken from New, throws here before it can be
                // pushed onto a stack again.
                if (!busys.Contains(array)) throw new ArgumentException("The array to free is not in use by the pool.", "array");

                for (var idx = 0; idx < array.Length; idx++) array[idx] = default(T);

                busys.Remove(array);

                dictionary[array.Length].Push(array);
            }
        }
    }

    public static class XArrayPool
    {
        public static T[] ToArrayPooled<T>(this IEnumerable<T> source)
        {
            // Counting first sizes the pooled array to exactly the source's length; the sequence
            // is then enumerated a second time to fill it.
            var count = source.Count();

            var array = ArrayPool<T>.New(count);

            var idx = 0; foreach(var item in source) array[idx++] = item;

            return array;
        }

        public static void Free<T>(this T[] array) => ArrayPool<T>.Free(array);
    }
}
