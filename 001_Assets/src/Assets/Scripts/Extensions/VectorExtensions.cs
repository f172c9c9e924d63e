/*
 * Each method copies the vector field by field and converts neither units nor axes.
 */
using GameCommon.Data;
using UnityEngine;

// Between the shared data's vectors and Unity's.
public static class VectorExtensions
{
    public static Vector3 ToVector3(this Vector3f v)
    {
        return new Vector3(v.X, v.Y, v.Z);
    }

    public static Vector2 ToVector2(this Vector2f v)
    {
        return new Vector2(v.X, v.Y);
    }

    public static Vector3f ToVector3f(this Vector3 v)
    {
        return new Vector3f(v.x, v.y, v.z);
    }

    public static Vector3[] ToVector3Array(this Vector3f[] vectors)
    {
        if (vectors == null)
        {
            // A null array gives an empty one, so callers can iterate without a null check.
            return new Vector3[0];
        }
        // Returns a new array each call, with the same length and order as the input.
        var result = new Vector3[vectors.Length];
        for (var i = 0; i < vectors.Length; i++)
        {
            result[i] = vectors[i].ToVector3();
        }
        return result;
    }
}
