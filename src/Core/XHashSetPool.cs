/*
 * Extension methods that copy a sequence into a set from HashSetPool, with duplicates collapsing,
 * and hand a set back to that pool.
 */
using System.Collections.Generic;


namespace ETModel.Core
{
    public static class XHashSetPool
    {

        public static HashSet<T> ToHashSetPooled<T>(this IEnumerable<T> source)
        {
            var hashset = HashSetPool<T>.New();

            foreach (var item in source) hashset.Add(item);

            return hashset;
        }

        public static void Free<T>(this HashSet<T> hashSet) => HashSetPool<T>.Free(hashSet);
    }
}
