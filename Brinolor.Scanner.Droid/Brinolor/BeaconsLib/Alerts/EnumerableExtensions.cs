using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor.BeaconsLib.Alerts
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Middle value of the selected values; the mean of the middle two for an even count.
        /// </summary>
        public static double Median<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
        {
            var sorted = source.Select(selector).OrderBy(q => q).ToArray();
            var mid = sorted.Length / 2;
            return sorted.Length % 2 == 1 ? sorted[mid] : (sorted[mid - 1] + (double)sorted[mid]) / 2;
        }
    }
}
