using GameCommon.Data;
using Holoville.HOTween.Core;
using UnityEngine;

// Moves that take a monster out of its own control: knocked back, or carried by a skill (force move).
// An action may go on while knocked back (see GameMonster.CanAction), not while carried.
public enum MonsterAbnormalMoveStateType
{
	Normal,
	KnockBacked,
	ForceMoved,
}

// Where a monster goes each fixed step (GameMonster.FixedUpdate calls Update): its spawn appearance, knock-backs
// and skill moves, the way back after a revive, and otherwise its own walk toward the tank, along its move
// pattern (with circular, zigzag or follow moves on top) and its side-steps when hit (evasion).
public class MonsterMovement
{
	private readonly GameMonster _monster;

	// A timed move of a whole offset along an ease (spawn appearance, knock-back, force move, evasion).
	private class OffsetMove
	{
		public Vector3 Offset;
		public float Duration;
		public float Elapsed;
		public TweenDelegate.EaseFunc Ease;
		public float Done;

		public bool Finished { get { return Elapsed >= Duration; } }

		// The part of the offset to move in this step.
		public Vector3 Step(float deltaTime)
		{
			Elapsed = Mathf.Min(Elapsed + deltaTime, Duration);
			var ratio = Duration <= 0f ? 1f : Ease(Elapsed, 0f, 1f, Duration, 1.70158f, 0f);
			var step = Offset * (ratio - Done);
			Done = ratio;
			return step;
		}
	}

	private OffsetMove _appear;
	private OffsetMove _abnormal;
	private OffsetMove _evasion;

	private string _lastMovePattern;
	private int _patternId;
	private Vector3 _patternDelta;
	private bool _hasPattern;
	private int _zigzagId;
	private Vector3 _zigzagDelta;

	private Vector3 _circularRadius;
	private float _circularDuration;
	private float _circularAngle;
	private bool _circularCounterClockwise;
	private bool _hasCircular;

	private GameMonster _leader;
	private long _leaderInstanceId;
	private Vector3 _leaderOffset;
	private float _followSpeed;

	private Vector3 _returnPosition;
	private int _evasionRemainCount;
	private float _nextEvasionHpRate;

	public MonsterMovement(GameMonster monster)
	{
		_monster = monster;
	}

	public MonsterAbnormalMoveStateType AbnormalMoveState { get; private set; }
	public bool IsSpawnAppearing { get { return _appear != null; } }
	public bool IsReturnMoving { get; private set; }

	public void OnSpawned()
	{
		_appear = null;
		_abnormal = null;
		_evasion = null;
		AbnormalMoveState = MonsterAbnormalMoveStateType.Normal;
		IsReturnMoving = false;

		_lastMovePattern = null;
		_hasPattern = false;
		++_patternId;
		_patternDelta = Vector3.zero;
		++_zigzagId;
		_zigzagDelta = Vector3.zero;
		_hasCircular = false;
		_leader = null;

		_evasionRemainCount = _monster.Descriptor.EvasionCount;
		_nextEvasionHpRate = 1f - G.GameSettings.MonsterEvasionHpPercent;
	}

	public void OnRevived()
	{
		_abnormal = null;
		AbnormalMoveState = MonsterAbnormalMoveStateType.Normal;
		IsReturnMoving = (_monster.Position - _returnPosition).sqrMagnitude > 0.01f;
	}

	public void SetReturnPosition()
	{
		_returnPosition = _monster.Position;
	}

	// The monster comes out of its spawn position to the given one (summons, spawns with an appearance).
	public void StartSpawnAppear(Vector3 targetPosition, float duration)
	{
		_appear = new OffsetMove { Offset = targetPosition - _monster.Position, Duration = duration, Ease = Holoville.HOTween.Core.Easing.Quad.EaseOut };
		_monster.SetAnimationTimeScale(_monster.AnimationTimeScale);
	}

