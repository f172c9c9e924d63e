/*
 * Hits the passed target if one is present. It then spawns Bullet at this bullet's position and
 * rotation, with a Copy of the property whose SingleTarget is that target, which may be null, and
 * despawns itself.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/SpawnBulletHitType")]
public class SpawnBulletHitType : BulletHitTypeBase
{
    public Transform Bullet;

    public override void OnHit(Targetable targetable)
    {
        // 在Awake里碰撞到比较麻烦, 所以直接在这里碰撞
        if (targetable != null)
        {
            BulletBase.HitTarget(targetable);
            BulletBase.OnHitEvent();
        }

        var prop = BulletBase.Property.Copy();
        prop.SingleTarget = targetable;

        BulletBase.Spawn(BulletBase.Controller, Bullet, Tf.position, Tf.rotation, prop);
        BulletBase.Despawn();
    }
}
