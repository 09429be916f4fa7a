/*
 * Keeps one stack of spare dictionaries per key/value type pair, plus a busy set, all under one
 * lock. New hands out a spare or fresh dictionary and can fill it with a copy of a source's
 * entries. Free clears it and makes it a spare again, and the extension method forwards to Free.
 */
using System.Collections.Generic;

namespace ETModel.Core
{
    public static class DictionaryPool<TKey, TValue>
    {
        private static readonly object lock_object = new object();

        private static readonly Stack<Dictionary<TKey, TValue>> stack =
                new Stack<Dictionary<TKey, TValue>>();

        private static readonly HashSet<Dictionary<TKey, TValue>> busys =
                new HashSet<Dictionary<TKey, TValue>>();

        public static Dictionary<TKey, TValue> New(Dictionary<TKey, TValue> source = null)
        {
            lock(lock_object)
            {
                if(stack.Count == 0) stack.Push(new Dictionary<TKey, TValue>());

                var dictionary = stack.Pop();

                busys.Add(dictionary);

                // The popped dictionary is empty because Free clears it, so copying a source's
                // unique keys cannot hit a duplicate key.
                if(source != null)
                {
                    foreach(var item in source) dictionary.Add(item.Key, item.Value);
                }

                return dictionary;
            }
        }

        public static void Free(Dictionary<TKey, TValue> dictionary)
        {
            lock(lock_object)
            {
                if (!busys.Contains(dictionary)) throw new System.ArgumentException("The dictionary to free is not in use by the pool.", "dictionary");

                dictionary.Clear();

                busys.Remove(dictionary);

                stack.Push(dictionary);
            }
        }
    }

    public static class XDictionaryPool
    {
        public static void Free<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
        {
            DictionaryPool<TKey, TValue>.Free(dictionary);
        }
    }
}
