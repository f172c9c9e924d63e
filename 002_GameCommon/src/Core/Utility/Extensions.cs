using System;
using System.Collections.Generic;
using System.Globalization;

namespace Core.Utility
{
    public static class FormattableExtensions
    {
        public static string ToInvariantString<T>(this T value) where T : IFormattable
        {
            return value.ToString(null, CultureInfo.InvariantCulture);
        }
    }

    public static class EnumerableExtensions
    {
        // One item as a sequence.
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }
    }
}
