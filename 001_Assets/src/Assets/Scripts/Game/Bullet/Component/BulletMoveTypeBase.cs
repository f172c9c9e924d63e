/*
 * Base for bullet movement components. A subclass ends the bullet through ProcessExplosion, which
 * runs one collision pass. If nothing in that pass deactivated the bullet, it calls OnHit(null),
 * and then it despawns the bullet.
 */
using UnityEngine;

public abstract class BulletMoveTypeBase : MonoBehaviour
{
    protected Transform Tf;
    protected BulletBase BulletBase;

    protected BulletHitTypeBase HitTypeBase;

    protected virtual void Awake()
    {
        Tf = transform;
        BulletBase = GetComponent<BulletBase>();

        HitTypeBase = GetComponent<BulletHitTypeBase>();
    }

    protected void ProcessExplosion()
    {
        if (HitTypeBase != null)
        {
            HitTypeBase.ProcessCollision();

            // 没打中, 执行OnHit通知击中人员
            if (gameObject.activeSelf)
            {
                HitTypeBase.OnHit(null);
            }
        }

        BulletBase.Despawn();
    }
}
