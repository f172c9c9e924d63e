/*
 * On a hit, or on OnHit(null) from movement, it damages every Targetable within ExplosionRadius of
 * the bullet on the XZ plane. The query uses DamageLayers, or TargetLayers if DamageLayers is
 * null. It then spawns one Bullet for each FragmentAngle, each one yawed by that angle around Y
 * and given a Copy of this bullet's property. Finally it despawns itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/FragmentBulletHitType")]
public class FragmentBulletHitType : BulletHitTypeBase
{
    /// <summary>
    /// 爆炸伤害范围
    /// </summary>
    public float ExplosionRadius;

    /// <summary>
    /// 爆炸后产生的子弹
    /// </summary>
    public Transform Bullet;

    public float[] FragmentAngle;

    public override void OnHit(Targetable targetable)
    {
        CollisionInfo[] collisionInfos;
        int hitCount;

        CollisionManager.QueryByCircle(BulletBase.Property.DamageLayers ?? BulletBase.Property.TargetLayers,
            Tf.position.x, Tf.position.z, ExplosionRadius, -1, CollisionPredicate.TargetablePredicate,
            out collisionInfos, out hitCount);

        for (var i = 0; i < hitCount; ++i)
        {
            var targetableInfo = collisionInfos[i].Targetable;
            BulletBase.HitTarget(targetableInfo);
        }

        foreach (var angle in FragmentAngle)
        {
            BulletBase.Spawn(BulletBase.Controller, Bullet, Tf.position, Quaternion.Euler(0, angle, 0), BulletBase.Property.Copy());
        }

        BulletBase.OnHitEvent();
        BulletBase.Despawn(true);
    }
}
