/*
 * Lets a bullet pass through targets: normally it hits and calls OnHitEvent(false) without
 * despawning. A target with an enabled PenetrationResistance stops the bullet. In that case the
 * damage is scaled by TakenDamageRate and dealt HitCount times directly, and then the bullet
 * despawns. IgnoreImmune skips the resistance check.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/PenetrationBulletHitType")]
public class PenetrationBulletHitType : BulletHitTypeBase
{
    /// <summary>
    /// 免疫穿甲
    /// </summary>
    public bool IgnoreImmune;

    public override void OnHit(Targetable targetable)
    {
        if (targetable == null)
        {
            return;
        }

        if (IgnoreImmune)
        {
            BulletBase.HitTarget(targetable);
            BulletBase.OnHitEvent(false);
            return;
        }

        var hitInfo = BulletBase.GetHitInfo(targetable);
        var resistance = targetable.GetComponent<PenetrationResistance>();
        if (resistance != null && resistance.Enabled)
        {
            // For example, 100 damage at rate 0.5 gives 50 per hit, so a HitCount of 3 deals 150.
            hitInfo.Damage = hitInfo.Damage*resistance.TakenDamageRate;

            for (var i = 0; i < BulletBase.HitCount; i++)
            {
                targetable.OnHit(Go, hitInfo);
                BulletBase.AddPlayerStatistics(hitInfo.Damage);
            }

            BulletBase.OnHitEvent();
            BulletBase.OnCrashEvent();
            BulletBase.Despawn();
        }
        else
        {
            BulletBase.HitTarget(targetable);
            BulletBase.OnHitEvent(false);
        }
    }
}
