/*
 * One collision entry: its object, target, center, size and bounds.
 */
using UnityEngine;

public class CollisionInfo
{
    public GameObject Go;
    public Targetable Targetable;
    public float X;
    public float Y;
    public float Width;
    public float Height;
    public CollisionBounds Bounds;
}
