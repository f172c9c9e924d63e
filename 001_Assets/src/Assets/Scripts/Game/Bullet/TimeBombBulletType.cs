/*
 * Detonates a spawned bullet after RemainTime, counted on fixed updates. It runs the hit type's
 * collision processing, calls OnHit(null) only if the object is still active afterward, and then
 * despawns the bullet whether or not a hit type exists.
 */
using System.Collections;
using UnityEngine;

public class TimeBombBulletType : MonoBehaviour
{
    public float RemainTime;

    protected BulletBase BulletBase;

    protected void Awake()
    {
        BulletBase = GetComponent<BulletBase>();
    }

    protected void OnSpawned()
    {
        StartCoroutine(ProcessExplosion());
    }

    private IEnumerator ProcessExplosion()
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(RemainTime));

        var hitTypeBase = GetComponent<BulletHitTypeBase>();
        if (hitTypeBase != null)
        {
            hitTypeBase.ProcessCollision();
            if (gameObject.activeSelf)
                hitTypeBase.OnHit(null);
        }
        BulletBase.Despawn(true);
    }
}
