/*
 * Pairs a collision layer with the world entity created in it. Position, size and bounds are read
 * live from the entity's info, and enabling adds the entity to or removes it from its segments.
 */
using UnityEngine;

/// <summary>
/// 충돌체
/// </summary>
public class CollisionInstance
{
	public CollisionInstance(CollisionLayer layer, CollisionWorld.Entity e)
	{
		Layer = layer;
		Entity = e;
	}

	public CollisionLayer Layer { get; private set; }
	public CollisionWorld.Entity Entity { get; private set; }

	public CollisionBounds Bounds { get { return Entity.Info.Bounds; } }
	public Vector2 Position { get { return new Vector2(Entity.Info.X, Entity.Info.Y); } }
	public Vector2 Size { get { return new Vector2(Entity.Info.Width, Entity.Info.Height); } }

	public bool IsEnable() { return Entity.Enabled; }
	public void SetEnable(bool enable) { Entity.SetEnable(enable); }
}
