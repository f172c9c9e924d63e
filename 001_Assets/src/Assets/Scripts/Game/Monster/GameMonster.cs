/*
 * Drives one pooled enemy through its life: it is taken from the "InGameObject" pool, builds its
 * behaviour, action and pattern objects by reflection from its Monster descriptor, and then runs
 * movement, AI action picking and HP regeneration each physics step. Hits arrive through the
 * Targetable hit event and are resolved one fixed step later, where element rate, armor and
 * conditions turn them into HP loss, crowd control and effects. At zero HP the monster either
 * waits to revive while revives remain, or runs a despawn coroutine that notifies the wave manager
 * and returns the object to the pool. Spawn should be used rather than the pool alone, because
 * Init, run after the pool hands the object out, replaces the defaults OnSpawned writes with the
 * caller's HP multiplier, boss flag and cooldown values.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using GameCommon;
using GameCommon.Data;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[AddComponentMenu("Scripts/Game/Monster/GameMonster")]
public class GameMonster : GameControlObject
{
	/// <summary>
	/// Applied only to the animator while the spawn-appear movement is running, so a time scale of
	/// 1 plays at 2.5 during that phase.
	/// </summary>
	const float SpawnAppearAnimationMultiplier = 2.5f;
	/// <summary>
	/// Dead is also set while waiting to revive, so callers that need "gone for good" should use
	/// IsDead instead.
	/// </summary>
	public enum BasicStateType
	{
		Normal,
		Action,
		Dead,
	}

	#region Delegates

	public delegate void DamagedDelegate(float damage);
	public delegate void DeadDelegate();

	#endregion

	#region Event Variables
	public event DamagedDelegate OnDamagedEvent;
	public event DeadDelegate OnDeadEvent;
	#endregion

	#region Variables

	/// <summary>
	/// Key into Monster.Table, read in Awake, so it must be set on the prefab before the object
	/// first wakes.
	/// </summary>
	public int Id;
	public int Cid;
	public Transform Body;
	public Transform Shadow;
	private Vector3 _position;
	/// <summary>
	/// Cooldown factor given at spawn; the effective multiplier is this times _coolDownMultiplier,
	/// and both are reset to 1 in OnSpawned.
	/// </summary>
	private float _baseCoolDownMultiplier;
	private float _coolDownMultiplier;
	private float _scale = 1f;
	private GameObject _go;
	private Transform _tf;
	private Targetable _targetable;
	private MonsterPatternBehaviour _patternBehaviour;

	private readonly List<MonsterMonoBehaviour> _monoBehaviours = new List<MonsterMonoBehaviour>();
	private readonly List<MonsterAiBehaviour> _aiBehaviours = new List<MonsterAiBehaviour>();
	private readonly Dictionary<string, MonsterActionBehaviour> _actionBehaviours = new Dictionary<string, MonsterActionBehaviour>();

	/// <summary>
	/// Set in Awake when a DeadSpawnAiBehaviour is configured; on death it selects the plain die
	/// animation instead of the hit-state one.
	/// </summary>
	private bool _hasDeadSpawn = false;
	/// <summary>
	/// Throttles the armor-hit effect: while active, later armored hits show no new effect or
	/// sound.
	/// </summary>
	private ActiveTimer _hitEffectTimer;
	private ActiveTimer _regenTickTimer;
	/// <summary>
	/// Revives left; TryDestroy with forceDie zeroes it, which also stops a revive that is already
	/// waiting.
	/// </summary>
	private int _reviveCount;
	/// <summary>
	/// How many more times an action may be cancelled; TryCancelingAction spends at most one per
	/// frame.
	/// </summary>
	private int _actionCanceledRemainCount;
	private int _actionCanceledFrameCount;
	private Vector3 _spawnPos;
	private AudioObject _spawnAudioObject;

	private readonly ConditionItemSet<MonsterCondition> _condition = new ConditionItemSet<MonsterCondition>();

	#endregion

	#region Properties

	public long InstanceId { get; private set; }

	public ObscuredInt Hp { get; private set; }

	public ObscuredInt MaxHp { get; private set; }

	public BasicStateType BasicState { get; private set; }

	public CharacterElement Element
	{
		get { return (CharacterElement)EidHelper.GetElement(Cid); }
	}

	public bool IsDead
	{
		// A monster that has died but still has revives left is not treated as dead here.
		get { return BasicState == BasicStateType.Dead && _reviveCount == 0; }
	}

	public bool ImmuneCancelingAction
	{
		get { return ImmuneCc || ImmuneCancelingActionByCount; }
	}

	public bool ImmuneCancelingActionByCount
	{
		// True once the cancel budget is spent and the last cancel happened before this frame.
		// OnSpawned stores the current frame, so even a zero budget does not make a monster immune
		// during its spawn frame.
		get
		{
			return _actionCanceledRemainCount == 0 && _actionCanceledFrameCount < Time.frameCount;
		}
	}

	public bool ImmuneCc
	{
		get { return Descriptor.ImmuneCc || G.GameContext.StageDesc.GetImmuneCC(); }
	}

	public bool ImmuneSkill
	{
		get { return Descriptor.ImmuneSkill || G.GameContext.StageDesc.GetImmuneSkill(); }
	}

	public Vector3 Position
	{
		get { return _position; }
		set
		{
			_position = value;

			// Non-flying living monsters are kept within ±PlayerMoveLimit on x; flying ones and
			// corpses may leave that range.
			if (Descriptor.Flying == false && BasicState != BasicStateType.Dead)
			{
				_position.x = Mathf.Clamp(_position.x, -G.GameSettings.PlayerMoveLimit, G.GameSettings.PlayerMoveLimit);
			}
		}
	}

	public Vector3 CenterPosition
	{
		get { return Position + Descriptor.CenterOffset.ToVector3() * _scale; }
	}

	public Vector3 TopPosition
	{
		get { return Position + Descriptor.TopOffset.ToVector3() * _scale; }
	}

	public float Scale
	{
		get { return _scale; }
		set
		{
			_scale = value;
			// Descriptor scale and runtime scale multiply, e.g. a descriptor scale of 1.5 with
			// Scale 2 gives a local scale of 3; the collision box follows the runtime scale only.
			_tf.localScale = Vector3.one * (Descriptor.Scale ?? 1f) * _scale;

			_targetable.CollisionSize = new Vector2(Descriptor.CollisionSize.X, Descriptor.CollisionSize.Y) * _scale;

			if (Collision != null)
			{
				CollisionManager.SetSize(Collision, _targetable.CollisionSize.x, _targetable.CollisionSize.y);
			}
		}
	}

	public CollisionInstance Collision { get; set; }
	public Monster Descriptor { get; private set; }
	public MonsterAnimator Animator { get; private set; }
	public bool IsBoss { get; private set; }
	public string DropBuffItem { get; private set; }

	public float CoolDownMultiplier
	{
		get { return _baseCoolDownMultiplier * _coolDownMultiplier; }
	}

	public float AnimationTimeScale { get; private set; }

	/// <summary>
	/// Grows with the wave count as GrowFactor raised to that count, e.g. 1.1 and two grow steps
	/// give 1.21; raid stages always use 1.
	/// </summary>
	public float GrowDamageMultiplier
	{
		get
		{
			// 혈전장은 강해지지 않음
			return G.GameContext.StageDesc.Type == RegionType.Raid ?
				1f : Mathf.Pow(Descriptor.GrowFactor, Controller.WaveManager.GetWaveMonsterGrowPowerCount());
		}
	}

	public float DamageMultiplier
	{
		// A missing DamageUp condition counts as 1, so the result is then the growth factor alone.
		get { return GetCondition(MonsterCondition.DamageUp).GetValueOrDefault(1f) * GrowDamageMultiplier; }
	}

	public MonsterMovement Movement { get; private set; }

	#endregion

	#region Methods

	public static GameMonster Spawn(GameController controller, Transform prefab, Vector3 pos,
		float coolDownMultiplier = 1f, bool isBoss = false, string dropBuffItem = null, bool spawnEffect = true)
	{
		// Places the object at pos plus the prefab's own offset and turns it to face -Z, keeping
		// the prefab's local rotation on top of that.
		var t = PoolManager.Pools["InGameObject"].Spawn(prefab, pos + prefab.localPosition,
			Quaternion.LookRotation(-Vector3.forward) * prefab.localRotation);
		var monster = t.GetComponent<GameMonster>();

		monster.SetController(controller);
		monster.InstanceId = controller.WaveManager.NextInstanceId;
		monster.Init(coolDownMultiplier, isBoss, dropBuffItem);

		if (spawnEffect)
		{
			// The spawn effect is only shown for monsters nearer than 40 units inside the far
			// mid-layer border, and never while waves are being skipped.
			if (monster.Position.z < G.GameSettings.FarMidLayerBorder - 40f && controller.WaveManager.IsSkipWave == false)
			{
				SpawnPool particlePool = PoolManager.Pools["Particle"];
				string spawnEffectName = isBoss ? "Monster_Spawn_Boss" : "Monster_Spawn";
				ParticleSystem spawnEffectPrefab = particlePool.prefabs[spawnEffectName].GetComponent<ParticleSystem>();
				ParticleSystem spawningEffect = ParticleUtil.Spawn(
					ParticleCategory.Monster,
					spawnEffectPrefab, 
					monster.Position,
					Quaternion.identity,
					"Mid",
					true);

				ParticleUtil.SetSizeScale(spawningEffect, spawnEffectPrefab, monster.Descriptor.GetEffectScale());
			}
		}

		return monster;
	}

	public void Init(float coolDownMultiplier, bool isBoss, string dropBuffItem)
	{
		// Overrides the descriptor HP written by OnSpawned with the stage multiplier, floored,
		// e.g. 1000 × 1.25 gives 1250.
		MaxHp = Mathf.FloorToInt(Descriptor.Hp * Controller.GetMonsterHpMultiplier());
		Hp = MaxHp;
		_baseCoolDownMultiplier = coolDownMultiplier;
		IsBoss = isBoss;
		DropBuffItem = dropBuffItem;
		
        // In a friend raid the boss starts at the HP stored in the shared play instance, while
        // MaxHp keeps the computed value.
        if (isBoss && G.GameContext.FriendRaidPlayInstance != null)
        {
            Hp = G.GameContext.FriendRaidPlayInstance.BossHp;
        }

        Controller.WaveManager.OnMonsterSpawned(this);

		_spawnAudioObject = CommonUtil.PlayAudio(Descriptor.SpawnSound);
		if (_spawnAudioObject != null)
		{
			// Clears the field when the sound ends, so the death coroutines only try to stop a
			// spawn sound that is still tracked.
			_spawnAudioObject.completelyPlayedDelegate = audioObject =>
			{
				_spawnAudioObject = null;
			};
		}

		// The action loop is only started when at least one AI behaviour exists; it ends on its
		// own once the object is deactivated.
		if (_aiBehaviours.Count > 0)
			StartCoroutine(ProcessAction());
		if (_patternBehaviour != null)
		{
			_patternBehaviour.OnSpawned();
			StartCoroutine(_patternBehaviour.Process());
		}
		if (G.GameContext.DevTestMode != null)
		{
			StartCoroutine(ProcessTimeLimitedLife(G.GameContext.DevTestMode.MonsterLifeTime));
		}
	}

	public bool CanAction()
	{
		// Abnormal move states are compared by enum order, so every state up to and including
		// KnockBacked still allows actions.
		return BasicState != BasicStateType.Dead &&
			GetCondition(MonsterCondition.Stun).Active == false &&
			GetCondition(MonsterCondition.Silence).Active == false &&
			GetCondition(MonsterCondition.Sleep).Active == false &&
			Movement.AbnormalMoveState <= MonsterAbnormalMoveStateType.KnockBacked &&
			Movement.IsSpawnAppearing == false &&
			Movement.IsReturnMoving == false;
	}

	public bool CanMove()
	{
		return BasicState == BasicStateType.Normal &&
			GetCondition(MonsterCondition.Freeze).Active == false &&
			GetCondition(MonsterCondition.Stun).Active == false &&
			GetCondition(MonsterCondition.Sleep).Active == false &&
			Movement.AbnormalMoveState == MonsterAbnormalMoveStateType.Normal;
	}

	public bool CanMoveWithPattern()
	{
		// Pattern movement waits while any AI behaviour has a target in its action range, so
		// attacks take priority over walking.
		return CanMove() && AnyAiBehaviourActionRange() == false && 
			Movement.IsSpawnAppearing == false && Movement.IsReturnMoving == false;
	}

	public bool AnyAiBehaviourActionRange()
	{
		for (var i = 0; i < _aiBehaviours.Count; i++)
		{
			if (_aiBehaviours[i].IsActionRange())
				return true;
		}
		return false;
	}

	public void StartAction()
	{
		if (BasicState == BasicStateType.Dead) return;

		BasicState = BasicStateType.Action;
	}

	public void FinishAction()
	{
		if (BasicState == BasicStateType.Dead) return;

		BasicState = BasicStateType.Normal;
	}

	/// <summary>
	/// Spends one cancel if any remain, but no more than one per frame; a second call in the same
	/// frame does nothing.
	/// </summary>
	public void TryCancelingAction()
	{
		if (_actionCanceledRemainCount <= 0) return;
		if (_actionCanceledFrameCount >= Time.frameCount) return;

		_actionCanceledRemainCount--;
		_actionCanceledFrameCount = Time.frameCount;
	}

	public void HealByPercent(float percent)
	{
		if (_go.activeSelf == false) return;
        if ((int)Hp <= 0) return;
		if (percent <= 0) return;

		// Adds a floored share of MaxHp, then caps at MaxHp, e.g. MaxHp 1000 and 0.05 heal 50;
		// dead or inactive monsters are not healed.
		Hp = (int)Hp + Mathf.FloorToInt((int)MaxHp * percent);
		Hp = Mathf.Min((int)Hp, (int)MaxHp);
	}

	public void Revive()
	{
		// Restores full HP, clears every condition and starts a fresh regen tick, then applies 0.5
		// seconds of Silence so the revived monster cannot act at once.
		Hp = MaxHp;

		BasicState = BasicStateType.Normal;
		Movement.OnRevived();

		foreach (ConditionItem<MonsterCondition> item in _condition.Items)
		{
			item.Clear();
		}

		_hitEffectTimer.Stop();

		_regenTickTimer.Start(G.GameSettings.MonsterRegenHpTickTime);

		GetCondition(MonsterCondition.Silence).Set(0.5f);
	}

	public void OnDamaged(GameObject source, HitInfo info)
	{
		if (info == null)
		{
			G.Logger.Error("OnDamaged: HitInfo가 없습니다, " + _go.name);
			return;
		}

		// Damage is resolved in a coroutine that waits for the next fixed step, so several hits in
		// one frame are applied in that step.
		StartCoroutine(ProcessDamaged(source, info));
	}

    public void TryDestroy(bool forceDie = false, bool dieTrigger = true, bool isDropItem = true, int hitState = 0,
	    MonsterDeathAnimation deathAnimation = null)
	{
		// A forced kill during a pending revive drops the remaining revives and starts the despawn
		// directly; the waiting revive coroutine then sees a zero count and stops.
		if (forceDie && _reviveCount > 0)
		{
			_reviveCount = 0;
			SetAnimationTimeScale(1f);
			StartCoroutine(WaitForDespawn(dieTrigger, isDropItem, hitState, deathAnimation));
		}
		else if (BasicState != BasicStateType.Dead)
		{
			BasicState = BasicStateType.Dead;
			SetAnimationTimeScale(1f);
			StartCoroutine(_reviveCount > 0 ? WaitForRevive() : WaitForDespawn(dieTrigger, isDropItem, hitState, 
				deathAnimation));
		}

		CommonUtil.PlayAudio("MonsterDead");
	}

	public ConditionItem<MonsterCondition> GetCondition(MonsterCondition type)
	{
		return _condition.GetItem((int)type);
	}

	/// <summary>
	/// Stores the requested scale unmultiplied, so callers read back the value they set even while
	/// the spawn-appear boost is applied to the animator.
	/// </summary>
	public void SetAnimationTimeScale(float timeScale)
	{
		Animator.SetTimeScale(Movement.IsSpawnAppearing ? SpawnAppearAnimationMultiplier * timeScale : timeScale);
		AnimationTimeScale = timeScale;
	}

	public void SetCoolDownMultiplier(float multiplier)
	{
		// Behaviours receive the old and new combined multipliers, both including the base factor
		// from Init, so they can rescale timers already running.
		float lastTimeModifiedCooldown = _coolDownMultiplier;
		_coolDownMultiplier = multiplier;

		foreach (MonsterAiBehaviour aiBehaviour in _aiBehaviours)
		{
			aiBehaviour.OnCoolDownMultiplierChanged(_baseCoolDownMultiplier * lastTimeModifiedCooldown, _baseCoolDownMultiplier * _coolDownMultiplier);
		}
	}

	public void OnAttackEvent()
	{
		Animator.PlayAttack();
	}

	public void OnAttackEvent(float range, float swingTime)
	{
		Animator.PlayAttack(range, swingTime);
	}

	public void OnAttackedEvent()
	{
		CommonUtil.PlayAudio(Descriptor.AttackSound);
	}

	#endregion

	#region Private Methods

	private IEnumerator ProcessTimeLimitedLife(float time)
	{
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(time));
		// Forced so that any remaining revives are skipped when the dev-test lifetime runs out.
		TryDestroy(true, true, true);
	}

	#region Unity Methods

	protected void Awake()
	{
		// Reads the descriptor once per pooled object; everything built below is reused across
		// later spawns.
		Descriptor = Monster.Table[Id];

		_go = gameObject;
		_tf = transform;
		Animator = GetComponent<MonsterAnimator>();

		_targetable = _go.AddComponent<Targetable>();
		_targetable.CollisionSize = new Vector2(Descriptor.CollisionSize.X, Descriptor.CollisionSize.Y);
		_targetable.OnHitEvent += OnDamaged;

		Movement = new MonsterMovement(this);

		_hitEffectTimer = new ActiveTimer(TimerUpdateType.Update);
		_regenTickTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

		// Behaviour, action and pattern classes are found by name in this assembly and built with
		// the monster and its descriptor entry as constructor arguments.
		var assembly = Assembly.GetExecutingAssembly();
		if (Descriptor.Behaviours != null)
		{
			foreach (var behaviour in Descriptor.Behaviours)
			{
				var behaviourClass = assembly.GetType(behaviour.GetComponentName());

				var monoBehaviour = Activator.CreateInstance(behaviourClass, this, behaviour) as MonsterMonoBehaviour;
				if (monoBehaviour == null)
				{
					G.Logger.Error("Behaviour Class 생성에 실패했습니다, " + behaviour.GetComponentName());
					continue;
				}

				_monoBehaviours.Add(monoBehaviour);

				var aiBehaviour = monoBehaviour as MonsterAiBehaviour;
				if (aiBehaviour != null)
				{
					_aiBehaviours.Add(aiBehaviour);
				}

				if (behaviour.GetComponentName() == "DeadSpawnAiBehaviour")
					_hasDeadSpawn = true;
			}
		}

		if (Descriptor.Actions != null)
		{
			foreach (var action in Descriptor.Actions)
			{
				// Action classes are named after the descriptor action type plus "Behaviour"; they
				// are keyed by action name, and Dictionary.Add throws if two actions share a name.
				var behaviourName = action.GetType().Name + "Behaviour";
				var behaviourClass = assembly.GetType(behaviourName);

				var actionBehaviour = Activator.CreateInstance(behaviourClass, this, action) as MonsterActionBehaviour;
				if (actionBehaviour == null)
				{
					G.Logger.Error("Action Class 생성에 실패했습니다, " + behaviourName);
				}

				_actionBehaviours.Add(action.Name, actionBehaviour);
			}
		}

		if (Descriptor.Pattern != null)
		{
			var behaviourName = Descriptor.Pattern.GetType().Name + "Behaviour";
			var behaviourClass = assembly.GetType(behaviourName);

			// The pattern gets the finished action dictionary, so actions must be built before it.
			_patternBehaviour = Activator.CreateInstance(behaviourClass, this, Descriptor.Pattern, _actionBehaviours) 
				as MonsterPatternBehaviour;
			if (_patternBehaviour == null)
			{
				G.Logger.Error("Pattern Class 생성에 실패했습니다, " + behaviourName);
			}
		}

		CommonUtil.SetLayerInChildren(_go, LayerMask.NameToLayer("Mid"));
	}

	/// <summary>
	/// Resets all per-life state each time the pool hands the object out, before Spawn calls Init.
	/// </summary>
	protected void OnSpawned()
	{
		Scale = 1f;
		_tf.localScale = Vector3.one * (Descriptor.Scale ?? 1f);
		Hp = Descriptor.Hp;
		MaxHp = Descriptor.Hp;
		BasicState = BasicStateType.Normal;
		foreach (ConditionItem<MonsterCondition> item in _condition.Items)
		{
			item.Clear();
		}

		// Reads the pool-set transform position into Position first, so the collision instance is
		// created at the spawn point.
		Position = _tf.position;
		Collision = CollisionManager.CreateInstance(CollisionLayer.Enemy, _go,
			Position.x, Position.z,
			Descriptor.CollisionSize.X, Descriptor.CollisionSize.Y,
			_targetable);

		IsBoss = false;
		DropBuffItem = null;
		_baseCoolDownMultiplier = 1f;
		_coolDownMultiplier = 1f;

		Movement.OnSpawned();
		_hitEffectTimer.Stop();
		// Regen ticks start one interval after spawning rather than straight away.
		_regenTickTimer.Start(G.GameSettings.MonsterRegenHpTickTime);
		_reviveCount = Descriptor.ReviveCount;
		_actionCanceledRemainCount = Descriptor.MaxActionCanceledCount;
		_actionCanceledFrameCount = Time.frameCount;
		_spawnPos = Position;
		AnimationTimeScale = 1f;
		_spawnAudioObject = null;

		// Spawn invincibility comes from the descriptor; skill immunity is forced on for the whole
		// life when the descriptor or stage requires it.
		GetCondition(MonsterCondition.Invincible).Set(Descriptor.SpawnInvincibleTime);
		if (ImmuneSkill)
		{
			GetCondition(MonsterCondition.SkillImmune).SetForceActive(true);
		}

		foreach (var monoBehaviour in _monoBehaviours)
		{
			monoBehaviour.OnSpawned();
		}
	}

	/// <summary>
	/// Behaviours and the pattern are told first, then the collision instance is deleted and
	/// cleared so later position updates don't use it.
	/// </summary>
	protected void OnDespawned()
	{
		foreach (var monoBehaviour in _monoBehaviours)
		{
			monoBehaviour.OnDespawned();
		}

		if (_patternBehaviour != null)
			_patternBehaviour.OnDespawned();

		CollisionManager.DeleteInstance(Collision);
		Collision = null;

		Controller.WaveManager.OnMonsterDespawned(this, false);
	}

	protected void OnEnable()
	{
		foreach (var monoBehaviour in _monoBehaviours)
		{
			monoBehaviour.Enabled = true;
		}
	}

	protected void OnDisable()
	{
		foreach (var monoBehaviour in _monoBehaviours)
		{
			monoBehaviour.Enabled = false;
		}
	}

	protected void FixedUpdate()
	{
		// Order per step: movement updates Position, the transform and collision are synced to it,
		// enabled behaviours run, then regen is checked.
		Movement.Update();
		UpdatePosition();

		for (var i = 0; i < _monoBehaviours.Count; i++)
		{
			var monoBehaviour = _monoBehaviours[i];
			if (monoBehaviour.Enabled == false) continue;

			monoBehaviour.FixedUpdate();
		}

		ProcessRegenHp();
	}

	#endregion

	public override void OnHitBoundary(CollisionBoundaryDirection direction)
	{
		// Only monsters that both fly and respawn on flying wrap around; all others use the base
		// boundary handling.
		if (!Descriptor.Flying || !Descriptor.FlyingRespawn)
		{
			base.OnHitBoundary(direction);
		}
		else
		{
			switch (direction)
			{
				case CollisionBoundaryDirection.Left:
					// Hitting one side moves the monster just inside the opposite side, offset by
					// half its collision width plus one unit.
					Position = new Vector3(G.GameSettings.CollisionWorldCoordinate[2] - Descriptor.CollisionSize.X/2 - 1f, Position.y, Position.z);
					break;
				case CollisionBoundaryDirection.Right:
					Position = new Vector3(G.GameSettings.CollisionWorldCoordinate[0] + Descriptor.CollisionSize.X/2 + 1f, Position.y, Position.z);
					break;
				default:
					// Any other boundary sends it back to where it spawned and restarts its last
					// move pattern, hiding a non-boss HP bar.
					Vector3 spawnPos = _spawnPos;

					// 플레이어 라인 근처로 스폰되지 않도록 직접 z값 조절
					if (spawnPos.z > G.GameSettings.MonsterRespawnMaxZ)
						spawnPos.z = G.GameSettings.MonsterRespawnMaxZ;

					Position = spawnPos;
					Movement.StartLastMovePattern();
					if(!IsBoss)
						Controller.OnHideHpBar(_tf);
					break;
			}
		}
	}

	private void UpdatePosition()
	{
		// Skips the write when nothing moved, to avoid touching the transform and collision system
		// every step.
		if (_tf.position == Position) return;

		_tf.position = Position;
		CollisionManager.SetPosition(Collision, Position);
	}

	private void ProcessRegenHp()
	{
		if (Descriptor.HpRegenRatePerSec == null) return;
		if (_regenTickTimer.Active) return;

		// The timer restarts before the dead and full-HP checks, so ticks keep their rhythm even
		// when no healing happens.
		_regenTickTimer.Start(G.GameSettings.MonsterRegenHpTickTime);

		if (BasicState == BasicStateType.Dead) return;
		if ((int)Hp <= 0) return;
		if ((int)Hp == (int)MaxHp) return;

		float regenRatePerSec = Descriptor.HpRegenRatePerSec.Value;

		// Each tick adds a floored share of MaxHp, e.g. 0.02 of 500 adds 10, capped at MaxHp.
		Hp = (int)Hp + Mathf.FloorToInt((int)MaxHp * regenRatePerSec);
		Hp = Mathf.Min((int)Hp, (int)MaxHp);

		var effect = ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Heal_Target",
			_tf, "Near", false, true);
		ParticleUtil.SetSizeScale(effect, "Monster_Heal_Target", Descriptor.GetEffectScale());

		ShowHpBar();
	}

	private static int GetHitState(float elementRate, float armor)
	{
		// Armor wins over element: any armor gives 3; otherwise 1 for a strong element, 2 for a
		// weak one and 0 for neutral.
		if (armor > 0)
			return 3;

		if (elementRate > 1)
			return 1;

		if (elementRate < 1)
			return 2;

		return 0;
	}

	private void PlayDieSound()
	{
		if (IsBoss)
			CommonUtil.PlayAudio(Descriptor.DieSound);
		else
			CommonUtil.PlayAudioWithDistance(Descriptor.DieSound, Position.z);
	}

	private void ShowHpBar()
	{
		if (IsBoss) return;

		// The HP bar reads its fill lazily and clamps negative HP to zero so a killing blow shows
		// an empty bar.
		Controller.OnShowHpBar(_tf, () => Mathf.Max((int)Hp, 0) / (float)(int)MaxHp, GameHpBar.DefaultColor,
			new ActiveTimer(TimerUpdateType.Update, G.GameSettings.MonsterHpShowDuration),
			Descriptor.HpBarScale != null ? Descriptor.HpBarScale.Value.ToVector2() : Vector2.one);
	}

	private int CalculateDamage(float damage, float elementRate, float armor)
	{
		// Defense makes the damage zero, and ArmorBreak adds its value as a percentage, e.g. 0.2
		// turns 100 into 120.
		float newDamage = damage * elementRate;
		newDamage *= GetCondition(MonsterCondition.Defense).Active ? 0f : 1f;
		newDamage *= 1f + GetCondition(MonsterCondition.ArmorBreak).GetValueOrDefault(0f);

		// Armor above 1 is subtracted flat and armor up to 1 is a fraction, e.g. 100 with armor 20
		// or 0.2 both leave 80. The result stays between 1 and the pre-armor damage, so 10 against
		// armor 50 still deals 1, unless the damage was zero.
		newDamage = Mathf.Clamp(newDamage -
		                        (armor > 1 ? armor : newDamage*armor),
			Mathf.Abs(newDamage) < Mathf.Epsilon ? 0 : 1, newDamage);

		return Mathf.FloorToInt(newDamage);
	}

	private float CalculateArmor(bool ignoreArmor)
	{
		// ArmorBreak removes all armor here while CalculateDamage also raises the damage.
		if (GetCondition(MonsterCondition.ArmorBreak).Active || ignoreArmor)
			return 0f;

		return Descriptor.Armor + GetCondition(MonsterCondition.ArmorPlus).GetValueOrDefault(0f);
	}

	private void DrainedLifeOnDamaged(HitInfo info)
	{
		var drainLifeCondition = Controller.Party.GetCondition(PartyCondition.DrainLife);

		// Only bullet hits trigger the party's drain heal.
		if (drainLifeCondition.Active && info.Bullet != null)
		{
			// DrainLife 조건 발동시 흡혈 실행
			Controller.Core.HealByMaxHpPercent(drainLifeCondition.Value, drainLifeCondition.RemainTime);
		}
	}

	private void CrowdControlOnDamaged(HitInfo info)
	{
		// Knockback and freeze are skipped for monsters immune to crowd control or knockback
		// unless the hit ignores resistance. The hit's own knockback takes priority, then the
		// descriptor's knockback on hit, and freeze is used only when neither applies.
		if (!(ImmuneCc || Descriptor.ImmuneKnockBack) || info.IgnoreResist)
		{
			var settings = G.GameSettings;

			if (info.IsKnockBack)
			{
				Movement.KnockBack(info.KnockBackDuration ?? settings.MonsterKnockBackDuration,
					(info.KnockBackVector ?? Vector3.forward) * (info.KnockBackDistance ?? settings.MonsterKnockBackDistance));
			}
			else if (Descriptor.KnockBackOnHit)
			{
				Movement.KnockBack(Descriptor.KnockBackDuration ?? settings.MonsterKnockBackDuration,
					Vector3.forward * (Descriptor.KnockBackDistance ?? settings.MonsterKnockBackDistance));
			}
			else
			{
				// Freeze duration falls back from the hit to the descriptor to the global setting;
				// zero or less means no freeze.
				float freezeDuration = info.FreezeDuration ??
					Descriptor.FreezeDuration ??
					G.GameSettings.MonsterFreezeDuration;

				if (freezeDuration > 0)
				{
					GetCondition(MonsterCondition.Freeze).SetIfLongerThan(freezeDuration);
				}
			}
		}
		else if (info.IsKnockBack && info.CheckKnockBackImmune)
		{
			this.SpawnImmuneEffect();
		}

		// Debuffs
		if (!ImmuneCc || info.IgnoreResist)
		{
			if (info.StunDuration > 0f)
			{
				this.SetStun(info.StunDuration, true);
			}
		}

		if (info.SlowMoveSpeed)
		{
			if (!ImmuneCc || info.IgnoreResist)
			{
				GetCondition(MonsterCondition.SlowMoveSpeed).
					Set(info.SlowMoveSpeedPercent, info.SlowMoveSpeedDuration);
			}
		}
	}

	private void ShowArmorEffectOnDamaged(float armor)
	{
		if (armor <= 0) return;

		// Shows at most one armor effect until the previous one has finished emitting; the sound
		// plays even if no effect could be spawned.
		if (_hitEffectTimer.Active == false)
		{
			var effectPrefab = PoolManager.Pools["Particle"].prefabs["Monster_Armor_Hit"].GetComponent<ParticleSystem>();
			var effect = ParticleUtil.Spawn(ParticleCategory.Monster, effectPrefab,
				CenterPosition, Quaternion.identity, "Near", true);
			
			if (effect != null)
			{
				ParticleUtil.SetSizeScale(effect, effectPrefab, Descriptor.GetEffectScale());
				effect.transform.parent = _tf;
				_hitEffectTimer.Start(ParticleUtil.GetMaxEmitDuration(effect));
			}

			CommonUtil.PlayAudio("ArmorHit");
		}
	}

	private IEnumerator ProcessDamaged(GameObject source, HitInfo info)
	{
		// Fixed Update First
		yield return CoroutineUtil.WaitForFixedUpdate;

		// Checks happen after the wait, so hits that land after death, after the result screen or
		// during invincibility are dropped.
		if (Controller.ResultState)
			yield break;

		if (BasicState == BasicStateType.Dead || (int)Hp <= 0)
			yield break;

		if (info.IgnoreInvincible == false && GetCondition(MonsterCondition.Invincible).Active)
		{
			Animator.PlayHit(4);
			yield break;
		}

		if (info.CheckSkillImmune && GetCondition(MonsterCondition.SkillImmune).Active)
		{
			this.SpawnImmuneEffect();
			yield break;
		}

		float elementRate = Element.GetTakenRate(info.Element);
		float armor = CalculateArmor(info.IgnoreArmor);
		int damage = CalculateDamage(info.Damage, elementRate, armor);

		// HP may go negative; later checks use <= 0.
		Hp = (int)Hp - damage;

		if (damage > 0)
		{
			DrainedLifeOnDamaged(info);

			ShowHpBar();

			if (IsBoss)
				Controller.OnBossHit(this, source, damage);
		}

		if (OnDamagedEvent != null)
			OnDamagedEvent(damage);

		// Heal drops need a bullet with a drop bonus and a monster with a drop multiplier, and no
		// drop occurs while Defense is up.
		if (info.Bullet != null && info.Bullet.Property.HealDropPointIncrease > 0 && Descriptor.HealDropPointMultiplier > 0 && !GetCondition(MonsterCondition.Defense).Active)
		{
			Controller.Party.DropHealItemOnHit(info.Bullet.Property.HealDropPointIncrease * Descriptor.HealDropPointMultiplier, Position);
		}

		int hitState = GetHitState(elementRate, armor);
		// Fatal hits skip crowd control and hit reactions; the hit state still chooses the death
		// animation.
		if ((int)Hp <= 0)
		{
			TryDestroy(false, true, true, hitState, info.DeathAnimation);
		}
		else
		{
			CrowdControlOnDamaged(info);

			if (damage > 0)
			{
				Movement.CheckEvasion();

				ConditionItem<MonsterCondition> sleepCondition = GetCondition(MonsterCondition.Sleep);
				if (sleepCondition.Active)
				{
					// Any damaging hit wakes a sleeping monster.
					sleepCondition.Clear();
				}

				if (GetCondition(MonsterCondition.Rage).Active == false)
					Animator.PlayHit(hitState);

				ShowArmorEffectOnDamaged(armor);
			}
		}
	}

	private IEnumerator ProcessAction()
	{
		yield return CoroutineUtil.WaitForFixedUpdate;

		// Each step collects every enabled, ready AI behaviour and picks one at random; its
		// coroutine runs to the end with the monster in the Action state before the next pick.
		var pickList = new List<int>();
		while (_go.activeSelf)
		{
			if (CanAction())
			{
				for (var i = 0; i < _aiBehaviours.Count; i++)
				{
					if (_aiBehaviours[i].Enabled && _aiBehaviours[i].ReadyToAction())
					{
						pickList.Add(i);
					}
				}

				if (pickList.Any())
				{
					var idx = UnityEngine.Random.Range(0, pickList.Count);
					var behaviour = _aiBehaviours[pickList[idx]];

					StartAction();
					yield return StartCoroutine(behaviour.ProcessAction());
					FinishAction();
				}

				pickList.Clear();
			}

			yield return CoroutineUtil.WaitForFixedUpdate;
		}
	}

	private IEnumerator WaitForRevive()
	{
		// 죽는 모션이 다 끝날까지 무적 컨디션 처리
		Collision.SetEnable(false);
		// Collision stays off and the return position is saved while the monster lies dead, so it
		// cannot be hit or targeted until it revives.
		Movement.StopAbnormalMovement();
		Movement.SetReturnPosition();

		if (_spawnAudioObject != null && _spawnAudioObject.IsPlaying())
		{
			_spawnAudioObject.Stop();
			_spawnAudioObject = null;
		}

		if (IsBoss == false)
			Controller.OnHideHpBar(_tf);

		ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Dead", _tf, "Near", false, true);
		PlayDieSound();
		Animator.PlayDie();

		// The revive animation starts one second before the revive. With ReviveTime 0.5 the first
		// wait is -0.5 and the second becomes 1 + (-0.5) = 0.5.
		var reviveTimeBeforeAnimation = Descriptor.ReviveTime - 1f;
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(reviveTimeBeforeAnimation));
		Animator.PlayRevive();

		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(1f + Mathf.Min(reviveTimeBeforeAnimation, 0f)));

		// A forced kill during the wait zeroes the count, so the monster is not revived here.
		if (_reviveCount <= 0) yield break;

		--_reviveCount;
		Collision.SetEnable(true);
		Revive();
	}

	private IEnumerator WaitForDespawn(bool dieTrigger, bool isDropItem, int hitState, MonsterDeathAnimation deathAnimation = null)
	{		
		Collision.SetEnable(false);
		Movement.StopAbnormalMovement();

		if (_spawnAudioObject != null && _spawnAudioObject.IsPlaying())
		{
			_spawnAudioObject.Stop();
			_spawnAudioObject = null;
		}

		if (IsBoss == false)
			Controller.OnHideHpBar(_tf);
		if (Controller.WaveManager.IsSkipWave == false)
			ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Dead", _tf, "Near", false, true);
		PlayDieSound();

		// dieTrigger lets kills happen without raising OnDeadEvent, while the wave manager is
		// still told.
		if (dieTrigger && OnDeadEvent != null)
			OnDeadEvent();

		Controller.WaveManager.OnMonsterDespawned(this, isDropItem);

		// 차원의 틈은 보스여도 죽는 모션 필요
		if (IsBoss && G.GameContext.StageDesc.Type != RegionType.Raid)
			Animator.PlayBossDie();
		else if (_hasDeadSpawn)
			Animator.PlayDie();
		else
			Animator.PlayDie(hitState, true, deathAnimation);

		// Bosses wait for the looting time, others for the death time; skipping waves shortens
		// either to the skip interval.
		var scrollTime = IsBoss ? G.GameSettings.BossLootingTime : G.GameSettings.MonsterDeathTime;
		if (Controller.WaveManager.IsSkipWave) scrollTime = G.GameSettings.WaveSkipInterval;
		var scrollTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, scrollTime);
		while (scrollTimer.Active)
		{
			if (IsBoss == false)
			{
				if (Controller.WaveManager.ScrollScale > 0f)
				{
					// Non-boss corpses drift backward with the background, e.g. ScrollScale 1 and
					// a 60 s scroll duration move them 30 units per second.
					var moveVector = Vector3.back * Time.fixedDeltaTime * Controller.WaveManager.ScrollScale * 1800f / G.GameSettings.BackgroundScrollDuration;
					Position += moveVector;
				}
			}

			yield return CoroutineUtil.WaitForFixedUpdate;
		}

		// Collision is switched back on before the object returns to the pool.
		Collision.SetEnable(true);
		SpawnPoolUtil.Despawn("InGameObject", _tf);
	}

	#endregion
}
