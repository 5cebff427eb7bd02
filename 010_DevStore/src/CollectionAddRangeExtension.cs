/*
 * Adds each item of a sequence, or of an argument list, to a collection in order; a null
 * collection or a null sequence throws.
 */
using System.Collections.Generic;

static class CollectionAddRangeExtension
{
	public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> items)
	{
		Guard.NotNull(() => source, source);
		Guard.NotNull(() => items, items);

		foreach (var item in items)
		{
			source.Add(item);
		}
	}

	public static void AddRange<T>(this ICollection<T> source, params T[] items)
	{
		source.AddRange((IEnumerable<T>)items);
	}
}
