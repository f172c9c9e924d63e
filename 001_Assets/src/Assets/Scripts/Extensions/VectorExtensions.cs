using GameCommon.Data;
using UnityEngine;

// Conversions from the shared data's vectors to Unity's.
public static class VectorExtensions
{
    public static Vector3[] ToVector3Array(Vector3f[] vectors)
    {
        if (vectors == null)
        {
            return new Vector3[0];
        }
        var result = new Vector3[vectors.Length];
        for (var i = 0; i < vectors.Length; i++)
        {
            result[i] = new Vector3(vectors[i].X, vectors[i].Y, vectors[i].Z);
        }
        return result;
    }
}
