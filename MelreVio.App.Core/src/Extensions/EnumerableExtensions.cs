using System.Collections;

namespace MelreVio.App.Core.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns the zero-based position of the first item that is reference-equal to obj, or -1
        /// if none is found. Boxed value types never match, because == on object compares
        /// references.
        /// </summary>
        public static int IndexOf(this IEnumerable self, object obj)
        {
            int indexOf = -1;
            // A new enumerator already starts before the first item; Reset would throw on
            // iterator blocks.
            IEnumerator gen = self.GetEnumerator();
            for (int index = 0; gen.MoveNext(); ++index)
            {
                if (gen.Current == obj)
                {
                    indexOf = index;
                    break;
                }
            }
            return indexOf;
        }
    }
}
