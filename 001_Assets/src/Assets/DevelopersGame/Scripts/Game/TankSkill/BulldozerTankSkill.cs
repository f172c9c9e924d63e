/*
 * Adds extra active-skill cooldown reduction to party characters at each wave start and plays
 * matching particle effects. GetPreloadEntries registers the core effect and the bonus effect in
 * the "Particle" pool, and ShowCoolDownEffect later looks up prefabs in that pool by the same
 * resource names, so it relies on those entries already being there.
 */
using GameCommon.Data;
using PathologicalGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BulldozerTankSkill : TankSkillBase
{
    private readonly BulldozerTankSkillDesc _desc;

    public BulldozerTankSkill(GameCore core, BulldozerTankSkillDesc desc, short level) : base(core, desc, level)
    {
        _desc = desc;
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (!string.IsNullOrEmpty(base.TankSkill.CoreEffect))
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = base.TankSkill.CoreEffect,
                Prefab = G.ResourceManager.LoadGameResource(base.TankSkill.CoreEffect, "GameParticle"),
                Count = 1
            };
        }
        if (!string.IsNullOrEmpty(_desc.BonusEffect))
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = _desc.BonusEffect,
                Prefab = G.ResourceManager.LoadGameResource(_desc.BonusEffect, "GameParticle"),
                Count = 5
            };
        }
    }

    public override void OnWaveStart()
    {
        foreach (GameCharacter item in from gc in base.Core.Controller.Party.GetCharacters()
                                       where gc.ActiveSkill != null
                                       select gc)
        {
            // ChargeTime is indexed by the skill level, so Level must be a valid index into it;
            // characters without an active skill are skipped.
            item.ActiveSkill.SetCoolDownReducePlus(_desc.ChargeTime[Level]);
        }
        ShowCoolDownEffect();
    }

    private void ShowCoolDownEffect()
    {
        SpawnPool particlePool = PoolManager.Pools["Particle"];
        // The core effect is spawned once, under the core's transform.
        ParticleSystem particlePrefab = particlePool.prefabs[base.TankSkill.CoreEffect].GetComponent<ParticleSystem>();
        ParticleUtil.Spawn(ParticleCategory.Skill, particlePrefab, base.Core.transform, "Near", true, true);
        ParticleSystem bonusParticlePrefab = particlePool.prefabs[_desc.BonusEffect].GetComponent<ParticleSystem>();
        foreach (GameCharacter gc in from gc in base.Core.Controller.Party.GetCharacters()
                                     where gc.ActiveSkill != null
                                     select gc)
        {
            // Each bonus effect spawns at the origin and is passed to the controller with the
            // character's index and the prefab's local position.
            ParticleSystem eff = ParticleUtil.Spawn(ParticleCategory.Skill, bonusParticlePrefab, Vector3.zero, Quaternion.identity, "NGUI");
            base.Core.Controller.OnSkillEffectSet(gc.Index, eff, bonusParticlePrefab.transform.localPosition);
        }
        // Reported once per call, however many characters received the bonus.
        base.Core.Controller.OnTankStatUsed(TankStatType.INCREASE_ACTIVE_SKILL_CHARGE);
    }
}
