/*
 * Evasion record whose Position is the tracked transform plus Offset, or Offset alone when Tf is
 * null.
 */
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class EvasionInstance
{
    public long Id;
    public Transform Tf;
    public Vector3 Offset;
    public Vector2 Size;

    public Vector3 Position
    {
        get { return Tf != null ? Tf.position + Offset : Offset; }
    }
}
