/*
 * Lets callers enumerate a possibly null sequence by substituting an empty one.
 */
using System.Collections.Generic;
using System.Linq;

static class EmptyIfNullExtension
{
    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
    {
        if (source == null)
            return Enumerable.Empty<T>();

        return source;
    }
}
