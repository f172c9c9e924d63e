/*
 * Damages only the target passed to OnHit, if any, and then despawns, so a null call from movement
 * simply removes the bullet.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/SingleTargetBulletHitType")]
public class SingleTargetBulletHitType : BulletHitTypeBase
{
    public override void OnHit(Targetable targetable)
    {
        // 在Awake里碰撞到比较麻烦, 所以直接在这里碰撞
        if (targetable != null)
        {
            BulletBase.HitTarget(targetable);
            BulletBase.OnHitEvent();
        }

        BulletBase.Despawn();
    }
}
