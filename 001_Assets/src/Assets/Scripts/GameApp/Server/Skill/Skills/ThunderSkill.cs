using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/ThunderSkill")]
public class ThunderSkill : SkillBase
{
    public float AttackDelay;
    public int AttackCount;
    public float AttackInterval;
    public float AttackRadius;
    public float TargetDistanceZ;
    public float TargetEffectScale = 1;
    public ParticleSystem TargetEffect;
    public ParticleSystem ThunderEffect;

    private float AttackDamage
    {
        get
        {
            return Parameters.Length > 0 ? Parameters[0] * GetAttackPower() : 0;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (TargetEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = TargetEffect.name,
                Prefab = TargetEffect.transform,
                Count = 1,
            };
        }

        if (ThunderEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = ThunderEffect.name,
                Prefab = ThunderEffect.transform,
                Count = 1,
            };
        }
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());
    }

    private IEnumerator ProcessSkill()
    {
        var monster = Controller.WaveManager.GetSpawnedMonsters()
            .Where(m => m.Position.z <= TargetDistanceZ)
            .OrderByDescending(m => (int)m.MaxHp)
            .FirstOrDefault();
        var targetPos = monster != null ? monster.Position : Vector3.forward * 100;

        if (TargetEffect != null)
        {
            var targetEff = ParticleUtil.Spawn(ParticleCategory.Skill, TargetEffect, targetPos, Quaternion.identity, MidLayerName);
            ParticleUtil.SetSizeScale(targetEff, TargetEffect, TargetEffectScale);
        }

        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(AttackDelay));

        if (ThunderEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, ThunderEffect, targetPos, Quaternion.identity, MidLayerName);
        }

        float attackDamage = AttackDamage;
        for (int i = 0; i < AttackCount; i++)
        {
            CollisionInfo[] results;
            int resultCount;
            CollisionManager.QueryByCircle(CollisionLayer.Enemy, targetPos.x, targetPos.z, AttackRadius, -1, CollisionPredicate.TargetablePredicate, out results, out resultCount);

            for (int j = 0; j < resultCount; j++)
            {
                var target = results[j].Targetable;
                target.OnHit(Character.gameObject, new HitInfo { Damage = attackDamage, Element = CharacterElement.Fire, IgnoreArmor = true });
            }

            Controller.OnSkillHit(targetPos, (int)attackDamage, SkillDamageLabelType);

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(AttackInterval));
        }
    }
}
