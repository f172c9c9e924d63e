/*
 * Writes a Unity Color as hex text. Each channel from 0..1 is scaled to 0..255, rounded and
 * clamped, and written as two upper-case digits; alpha is dropped. For example, (1, 0.5, 0) gives
 * "FF8000".
 */
using UnityEngine;

namespace Core.Utility
{
    public static class ColorExtensions
    {
        // "RRGGBB", the form NGUI's [RRGGBB] colour tags take.
        public static string GetRgbHexString(this Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        static int ToByte(float value)
        {
            return Mathf.Clamp(Mathf.RoundToInt(value * 255f), 0, 255);
        }
    }
}
