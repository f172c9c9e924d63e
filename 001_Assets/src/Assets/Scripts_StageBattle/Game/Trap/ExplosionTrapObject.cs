/*
 * A pooled trap that Spawn places and initialises. When ProcessCollision finds any monster inside
 * its collision bounds, it damages every targetable enemy within Radius, pushing each away from
 * the trap on XZ. It then plays a sound and despawns. The trigger uses a box query and the blast
 * uses a separate circle query, so the two areas can differ.
 */
using UnityEngine;
using GameCommon.Data;
using PathologicalGames;

public class ExplosionTrapObject : TrapObjectBase
{
    public float Radius;

    public bool KnockBackOnHit;
    public float KnockBackDuration;
    public float KnockBackDistance;

    /// <summary>
    /// Assigned only by Spawn, after Init has run.
    /// </summary>
    private float _damage;
    private CharacterElement _element;


    public static ExplosionTrapObject Spawn(
        Transform prefab,
        Vector3 pos,
        Vector2 size,
        float damage,
        CharacterElement element)
    {
        var pool = PoolManager.Pools["InGameObject"];
        // The prefab's local position is added as an offset, and its local rotation is used.
        var go = pool.Spawn(prefab, pos + prefab.localPosition, prefab.localRotation);
        var spawned = go.GetComponent<ExplosionTrapObject>();
        spawned.Init(size);
        spawned._damage = damage;
        spawned._element = element;
        return spawned;
    }

    protected override void ProcessCollision()
    {
        // An inactive trap neither triggers nor explodes.
        if (!gameObject.activeSelf)
            return;

        if (!Collision.IsEnable())
            return;

        CollisionInfo[] results;
        int count;
        // Only whether some monster overlaps the bounds matters here, and the blast query below
        // finds the actual victims.
        CollisionManager.QueryByBox(CollisionLayer.Enemy, Collision.Bounds, 1, CollisionPredicate.MonsterPredicate, out results, out count);

        if (count <= 0)
            return;

        ProcessExplosion();

        //Play sound
        AudioController.Play("MineTouch");

        // Despawning right after the blast means the trap fires at most once per spawn.
        SpawnPoolUtil.Despawn("InGameObject", transform);
    }

    private void ProcessExplosion()
    {
        var collisionLayers = (int)CollisionLayer.Enemy;

        CollisionInfo[] results;
        int count;
        CollisionManager.QueryByCircle((CollisionLayer)collisionLayers, transform.position.x, transform.position.z, Radius, -1, CollisionPredicate.TargetablePredicate, out results, out count);

        for (int i = 0; i < count; ++i)
        {
            var target = results[i].Targetable;

            var pos = target.transform.position;
            // Zeroing Y on both points keeps the knockback horizontal. A target exactly at the
            // trap centre gets a zero vector, because normalized returns zero for a zero-length
            // vector.
            pos.y = 0;
            var corePos = transform.position;
            corePos.y = 0;

            target.OnHit(
                   gameObject,
                   new HitInfo
                   {
                       Damage = _damage,
                       Element = _element,
                       IsKnockBack = KnockBackOnHit,
                       KnockBackDuration = KnockBackDuration,
                       KnockBackDistance = KnockBackDistance,
                       KnockBackVector = (pos - corePos).normalized,
                       CheckSkillImmune = true
                   });
        }

        if (ActionEffect != null)
        {
            // Spawned at the trap's transform just before the trap despawns.
            ParticleUtil.Spawn(
                ParticleCategory.Skill,
                ActionEffect,
                transform,
                "Mid",
                false,
                true);
        }
    }
}
