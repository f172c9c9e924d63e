/*
 * Shortens the cooldowns of the caster's party members when used. Executed walks every party
 * member with an active skill. The caster only gets UseEffect on the NGUI layer, and members whose
 * active skill is also a CoolDownReduceSkill are skipped. Every other member gets
 * SetCoolDownReduce with Duration and _coolDownReduceTime, plus TargetEffect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/CoolDownReduceSkill")]
public class CoolDownReduceSkill : SkillBase
{
	public float Duration;
	public ParticleSystem TargetEffect;
	/// <summary>
	/// Read from Parameters[0] in OnInit; it stays 0 without a parameter.
	/// </summary>
	private float _coolDownReduceTime;

	#region Preload
	public override IEnumerable<GameResourceEntry> GetPreloadEntries()
	{
		if (UseEffect != null)
		{
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = UseEffect.name,
				Prefab = UseEffect.transform,
				Count = 1
			};
		}

		if (TargetEffect != null)
		{
			yield return new GameResourceEntry()
			{
				PoolName = "Particle",
				ResourceName = TargetEffect.name,
				Prefab = TargetEffect.transform,
				Count = 4
			};
		}
	}
	#endregion
	#region Methods
	protected override void OnInit()
	{
		if (Parameters.Length > 0)
		{
			_coolDownReduceTime = Parameters[0];
		}
	}
	protected override void Executed()
	{
		IEnumerable<GameCharacter> _characters = Controller.Party.GetCharacters()
												.Where(gc => gc.ActiveSkill != null);
		foreach (GameCharacter character in _characters)
		{
			if (character == Character)
			{
				if (UseEffect != null)
				{
					ParticleSystem _particle = ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, Vector3.zero, Quaternion.identity, "NGUI", true);
					// The effect is placed through the controller at the character's index, offset
					// by the prefab's local position.
					Controller.OnSkillEffectSet(character.Index, _particle, UseEffect.transform.localPosition);
				}
				continue;
			}

			// Skipping same-type skills means two copies of this skill never reduce each other.
			if (character.ActiveSkill.GetType() == typeof(CoolDownReduceSkill))
				continue;

			character.ActiveSkill.SetCoolDownReduce(Duration, _coolDownReduceTime);

			if (TargetEffect != null)
			{
				ParticleSystem _particle = ParticleUtil.Spawn(ParticleCategory.Skill, TargetEffect, Vector3.zero, Quaternion.identity, "NGUI", true);
				Controller.OnSkillEffectSet(character.Index, _particle, TargetEffect.transform.localPosition);
			}
		}
	}
	#endregion
}
