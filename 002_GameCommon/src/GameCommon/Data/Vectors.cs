/*
 * Plain value structs for two- and three-component float and int vectors in the shared data. Each
 * has public component fields, a constructor that sets all of them, an indexer that maps 0, 1 (and
 * 2) to X, Y (and Z), and a ToString that prints "(x, y)" or "(x, y, z)". JSON reading and writing
 * is handed to the converter named in each type's attribute. Only Vector3f converts implicitly to
 * a Unity vector.
 */
using System;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    // Plain vectors of the shared data (tables store them as JSON arrays [x, y(, z)]).
    [JsonConverter(typeof(Vector2fJsonConverter))]
    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f(float x, float y) { X = x; Y = y; }

        /// <summary>
        /// Index 0 reads or writes X and index 1 reads or writes Y. Any other index, including a
        /// negative one, throws IndexOutOfRangeException, so v[2] on a two-component vector fails
        /// instead of returning zero.
        /// </summary>
        public float this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : throw new IndexOutOfRangeException(); }
            set { if (index == 0) X = value; else if (index == 1) Y = value; else throw new IndexOutOfRangeException(); }
        }

        public override string ToString() { return string.Format("({0}, {1})", X, Y); }
    }

    [JsonConverter(typeof(Vector3fJsonConverter))]
    public struct Vector3f
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }

        /// <summary>
        /// This indexer follows the same rule with three slots: v[2] is Z, and v[3] or v[-1]
        /// throws.
        /// </summary>
        public float this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException(); }
            set { if (index == 0) X = value; else if (index == 1) Y = value; else if (index == 2) Z = value; else throw new IndexOutOfRangeException(); }
        }

        /// <summary>
        /// string.Format uses the current culture, so (1.5, 2, 0) can print as (1,5, 2, 0) under a
        /// culture that uses a decimal comma.
        /// </summary>
        public override string ToString() { return string.Format("({0}, {1}, {2})", X, Y, Z); }

        // The client adds table offsets to Unity positions (position + offset).
        public static implicit operator UnityEngine.Vector3(Vector3f v) { return new UnityEngine.Vector3(v.X, v.Y, v.Z); }
    }

    [JsonConverter(typeof(Vector2iJsonConverter))]
    public struct Vector2i
    {
        public int X;
        public int Y;

        public Vector2i(int x, int y) { X = x; Y = y; }

        public int this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : throw new IndexOutOfRangeException(); }
            set { if (index == 0) X = value; else if (index == 1) Y = value; else throw new IndexOutOfRangeException(); }
        }

        public override string ToString() { return string.Format("({0}, {1})", X, Y); }
    }

    [JsonConverter(typeof(Vector3iJsonConverter))]
    public struct Vector3i
    {
        public int X;
        public int Y;
        public int Z;

        public Vector3i(int x, int y, int z) { X = x; Y = y; Z = z; }

        public int this[int index]
        {
            get { return index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException(); }
            set { if (index == 0) X = value; else if (index == 1) Y = value; else if (index == 2) Z = value; else throw new IndexOutOfRangeException(); }
        }

        public override string ToString() { return string.Format("({0}, {1}, {2})", X, Y, Z); }
    }
}
