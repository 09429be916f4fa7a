/*
 * Extension methods that copy a sequence, in order, into a list from ListPool and return such a
 * list to that pool.
 */
using System.Collections.Generic;


namespace ETModel.Core
{
    public static class XListPool
    {
        public static List<T> ToListPooled<T>(this IEnumerable<T> source)
        {
            var list = ListPool<T>.New();

            foreach (var item in source) list.Add(item);

            return list;
        }

        public static void Free<T>(this List<T> list) => ListPool<T>.Free(list);
    }
}
