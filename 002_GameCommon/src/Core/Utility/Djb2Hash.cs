using System.Text;

namespace Core.Utility
{
    // Dan Bernstein's hash (hash * 33 + byte) over the bytes, or a text's UTF-8 bytes, made non-negative.
    public static class Djb2Hash
    {
        public static int GetPositiveHash(byte[] data)
        {
            uint hash = 5381;
            if (data != null)
            {
                foreach (var b in data)
                    hash = unchecked(hash * 33 + b);
            }
            return (int)(hash & int.MaxValue);
        }

        public static int GetPositiveHash(string text)
        {
            return GetPositiveHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
