using UnityEngine;

// A battle object (core, character, monster, bullet, item, friendly unit) that knows the GameController it plays under.
public class GameControlObject : MonoBehaviour
{
	public GameController Controller { get; private set; }

	public void SetController(GameController controller)
	{
		Controller = controller;
	}

	// The object left the collision world: a pooled object goes back to its pool.
	public virtual void OnHitBoundary(CollisionBoundaryDirection direction)
	{
		SpawnPoolUtil.Despawn("InGameObject", transform);
	}
}
