using PathologicalGames;
using UnityEngine;

// The conditions skills and monster actions put on a monster, with the effect each one shows.
public static class MonsterConditionExtension
{
	public static bool IsImmuneSkill(this GameMonster monster)
	{
		return monster.GetCondition(MonsterCondition.SkillImmune).Active;
	}

	// The shield flash of a monster that shrugs off a skill or a knock-back.
	public static void SpawnImmuneEffect(this GameMonster monster)
	{
		var effect = ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_SkillImmuneShield", monster.transform, "Mid", true, true);
		if (effect != null)
		{
			ParticleUtil.SetSizeScale(effect, "Monster_SkillImmuneShield", monster.Descriptor.GetEffectScale());
		}
	}

	// Stunned for the duration (a longer stun already running is kept); with showEffect the stun stars circle it meanwhile.
	public static void SetStun(this GameMonster monster, float duration, bool showEffect = false)
	{
		if (duration <= 0f)
		{
			return;
		}

		monster.GetCondition(MonsterCondition.Stun).SetIfLongerThan(duration);
		if (showEffect)
		{
			var prefab = PoolManager.Pools["Particle"].prefabs["Character_Stun"].GetComponent<ParticleSystem>();
			if (prefab != null)
			{
				monster.StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(prefab, duration,
					() => ParticleUtil.Spawn(ParticleCategory.Monster, prefab, monster.transform, "Mid", true, true)));
			}
		}
	}

	// No damage taken for the duration, with the effect shown meanwhile.
	public static void SetDefense(this GameMonster monster, string effect, float duration)
	{
		monster.GetCondition(MonsterCondition.Defense).SetIfLongerThan(duration);
		SpawnConditionEffect(monster, effect, duration);
	}

	// The monster's damage multiplied by power for the duration.
	public static void SetDamageUp(this GameMonster monster, string effect, float duration, float power)
	{
		monster.GetCondition(MonsterCondition.DamageUp).Set(power, duration);
		SpawnConditionEffect(monster, effect, duration);
	}

	// A monster spawned by a dying one is thrown out of its body.
	public static void PlayDeadSpawn(this GameMonster monster)
	{
		monster.Animator.PlayDeadSpawn();
	}

	private static void SpawnConditionEffect(GameMonster monster, string effect, float duration)
	{
		if (string.IsNullOrEmpty(effect) || duration <= 0f)
		{
			return;
		}

		var prefab = PoolManager.Pools["Particle"].prefabs[effect].GetComponent<ParticleSystem>();
		if (prefab == null)
		{
			return;
		}

		monster.StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(prefab, duration, () =>
		{
			var instance = ParticleUtil.Spawn(ParticleCategory.Monster, prefab, monster.transform, "Mid", true, true);
			if (instance != null)
			{
				ParticleUtil.SetSizeScale(instance, prefab, monster.Descriptor.GetEffectScale());
			}
			return instance;
		}));
	}
}
