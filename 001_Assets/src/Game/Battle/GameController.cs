/*
 * Create adds the component, sets up the collision world from the game settings and makes the
 * WaveManager. ProcessLoad then builds the core and the party and loads the waves, gathering all
 * their preload entries in one GameResourcePoolLoader. StartLevel begins the waves and lets
 * FixedUpdate run them. ResultState, set by the first stage clear or core loss, stops play time
 * and blocks a second result notice until RestoreResultState. Notify passes each notice to a copy
 * of the listener list, and OnDestroy clears the waves (if the level began) and always tears down
 * the collision world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

// The battle of a GameScene: it owns the collision world, the core (tank), the party and the waves,
// keeps the result state and hands every battle notice on to its listeners (GameControlHandler, tutorial, dialogs).
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Holds no nulls and no duplicates, so each listener gets each notice once.
	/// </summary>
	private readonly List<GameControlListener> _listeners = new List<GameControlListener>();
	/// <summary>
	/// Gates FixedUpdate and the WaveManager.Clear in OnDestroy; only StartLevel sets it.
	/// </summary>
	private bool _levelStarted;
	/// <summary>
	/// A count rather than a flag, so drops of bosses that overlap each hold one count.
	/// </summary>
	private int _bossLootingCount;
	private float _playTime;
	/// <summary>
	/// OnGoldGained and OnKeyGained add one to these counts per call.
	/// </summary>
	private int _gainedGoldCount;
	private int _gainedKeyCount;

	public readonly ActiveTimer SkipWaveDropCoolTime = new ActiveTimer(TimerUpdateType.FixedUpdate);

	public Camera MainCamera { get; private set; }
	public WaveManager WaveManager { get; private set; }
	public PartyController Party { get; private set; }
	public GameCore Core { get; private set; }
	public bool ResultState { get; private set; }
	public bool AutoPlayModeEnabled { get; private set; }

	/// <summary>
	/// The collision world must exist before the WaveManager is built. Core and Party stay null
	/// until ProcessLoad runs.
	/// </summary>
	public static GameController Create(GameObject go, Camera mainCamera, Camera uiCamera)
	{
		var controller = go.AddComponent<GameController>();
		controller.MainCamera = mainCamera;

		var world = G.GameSettings.CollisionWorldCoordinate;
		CollisionManager.Init(world[0], world[1], world[2], world[3], G.GameSettings.CollisionWorldScale, G.GameSettings.CollisionWorldShift);

		controller.WaveManager = new WaveManager(controller);
		return controller;
	}

	/// <summary>
	/// A null or already added listener is ignored.
	/// </summary>
	public void AddListener(GameControlListener listener)
	{
		if (listener != null && !_listeners.Contains(listener))
		{
			_listeners.Add(listener);
		}
	}

	/// <summary>
	/// Because Notify walks a copy, a listener removed during a notice still gets that notice.
	/// </summary>
	public void RemoveListener(GameControlListener listener)
	{
		_listeners.Remove(listener);
	}

	// Core, party (with the resources their characters and skills preload) and the level's waves and pools.
	public IEnumerator ProcessLoad(Transform partyRoot, Transform coreRoot)
	{
		// One loader gathers the core's and the party's entries, so LoadResourcePool runs once, at
		// the end, with all of them.
		var loader = new GameResourcePoolLoader();

		Core = GameCore.Create(coreRoot.gameObject, this);
		loader.AddResourceEntries(Core.GetPreloadEntries());

		Party = PartyController.Create(partyRoot.gameObject, this);
		yield return StartCoroutine(Party.ProcessInit(loader));
		// A mode set before the party existed is applied here.
		Party.SetAutoEvasion(AutoPlayModeEnabled);

		yield return StartCoroutine(WaveManager.ProcessLoad());

		loader.LoadResourcePool();
	}

	public void StartLevel()
	{
		_levelStarted = true;
		_playTime = 0f;
		// Only Endless regions start with the setting's scroll duration; all other regions start
		// with 0.
		var initialScrollDuration = G.GameContext.StageDesc.Type == RegionType.Endless ? G.GameSettings.EndlessWaveStartScrollDuration : 0f;
		StartCoroutine(WaveManager.ProcessStartLevel(initialScrollDuration));
	}

	public void SetAutoPlayModeEnabled(bool enable)
	{
		AutoPlayModeEnabled = enable;
		// Before ProcessLoad the party is null; the mode is then applied when the party is made.
		if (Party != null)
		{
			Party.SetAutoEvasion(enable);
		}
	}

	// The game is decided (won, lost or given up): no more damage or a second result.
	public void CheckAndSetResultState()
	{
		// Unlike OnStageClear and OnCoreDestroyed, this sets the flag without a notice. After it,
		// those two stay silent until RestoreResultState.
		ResultState = true;
	}

	// The player continues after a defeat.
	public void RestoreResultState()
	{
		// Play time resumes, and a later stage clear or core loss is announced again.
		ResultState = false;
	}

	public float GetMonsterHpMultiplier()
	{
		return WaveManager.GetWaveMonsterHpMultiply();
	}

	public float GetBulletHpMultiplier()
	{
		return WaveManager.GetWaveShootableHpMultiply();
	}

	// The last boss drops its gold and keys; the result waits for it.
	public void StartBossLooting(GameMonster boss, int keyCount)
	{
		StartCoroutine(ProcessBossLooting(boss, keyCount));
	}

	public bool IsBossLooting()
	{
		return _bossLootingCount > 0;
	}

	private IEnumerator ProcessBossLooting(GameMonster boss, int keyCount)
	{
		// The count is raised before the drop and lowered in finally once the drop ends, so
		// IsBossLooting stays true during the whole drop.
		++_bossLootingCount;
		try
		{
			yield return StartCoroutine(boss.ProcessBossDrop(keyCount));
		}
		finally
		{
			--_bossLootingCount;
		}
	}

	public void DespawnObject(string poolName, Transform tf, float delay)
	{
		StartCoroutine(ProcessDespawnObject(poolName, tf, delay));
	}

	private IEnumerator ProcessDespawnObject(string poolName, Transform tf, float delay)
	{
		// The delay counts in fixed time steps.
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(delay));
		var pool = PoolManager.Pools[poolName];
		// A transform that is destroyed or already back in its pool is left alone, so a second
		// despawn does nothing.
		if (tf != null && pool.IsSpawned(tf))
		{
			pool.Despawn(tf);
		}
	}

	protected void FixedUpdate()
	{
		if (!_levelStarted)
		{
			return;
		}

		// The waves keep running after a result; only the play time stops.
		WaveManager.FixedUpdate();

		if (!ResultState)
		{
			// Play time grows by one fixed step per call. For example, 50 steps of 0.02 give 1.0
			// second.
			_playTime += Time.fixedDeltaTime;
			Notify(l => l.LogicPlayTimeUpdated(_playTime));
		}
	}

	protected void OnDestroy()
	{
		if (WaveManager != null && _levelStarted)
		{
			WaveManager.Clear();
		}
		// This runs whether or not the level began, pairing with the CollisionManager.Init in
		// Create.
		CollisionManager.Destroy();
	}

	private void Notify(Action<GameControlListener> notice)
	{
		// Iterating a copy lets listeners add or remove listeners during a notice. A listener
		// added mid-notice first hears the next notice.
		foreach (var listener in _listeners.ToArray())
		{
			notice(listener);
		}
	}

	#region Notices

	public void OnStageClear()
	{
		// The first of a stage clear and a core loss wins. A core destroyed after a clear sends no
		// defeat notice.
		if (ResultState)
		{
			return;
		}
		ResultState = true;
		Notify(l => l.OnStageClear());
	}

	public void OnIntroStageClear()
	{
		// Not gated by ResultState, so it can be sent any number of times.
		Notify(l => l.OnIntroStageClear());
	}

	public void OnCoreDestroyed()
	{
		if (ResultState)
		{
			return;
		}
		ResultState = true;
		Notify(l => l.OnCoreDestroyed());
	}

	public void OnCoreHit(Transform source, float maxHp, BulletBase bulletSource, Vector3 offset, int damage, int? finalDamage = null)
	{
		Notify(l => l.OnCoreHit(source, maxHp, bulletSource, offset, damage, finalDamage));
	}

	public void OnCoreHeal(int amount, float? duration = null)
	{
		Notify(l => l.OnCoreHeal(amount, duration));
	}

	public void OnCoreHpChanged(int maxHp, int hp)
	{
		Notify(l => l.OnCoreHpChanged(maxHp, hp));
	}

	public void OnTankStatUsed(TankStatType type)
	{
		Notify(l => l.OnTankStatActivated(type));
	}

	public void OnTankSkillUsed(TankSkill tankSkill)
	{
		// Only logs the skill's type name; listeners get no notice.
		G.Logger.DebugFormat("Tank skill used: {0}", tankSkill.GetType().Name);
	}

	public void OnGoldGained()
	{
		++_gainedGoldCount;
	}

	public void OnKeyGained()
	{
		++_gainedKeyCount;
	}

	public void OnWaveCountUpdate(int current, int total)
	{
		Notify(l => l.OnWaveCountUpdate(current, total));
	}

	public void OnGameDistanceUpdate(int distance)
	{
		Notify(l => l.OnGameDistanceUpdate(distance));
	}

	public void OnEndlessNoticeUpdate(int distance, int targetDistance)
	{
		Notify(l => l.OnEndlessNoticeUpdate(distance, targetDistance));
	}

	public void OnWaveChanged(bool skipWave)
	{
		Notify(l => l.OnWaveChanged(skipWave));
	}

	public void OnWaveStart(int wave, string backgroundImage, CharacterElement element, int total, float scrollDuration, bool skipWave)
	{
		Notify(l => l.OnWaveStart(wave, backgroundImage, element, total, scrollDuration, skipWave));
	}

	public void OnWaveRemainTimeChanged(int seconds)
	{
		Notify(l => l.OnWaveRemainTimeChanged(seconds));
	}

	public void OnMonsterCountUpdated(int remainCount)
	{
		Notify(l => l.OnMonsterCountUpdated(remainCount));
	}

	public void OnBackgroundScrollScaleChanged(float scale)
	{
		Notify(l => l.OnBackgroundScrollScaleChanged(scale));
	}

	public void OnShowWaveSkipSplash(float duration)
	{
		Notify(l => l.OnShowWaveSkipSplash(duration));
	}

	public void OnHealDropPointChanged(int point, int maxPoint)
	{
		Notify(l => l.OnHealDropPointChanged(point, maxPoint));
	}

	public void OnTakenPartyPowerUpItem()
	{
		Notify(l => l.OnTakenPartyPowerUpItem());
	}

	public void OnPowerUpBuffActivated(float duration)
	{
		Notify(l => l.OnPowerUpBuffActivated(duration));
	}

	public void OnCoreHealBuffActivated(float percent)
	{
		Notify(l => l.OnCoreHealBuffActivated(percent));
	}

	public void OnShowHpBar(Transform target, Func<float> getRateFunc, Color color, ActiveTimer timer = null, Vector2? scale = null, Vector2? offset = null)
	{
		// The defaults are made here because a Vector2 cannot be a constant default parameter.
		var barScale = scale ?? Vector2.one;
		var barOffset = offset ?? Vector2.zero;
		Notify(l => l.OnShowHpBar(target, getRateFunc, color, timer, barScale, barOffset));
	}

	public void OnHideHpBar(Transform target)
	{
		Notify(l => l.OnHideHpBar(target));
	}

	public void OnShowCountLabel(Transform target, ActiveTimer timer, Vector2 scale, Vector2 offset)
	{
		Notify(l => l.OnShowCountLabel(target, timer, scale, offset));
	}

	public void OnHideCountLabel(Transform target)
	{
		Notify(l => l.OnHideCountLabel(target));
	}

	public void OnShowImageEffect(string spriteName, Transform target, Vector2 offset, float scale)
	{
		Notify(l => l.OnShowImageEffect(spriteName, target, offset, scale));
	}

	public void OnBossSpawned(GameMonster monster, bool lastWave)
	{
		Notify(l => l.OnBossSpawned(monster, lastWave));
	}

	public void OnBossDespawned(GameMonster monster)
	{
		Notify(l => l.OnBossDespawned(monster));
	}

	public void OnBossHit(GameMonster monster, GameObject source, int damage)
	{
		Notify(l => l.OnBossHit(monster, source, damage));
	}

	public void OnBossActionCanceled(GameMonster monster)
	{
		Notify(l => l.OnBossActionCanceled(monster));
	}

	public void OnBalloonEnable(string text, MonsterBalloonType type)
	{
		Notify(l => l.OnBalloonEnable(text, type));
	}

	public void OnBalloonUpdate(Transform tf, Vector3 offset)
	{
		Notify(l => l.OnBalloonUpdate(tf, offset));
	}

	public void OnBalloonDisable()
	{
		Notify(l => l.OnBalloonDisable());
	}

	public void OnWarningEnable()
	{
		Notify(l => l.OnWarningEnable());
	}

	public void OnWarningDisable()
	{
		Notify(l => l.OnWarningDisable());
	}

	public void OnTagButtonUsed(int index)
	{
		Notify(l => l.OnTagButtonUsed(index));
	}

	public void OnTeamTaggedReady(int index)
	{
		Notify(l => l.OnTeamTaggedReady(index));
	}

	public void OnTeamTaggedFinish(int index)
	{
		Notify(l => l.OnTeamTaggedFinish(index));
	}

	public void OnSkillInit(int index, UIEventListener.VoidDelegate callback, bool initialCoolDown, float duration = 0f, float maxTime = 0f)
	{
		Notify(l => l.OnSkillInit(index, callback, initialCoolDown, duration, maxTime));
	}

	public void OnSkillActive(int index, bool enable)
	{
		Notify(l => l.OnSkillActive(index, enable));
	}

	public void OnSkillUsed(int index)
	{
		Notify(l => l.OnSkillUsed(index));
	}

	public void OnSkillCoolDown(int index, float duration)
	{
		Notify(l => l.OnSkillCoolDown(index, duration));
	}

	public void OnSkillRecovery(int index, Vector3 pos)
	{
		Notify(l => l.OnSkillRecovery(index, pos));
	}

	public void OnSkillEffectSet(int index, ParticleSystem eff, Vector3 offset)
	{
		Notify(l => l.OnSkillEffectSet(index, eff, offset));
	}

	public void OnSkillHit(Vector3 pos, int damage, int type)
	{
		Notify(l => l.OnSkillHit(pos, damage, type));
	}

	public void OnSkillToggled(int index, bool toggled)
	{
		Notify(l => l.OnSkillToggled(index, toggled));
	}

	public void OnInputPressed()
	{
		Notify(l => l.OnInputPressed());
	}

	public void OnInputReleased()
	{
		Notify(l => l.OnInputReleased());
	}

	#endregion
}
