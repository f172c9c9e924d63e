/*
 * Drops one explosion bullet at each entry of Positions in turn, AimInterval apart, and keeps each
 * bullet aimed at the nearest monster that is not immune to skills. Executed starts the spawn
 * coroutine on the skill, while each bullet runs its own aiming coroutine. GetPreloadEntries asks
 * for one bullet per position plus the bullet's own preload entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/ArtilleryFireSkill")]
public class ArtilleryFireSkill : SkillBase
{
    public Vector3[] Positions;
    public float AimInterval;
    public Transform ExplosionBullet;

    private float Damage
    {
        get
        {
            // Multiplier is the first parameter times the character's attack power, or 0 when no
            // parameters are set.
            return Parameters.Length > 0 ? Parameters[0] * GetAttackPower() : 0;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        yield return new GameResourceEntry
        {
            PoolName = "InGameObject",
            ResourceName = ExplosionBullet.name,
            Prefab = ExplosionBullet.transform,
            Count = Positions.Length,
            ChildEntries = ExplosionBullet.GetComponent<BulletBase>().GetPreloadEntries(Character.Element).ToList()
        };
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSpawn());
    }

    private Targetable GetClosestTarget(Vector3 aimPos)
    {
        var targets = Controller.WaveManager.GetSpawnedMonsters().Where(sm => !sm.IsImmuneSkill()).OrderBy(sm => Vector3.Distance(aimPos, sm.transform.position)).ToArray();
        return targets.Any() ? targets.First().GetComponent<Targetable>() : null;
    }

    private IEnumerator ProcessSpawn()
    {
        for (var i = 0; i < Positions.Length; i++)
        {
            var pos = Positions[i];

            var bullet = BulletBase.Spawn(Controller, ExplosionBullet, pos, Quaternion.identity, new BulletProperty(null, CollisionLayer.Player, CollisionLayer.Enemy)
            {
                DamageMultiplier = Damage,
                Element = CharacterElement.Earth,
                CheckSkillImmune = true,
                SkillDamageLabelType = SkillDamageLabelType
            });

            // The aiming coroutine is started on the bullet, so it belongs to the bullet rather
            // than to the skill.
            bullet.StartCoroutine(ProcessAiming(bullet));

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(AimInterval));
        }
    }

    private IEnumerator ProcessAiming(BulletBase bullet)
    {
        while (bullet.gameObject.activeSelf)
        {
            // A new target is chosen only when there is none or the current one is inactive;
            // GetClosestTarget returns null when no eligible monster exists, so the search repeats
            // on the next fixed step.
            if (bullet.Property.SingleTarget == null || !bullet.Property.SingleTarget.gameObject.activeSelf)
            {
                bullet.Property.SingleTarget = GetClosestTarget(bullet.transform.position);
            }

            yield return CoroutineUtil.WaitForFixedUpdate;
        }
    }
}
