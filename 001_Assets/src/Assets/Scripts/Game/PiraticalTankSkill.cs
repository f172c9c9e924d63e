/*
 * One-shot tank skill. CanExecute is true until the first OnExecute, which plays the core effect
 * at the "Near" point and reports ExtraCoin stat use to the controller. Nothing in the class
 * resets _isDone, so this happens once per instance.
 */
using System.Collections.Generic;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

public class PiraticalTankSkill : TankSkillBase
{
	private readonly PiraticalTankSkillDesc _desc;
	private bool _isDone;

	public PiraticalTankSkill(GameCore core, PiraticalTankSkillDesc desc, short level) : base(core, desc, level)
	{
		_desc = desc;
	}

	public override IEnumerable<GameResourceEntry> GetPreloadEntries()
	{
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
		return !_isDone;
	}

	public override void OnExecute()
	{
		// The flag is set before the effect, so CanExecute is already false while the effect
		// plays.
		_isDone = true;
		
		ShowKeyChanceEffect();
	}

	private void ShowKeyChanceEffect()
	{
		var pool = PathologicalGames.PoolManager.Pools["Particle"];
		var particle = pool.prefabs[_desc.CoreEffect].GetComponent<UnityEngine.ParticleSystem>();
		ParticleUtil.Spawn(ParticleCategory.Skill, particle, Core.transform, "Near");

		// The stat report is what grants the skill's gameplay result; the particle only shows it.
		Core.Controller.OnTankStatUsed(TankStatType.ExtraCoin);
	}
}
