/*
 * Tank skill that heals the core by a level-based percentage of its max HP whenever the core is
 * alive and the cooldown has elapsed. Each use plays a particle at the core's "Near" point.
 */
using System.Collections.Generic;
using GameCommon.Data;

public class HealTankSkill : TankSkillBase
{
	private readonly HealTankSkillDesc _desc;
	private readonly ActiveTimer _cooldownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	public HealTankSkill(GameCore core, HealTankSkillDesc desc, short level) : base(core, desc, level)
	{
		_desc = desc;
		// The timer starts at construction, so the first heal is only available after one full
		// cooldown.
		_cooldownTimer.Start(_desc.CoolTime[Level]);
	}

	public override IEnumerable<GameResourceEntry> GetPreloadEntries()
	{
		// A single pooled instance of the core effect is preloaded, and only when one is named.
		if (!string.IsNullOrEmpty(TankSkill.CoreEffect))
		{
			yield return new GameResourceEntry
			{
				PoolName = "Particle",
				ResourceName = TankSkill.CoreEffect,
				Prefab = G.ResourceManager.LoadGameResource(TankSkill.CoreEffect, "GameParticle"),
				Count = 1
			};
		}
	}

	public override bool CanExecute()
	{
		return Core.Hp > 0 && !_cooldownTimer.Active;
	}

	public override void OnExecute()
	{
		_cooldownTimer.Start(_desc.CoolTime[Level]);
		Core.HealByMaxHpPercent(_desc.HealRate[Level]);
		
		ShowHealEffect();
	}

	private void ShowHealEffect()
	{
		var pool = PathologicalGames.PoolManager.Pools["Particle"];
		// _desc and TankSkill are the same object, so this prefab is the one preloaded above.
		var particle = pool.prefabs[_desc.CoreEffect].GetComponent<UnityEngine.ParticleSystem>();
		ParticleUtil.Spawn(ParticleCategory.Skill, particle, Core.transform, "Near");
	}
}
