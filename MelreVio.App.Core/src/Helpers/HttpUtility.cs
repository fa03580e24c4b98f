using System;
namespace MelreVio.App.Core.Helpers
{
    public sealed class HttpUtility
    {
        /// <summary>
        /// Parses a query string into a <see cref="HttpValueCollection" />.
        /// </summary>
        /// <returns>
        /// The parsed query string.
        /// </returns>
        /// <param name="query">The query string to parse. </param><exception cref="T:System.ArgumentNullException">The <paramref name="query" /> is null.</exception>

        public static HttpValueCollection ParseQueryString(string query)
        {
            // Only null is rejected. An empty string parses to an empty collection.
            if (query == null)
                throw new ArgumentNullException("query");
            // Drops one leading '?', so "?a=1" and "a=1" parse the same.
            if (query.Length > 0 && query[0] == '?')
                query = query.Substring(1);
            return new HttpValueCollection(query, true);
        }
    }
}
