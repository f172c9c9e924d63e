/*
 * Skill that, after an optional effect, stuns every monster in a box and cuts each non-immune one
 * down to a fixed fraction of its maximum health. OnInit reads the fraction and stun time from
 * Parameters, and Executed does the whole query and effect in one call.
 */
using System.Collections.Generic;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

/// <summary>
/// 그래비티(중력) 스킬
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/GravitySkill")]
public class GravitySkill : SkillBase
{
    /// <summary>
    /// 타겟 위치.
    /// </summary>
    public Vector2 TargetPosition;

    /// <summary>
    /// 타겟 사이즈.
    /// </summary>
    public Vector2 Size;
    
    /// <summary>
    /// 이펙트 위치.
    /// </summary>
    public Vector3 EffectPosition;
    
    private float _damagePercent;
    private float _stunDuration;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1,
            };
        }
    }

    protected override void OnInit()
    {
        // A missing parameter leaves the field at 0; a fraction of 0 would take a monster's health
        // to nothing.
        if (Parameters.Length > 0)
            _damagePercent = Parameters[0];
        
        if (Parameters.Length > 1)
            _stunDuration = Parameters[1];
    }
    
    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Mid");
        }

        CollisionInfo[] results;
        int resultCount;
        // TargetPosition is the box centre and Size its full width and depth, hence the halves.
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - Size.x * 0.5f,
            TargetPosition.y - Size.y * 0.5f,
            TargetPosition.x + Size.x * 0.5f,
            TargetPosition.y + Size.y * 0.5f,
            -1, condition: CollisionPredicate.MonsterPredicate,
            results: out results,
            resultCount: out resultCount);

        if (resultCount <= 0)
            return;

        for (int i = 0; i < resultCount; ++i)
        {
            GameMonster monster = results[i].Go.GetComponent<GameMonster>();

            if (monster.IsImmuneSkill())
            {
                monster.SpawnImmuneEffect();
            }
            else
            {
                // Monsters immune to percent damage are still stunned below; only skill-immune
                // ones escape both.
                if (monster.Descriptor.ImmunePercentDamage)
                {
                    monster.SpawnImmuneEffect();
                }
                else if ((int)monster.Hp > (int)monster.MaxHp * _damagePercent)
                {
                    // Damage is exactly what brings Hp to the threshold: MaxHp 1000, fraction 0.3
                    // and Hp 800 give 800 - 300 = 500; at Hp 300 or less nothing is dealt.
                    monster.OnDamaged(gameObject, new HitInfo { Damage = (int)monster.Hp - ((int)monster.MaxHp * _damagePercent), Element = CharacterElement.SpecialBullet });
                }
                
                monster.SetStun(_stunDuration);
                    
            }
        }
    }
}
