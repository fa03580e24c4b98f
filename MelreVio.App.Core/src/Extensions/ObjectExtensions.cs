/*
 * Wraps one value as a sequence: a value type gives one item and a null reference gives an empty
 * sequence.
 */
using System.Collections.Generic;

namespace MelreVio.App.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static IEnumerable<T> Yield<T>(this T obj)
        {
            if (obj is System.ValueType)
            {
                yield return obj;
                yield break;
            }
            if (obj == null)
                yield break;

            yield return obj;
        }
    }
}
