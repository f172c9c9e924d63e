using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/ThunderStormSkill")]
public class ThunderStormSkill : SkillBase
{
    public float AttackDamage;
    public float AttackInterval;

    public Vector2[] Targets;
    public Vector2 TargetAreaSize;

    public ParticleSystem ThunderEffect;
    public Vector3 ThunderEffectPosition;
    public float ThunderEffectSpeed;

    private float StunDuration
    {
        get
        {
            return Parameters.Length > 0 ? Parameters[0] : 0;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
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
        StartCoroutine(ProcessSkillDamage());
        StartCoroutine(ProcessSkillEffect());

        var targetPos = Vector3.zero;
        for (int i = 0; i < Targets.Length; i++)
        {
            targetPos += new Vector3(Targets[i].x, 0, Targets[i].y);
        }
        if (Targets.Length > 0)
        {
            targetPos /= Targets.Length;
        }
        Controller.OnSkillHit(targetPos, (int)(AttackDamage * GetAttackPower()), SkillDamageLabelType);
    }

    private IEnumerator ProcessSkillDamage()
    {
        float stunDuration = StunDuration;
        var hitList = new HashSet<int>();

        foreach (var targetPos in Targets)
        {
            CollisionInfo[] results;
            int resultCount;
            CollisionManager.QueryByBox(
                CollisionLayer.Enemy,
                targetPos.x - TargetAreaSize.x * 0.5f,
                targetPos.y - TargetAreaSize.y * 0.5f,
                targetPos.x + TargetAreaSize.x * 0.5f,
                targetPos.y + TargetAreaSize.y * 0.5f,
                -1,
                CollisionPredicate.TargetablePredicate,
                out results,
                out resultCount);

            for (int i = 0; i < resultCount; i++)
            {
                var target = results[i].Targetable;

                if (hitList.Contains(target.GetInstanceID()))
                {
                    continue;
                }

                var monster = target.GetComponent<GameMonster>();
                if (monster != null)
                {
                    if (monster.IsImmuneSkill())
                    {
                        monster.SpawnImmuneEffect();

                        continue;
                    }

                    monster.OnDamaged(gameObject, new HitInfo { Damage = AttackDamage * GetAttackPower(), Element = CharacterElement.Fire });
                    monster.SetStun(stunDuration, true);
                }
                else
                {
                    target.OnHit(Character.gameObject, new HitInfo { Damage = AttackDamage * GetAttackPower(), Element = CharacterElement.Fire, CheckSkillImmune = true });
                }

                hitList.Add(target.GetInstanceID());
            }

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(AttackInterval));
        }
    }

    private IEnumerator ProcessSkillEffect()
    {
        if (ThunderEffect == null)
        {
            yield break;
        }

        var eff = ParticleUtil.Spawn(ParticleCategory.Skill, ThunderEffect, ThunderEffectPosition, Quaternion.identity, MidLayerName);
        float duration = ParticleUtil.GetMaxLifeDuration(eff);
        float elapsedTime = 0;
        while (elapsedTime < duration)
        {
            yield return null;

            eff.transform.position += Vector3.forward * ThunderEffectSpeed * Time.deltaTime;
            elapsedTime += Time.deltaTime;
        }
    }
}
