/*
 * Last-stand tank skill. When a hit would bring the core's HP to zero or below, the skill fires
 * once and leaves the core at 1 HP. It grants invincibility, a party attack and fire-speed
 * power-up and a fire wall for Duration seconds, and emits a repeating particle on the core.
 * _isExecute blocks another trigger until OnRevive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

public class InvincibleTankSkill : TankSkillBase
{
	/// <summary>
	/// These names serve both as prefab names loaded from "ActiveSkill/Particle" and as keys into
	/// the "Particle" pool.
	/// </summary>
	private const string FireWallUseEffectName = "Skill_DeathBeam";
	private const string PowerUpUseEffectName = "Skill_110131_Use";
	private const string PowerUpDurationEffectName = "Skill_110131_R";

	private readonly InvincibleTankSkillDesc _desc;
	private bool _isExecute;

	public InvincibleTankSkill(GameCore core, InvincibleTankSkillDesc desc, short level) : base(core, desc, level)
	{
		_desc = desc;
	}

	private float Duration
	{
		get { return _desc.Duration[Level]; }
	}
	/// <summary>
	/// Scales by the first party character's attack power plus the party bonus; for example 2 ×
	/// (100 + 50) = 300. First() throws if the party has no characters.
	/// </summary>
	private float InitialDamage
	{
		get { return _desc.InitialDamage * (Core.Controller.Party.GetCharacters().First().AttackPower + Core.Controller.Party.PartyAttackPower); }
	}
	/// <summary>
	/// Uses the same attack base as InitialDamage.
	/// </summary>
	private float DpsRate
	{
		get { return _desc.DpsRate * (Core.Controller.Party.GetCharacters().First().AttackPower + Core.Controller.Party.PartyAttackPower); }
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
				Count = 2
			};
		}
		
		// One fire-wall instance is preloaded for each effect position.
		yield return new GameResourceEntry
		{
			PoolName = "Particle",
			ResourceName = FireWallUseEffectName,
			Prefab = G.ResourceManager.LoadGameResource(FireWallUseEffectName, "ActiveSkill/Particle"),
			Count = _desc.EffectPositions.Length
		};
		yield return new GameResourceEntry
		{
			PoolName = "Particle",
			ResourceName = PowerUpUseEffectName,
			Prefab = G.ResourceManager.LoadGameResource(PowerUpUseEffectName, "ActiveSkill/Particle"),
			Count = 1
		};
		yield return new GameResourceEntry
		{
			PoolName = "Particle",
			ResourceName = PowerUpDurationEffectName,
			Prefab = G.ResourceManager.LoadGameResource(PowerUpDurationEffectName, "ActiveSkill/Particle"),
			Count = 5
		};
	}

	/// <summary>
	/// The returned value replaces the damage; Hp 40 hit for 60 yields 39, leaving 1 HP. Returning
	/// null keeps the original damage. At Hp 1 it yields 0.
	/// </summary>
	public override int? OnDamaged(HitInfo info, int finalDamage)
	{
		if (Core.Hp - finalDamage <= 0 && !_isExecute)
		{
			OnExecute();
			return Core.Hp - 1;
		}
		
		return null;
	}

	public override void OnExecute()
	{
		// A dead core does nothing, and _isExecute stays false.
		if (Core.Hp <= 0)
			return;

		// The flag is set first, so further lethal hits pass through OnDamaged unchanged.
		_isExecute = true;
		var condition = Core.GetCondition(CoreCondition.Invincible);
		condition.SetIfLongerThan(Duration);
		
		// Runs on the core's MonoBehaviour because this class has none of its own.
		Core.StartCoroutine(ProcessEmitInvincible());
		var particlePool = PoolManager.Pools["Particle"];
		var fireWallEffect = particlePool.prefabs[FireWallUseEffectName].GetComponent<ParticleSystem>();
		var powerUpUseEffect = particlePool.prefabs[PowerUpUseEffectName].GetComponent<ParticleSystem>();
		var powerUpDurationEffect = particlePool.prefabs[PowerUpDurationEffectName].GetComponent<ParticleSystem>();

		PowerUpSkillHelper.ExecutePowerUpSkill(Core.Controller, new PowerUpSkillHelper.Desc
		{
			Characters = Core.Controller.Party.GetCharacters().ToArray(),
			AttackPowerMultiplier = _desc.AttackPowerMultiplier,
			Duration = Duration,
			DurationEffect = powerUpDurationEffect,
			FireSpeedMultiplier = _desc.FireSpeedMultiplier,
			UseEffect = powerUpUseEffect
		});

		FireWallSkillHelper.ExecuteFireWallSkill(Core.Controller, new FireWallSkillHelper.Desc
		{
			Source = Core.gameObject,
			InitialDamage = InitialDamage,
			DpsRate = DpsRate,
			Size = _desc.Size.ToVector2(),
			Duration = Duration,
			HitCount = _desc.HitCount,
			StartPosition = _desc.StartPosition.ToVector3(),
			Distance = _desc.Distance,
			Interval = _desc.Interval,
			FireCount = _desc.FireCount,
			KnockbackDistance = _desc.KnockbackDistance,
			KnockbackDuration = _desc.KnockbackDuration,
			CheckKnockBackImmune = _desc.CheckKnockBackImmune,
			EffectPositions = _desc.EffectPositions.ToVector3Array(),
			SkillDamageLabelType = SkillDamageLabelType.FireWall,
			UseEffect = fireWallEffect,
		});
	}

	private IEnumerator ProcessEmitInvincible()
	{
		// The timer is one second shorter than Duration; with Duration 5, new particles spawn for
		// about 4 s, one every emitDuration seconds.
		var durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, Duration - 1);

		var particlePool = PoolManager.Pools["Particle"];
		var particlePrefab = particlePool.prefabs[_desc.CoreEffect].GetComponent<ParticleSystem>();
		float emitDuration = ParticleUtil.GetMaxEmitDuration(particlePrefab);

		while (durationTimer.Active)
		{
			ParticleUtil.Spawn(ParticleCategory.Skill, particlePrefab, Core.transform, "Mid");
			yield return new WaitForSeconds(emitDuration);
		}
	}

	/// <summary>
	/// The skill reports itself inactive once used, until revived.
	/// </summary>
	public override bool Active()
	{
		return !_isExecute;
	}

	public override void OnRevive()
	{
		_isExecute = false;
	}
}
