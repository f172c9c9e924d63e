/*
 * A treasure monster that wanders a configured area while its spawn timer runs, then runs off
 * along z and is despawned. Damage piles up, and each time it crosses a share of max HP the
 * monster spits gold, falls stunned, then moves off at 1.5x speed while invincible. Each move is a
 * linear tween over the distance, stepped by the MoveTo coroutine. UpdateAction starts a new move
 * only when no tween is running and the wait timer has run out.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PathologicalGames;

using GameCommon.Data;

public class TreasureAiBehaviour : MonsterAiBehaviour
{
	readonly TreasureBehaviour _desc;

	readonly ActiveTimer _spawnTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
	readonly ActiveTimer _waitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	int _accumHp;

	TweenVar _moveTween;
	Vector3 _moveVector;

	public TreasureAiBehaviour(GameMonster monster, TreasureBehaviour desc) : base(monster)
	{
		_desc = desc;

		Monster.OnDamagedEvent += OnDamaged;
	}

	public override void OnSpawned()
	{
		_accumHp = 0;

		_spawnTimer.Start(_desc.Duration);
		_waitTimer.Stop();

		_moveTween = null;

		Monster.StartCoroutine(ProcessHaloEffect());
	}

	public void OnDamaged(float damaged)
	{
		_accumHp += Mathf.FloorToInt(damaged);

		// Drop threshold in HP. For example, MaxHp 1000 and DropHpPercent 0.1 give 100, so a 250
		// hit from zero gives two drops and leaves 50 carried over.
		var maxHp = Mathf.FloorToInt((int)Monster.MaxHp * _desc.DropHpPercent);

		if (maxHp > 0)
		{
			while (_accumHp >= maxHp)
			{
				DropGoldRate(0.5f * _desc.DropHpPercent);
				_accumHp -= maxHp;

				Monster.StartCoroutine(ProcessFallDown());
			}
		}
	}

	protected void OnDead()
	{
		// The leftover partial share is paid out, then a fixed half; the other half of the gold is
		// spread over the thresholds reached in OnDamaged.
		DropGoldRate(0.5f * _accumHp / (int)Monster.MaxHp);
		DropGoldRate(0.5f);
	}

	protected override void UpdateAction()
	{
		if (IsMoving())
			return;

		if (!_spawnTimer.Active)
			Monster.StartCoroutine(RunAway());
		else if (!_waitTimer.Active)
			MoveAround();
	}

	void DropGoldRate(float rate)
	{
		var count = Mathf.CeilToInt(G.GameSettings.TreasureMonsterDropCount * rate);

		ItemDropProcedure.DropGoldItem(Monster.Controller, count, Transform);

		AudioController.Play("Treasure_Goldspit");
	}

	IEnumerator ProcessFallDown()
	{
		Monster.Collision.SetEnable(false);
		Monster.GetCondition(MonsterCondition.Stun).SetForceActive(true);

		Animator.PlayFallDown();

		yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.StunDuration));

		Monster.Collision.SetEnable(true);
		Monster.GetCondition(MonsterCondition.Stun).SetForceActive(false);

		Animator.PlayStand();

		Monster.GetCondition(MonsterCondition.Invincible).SetForceActive(true);

		MoveAround(1.5f);
	}

	void MoveAround(float speedRate = 1f)
	{
		// X is picked on the side of the area centre opposite the monster, so it crosses over. Z
		// spans the area's full depth, using MoveAreaSize.Y.
		var targetPos = new Vector3(
			Monster.Position.x < _desc.MoveAreaCenter.X ? Random.Range(_desc.MoveAreaCenter.X, _desc.MoveAreaCenter.X + (_desc.MoveAreaSize.X * 0.5f)) : Random.Range(_desc.MoveAreaCenter.X - (_desc.MoveAreaSize.X * 0.5f), _desc.MoveAreaCenter.X),
			_desc.MoveAreaCenter.Y,
			Random.Range(_desc.MoveAreaCenter.Z - (_desc.MoveAreaSize.Y * 0.5f), _desc.MoveAreaCenter.Z + (_desc.MoveAreaSize.Y * 0.5f)));

		float speed = _desc.MoveSpeed.Length > 1 ? Random.Range(_desc.MoveSpeed[0], _desc.MoveSpeed[1]) : _desc.MoveSpeed[0];
		speed *= speedRate;

		// If a move is already running, its MoveTo loop picks up the new tween, so a second
		// coroutine is not started.
		var wasMoving = IsMoving();
		
		SetMoveTween(targetPos, speed);

		if (!wasMoving)
			Monster.StartCoroutine(MoveTo());
	}

	IEnumerator RunAway()
	{
		var targetPos = Monster.Position;

		targetPos.z = 300f;

		SetMoveTween(targetPos, _desc.RunAwaySpeed);

		yield return Monster.StartCoroutine(MoveTo());

		SpawnPoolUtil.Despawn("InGameObject", Transform);
	}

	IEnumerator MoveTo()
	{
		while (IsMoving())
		{
			yield return CoroutineUtil.WaitForFixedUpdate;

			// The tween is frozen while the monster can't move or its collision is off, as during
			// the fall-down stun.
			if (Monster.CanMove() && Monster.Collision.IsEnable())
			{
				float prev = _moveTween.value;
				float next = _moveTween.Update(Time.fixedDeltaTime, true);

				// Moving by the change in tween value makes the total travel equal the tween's
				// distance.
				Monster.Position += _moveVector * (next - prev);
			}
		}

		Monster.GetCondition(MonsterCondition.Invincible).SetForceActive(false);

		_waitTimer.Start(_desc.WaitDuration);
	}

	void SetMoveTween(Vector3 target, float speed)
	{
		var distance = Vector3.Distance(target, Monster.Position);

		_moveTween = new TweenVar(0, distance, distance / speed, EaseType.Linear);
		_moveVector = Vector3.Normalize(target - Monster.Position);
	}

	bool IsMoving()
	{
		// A null tween counts as idle, which OnSpawned relies on.
		return _moveTween != null && _moveTween.elapsed < _moveTween.duration;
	}

	IEnumerator ProcessHaloEffect()
	{
		var fx = PoolManager.Pools["Particle"].prefabs["Monster_GoldGoblin_Shine"].GetComponent<ParticleSystem>();

		var duration = ParticleUtil.GetMaxEmitDuration(fx);

		while (Go.activeSelf)
		{
			ParticleUtil.Spawn(ParticleCategory.Monster, fx, Transform, "Mid", true, true);

			yield return new WaitForSeconds(duration);
		}
	}
}