	public void KnockBack(float duration, Vector3 distance)
	{
		if (AbnormalMoveState == MonsterAbnormalMoveStateType.ForceMoved)
		{
			return;
		}

		_abnormal = new OffsetMove { Offset = distance, Duration = duration, Ease = Holoville.HOTween.Core.Easing.Quad.EaseOut };
		AbnormalMoveState = MonsterAbnormalMoveStateType.KnockBacked;
	}

	public void StartForceMove(float duration, TweenDelegate.EaseFunc ease, Vector3 offset)
	{
		_abnormal = new OffsetMove { Offset = offset, Duration = duration, Ease = ease ?? Holoville.HOTween.Core.Easing.Linear.EaseNone };
		AbnormalMoveState = MonsterAbnormalMoveStateType.ForceMoved;
	}

	public void StopAbnormalMovement()
	{
		_abnormal = null;
		_evasion = null;
		AbnormalMoveState = MonsterAbnormalMoveStateType.Normal;
	}

	public void StartMovePattern(string pattern)
	{
		if (string.IsNullOrEmpty(pattern))
		{
			return;
		}

		_lastMovePattern = pattern;
		StartPattern(pattern);
	}

	// After a flying monster comes round again, it flies its last pattern from the start.
	public void StartLastMovePattern()
	{
		if (_lastMovePattern != null)
		{
			StartPattern(_lastMovePattern);
		}
	}

	// A zigzag pattern on top of the monster's own move; every other monster of a spawn (odd index) runs it
	// mirrored, so they cross.
	public void StartZigzagPattern(string pattern, int index)
	{
		if (string.IsNullOrEmpty(pattern))
		{
			return;
		}

		var id = ++_zigzagId;
		var mirrorX = index % 2 == 0 ? 1f : -1f;
		MovePatternHelper.StartMovePattern(_monster, pattern, delta =>
		{
			if (id == _zigzagId)
			{
				_zigzagDelta += new Vector3(delta.x * mirrorX, delta.y, delta.z);
			}
		});
	}

	// Circles its spawn point: radius and start direction given by direction, one turn per duration.
	public void StartCircularPattern(Vector3 direction, float duration, float startAngle = 0f, bool counterClockwise = false)
	{
		_circularRadius = direction;
		_circularDuration = duration;
		_circularAngle = startAngle;
		_circularCounterClockwise = counterClockwise;
		_hasCircular = duration > 0f;
		_monster.Position += Quaternion.Euler(0f, startAngle, 0f) * direction;
	}

	public void StartCircularPattern(Vector3f direction, float duration, float startAngle = 0f, bool counterClockwise = false)
	{
		StartCircularPattern(new Vector3(direction.X, direction.Y, direction.Z), duration, startAngle, counterClockwise);
	}

	// Keeps to the leader (the summoner) at the given offset, moving at speed.
	public void StartFollowPattern(GameMonster leader, Vector3 offset, float speed)
	{
		_leader = leader;
		_leaderInstanceId = leader.InstanceId;
		_leaderOffset = offset;
		_followSpeed = speed;
	}

	// A hit that takes another step of its hp makes a monster with evasions left side-step.
	public void CheckEvasion()
	{
		if (_evasionRemainCount <= 0 || _evasion != null || (int)_monster.MaxHp <= 0)
		{
			return;
		}

		var hpRate = (int)_monster.Hp / (float)(int)_monster.MaxHp;
		if (hpRate > _nextEvasionHpRate)
		{
			return;
		}

		--_evasionRemainCount;
		_nextEvasionHpRate = hpRate - G.GameSettings.MonsterEvasionHpPercent;

		var limit = G.GameSettings.PlayerMoveLimit;
		var side = _monster.Position.x > 0f ? -1f : 1f;
		if (Mathf.Abs(_monster.Position.x) < limit * 0.5f && UnityEngine.Random.value < 0.5f)
		{
			side = -side;
		}
		_evasion = new OffsetMove { Offset = Vector3.right * side * G.GameSettings.MonsterEvasionDistance, Duration = G.GameSettings.MonsterEvasionTime, Ease = Holoville.HOTween.Core.Easing.Quad.EaseOut };
	}

