/*
 * Base for a bullet's hit behaviour. Each FixedUpdate, while the bullet's collision is enabled, it
 * box-queries the bullet's TargetLayers over the bullet's collision bounds and passes each
 * Targetable it finds to the overridable OnHit. A per-instance set of Targetable instance IDs lets
 * each target reach OnHit at most once, until OnSpawned clears the set. Subclasses decide in OnHit
 * what damage to deal, what to spawn and when to despawn.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BulletHitTypeBase : MonoBehaviour
{
    protected GameObject Go;
    protected Transform Tf;
    protected BulletBase BulletBase;

    private readonly HashSet<int> _historySet = new HashSet<int>();

    protected virtual void Awake()
    {
        Go = gameObject;
        Tf = transform;
        BulletBase = GetComponent<BulletBase>();
    }

    protected virtual void OnSpawned()
    {
        _historySet.Clear();
    }

    public virtual void OnHit(Targetable targetable)
    {
    }

    protected virtual void FixedUpdate()
    {
        ProcessCollision();
    }

    public void ProcessCollision()
    {
        if (!BulletBase.Collision.IsEnable())
        {
            return;
        }

        CollisionInfo[] collisionInfos;
        int hitCount;

        CollisionManager.QueryByBox(BulletBase.Property.TargetLayers,
            BulletBase.Collision.Bounds, -1, null,
            out collisionInfos, out hitCount);

        for (var i = 0; i < hitCount; ++i)
        {
            // An earlier OnHit in this loop may have despawned the bullet, which leaves its
            // GameObject inactive; the remaining results are then dropped.
            if (!Go.activeSelf)
            {
                return;
            }

            var targetGo = collisionInfos[i].Go;
            if (targetGo == null)
            {
                continue;
            }

            if (!targetGo.activeSelf)
            {
                continue;
            }

            var targetableInfo = collisionInfos[i].Targetable;
            if (targetableInfo == null)
            {
                continue;
            }

            if (_historySet.Contains(targetableInfo.GetInstanceID()))
            {
                continue;
            }
            _historySet.Add(targetableInfo.GetInstanceID());

            OnHit(targetableInfo);
        }
    }
}
