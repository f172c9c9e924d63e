using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using CodeStage.AntiCheat.ObscuredTypes;
using GameCommon.Data;
using GameCommon.Model;
using Random = UnityEngine.Random;

public class WaveManager
{
	public delegate void MonsterSpawnDelegate( GameMonster monster );

	public event MonsterSpawnDelegate OnMonsterSpawnedEvent;
	public event MonsterSpawnDelegate OnMonsterDespawnedEvent;

	private float _targetScrollScale;
	private bool _isPlayingWave;
	private TweenVar _distanceTweenVar = new TweenVar( 0f, 0f, 0f );

	public System.Action OnWaveStartEvent;
	public System.Action OnWaveChangedEvent;

	readonly GameController _controller;

	LevelDescriptor _levelDescriptor;
	LevelAnalyzer _levelAnalyzer;
	ObscuredInt _currentWaveIndex;

	readonly List<WaveSpawnUnit> _waveSpawnQueue = new List<WaveSpawnUnit>();
	float _waveTime;
	int _lastRemainTime;
	float? _timeout;
	readonly List<WaveSpawnUnit> _waveSpawnDelayQueue = new List<WaveSpawnUnit>();
	readonly Dictionary<long, int> _monsterIdToGroupIndex = new Dictionary<long, int>();
	readonly Dictionary<long, GameMonster> _waveSpawnedMonsters = new Dictionary<long, GameMonster>();
	IHOTweenComponent _scrollScaleTweener;
	readonly List<ObscuredInt> _monsterRemainCountPerWave = new List<ObscuredInt>();
	readonly Dictionary<long, BulletBase> _spawnedBullets = new Dictionary<long, BulletBase>();

	readonly List<WaveSpawnUnit> _meteorSpawnDelayQueue = new List<WaveSpawnUnit>();
	readonly ActiveTimer _meteorSpawnTimer = new ActiveTimer( TimerUpdateType.FixedUpdate );
	readonly ActiveTimer _buffBoxTimer = new ActiveTimer( TimerUpdateType.FixedUpdate );

	readonly Dictionary<long, EvasionInstance> _evasionInstances = new Dictionary<long, EvasionInstance>();

	float _normalizeTime;
	int _currentSkipCount;
	int _prevDistance;
	int _targetDistance;
	int _totalDeathCount;
	bool _isAllMonsterDespawning;

	long _nextInstanceId;
	/// <summary>
	/// Each read returns the current id and advances it, so reading the property consumes an id.
	/// Clear resets it to 0.
	/// </summary>
	public long NextInstanceId { get { return _nextInstanceId++; } }

	public int TotalWaveCount { get { return _levelDescriptor.Waves.Length; } }
	public int CurrentWaveIndex { get { return _currentWaveIndex; } }
	public int TotalMonsterCount { get { return _levelAnalyzer.TotalMonsterCount; } }

	public float ScrollScale { get; private set; }
	public bool PauseSpawn { get; set; }
	public bool IsSkipWave { get; private set; }

	public float NormalizeTime
	{
		get { return _normalizeTime; }
		private set
		{
			_normalizeTime = value;
			// A zero or near-zero factor would make 1/x infinite, so the inverse is capped at
			// float.MaxValue instead.
			if( Math.Abs( _normalizeTime ) < 1e-6f )
			{
				InverseNormalizeTime = float.MaxValue;
			}
			else
			{
				InverseNormalizeTime = 1 / _normalizeTime;
			}
		}
	}

	public float InverseNormalizeTime { get; private set; }

	/// <summary>
	/// During a skip, spawn times are compared against _waveTime scaled by NormalizeTime, so
	/// pending spawns fire early. Outside a skip NormalizeTime is ignored here.
	/// </summary>
	float WaveTime { get { return IsSkipWave ? _waveTime * NormalizeTime : _waveTime; } }

	public ObscuredInt Distance { get; private set; }

	GameCommon.Data.BuffBox _buffBoxDesc;
	int _buffBoxCount;

	ParticleSystem _scrollEffect;

	public WaveManager( GameController controller )
	{
		_controller = controller;
	}

	public IEnumerator ProcessLoad()
	{
		G.Logger.Info( string.Format( "WaveManager Load, {0}", Time.realtimeSinceStartup ) );

		if( MonsterMovePatternDescriptor.Table == null || SpawnGroupDescriptor.Table == null )
		{
			G.Logger.Error( "Failed to Preload MonsterMovePatternDescriptor or SpawnGroupDescriptor" );
			// On failure the coroutine ends with _levelDescriptor unset, and later members that
			// read it cannot be used.
			yield break;
		}

		yield return _controller.StartCoroutine( G.LoadingScreenManager.ProcessUpdateProgress( 0.4f, 0.49f, 3.5f ) );
		G.Logger.Info( string.Format( "GameScene Loading 40%, {0}", Time.realtimeSinceStartup ) );

		var levelDesc = ResourceManager.LoadGameDataStage<LevelDescriptor>( G.GameContext.StageDesc.WavePath );
		if( levelDesc == null )
		{
			G.Logger.Error( "Level 파일을 읽는데 실패했습니다." );
			yield break;
		}

		G.Logger.Info( string.Format( "LevelDescriptor Loading Complete, {0}", Time.realtimeSinceStartup ) );

		if( G.GameContext.StageDesc.Type == RegionType.HordeBattle )
		{
			levelDesc.GenerateHordeWave( G.GameContext.DailyElementIndex, G.GameContext.DailyElementSubIndex );
		}
		else if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle )
		{
			levelDesc.GenerateEndlessWave();
		}

