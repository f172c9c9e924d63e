using UnityEngine;

// One collision world per layer (CollisionManager keeps them in an array indexed by the layer).
public enum CollisionLayer
{
	Default,
	Player,
	Core,
	Ally,
	Enemy,
	Item,
}

public enum CollisionBoundaryDirection
{
	Left,
	Right,
	Up,
	Down,
}

// The integer box of an entity (X0..Y1) and the range of segments it covers (SmX0..SmY1).
public struct CollisionBounds
{
	public int X0;
	public int Y0;
	public int X1;
	public int Y1;
	public int SmX0;
	public int SmY0;
	public int SmX1;
	public int SmY1;
}

public delegate void CollisionCallbackDelegate(GameObject go, CollisionBoundaryDirection direction);
