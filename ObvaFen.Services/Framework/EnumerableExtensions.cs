// Sequence helpers.
using System;
using System.Collections.Generic;

namespace ObvaFen.Framework
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on every item in order, at once rather than lazily; an exception thrown
        /// by the action ends the loop.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
