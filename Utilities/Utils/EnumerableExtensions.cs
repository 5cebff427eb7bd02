// Sequence helpers.
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Utils
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item in order, at once; an exception from the action stops the
        /// remaining items.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
