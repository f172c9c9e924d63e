/*
 * Skill that makes the core, the party's characters, or both invincible for a duration taken from
 * Parameters, and keeps effects playing over that time. Executed applies whichever flags are set
 * on the component; effects are re-emitted by ParticleUtil coroutines for the same duration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using UnityEngine;

/// <summary>
/// 무적 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/InvincibleSkill")]
public class InvincibleSkill : SkillBase
{
    /// <summary>
    /// 코어 무적 사용 여부.
    /// </summary>
    public bool CoreInvincible;
    
    /// <summary>
    /// 캐릭터 무적 사용 여부.
    /// </summary>
    public bool CharacterInvincible;
    
    /// <summary>
    /// 캐릭터 이펙트.
    /// </summary>
    public Vector3[] UseEffectPositions;
    
    /// <summary>
    /// 캐릭터 위로 출력되는 지속 이펙트.
    /// </summary>
    public ParticleSystem CharacterDurationEffect;
    
    /// <summary>
    /// 지속시간.
    /// </summary>
    private float _duration;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            // One pooled instance per effect position, since Executed spawns UseEffect at each of
            // UseEffectPositions.
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = UseEffectPositions.Length,
            };
        }

        if (CharacterInvincible && CharacterDurationEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = CharacterDurationEffect.name,
                Prefab = CharacterDurationEffect.transform,
                Count = 5,
            };            
        }
    }

    protected override void OnInit()
    {
        // A missing parameter leaves _duration at 0, which Executed passes on unchanged.
        if (Parameters.Length > 0)
            _duration = Parameters[0];
    }
    
    protected override void Executed()
    {
        if (CoreInvincible)
        {
            ConditionItem<CoreCondition> condition = Controller.Core.GetCondition(CoreCondition.Invincible);
            condition.SetIfLongerThan(_duration);
        }

        if (CharacterInvincible)
        {
            foreach (var character in Controller.Party.GetCharacters())
            {
                // Applies to each character the party returns at this moment; characters added
                // later are not covered.
                character.SetInvincible(_duration);
            }

            if (CharacterDurationEffect != null)
            {
                // The duration effect is spawned against each character's transform on the Near
                // layer and re-emitted until _duration runs out.
                StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(CharacterDurationEffect,
                    _duration,
                    Controller.Party.GetCharacters().Select(c => c.transform),
                    t => ParticleUtil.Spawn(ParticleCategory.Skill, CharacterDurationEffect, t, "Near", true, true)
                ));
            }            
        }
        
        if (UseEffect != null)
        {
            // Each position gets its own coroutine; an empty UseEffectPositions spawns nothing.
            foreach (var pos in UseEffectPositions)
                SpawnUseEffect(pos);
        }
    }
    
    private void SpawnUseEffect(Vector3 pos)
    {
        // pos is captured per call, so each coroutine keeps spawning at its own position.
        StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(UseEffect,
            _duration,
            () => ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, pos, Quaternion.identity, "Mid"))
        );
    }
}
