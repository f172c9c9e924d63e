using UnityEngine;
using GameCommon.Data;

public class TrapObjectBase : MonoBehaviour
{
    public ParticleSystem ActionEffect;

    protected CollisionInstance Collision;

    public void Init(Vector2 size)
    {
        Collision = CollisionManager.CreateInstance(
            CollisionLayer.Default,
            gameObject,
            transform.position.x,
            transform.position.z,
            size.x,
            size.y,
            null);
    }

    protected void FixedUpdate()
    {
        ProcessCollision();
    }

    protected void OnDespawned()
    {
        CollisionManager.DeleteInstance(Collision);
        Collision = null;
    }

    protected virtual void ProcessCollision()
    {
    }
}
