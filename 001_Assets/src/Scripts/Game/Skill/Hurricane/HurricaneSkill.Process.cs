/*
 * Runs the hurricane skill as coroutines. ProcessSkill spawns the use effect, finds the enemy
 * colliders in a circle around Center and sorts each monster it finds: immune ones, bosses, and
 * monsters whose action can't be cancelled take the hit in place, and the rest are lifted. Each
 * lifted monster gets its own ProcessLiftAndDrop coroutine. That coroutine stuns the monster,
 * turns off its collision, moves it up and back down by the same height, and applies the hit
 * between the two moves. ProcessSkill then waits RiseTime + FallTime on fixed updates, the length
 * of one lift, before it finishes.
 */
using System.Collections;
using System.Linq;
using GameCommon.Data;
using UnityEngine;
using Easing = Holoville.HOTween.Core.Easing;

public partial class HurricaneSkill
{
	// One hurricane at Center: every monster within AttackRadius is lifted to a random height, hit, and dropped.
	// Bosses and monsters that keep their action only take the hit; skill-immune ones show their shield.
	private IEnumerator ProcessSkill()
	{
		if (UseEffect != null)
		{
			ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, Center, Quaternion.identity, MidLayerName, true);
		}

		CollisionInfo[] results;
		int resultCount;
		CollisionManager.QueryByCircle(CollisionLayer.Enemy, Center.x, Center.z, AttackRadius, -1,
			CollisionPredicate.MonsterPredicate, out results, out resultCount);
		// A null results array gives no monsters. Only the first resultCount entries are valid,
		// and hits whose object has no GameMonster are dropped.
		var monsters = results == null ? new GameMonster[0]
			: results.Take(resultCount).Select(r => r.Go.GetComponent<GameMonster>()).Where(m => m != null).ToArray();

		foreach (var monster in monsters)
		{
			if (monster.IsImmuneSkill())
			{
				monster.SpawnImmuneEffect();
				continue;
			}

			var hit = new HitInfo { Damage = AttackDamage, Element = CharacterElement.SpecialBullet };
			if (monster.IsBoss)
			{
				monster.OnDamaged(gameObject, hit);
				continue;
			}

			// The cancel is tried before ImmuneCancelingAction is read. Monsters with that flag
			// set take the hit in place, as bosses do.
			monster.TryCancelingAction();
			if (monster.ImmuneCancelingAction)
			{
				monster.OnDamaged(gameObject, hit);
				continue;
			}

			StartCoroutine(ProcessLiftAndDrop(monster, hit));
		}

		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(RiseTime + FallTime));
	}

	private IEnumerator ProcessLiftAndDrop(GameMonster monster, HitInfo hit)
	{
		// The id is kept so the checks after each wait can tell whether this object's InstanceId
		// changed meanwhile, and then stop touching it.
		var instanceId = monster.InstanceId;
		monster.SetStun(RiseTime + FallTime);
		monster.Collision.SetEnable(false);

		// The lift is the distance from the current height to a random target height. For example,
		// y 0.5 and a draw of 3 give (0, 2.5, 0), and the fall by -lift brings the monster back to
		// where it started.
		var lift = Vector3.up * (Random.Range(MinPushPosY, MaxPushPosY) - monster.Position.y);
		monster.Movement.StartForceMove(RiseTime, Easing.Cubic.EaseIn, lift);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(RiseTime));

		// If the monster died or changed instance during the rise, it gets no hit and no fall, and
		// its collision is not turned back on here.
		if (instanceId != monster.InstanceId || monster.BasicState == GameMonster.BasicStateType.Dead)
		{
			yield break;
		}

		monster.OnDamaged(gameObject, hit);
		monster.Movement.StartForceMove(FallTime, Easing.Elastic.EaseIn, -lift);
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(FallTime));

		if (instanceId != monster.InstanceId || monster.BasicState == GameMonster.BasicStateType.Dead)
		{
			yield break;
		}

		// Collision comes back only when the same instance is still alive after the fall.
		monster.Collision.SetEnable(true);
	}
}
