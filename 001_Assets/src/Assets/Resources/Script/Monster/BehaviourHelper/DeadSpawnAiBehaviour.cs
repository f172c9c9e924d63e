/*
 * Splits a dying monster into new monsters. On death it checks that MonsterId exists in the
 * monster table and in the "InGameObject" pool's prefabs. It then spawns one monster at each
 * offset from MonsterSpawns, relative to the dead monster's position. Each spawned monster plays
 * its dead-spawn animation and starts the configured movement pattern.
 */
using GameCommon.Data;
using PathologicalGames;
using TemplateTable;
using UnityEngine;

public class DeadSpawnAiBehaviour : MonsterMonoBehaviour
{
	private readonly DeadSpawnBehaviour _desc;
	private readonly Vector3[] _spawns;

	public DeadSpawnAiBehaviour(GameMonster monster, DeadSpawnBehaviour desc)
		: base(monster)
	{
		_desc = desc;
		// The offsets are converted once here so each death reuses the same array.
		_spawns = VectorExtensions.ToVector3Array(_desc.MonsterSpawns);

		Monster.OnDeadEvent += OnDead;
	}

	private void OnDead()
	{
		if (!GameCommon.Data.Monster.Table.ContainsKey(_desc.MonsterId))
		{
			G.Logger.ErrorFormat("몬스터 정의를 찾을 수 없습니다, {0}", _desc.MonsterId);
			// A missing definition logs and returns before anything spawns or any sound plays.
			return;
		}

		var monsterSpawner = PoolManager.Pools["InGameObject"];
		Transform prefab;

		// The pool prefabs are keyed by the monster id as a string.
		if (!monsterSpawner.prefabs.TryGetValue(_desc.MonsterId.ToString(), out prefab))
		{
			G.Logger.ErrorFormat("몬스터 Prefab을 찾을 수 없습니다, {0}", _desc.MonsterId);
			return;
		}
		else
		{
			foreach (var s in _spawns)
			{
				var m = GameMonster.Spawn(Monster.Controller, prefab, Transform.position + s, 1, false);
				m.PlayDeadSpawn();
				m.Movement.StartMovePattern(_desc.MonsterMovePattern);

				// The slime spawn particle appears only for spawns whose z lies more than 40 units
				// below FarMidLayerBorder.
				if (m.Position.z < G.GameSettings.FarMidLayerBorder - 40)
				{
					var particlePool = PoolManager.Pools["Particle"];
					var particlePrefab = particlePool.prefabs["Monster_Spawn_Slime"].GetComponent<ParticleSystem>();
					var particle = ParticleUtil.Spawn(ParticleCategory.Monster, particlePrefab, m.Position, Quaternion.identity, "Mid", true);
					ParticleUtil.SetSizeScale(particle, particlePrefab, m.Descriptor.GetEffectScale());
				}
			}
		}

		// The sound plays even when MonsterSpawns is empty and nothing spawns.
		AudioController.Play("Monster_Splitter");
	}
}