		_levelDescriptor = levelDesc;

		yield return _controller.StartCoroutine( G.LoadingScreenManager.ProcessUpdateProgress( 0.5f, 0.59f, 3.0f ) );
		G.Logger.Info( string.Format( "GameScene Loading 50%, {0}", Time.realtimeSinceStartup ) );

		NormalizeTime = G.GameSettings.WaveSkipInterval;

		_levelAnalyzer = new LevelAnalyzer( _levelDescriptor );
		foreach( var waveSpawn in _levelAnalyzer.WaveSpawns )
		{
			_monsterRemainCountPerWave.Add( waveSpawn.MonsterCount );
		}

		yield return _controller.StartCoroutine( G.LoadingScreenManager.ProcessUpdateProgress( 0.6f, 0.94f, 13f ) );
		G.Logger.Info( string.Format( "GameScene Loading 60%, {0}", Time.realtimeSinceStartup ) );

		yield return _controller.StartCoroutine( _controller.ProcessLoadSpawnPool( _levelAnalyzer ) );

		yield return _controller.StartCoroutine( G.LoadingScreenManager.ProcessUpdateProgress( 0.95f, 0.99f, 1.5f ) );
		G.Logger.Info( string.Format( "GameScene Loading 95%, {0}", Time.realtimeSinceStartup ) );

