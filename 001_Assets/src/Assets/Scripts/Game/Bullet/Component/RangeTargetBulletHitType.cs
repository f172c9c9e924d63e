/*
 * On a hit, or on OnHit(null), it damages every Targetable within AttackRadius of the bullet on
 * the XZ plane, fires OnHitEvent once and despawns. The target that was hit is damaged only if it
 * lies inside that radius.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/RangeTargetBulletHitType")]
public class RangeTargetBulletHitType : BulletHitTypeBase
{
    public float AttackRadius;

    public override void OnHit(Targetable targetable)
    {
        CollisionInfo[] collisionInfos;
        int hitCount;

        CollisionManager.QueryByCircle(BulletBase.Property.DamageLayers ?? BulletBase.Property.TargetLayers,
            Tf.position.x, Tf.position.z, AttackRadius, -1, CollisionPredicate.TargetablePredicate,
            out collisionInfos, out hitCount);

        for (var i = 0; i < hitCount; ++i)
        {
            var targetableInfo = collisionInfos[i].Targetable;
            BulletBase.HitTarget(targetableInfo);
        }

        BulletBase.OnHitEvent();
        BulletBase.Despawn();
    }
}
