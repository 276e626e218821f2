using System.Collections.Generic;

namespace Runaway.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items' strings joined by the separator, e.g. [3, 16] with "," gives "3,16".
        /// </summary>
        public static string ToString<T>(this IEnumerable<T> items, string separator)
        {
            return string.Join(separator, items);
        }
    }
}
