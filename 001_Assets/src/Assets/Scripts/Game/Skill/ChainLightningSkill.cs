/*
 * Casts a lightning chain that hops from the caster to monsters one after another, damaging each
 * one and optionally stunning it. On each hop, ProcessSkill re-queries spawned monsters within
 * TargetDistanceZ that have not been hit yet. Immune ones show their immune effect and are marked
 * as done. The one with the highest MaxHp is struck, a bolt is drawn from the previous point, and
 * the coroutine waits AttackDelay. The chain stops after ChainCount hops or when no valid target
 * is left.
 */
using Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Data;

using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/Skill/ChainLightningSkill")]
public class ChainLightningSkill : SkillBase
{
	public int ChainCount;
	public float TargetDistanceZ;

	public ParticleSystem DamagedEffect;
	public ParticleSystem LightningEffect;
	public ParticleSystem StartEffect;
	public float LightningEffectSize;
	public float AttackDelay;
	public float StunDuration;

    #region Properties
    private float AttackDamage
    {
        get
        {
            if (Parameters.Length > 0)
                return Parameters[0] * GetAttackPower();
            return 0.0f;
        }
    }
    #endregion
    #region Methods
    protected override void Executed()
	{
		StartCoroutine(ProcessSkill());
	}

	private System.Collections.IEnumerator ProcessSkill()
	{
		// Instance ids already hit or found immune; none of them is picked again in the same cast.
		HashSet<long> attackedMonsters = new HashSet<long>();

		Vector3 _startPosition = Character.transform.position;
		// Bolt positions are flattened to y = 0.
		Vector3 _lightStartPos = new Vector3(_startPosition.x, 0, _startPosition.z);

		Func<GameMonster, bool> immunePredicate = m => m.IsImmuneSkill() || m.ImmuneCancelingAction;

		ParticleUtil.Spawn(ParticleCategory.Skill, StartEffect, _lightStartPos, Quaternion.identity, "Near", false);

		for (int i = 0; i < ChainCount; i++)
		{
			var monsters = Controller.WaveManager.GetSpawnedMonsters()
									.Where(m => m.Position.z <= TargetDistanceZ 
												&& !attackedMonsters.Contains(m.InstanceId))
									.ToArray();

			// 스킬 면역인 몬스터는 이펙트만 보여주고 리스트에서 제외시킨다.
			foreach (var m in monsters.Where(immunePredicate))
			{
				m.SpawnImmuneEffect();
				attackedMonsters.Add(m.InstanceId);
			}

			var targetMonsters = monsters.Where(m => !immunePredicate(m)).ToArray();

			// 더 이상 대상이 없으면 번개 연계 종료.
			if (!targetMonsters.Any())
				break;

			// MaxHp is compared as an int, so fractional parts are dropped.
			var monster = targetMonsters.MaxBy(m => (int) m.MaxHp);

			Vector3 _monsterPos = new Vector3(monster.Position.x, 0, monster.Position.z);
			ParticleUtil.Spawn(ParticleCategory.Skill, DamagedEffect, _monsterPos, Quaternion.identity, "Near", false);

			attackedMonsters.Add(monster.InstanceId);
			// The bolt sits at the midpoint, is scaled by its length over LightningEffectSize and
			// is rotated by Atan2(x, z), the angle from +z toward +x in radians. From (0,0,0) to
			// (3,0,4) with size 2.5: midpoint (1.5,0,2), length 5, scale 2.
			Vector3 pos = (_monsterPos + _lightStartPos) / 2;
			Vector3 lightningVector = _monsterPos - _lightStartPos;

			ParticleSystem lightningEff = ParticleUtil.Spawn(ParticleCategory.Skill, LightningEffect, pos, Quaternion.identity, "Near", false);
			ParticleUtil.SetSizeScale(lightningEff, LightningEffect, lightningVector.magnitude / LightningEffectSize);
			ParticleUtil.SetStartRotation(lightningEff, LightningEffect, (float)Math.Atan2(lightningVector.x, lightningVector.z));

			// The next hop starts from this monster.
			_lightStartPos = _monsterPos;

			monster.OnDamaged(gameObject, new HitInfo()
			{
				Damage = AttackDamage,
				Element = CharacterElement.Physical,
				IgnoreArmor = true,
			});

			if (StunDuration > 0)
				monster.SetStun(StunDuration, true);

			// Waits AttackDelay on fixed steps before the next hop.
			yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(AttackDelay));
		}
	}

	#endregion
}