		_controller.OnWaveCountUpdate( _currentWaveIndex + 1, _levelDescriptor.Waves.Length );
	}

	public void Clear()
	{
		_currentWaveIndex = 0;
		ScrollScale = 0.0f;
		_waveTime = 0.0f;
		NormalizeTime = G.GameSettings.WaveSkipInterval;
		_totalDeathCount = 0;
		_isAllMonsterDespawning = false;
		_nextInstanceId = 0;

		_waveSpawnQueue.Clear();
		_waveSpawnDelayQueue.Clear();
		_meteorSpawnDelayQueue.Clear();
		_monsterIdToGroupIndex.Clear();
		_waveSpawnedMonsters.Clear();
		_monsterRemainCountPerWave.Clear();
		_spawnedBullets.Clear();

		_buffBoxDesc = null;
		_buffBoxCount = 0;

		if( _scrollEffect != null )
		{
			ParticleUtil.Despawn( _scrollEffect );
			_scrollEffect = null;
		}
	}

	/// <summary>
	/// Unlike Clear, this keeps the wave index, tracked monsters, bullets and remaining counts, and
	/// drops only pending spawns and buff boxes.
	/// </summary>
	public void ClearSpawn()
	{
		_waveSpawnQueue.Clear();
		_waveSpawnDelayQueue.Clear();
		_meteorSpawnDelayQueue.Clear();

		_buffBoxDesc = null;
		_buffBoxCount = 0;
		_isPlayingWave = false;
	}

	public GameMonster GetMonster( long instanceId )
	{
		GameMonster monster;
		return _waveSpawnedMonsters.TryGetValue( instanceId, out monster ) ? monster : null;
	}

	public IEnumerable<GameMonster> GetSpawnedMonsters()
	{
		return _waveSpawnedMonsters.Values;
	}

	/// <summary>
	/// 몬스터의 체력을 가져온다.
	/// </summary>
	/// <returns>웨이브의 체력에 따른 배율을 가져온다.</returns>
	public float GetWaveMonsterHpMultiply()
	{
		if( _currentWaveIndex < TotalWaveCount )
		{
			// 없으면 일단은 체력 배율을 1배로 가져온다.
			return _levelDescriptor.Waves[_currentWaveIndex].MonsterHpMultiply ?? 1f;
		}

		return 1f;
	}

	/// <summary>
	/// 몬스터의 체력에 대한 파괴 가능 요소에 체력을 가져온다.
	/// </summary>
	/// <returns>웨이브의 체력에 따른 배율을 가져온다.</returns>
	public float GetWaveShootableHpMultiply()
	{
		if( _currentWaveIndex < TotalWaveCount )
		{
			// 없으면 일단은 체력 배율을 1배로 가져온다.
			return _levelDescriptor.Waves[_currentWaveIndex].ShootableHpMultiply ?? 1f;
		}

		return 1f;
	}

	/// <summary>
	/// 몬스터 돌진 데미지에 대한 가져온다.
	/// </summary>
	/// <returns>웨이브의 체력에 따른 배율을 가져온다.</returns>
	public float GetWaveCoreDamageMultiply()
	{
		if( _currentWaveIndex < TotalWaveCount )
		{
			// 없으면 일단은 체력 배율을 1배로 가져온다.
			return _levelDescriptor.Waves[_currentWaveIndex].CoreDamageMultiply ?? 1f;
		}

		return 1f;
	}

	/// <summary>
	/// 웨이브 경과 시간의 설정된 시간마다 몇 번이 지나갔는지 체크.
	/// </summary>
	/// <returns>설정된 시간마다 지나간 횟수</returns>
	public float GetWaveMonsterGrowPowerCount()
	{
		// Uses the unscaled _waveTime. For example, 25 s with an interval of 10 gives 2.
		return Mathf.FloorToInt( _waveTime / G.GameSettings.MonsterGrowInterval );
	}

	public void OnMonsterSpawned( GameMonster monster )
	{
		_waveSpawnedMonsters[monster.InstanceId] = monster;

		if( monster.IsBoss )
		{
			var isFinalWave = _currentWaveIndex + 1 == TotalWaveCount;
			_controller.OnBossSpawned( monster, isFinalWave );
		}

		if( OnMonsterSpawnedEvent != null )
		{
			OnMonsterSpawnedEvent( monster );
		}
	}

	public void OnMonsterDespawned( GameMonster monster, bool isDropItem )
	{
		var instanceId = monster.InstanceId;
		// Ids that are not tracked, such as repeated despawns or monsters not spawned through this
		// manager, are ignored entirely. Counts and wave progress therefore change only once per
		// monster.
		if( !_waveSpawnedMonsters.ContainsKey( instanceId ) )
		{
			return;
		}

		if( OnMonsterDespawnedEvent != null )
		{
			OnMonsterDespawnedEvent( monster );
			// When any handler is subscribed, this manager drops no items for the monster.
			isDropItem = false;
		}

		int groupId;
		// Only monsters spawned from a wave group are mapped here. Other tracked monsters skip the
		// remaining-count, drop and skip-group logic.
		if( _monsterIdToGroupIndex.TryGetValue( instanceId, out groupId ) )
		{
			_monsterIdToGroupIndex.Remove( instanceId );
			var spawnDesc = _levelAnalyzer.WaveSpawns[_currentWaveIndex].SpawnGroups[groupId];

			if( _currentWaveIndex < _levelDescriptor.Waves.Length )
			{
				--_monsterRemainCountPerWave[_currentWaveIndex];
				_controller.OnMonsterCountUpdated( _monsterRemainCountPerWave[_currentWaveIndex] );
			}

			if( isDropItem )
			{
				if( !monster.IsBoss )
				{
					ItemDropProcedure.DropGoldItem( _controller, monster.transform );
					_controller.DropBuffItem( spawnDesc, monster.transform.position );
				}
			}

			if( monster.IsBoss )
			{
				if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle )
				{
					_controller.StartCoroutine( ProcessSpawnEndlessBossBuffItems( monster.transform.position ) );
				}
				else
				{
					// Outside endless mode, a boss death discards all pending spawns so the wave
					// can end with the monsters still alive.
					ClearSpawn();
				}
			}

			if( spawnDesc.SkipWave )
			{
				// When the last monster of a SkipWave group dies, everything else is swept. The
				// dying monster is excluded because it is still in _waveSpawnedMonsters at this
				// point.
				var isAllDespawned = _monsterIdToGroupIndex.All( pair => pair.Value != groupId );
				if( isAllDespawned && !_isAllMonsterDespawning )
				{
					// Set before the sweep so it cannot start a second time. The flag is reset
					// only at wave start.
					_isAllMonsterDespawning = true;
					DespawnAllMonsters( new []{ monster } );
				}
			}
		}

		if( isDropItem && !string.IsNullOrEmpty( monster.DropBuffItem ) )
		{
			BuffItemDrop.Spawn( _controller, monster.DropBuffItem, monster.Position, 0, false );
		}

		// Must come before IsWaveEnd below, which treats the wave as over only once this
		// dictionary is empty.
		_waveSpawnedMonsters.Remove( instanceId );

		++_totalDeathCount;

		if( IsWaveEnd() )
		{
			if( G.GameContext.StageDesc.Type != RegionType.HordeBattle )
			{
				if( _currentWaveIndex == _levelDescriptor.Waves.Length - 1 )
				{
					if( G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame )
					{
						_controller.OnIntroStageClear();
						return;
					}
					else
					{
						if( monster.IsBoss )
						{
							_controller.StartBossLooting( monster, G.GameContext.RewardMaxCount );
						}
						else
						{
							ItemDropProcedure.DropKeyItem( _controller, monster.transform, G.GameContext.RewardMaxCount, Vector3.zero, 1.0f );
						}
					}
				}
			}

			// During a skip, ProcessSkipWave advances the waves itself. Starting ProcessNextWave
			// here too would advance twice.
			if( !IsSkipWave )
			{
				_controller.StartCoroutine( ProcessNextWave() );
			}
		}

		if( monster.IsBoss )
		{
			_controller.OnBossDespawned( monster );
		}
	}

	IEnumerator ProcessSpawnEndlessBossBuffItems(Vector3 position)
	{
		var endlessBossBuffSpawns = new WaveSpawnGroup
		{
			ItemDrops = new[]
			{
				new BuffItemDropDescriptor
				{
					Name = "PartyPowerUpDrop",
					Probability = G.GameSettings.EndlessBossPowerItemProbability,
				}
			}
		};

		var fixPositionX = 0.0f;

		// Near either edge at ±55, the range passed on changes by one spread. With a spread of 10
		// and x = -50, -60 < -55, so 20 is passed instead of 10.
		if( position.x - G.GameSettings.EndlessBossPowerItemSpreadRangeX < -55.0f )
		{
			fixPositionX += G.GameSettings.EndlessBossPowerItemSpreadRangeX;
		}

		if( position.x + G.GameSettings.EndlessBossPowerItemSpreadRangeX > 55.0f )
		{
			fixPositionX -= G.GameSettings.EndlessBossPowerItemSpreadRangeX;
		}

		for( var i = 0; i < G.GameSettings.EndlessBossPowerItemCount; ++i )
		{
			_controller.DropBuffItem( endlessBossBuffSpawns, position, G.GameSettings.EndlessBossPowerItemSpreadRangeX + fixPositionX );
			yield return CoroutineUtil.WaitForSecondsOnFixedUpdate( G.GameSettings.EndlessBossPowerItemDelay );
		}
	}

	public IEnumerable<BulletBase> GetSpawnedBullets()
	{
		return _spawnedBullets.Values;
	}

	public void OnBulletSpawned( BulletBase bullet )
	{
		_spawnedBullets[bullet.InstanceId] = bullet;

		if( bullet.Collision.Layer == CollisionLayer.Enemy
			&& bullet.FaintDuration > 0f )
		{
			var size = bullet.GetCurrentCollisionSize();
			var curvedMove = bullet.GetComponent<CurvedBulletMoveType>();
			if( curvedMove != null )
			{
				var attackAreaAdjust = bullet.GetComponent<RangeTargetBulletHitType>();
				if( attackAreaAdjust != null )
				{
					// For curved bullets that hit an area, the evasion width is at least the
					// attack diameter and the height is at most the diameter. A radius of 3 turns
					// a size of (4, 9) into (6, 6).
					var attackDiameter = attackAreaAdjust.AttackRadius * 2f;
					if( size.x < attackDiameter )
					{
						size.x = attackDiameter;
					}

					if( size.y > attackDiameter )
					{
						size.y = attackDiameter;
					}
				}
			}

			AddOrUpdateEvasionInstance( bullet.InstanceId, new EvasionInstance{ Id = bullet.InstanceId, Tf = bullet.transform, Size = size } );
		}
	}

	public void OnBulletDespawned( BulletBase bullet )
	{
		_spawnedBullets.Remove( bullet.InstanceId );
		RemoveEvasionInstance( bullet.InstanceId );
	}

	public void AddOrUpdateEvasionInstance( long id, EvasionInstance instance )
	{
		_evasionInstances[id] = instance;
	}

	public void RemoveEvasionInstance( long id )
	{
		_evasionInstances.Remove( id );
	}

	public IEnumerable<EvasionInstance> GetEvasionInstances()
	{
		return _evasionInstances.Values;
	}

	public EvasionInstance GetEvasionInstance( long instanceId )
	{
		EvasionInstance instance;
		return _evasionInstances.TryGetValue( instanceId, out instance ) ? instance : null;
	}

	public IEnumerator ProcessStartLevel( float initialScrollDuration )
	{
		CoolDownReductionOnWaveStart( initialScrollDuration + _levelDescriptor.Waves[0].StartScrollDuration );

		_controller.Core.ProcessTankSkillOnWaveStart();

		SetScrollScale( _levelDescriptor.StartScrollScale );
		_scrollEffect = ParticleUtil.Spawn( ParticleCategory.Default, "BackGround_VanishingLine", Vector3.zero, Quaternion.identity, "Near" );

		if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle )
		{
			_controller.OnEndlessNoticeUpdate( 0, 0 );
		}

		yield return _controller.StartCoroutine( CoroutineUtil.WaitForSecondsOnFixedUpdate( initialScrollDuration ) );

		_controller.StartCoroutine( ProcessStartWave() );
	}

	IEnumerator ProcessNextWave( bool isActivateFeature = true )
	{
		ClearSpawn();

		// Checked before the index increments, so IsBossWave refers to the wave that is finishing.
		// Bullets are cleared only if another wave follows.
		if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle && _currentWaveIndex + 1 < TotalWaveCount )
		{
			if( IsBossWave() || IsSkipWave )
			{
				_controller.StartCoroutine( ProcessClearBullet() );
			}
		}

		++_currentWaveIndex;

		if( OnWaveChangedEvent != null )
		{
			OnWaveChangedEvent();
		}

		// Running past the last wave means the stage is cleared. The index stays at
		// TotalWaveCount, so callers must check it before indexing Waves.
		if( _currentWaveIndex >= TotalWaveCount )
		{
			_controller.OnStageClear();
			yield break;
		}

		_isPlayingWave = false;
		_timeout = null;
		if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle && !IsSkipWave )
		{
			_controller.OnEndlessNoticeUpdate( Distance, _targetDistance );
		}

		yield return _controller.StartCoroutine( CoroutineUtil.WaitForSecondsOnFixedUpdate( G.GameContext.StageDesc.Type == RegionType.EndlessBattle ? G.GameSettings.EndlessMonsterDeathTime : G.GameSettings.MonsterDeathTime ) );

		// ProcessSkipWave passes false after its first transition, so a chain of skips heals only
		// once.
		if( isActivateFeature )
		{
			var healPercent = G.GameContext.Tank.GetWaveHeal( G.GameContext.TankLevel );
			if( healPercent > 0.0f )
			{
				_controller.Core.HealByMaxHpPercent( healPercent );
			}
		}

		_controller.OnWaveChanged( IsSkipWave );

		if( !IsSkipWave )
		{
			_controller.StartCoroutine( ProcessStartWave() );
		}
	}

	IEnumerator ProcessClearBullet()
	{
		var duration = G.GameSettings.EndlessBulletClearDuration;
		var distances = G.GameSettings.EndlessBulletClearDistances;
		// Each distance threshold gets an equal share of the duration. For example, 1 s over 4
		// distances gives 0.25 s per step. Each step removes enemy bullets whose z is below that
		// threshold.
		var t = duration / distances.Length;
		for( var i = 0; i < distances.Length; ++i )
		{
			var bullets = GetSpawnedBullets()
				.Where( b => b.Collision.Layer == CollisionLayer.Enemy && b.transform.position.z < distances[i] )
				.ToArray();

			foreach( var bullet in bullets )
			{
				bullet.Despawn( false );
			}

			yield return _controller.StartCoroutine( CoroutineUtil.WaitForSecondsOnFixedUpdate( t ) );
		}
	}

	public void DespawnAllMonsters( GameMonster[] excepts = null )
	{
		var count = 0;
		// Passes repeat until nothing except the excepted monsters remains, because a pass may not
		// clear everything. Stops after 1000 passes.
		for( ; ; )
		{
			var monsters = excepts != null
				? _waveSpawnedMonsters.Values.Except( excepts ).ToArray()
				: _waveSpawnedMonsters.Values.ToArray();

			if( !monsters.Any() )
			{
				break;
			}

			foreach( var monster in monsters )
			{
				monster.TryDestroy( true, false, true, 0, null );
			}

			++count;
			if( count > 1000 )
			{
				G.Logger.Info( "무한루프 가능성이 있습니다" );
				break;
			}
		}
	}

	public void FixedUpdate()
	{
		if( PauseSpawn )
		{
			return;
		}

		_waveTime += Time.fixedDeltaTime;

		// Runs even when nothing is queued, so the timeout and distance keep updating.
		UpdateEndless();

		if( !_waveSpawnQueue.Any() && !_waveSpawnDelayQueue.Any() && _buffBoxCount == 0 )
		{
			return;
		}

		UpdateSpawnQueue();
		UpdateSpawnDelayQueue();
		UpdateBuffBox();
	}

	void UpdateEndless()
	{
		if( G.GameContext.StageDesc.Type != RegionType.EndlessBattle )
		{
			return;
		}

		// 제한시간 지남 체크.
		if( _timeout != null )
		{
			// When the timeout expires, one wave is skipped. _timeout is cleared first so this
			// fires only once.
			if( _timeout <= _waveTime )
			{
				_timeout = null;
				_controller.OnWaveRemainTimeChanged( 0 );
				SkipWave( 1 );
				return;
			}

			// For example, a timeout of 30 with 12.3 s elapsed gives ceil(17.7) = 18. The UI is
			// notified only when this whole-second value drops.
			var remainTime = Mathf.CeilToInt( _timeout.Value - _waveTime );
			if( _lastRemainTime > remainTime )
			{
				_lastRemainTime = remainTime;
				_controller.OnWaveRemainTimeChanged( _lastRemainTime );
			}
		}

		if( _isPlayingWave )
		{
			UpdateMeteorSpawn();
			UpdateMeteorSpawnDelayQueue();
		}

		// Distance advances only while a target exists and the background is scrolling.
		if( _targetDistance > 0 && _targetScrollScale > 0.0f )
		{
			var distance = _distanceTweenVar.Update( Time.fixedDeltaTime, true );
			Distance = ( int )distance;
			if( _prevDistance != Distance )
			{
				_prevDistance = Distance;
				_controller.OnGameDistanceUpdate( Distance );
			}
		}
	}

	void UpdateSpawnQueue()
	{
		var isListChanged = false;

		while( _waveSpawnQueue.Any() && _waveSpawnQueue.Last().SpawnTime <= WaveTime )
		{
			var waveSpawn = _waveSpawnQueue.Last();
			_waveSpawnQueue.RemoveAt( _waveSpawnQueue.Count - 1 );

			// Entries that still name a spawn group are logged and dropped, not spawned.
			if( !string.IsNullOrEmpty( waveSpawn.Descriptor.SpawnGroup ) )
			{
				G.Logger.Error( "여기에 스폰 그룹이 존재하면 안된다.: " + waveSpawn.Descriptor.SpawnGroup );
				continue;
			}

			if( !IsSkipWave )
			{
				waveSpawn.SpawnDelayEffect();
			}
			_waveSpawnDelayQueue.Add( waveSpawn );

			isListChanged = true;
		}

		if( isListChanged )
		{
			// Descending by SpawnTime + SpawnDelay, so UpdateSpawnDelayQueue pops the soonest-due
			// entry from the end.
			_waveSpawnDelayQueue.Sort(
				( info, nextInfo ) => ( nextInfo.SpawnTime + nextInfo.SpawnDelay ).CompareTo( info.SpawnTime + info.SpawnDelay )
			);
		}
	}

	void UpdateSpawnDelayQueue()
	{
		while( _waveSpawnDelayQueue.Any() && _waveSpawnDelayQueue.Last().SpawnTime + _waveSpawnDelayQueue.Last().SpawnDelay <= WaveTime )
		{
			var waveSpawn = _waveSpawnDelayQueue.Last();
			_waveSpawnDelayQueue.RemoveAt( _waveSpawnDelayQueue.Count - 1 );

			if( waveSpawn.Descriptor.MonsterId == G.GameSettings.MeteorMonsterId )
			{
				_controller.StartCoroutine( _controller.ProcessMeteorSpawn( waveSpawn.PositionBase, waveSpawn.RelativePositions, 1f, 1.0f ) );
				// A meteor entry leaves no monster whose despawn would end the wave, so the
				// end-of-wave check has to happen here as well.
				if( IsWaveEnd() && !IsSkipWave )
				{
					_controller.StartCoroutine( ProcessNextWave() );
				}
			}
			else
			{
				var groupDesc = _levelAnalyzer.WaveSpawns[_currentWaveIndex].SpawnGroups[waveSpawn.GroupId];
				var instanceIds = _controller.SpawnMonsters( waveSpawn, groupDesc );
				foreach( var instanceId in instanceIds )
				{
					// This mapping lets OnMonsterDespawned find the group for remaining counts,
					// drops and SkipWave sweeps.
					_monsterIdToGroupIndex[instanceId] = waveSpawn.GroupId;
				}
			}
		}
	}

	void UpdateMeteorSpawn()
	{
		var meteorSpawnGroup = _levelAnalyzer.WaveSpawns[CurrentWaveIndex].MeteorSpawnGroups;
		if( meteorSpawnGroup == null )
		{
			return;
		}

		var isListChanged = false;
		// Refills the meteor queue each time the timer is inactive. Random.Range with ints
		// excludes the upper bound, so any group may be chosen.
		while( !_meteorSpawnTimer.Active )
		{
			var groupDesc = meteorSpawnGroup[Random.Range( 0, meteorSpawnGroup.Length )];
			var list = groupDesc.SpawnGroupDescs.ToList();
			list.Sort(
				( x, y ) => ( x.SpawnTime + x.SpawnDelay ).CompareTo( y.SpawnTime + y.SpawnDelay )
			);

			_meteorSpawnDelayQueue.AddRange( list.SelectMany( p => SpawnExtension.BuildWaveSpawnDescriptor( p ) ) );
			_meteorSpawnTimer.Start( groupDesc.NextSpawnDelay );

			isListChanged = true;
		}

		if( isListChanged )
		{
			// Only this descending order of the whole queue counts for popping from the end. It
			// also mixes newly added entries with ones still pending.
			_meteorSpawnDelayQueue.Sort(
				( info, nextInfo ) => ( nextInfo.SpawnTime + nextInfo.SpawnDelay ).CompareTo( info.SpawnTime + info.SpawnDelay )
			);
		}
	}

	void UpdateMeteorSpawnDelayQueue()
	{
		while( _meteorSpawnDelayQueue.Any() && _meteorSpawnDelayQueue.Last().SpawnTime + _meteorSpawnDelayQueue.Last().SpawnDelay <= WaveTime )
		{
			var waveSpawn = _meteorSpawnDelayQueue.Last();
			_meteorSpawnDelayQueue.RemoveAt( _meteorSpawnDelayQueue.Count - 1 );

			if( waveSpawn.Descriptor.MonsterId == G.GameSettings.MeteorMonsterId )
			{
				_controller.StartCoroutine( _controller.ProcessMeteorSpawn( waveSpawn.PositionBase, waveSpawn.RelativePositions, 1f, _levelDescriptor.Waves[CurrentWaveIndex].MeteorSpeedMultiply ) );
			}
			else
			{
				G.Logger.Error( "메테오를 불러오지 못했습니다." );
				// An entry that is not a meteor is removed and stops processing for this tick.
				break;
			}
		}
	}

	void UpdateBuffBox()
	{
		if( _buffBoxCount > 0 && !_buffBoxTimer.Active )
		{
			// One box spawns per timer expiry until the chosen count is used up.
			--_buffBoxCount;
			_buffBoxTimer.Start( Random.Range( _buffBoxDesc.DelayRange.X, _buffBoxDesc.DelayRange.Y ) );

			_controller.SpawnBuffBox( _buffBoxDesc );
		}
	}

	public bool IsBossWave()
	{
		// A boss wave is one with a SkipWave group of exactly one monster.
		return _levelAnalyzer.WaveSpawns[_currentWaveIndex].SpawnGroups.Any( g => g.SkipWave && g.MonsterCount == 1 );
	}

	bool IsWaveEnd()
	{
		if( _waveSpawnQueue.Any() || _waveSpawnDelayQueue.Any() || _waveSpawnedMonsters.Any() )
		{
			// While spawns or monsters remain, the wave still ends once an elapsed timeout is
			// reached. Otherwise it ends only when all three collections are empty.
			return _timeout != null && _timeout <= _waveTime;
		}
		return true;
	}

	IEnumerator ProcessStartWave( bool isActivateFeature = true )
	{
		var desc = _levelDescriptor.Waves[_currentWaveIndex];

		if( OnWaveStartEvent != null )
		{
			OnWaveStartEvent();
		}

		// The first wave's cooldown reduction and tank skill are applied by ProcessStartLevel.
		// Later waves apply them here, but only when features are active.
		if( _currentWaveIndex > 0 )
		{
			if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle )
			{
				var startScrollDuration = IsSkipWave ? G.GameSettings.WaveSkipScrollDuration : desc.StartScrollDuration;

				// Retargets the distance tween from its current value so the display moves
				// smoothly during the scroll-in between waves.
				_distanceTweenVar.startVal = _distanceTweenVar.value;
				_distanceTweenVar.endVal = _targetDistance;
				_distanceTweenVar.duration = startScrollDuration;
				_distanceTweenVar.Update( 0 );
			}

			if( isActivateFeature )
			{
				CoolDownReductionOnWaveStart( desc.StartScrollDuration );

				_controller.Core.ProcessTankSkillOnWaveStart();
			}
		}

		if( IsSkipWave )
		{
			var startScrollDuration = G.GameSettings.WaveSkipScrollDuration;
			_controller.OnWaveStart( _currentWaveIndex + 1, _levelDescriptor.Waves[_currentWaveIndex].BackgroundImage, _levelDescriptor.Waves[_currentWaveIndex].Element, TotalWaveCount, startScrollDuration + 1.3f, true );

			yield return _controller.StartCoroutine( CoroutineUtil.WaitForSecondsOnFixedUpdate( startScrollDuration ) );
		}
		else
		{
			var startScrollDuration = desc.StartScrollDuration;
			SetScrollScale( desc.StartScrollScale );
			_controller.OnWaveStart( _currentWaveIndex + 1, _levelDescriptor.Waves[_currentWaveIndex].BackgroundImage, _levelDescriptor.Waves[_currentWaveIndex].Element, TotalWaveCount, startScrollDuration + 1.3f, false );

			if( _scrollEffect == null && desc.StartScrollScale > ScrollScale )
			{
				_scrollEffect = ParticleUtil.Spawn( ParticleCategory.Default, "BackGround_VanishingLine", Vector3.zero, Quaternion.identity, "Near" );
			}

			yield return _controller.StartCoroutine( CoroutineUtil.WaitForSecondsOnFixedUpdate( startScrollDuration ) );

			if( _scrollEffect != null )
			{
				ParticleUtil.Despawn( _scrollEffect );
				_scrollEffect = null;
			}
		}

		if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle )
		{
			if( desc.Timeout != null && desc.Timeout > 0.0f )
			{
				// Distance snaps to the previous target, and the new target grows by this wave's
				// Distance. The tween runs for the timeout length, so the target is reached as
				// time runs out.
				Distance = _targetDistance;
				_targetDistance += _levelDescriptor.Waves[_currentWaveIndex].Distance;

				_distanceTweenVar.startVal = Distance;
				_distanceTweenVar.endVal = _targetDistance;
				_distanceTweenVar.duration = desc.Timeout.Value;
				_distanceTweenVar.Update( 0 );

				_timeout = desc.Timeout.Value;
				_lastRemainTime = Mathf.CeilToInt( _timeout.Value );
				_controller.OnWaveRemainTimeChanged( _lastRemainTime );
			}
			else
			{
				_lastRemainTime = 0;
				_timeout = null;
			}
		}

		// Reset only after the scroll-in wait, so spawn times count from the moment the wave
		// actually starts.
		_waveTime = 0.0f;
		_isAllMonsterDespawning = false;

		_waveSpawnQueue.Clear();
		_waveSpawnQueue.AddRange( _levelAnalyzer.WaveSpawns[_currentWaveIndex].SpawnGroups.SelectMany( sg => sg.Spawns ) );
		// Sorted by descending SpawnTime, so Last() is always the earliest entry and can be popped
		// from the end with RemoveAt(Count - 1) without shifting the list.
		_waveSpawnQueue.Sort( ( spawnUnit, nextSpawnUnit ) => nextSpawnUnit.SpawnTime.CompareTo( spawnUnit.SpawnTime ) );

		// A boss wave uses BossBuffBox when it is set and otherwise falls back to the stage's
		// normal BuffBox.
		_buffBoxDesc = IsBossWave() ? G.GameContext.StageDesc.BossBuffBox ?? G.GameContext.StageDesc.BuffBox : G.GameContext.StageDesc.BuffBox;
		if( _buffBoxDesc != null )
		{
			var buffBoxDelay = Random.Range( _buffBoxDesc.DelayRange.X, _buffBoxDesc.DelayRange.Y );
			_buffBoxTimer.Start( buffBoxDelay );

			_buffBoxCount = _buffBoxDesc.CountList[Random.Range( 0, _buffBoxDesc.CountList.Length )];
		}
		else
		{
			_buffBoxTimer.Stop();
			_buffBoxCount = 0;
		}

		// The displayed wave number is clamped to the total wave count.
		_controller.OnWaveCountUpdate( ( _currentWaveIndex + 1 ) > _levelDescriptor.Waves.Length ? _levelDescriptor.Waves.Length : ( _currentWaveIndex + 1 ), _levelDescriptor.Waves.Length );
		_controller.OnMonsterCountUpdated( _monsterRemainCountPerWave[_currentWaveIndex] );

		if( !IsSkipWave )
		{
			SetScrollScale( desc.ScrollScale );
		}
		_isPlayingWave = true;

		if( _currentWaveIndex == 0 )
		{
			AudioController.Play( "WaveFirstAlarm" );
		}
		else if( _currentWaveIndex == _levelDescriptor.Waves.Length - 1 )
		{
			AudioController.Play( "WaveFinalAlarm" );
		}
		else
		{
			AudioController.Play( "WaveSecondAlarm" );
		}
	}

	void CoolDownReductionOnWaveStart( float duration )
	{
		var characters = _controller.Party.GetCharacters().Where( gc => gc.ActiveSkill != null );
		foreach( var character in characters )
		{
			character.ActiveSkill.SetCoolDownReduce( duration, G.GameSettings.SkillCoolDownReductionOnWaveStart );
		}
	}

	public void SetScrollScale( float scale )
	{
		// Stops any running tween first so two tweens cannot write ScrollScale at once.
		if( _scrollScaleTweener != null )
		{
			_scrollScaleTweener.Kill();
		}

		_targetScrollScale = scale;

		var prevScale = ScrollScale;

		var scaleTweenObject = new TweenObject<float> { Value = prevScale };
		// Eases in when speeding up and eases out when slowing down, always over 0.5 s.
		var easeType = scale > prevScale ? EaseType.EaseInQuad : EaseType.EaseOutQuad;
		_scrollScaleTweener = scaleTweenObject.TweenTo( "Value", scale, 0.5f, false, 0f, 1, LoopType.Restart, true, easeType, false, false, false, false, () =>
		{
			ScrollScale = scaleTweenObject.Value;
			_controller.OnBackgroundScrollScaleChanged( ScrollScale );
		}, null );
	}

	public void SkipWave( int skipCount )
	{
		if( _controller.ResultState )
		{
			return;
		}

		// While a skip is running, a new request only raises the number of waves still to skip. It
		// never starts a second skip coroutine.
		if( IsSkipWave )
		{
			_currentSkipCount = Math.Max( _currentSkipCount, skipCount );
		}
		else
		{
			_controller.StartCoroutine( ProcessSkipWave( skipCount ) );
		}
	}

	int GetTotalDistance( int wave )
	{
		var sum = 0;

		for( var i = 0; i < wave; ++i )
		{
			sum += _levelDescriptor.Waves[i].Distance;
		}

		return sum;
	}

	IEnumerator ProcessSkipWave( int skipCount )
	{
		// The skip waits until a wave is actually playing. IsSkipWave is checked again afterwards
		// because several of these coroutines can be waiting at the same time.
		while( !_isPlayingWave )
		{
			yield return CoroutineUtil.WaitForFixedUpdate;
		}

		if( IsSkipWave )
		{
			yield break;
		}

		_currentSkipCount = skipCount;
		IsSkipWave = true;

		var invincibleCondition = _controller.Core.GetCondition( CoreCondition.Invincible );
		// The core stays forced invincible for the whole skip and is released after the loop.
		invincibleCondition.SetForceActive( true );

		SetScrollScale( G.GameSettings.WaveSkipScrollScale );

		if( _scrollEffect == null )
		{
			_scrollEffect = ParticleUtil.Spawn( ParticleCategory.Default, "BackGround_VanishingLine", Vector3.zero, Quaternion.identity, "Near" );
		}

		var isFirst = true;
		while( _currentSkipCount > 0 )
		{
			--_currentSkipCount;

			var wavePathTime = 0f;
			if( _waveSpawnQueue.Any() )
			{
				wavePathTime = _waveSpawnQueue.Max( wavePath => wavePath.SpawnTime + wavePath.SpawnDelay );
			}

			// NormalizeTime becomes a speed factor for the skip. With WaveSkipInterval 0.5 and the
			// latest pending end time plus the wave's latest SpawnTime+SpawnDelay at 10, it is
			// max(0.5, 10) / 0.5 = 20. WaveTime then runs 20 times faster, so the whole schedule
			// plays out in about 0.5 s of real time. Spawns.Max throws on an empty sequence, so a
			// skipped wave needs at least one spawn.
			NormalizeTime = Mathf.Max( G.GameSettings.WaveSkipInterval, wavePathTime + _levelDescriptor.Waves[_currentWaveIndex].Spawns.Max( spawnGroup => spawnGroup.SpawnTime + spawnGroup.SpawnDelay ) ) / G.GameSettings.WaveSkipInterval;

			while( _waveSpawnQueue.Any() || _waveSpawnDelayQueue.Any() )
			{
				yield return CoroutineUtil.WaitForFixedUpdate;
			}

			DespawnAllMonsters( null );

			while( !IsWaveEnd() )
			{
				yield return CoroutineUtil.WaitForFixedUpdate;
			}

			if( G.GameContext.StageDesc.Type == RegionType.EndlessBattle && _currentSkipCount == 0 )
			{
				_controller.OnEndlessNoticeUpdate( Distance, GetTotalDistance( _currentWaveIndex + 1 ) );
			}

			yield return _controller.StartCoroutine( ProcessNextWave( isFirst ) );
			// Stops the skip chain when the stage has been cleared, so ProcessStartWave is never
			// called with an index out of range.
			if( _currentWaveIndex >= TotalWaveCount )
			{
				_currentSkipCount = 0;
				break;
			}
			yield return _controller.StartCoroutine( ProcessStartWave( isFirst ) );

			isFirst = false;
		}

		IsSkipWave = false;

		invincibleCondition.SetForceActive( false );

		// Restores the factor used outside skips. WaveTime ignores it once IsSkipWave is false.
		NormalizeTime = G.GameSettings.WaveSkipInterval;

		if( OnWaveChangedEvent != null )
		{
			OnWaveChangedEvent();
		}

		if( _scrollEffect != null )
		{
			ParticleUtil.Despawn( _scrollEffect );
			_scrollEffect = null;
		}

		if( _currentWaveIndex < TotalWaveCount )
		{
			var desc = _levelDescriptor.Waves[_currentWaveIndex];
			SetScrollScale( desc.ScrollScale );
		}
	}

	void ShowWaveLog()
	{
		G.Logger.InfoFormat( "웨이브:{0}\t플레이타임:{1}\t 남은HP: {2}\t 죽인몬스터수 : {3}", _currentWaveIndex, _waveTime, _controller.Core.Hp, _totalDeathCount );
		foreach( var character in _controller.Party.GetCharacters() )
		{
			G.Logger.InfoFormat( "{0}\t슈팅카운트: {1}\t유효히트: {2}\t유효데미지 총량: {3} \t평균DPS: {4}", character.name, character.TotalShootCount, character.ValidHitCount, character.ValidDamageCount, character.ValidDamageCount / _waveTime );
			// The per-character counters and the death count are reset after logging, so each log
			// covers a single wave.
			character.TotalShootCount = 0;
			character.ValidHitCount = 0;
			character.ValidDamageCount = 0;
		}

		_totalDeathCount = 0;
	}
}
