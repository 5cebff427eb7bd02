using System;
using System.Collections.Generic;
using System.Linq;

internal static class TraverseExtension
{
    /// <summary>
    /// Walks the given items and everything below them, in the given order.
    /// </summary>
    public static IEnumerable<T> Traverse<T>(this IEnumerable<T> source, TraverseKind kind, Func<T, IEnumerable<T>> children)
    {
        var pending = new LinkedList<T>(source);
        while (pending.Count != 0)
        {
            var item = pending.First.Value;
            pending.RemoveFirst();
            yield return item;
            var next = children(item) ?? Enumerable.Empty<T>();
            if (kind == TraverseKind.BreadthFirst)
            {
                foreach (var child in next)
                    pending.AddLast(child);
            }
            else
            {
                foreach (var child in next.Reverse())
                    pending.AddFirst(child);
            }
        }
    }
}