	public void Update()
	{
		var deltaTime = Time.fixedDeltaTime;
		var patternDelta = _patternDelta;
		var zigzagDelta = _zigzagDelta;
		_patternDelta = Vector3.zero;
		_zigzagDelta = Vector3.zero;

		if (_appear != null)
		{
			_monster.Position += _appear.Step(deltaTime);
			if (_appear.Finished)
			{
				_appear = null;
				_monster.SetAnimationTimeScale(_monster.AnimationTimeScale);
			}
			return;
		}

		if (_abnormal != null)
		{
			_monster.Position += _abnormal.Step(deltaTime);
			if (_abnormal.Finished)
			{
				_abnormal = null;
				AbnormalMoveState = MonsterAbnormalMoveStateType.Normal;
			}
			return;
		}

		if (IsReturnMoving)
		{
			UpdateReturn(deltaTime);
			return;
		}

		if (!_monster.CanMove())
		{
			return;
		}

		if (_evasion != null)
		{
			_monster.Position += _evasion.Step(deltaTime);
			if (_evasion.Finished)
			{
				_evasion = null;
			}
		}

		if (!_monster.CanMoveWithPattern())
		{
			return;
		}

		var speedRate = 1f - _monster.GetCondition(MonsterCondition.SlowMoveSpeed).GetValueOrDefault(0f);
		var move = Vector3.zero;

		if (_leader != null)
		{
			move += FollowStep(deltaTime);
		}
		else if (_hasPattern)
		{
			move += patternDelta;
		}
		else
		{
			move += Vector3.back * _monster.Descriptor.MoveSpeed * GetDistanceSpeedMultiplier() * deltaTime;
		}

		move += zigzagDelta;
		if (_hasCircular)
		{
			move += CircularStep(deltaTime);
		}

		_monster.Position += move * Mathf.Max(speedRate, 0f);
	}

	private void StartPattern(string pattern)
	{
		var id = ++_patternId;
		_hasPattern = true;
		MovePatternHelper.StartMovePattern(_monster, pattern, delta =>
		{
			if (id == _patternId)
			{
				_patternDelta += delta;
			}
		});
	}

	private Vector3 FollowStep(float deltaTime)
	{
		if (_leader.InstanceId != _leaderInstanceId || _leader.IsDead || !_leader.gameObject.activeSelf)
		{
			_leader = null;
			return Vector3.zero;
		}

		var toTarget = _leader.Position + _leaderOffset - _monster.Position;
		var step = _followSpeed * deltaTime;
		return toTarget.magnitude <= step ? toTarget : toTarget.normalized * step;
	}

	private Vector3 CircularStep(float deltaTime)
	{
		var before = Quaternion.Euler(0f, _circularAngle, 0f) * _circularRadius;
		_circularAngle += (_circularCounterClockwise ? -360f : 360f) * deltaTime / _circularDuration;
		var after = Quaternion.Euler(0f, _circularAngle, 0f) * _circularRadius;
		return after - before;
	}

	private void UpdateReturn(float deltaTime)
	{
		var toReturn = _returnPosition - _monster.Position;
		var speed = _monster.Descriptor.ReturnMoveSpeed ?? _monster.Descriptor.MoveSpeed * 2f;
		var step = Mathf.Max(speed, 1f) * deltaTime;
		if (toReturn.magnitude <= step)
		{
			_monster.Position = _returnPosition;
			IsReturnMoving = false;
		}
		else
		{
			_monster.Position += toReturn.normalized * step;
		}
	}

	// Far monsters close in faster: rows of [distance z, speed multiplier], the last row whose distance is passed counts.
	private float GetDistanceSpeedMultiplier()
	{
		var table = G.GameSettings.MonsterDistanceMoveSpeedMultiplier;
		var multiplier = 1f;
		if (table == null)
		{
			return multiplier;
		}

		foreach (var row in table)
		{
			if (row != null && row.Length >= 2 && _monster.Position.z >= row[0])
			{
				multiplier = row[1];
			}
		}
		return multiplier;
	}
}
