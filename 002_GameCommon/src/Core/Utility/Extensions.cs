/*
 * Small extension helpers: invariant-culture formatting of any IFormattable, string.Format called
 * on the format text, and one value wrapped as a lazy one-item sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Core.Utility
{
    public static class FormattableExtensions
    {
        public static string ToInvariantString<T>(this T value) where T : IFormattable
        {
            // A null format gives the type's default format, so 1.5 becomes "1.5" whatever the
            // device locale.
            return value.ToString(null, CultureInfo.InvariantCulture);
        }
    }

    public static class StringExtensions
    {
        // "{0}s".Format(x): string.Format with the text as the format.
        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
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
