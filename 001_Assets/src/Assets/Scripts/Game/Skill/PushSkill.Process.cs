using System.Collections;
using System.Linq;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

public partial class PushSkill
{
	// After MoveDelay, every monster in the box (Center, Size) is carried to PushPos over PushDuration, axis by axis:
	// Input takes PushPos as the place, Character as an offset from the character, Ignore leaves the axis alone.
	// With IsStun the pushed monsters are stunned for the push and the skill's stun duration.
	private IEnumerator ProcessSkill()
	{
		if (UseEffect != null)
		{
			ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Near", true);
		}

		if (MoveDelay > 0f)
		{
			yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(MoveDelay));
		}

		CollisionInfo[] results;
		int resultCount;
		CollisionManager.QueryByBox(CollisionLayer.Enemy, Center.x - Size.x * 0.5f, Center.z - Size.y * 0.5f,
			Center.x + Size.x * 0.5f, Center.z + Size.y * 0.5f, -1, CollisionPredicate.MonsterPredicate, out results, out resultCount);
		if (resultCount <= 0)
		{
			yield break;
		}

		var monsters = results.Take(resultCount).Select(r => r.Go.GetComponent<GameMonster>()).Where(m => m != null && !m.IsDead).ToArray();
		var characterPos = Character.transform.position;
		foreach (var monster in monsters)
		{
			if (monster.IsImmuneSkill() || monster.ImmuneCancelingAction)
			{
				monster.SpawnImmuneEffect();
				continue;
			}

			var from = monster.Position;
			var to = new Vector3(
				PushAxis(PushXCriteria, from.x, characterPos.x, PushPos.x),
				PushAxis(PushYCriteria, from.y, characterPos.y, PushPos.y),
				PushAxis(PushZCriteria, from.z, characterPos.z, PushPos.z));
			monster.Movement.StartForceMove(PushDuration, Quad.EaseOut, to - from);

			if (IsStun)
			{
				monster.SetStun(PushDuration + _stunDuration, true);
			}

			if (MonsterEffect != null)
			{
				ParticleUtil.Spawn(ParticleCategory.Skill, MonsterEffect, monster.transform, "Near", false, true);
			}
		}
	}

	private static float PushAxis(PushCriteria criteria, float current, float character, float push)
	{
		switch (criteria)
		{
			case PushCriteria.PushCriteriaInput: return push;
			case PushCriteria.PushCriteriaCharacter: return character + push;
			default: return current;
		}
	}
}
