/*
 * Computes XXH64 in managed code. Inputs of 32 bytes or more are consumed in 32-byte stripes by
 * four accumulators that are then merged, and shorter inputs start from seed + P5. The remaining
 * 8-byte, 4-byte and single-byte pieces are folded in before a final avalanche. GetPositiveHash
 * clears the sign bit so the result fits a non-negative long.
 */
using System;
using System.Text;

namespace Core.Utility
{
    // XXH64 (seed 0) over a text's UTF-8 bytes, made non-negative.
    public static class XxHash
    {
        /// <summary>
        /// The five 64-bit primes of XXH64.
        /// </summary>
        const ulong P1 = 11400714785074694791UL, P2 = 14029467366897019727UL, P3 = 1609587929392839161UL,
            P4 = 9650029242287828579UL, P5 = 2870177450012600261UL;

        public static long GetPositiveHash(string text)
        {
            return (long)(Hash64(Encoding.UTF8.GetBytes(text ?? string.Empty)) & long.MaxValue);
        }

        public static ulong Hash64(byte[] data, ulong seed = 0)
        {
            unchecked
            {
                // i is shared by the stripe loop and the tail loops, so each tail loop starts
                // where the one before it stopped. For example, 45 bytes give one stripe (0–31),
                // one 8-byte lane (32–39), one 4-byte word (40–43) and one single byte (44).
                int i = 0, len = data.Length;
                ulong h;
                if (len >= 32)
                {
                    ulong v1 = seed + P1 + P2, v2 = seed + P2, v3 = seed, v4 = seed - P1;
                    for (; i <= len - 32; i += 32)
                    {
                        v1 = Round(v1, BitConverter.ToUInt64(data, i));
                        v2 = Round(v2, BitConverter.ToUInt64(data, i + 8));
                        v3 = Round(v3, BitConverter.ToUInt64(data, i + 16));
                        v4 = Round(v4, BitConverter.ToUInt64(data, i + 24));
                    }
                    h = Rotl(v1, 1) + Rotl(v2, 7) + Rotl(v3, 12) + Rotl(v4, 18);
                    h = Merge(h, v1);
                    h = Merge(h, v2);
                    h = Merge(h, v3);
                    h = Merge(h, v4);
                }
                else
                {
                    h = seed + P5;
                }
                // The total input length is mixed in here, not the tail length.
                h += (ulong)len;
                for (; i <= len - 8; i += 8)
                    h = Rotl(h ^ Round(0, BitConverter.ToUInt64(data, i)), 27) * P1 + P4;
                if (i <= len - 4)
                {
                    h = Rotl(h ^ (BitConverter.ToUInt32(data, i) * P1), 23) * P2 + P3;
                    i += 4;
                }
                for (; i < len; i++)
                    h = Rotl(h ^ (data[i] * P5), 11) * P1;
                // The avalanche spreads every input bit over the whole 64-bit result.
                h ^= h >> 33;
                h *= P2;
                h ^= h >> 29;
                h *= P3;
                h ^= h >> 32;
                return h;
            }
        }

        static ulong Round(ulong acc, ulong input)
        {
            unchecked
            {
                return Rotl(acc + input * P2, 31) * P1;
            }
        }

        static ulong Merge(ulong h, ulong v)
        {
            unchecked
            {
                return (h ^ Round(0, v)) * P1 + P4;
            }
        }

        static ulong Rotl(ulong x, int r)
        {
            // Every call site passes r between 1 and 31, so neither shift reaches 64.
            return (x << r) | (x >> (64 - r));
        }
    }
}
