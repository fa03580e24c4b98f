/*
 * Small LINQ-style helpers: a negated Any, a lazy random-order walk over a list and a
 * null-tolerant string join.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelreVio.App.Core.Extensions
{
	public static class ListExtentions
    {
		public static bool None<T>(this IEnumerable<T> source, System.Func<T, bool> predicate)
		{
			return !source.Any(x => predicate(x));
		}
		/// <summary>
		/// Lazily yields the list in random order, each item exactly once. For [a,b,c], picking
		/// position 2 first yields c and turns indexes into [0,1,0].
		/// </summary>
		public static IEnumerable<T> AsRandom<T>(this IList<T> list)
		{
			int[] indexes = Enumerable.Range(0, list.Count).ToArray();
			var generator = new System.Random();
			for (int i = 0; i < list.Count; ++i)
			{
				//swap the values in index 'i' and 'position'.
				int position = generator.Next(i, list.Count);
				yield return list[indexes[position]];
				indexes[position] = indexes[i];
			}
		}
		/// <summary>
		/// A null list gives null; null items are joined as empty text.
		/// </summary>
		public static string Join<T>(this IEnumerable<T> list, string delimiter)
		{
			if (list == null)
				return null;

			return string.Join(delimiter, list.Select(x => x.Safe(y => y.ToString())).ToArray());
		}
	}
}
