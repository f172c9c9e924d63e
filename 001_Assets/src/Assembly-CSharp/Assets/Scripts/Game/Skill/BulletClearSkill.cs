/*
 * Clears enemy bullets from a sequence of box areas on the x/z plane, one area every
 * TargetInterval, firing each bullet's hit event before despawning it. The first skill parameter
 * is subtracted from the base cooldown in GetCoolDown.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;using Core;
using Core.Utility;
using Holoville.HOTween;
using GameCommon;
using GameCommon.Data;


[AddComponentMenu("Scripts/Game/Skill/BulletClearSkill")]
public class BulletClearSkill : SkillBase
{
    public Vector2[] Targets;
    public Vector2 TargetAreaSize;
    public float TargetInterval;
    public Vector3 EffectPosition;
    private float _coolDownReduceTime;
    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            _coolDownReduceTime = Parameters[0];
        }
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());

        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Mid");
        }
    }

    private IEnumerator ProcessSkill()
    {
        foreach (var target in Targets)
        {
            // Each area spans TargetAreaSize on both sides of the target, and the Vector2's y maps
            // to world z.
            var min = target - TargetAreaSize;
            var max = target + TargetAreaSize;

            // ToArray materializes the matches before any bullet is despawned.
            var bullets =
                Controller.WaveManager.GetSpawnedBullets()
                    .Where(b => b.Collision.Layer == CollisionLayer.Enemy &&
                    b.transform.position.x >= min.x &&
                    b.transform.position.x <= max.x &&
                    b.transform.position.z >= min.y &&
                    b.transform.position.z <= max.y).ToArray();


            foreach (var bullet in bullets)
            {
                bullet.OnHitEvent(true);
                bullet.Despawn(true);
            }

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(TargetInterval));
        }
    }

    public override float GetCoolDown()
    {
        // Clamped at zero: a base cooldown of 10 with a reduction of 3 gives 7, and with a
        // reduction of 12 gives 0.
        return Mathf.Max(CoolDown - _coolDownReduceTime, 0);
    }
}
