/*
 * Roars at every spawned monster: an optional effect plays at EffectPosition, then a coroutine
 * sends a Dark knockback hit to each monster, waits KnockbackDuration in fixed-update time, and
 * stuns those not skill-immune. The monster list is copied with ToArray before the hits, so both
 * passes work on the same set and monsters spawned during the wait are neither knocked back nor
 * stunned.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/RoarSkill")]
public class RoarSkill : SkillBase
{
    public float KnockbackDuration;
    
    public float KnockbackDistance;
    
    public Vector3 EffectPosition;
    
    private float _stunDuration;

    public override System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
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
            _stunDuration = Parameters[0];
        }
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Near", true);
        }
        
        StartCoroutine(Process());
    }
    
    private System.Collections.IEnumerator Process()
    {
        GameMonster[] monsters = Controller.WaveManager.GetSpawnedMonsters().ToArray();
        if (monsters.Any() == false)
        {
            // With no spawned monsters nothing is hit or stunned.
            yield break;
        }
        
        // 맞고 있는 도중에는 스킬 영향안받기 떄문에 CheckSkillImmune를 체크한다.
        foreach (var monster in monsters)
        {
            // The hit sets no damage field, only element and knockback values.
            monster.GetComponent<Targetable>().OnHit(gameObject, new HitInfo { Element = CharacterElement.Dark, IsKnockBack = true, KnockBackDistance = KnockbackDistance, KnockBackDuration = KnockbackDuration, CheckSkillImmune = true});
        }
        
        // Example: with KnockbackDuration 0.5 the stun starts about half a second after the hits.
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(KnockbackDuration));
        // Immunity is checked again here, after the wait, rather than reused from the time of the
        // hit.
        foreach (var monster in monsters.Where(m => !MonsterConditionExtension.IsImmuneSkill(m)))
        {
            monster.SetStun(_stunDuration, true);
        }
    }
}
