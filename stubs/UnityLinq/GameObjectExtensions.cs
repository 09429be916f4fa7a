// Stand-in for LINQ to GameObject (namespace Unity.Linq) (see README): hierarchy traversal.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        // Every object below origin, depth first, each before its children, children in sibling order.
        public static IEnumerable<GameObject> Descendants(this GameObject origin)
        {
            if (!origin) yield break;
            var stack = new Stack<Transform>();
            for (int i = origin.transform.childCount - 1; i >= 0; i--) stack.Push(origin.transform.GetChild(i));
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
            }
        }
    }
}
