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
            IEnumerator gen = self.GetEnumerator();
            // Reset can throw on some enumerators, for example iterator blocks.
            gen.Reset();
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
