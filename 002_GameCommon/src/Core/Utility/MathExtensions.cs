/*
 * Clamps any IComparable<T> to min..max. The min check comes first.
 */
using System;

namespace Core.Utility
{
    public static class MathExtensions
    {
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0) return min;
            if (value.CompareTo(max) > 0) return max;
            return value;
        }
    }
}
