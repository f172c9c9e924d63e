/*
 * Homes in on the single target each fixed step, moving at Speed but never farther than the
 * remaining distance, so it cannot overshoot. When the target is missing or inactive, the bullet
 * explodes, unless DontDestroyWhenLoseTarget is set; in that case it stays where it is.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/GuidedBulletMoveType")]
public class GuidedBulletMoveType : BulletMoveTypeBase
{
    public bool DontDestroyWhenLoseTarget;

    protected void FixedUpdate()
    {
        Targetable target = BulletBase.Property.SingleTarget;
        if (target != null && target.gameObject.activeSelf)
        {
            Vector3 targetPos = target.transform.position;
            Vector3 dist = targetPos - Tf.position;
            float moveDist = BulletBase.Speed * Time.fixedDeltaTime;
            // Capping the step at the remaining distance lands the bullet exactly on the target
            // instead of passing it.
            moveDist = Mathf.Min(dist.magnitude, moveDist);
            dist.Normalize();

            Tf.position += dist * moveDist;
            CollisionManager.SetPosition(BulletBase.Collision, Tf.position);
        }
        else if (!DontDestroyWhenLoseTarget)
        {
            ProcessExplosion();
        }
    }
}
