/*
 * Turns a LevelDescriptor into per-wave spawn data and load counts, all in one pass of the
 * constructor. Each WaveSpawnDescriptor is expanded into WaveSpawnUnits and wrapped in a
 * WaveSpawnGroup, and each wave becomes a WaveSpawnInfo. Within a wave, monster units are summed
 * by monster id. AddMonster then walks each monster and its summons, and records every resource at
 * the largest count any single wave needs. Meteor units stay in the groups but are left out of
 * every monster count and of MonsterIds.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

// One spawn ready to play: where (PositionBase + each RelativePositions) and when (SpawnTime, then SpawnDelay of warning).
public class WaveSpawnUnit
{
	public WaveSpawnDescriptor Descriptor;
	public int GroupId;
	public float SpawnTime;
	public float SpawnDelay;
	public float ActionDelay;
	public Vector3[] PositionBase;
	public Vector3[] RelativePositions;

	/// <summary>
	/// Every base position gets every relative offset, so 2 bases and 3 offsets give 6 monsters.
	/// </summary>
	public int UnitCount
	{
		get { return PositionBase.Length * RelativePositions.Length; }
	}

	public void SpawnDelayEffect()
	{
		SpawnExtension.SpawnDelayEffect(this);
	}
}

// The spawns that came from one WaveSpawnDescriptor of a wave; monsters of a SkipWave group end the wave together.
public class WaveSpawnGroup
{
	public WaveSpawnUnit[] Spawns = new WaveSpawnUnit[0];
	public int MonsterCount;
	public bool SkipWave;
	public float CoolDownMultiplier = 1f;
	public BuffItemDropDescriptor[] ItemDrops;
}

public class WaveSpawnInfo
{
	public WaveSpawnGroup[] SpawnGroups;
	public MeteorSpawnGroupDescriptor[] MeteorSpawnGroups;
	public int MonsterCount;
}

// Expands a level into spawn units per wave and counts what the level needs loaded:
// monster and bullet prefabs (TotalPrefabCount) and particles (TotalParticleCount), by the most seen at once.
public class LevelAnalyzer
{
	public readonly List<WaveSpawnInfo> WaveSpawns = new List<WaveSpawnInfo>();
	public readonly Dictionary<string, int> TotalPrefabCount = new Dictionary<string, int>();
	public readonly Dictionary<string, int> TotalParticleCount = new Dictionary<string, int>();
	public readonly HashSet<int> MonsterIds = new HashSet<int>();

	public int TotalMonsterCount { get; private set; }
	public int AverageAppearMonsterCount { get; private set; }

	public LevelAnalyzer(LevelDescriptor level)
	{
		var meteorId = G.GameSettings.MeteorMonsterId;
		foreach (var wave in level.Waves)
		{
			var groups = new List<WaveSpawnGroup>();
			var monstersInWave = new Dictionary<int, int>();
			// A wave without Spawns still gives a WaveSpawnInfo, with no groups and a monster
			// count of 0.
			foreach (var desc in wave.Spawns ?? new WaveSpawnDescriptor[0])
			{
				var units = desc.BuildWaveSpawnDescriptor();
				foreach (var unit in units)
				{
					// Set before the group is added, so GroupId equals the index of its group in
					// SpawnGroups.
					unit.GroupId = groups.Count;
				}

				var monsterUnits = units.Where(u => u.Descriptor.MonsterId != meteorId).ToArray();
				foreach (var unit in monsterUnits)
				{
					int count;
					// TryGetValue leaves count at 0 for a new id, and a monster that appears in
					// several descriptors of the wave is summed, so 4 plus 6 gives 10.
					monstersInWave.TryGetValue(unit.Descriptor.MonsterId, out count);
					monstersInWave[unit.Descriptor.MonsterId] = count + unit.UnitCount;
				}

				groups.Add(new WaveSpawnGroup
				{
					Spawns = units.ToArray(),
					MonsterCount = monsterUnits.Sum(u => u.UnitCount),
					SkipWave = desc.SkipWave,
					CoolDownMultiplier = desc.CoolDownMultiplier,
					ItemDrops = desc.ItemDrops,
				});
			}

			var info = new WaveSpawnInfo
			{
				SpawnGroups = groups.ToArray(),
				MeteorSpawnGroups = wave.MeteorSpawnGroups,
				MonsterCount = groups.Sum(g => g.MonsterCount),
			};
			WaveSpawns.Add(info);
			TotalMonsterCount += info.MonsterCount;

			foreach (var pair in monstersInWave)
			{
				// Called once per wave with that wave's total, so KeepMax keeps the peak: 10 in
				// one wave and 7 in the next leaves 10.
				AddMonster(pair.Key, pair.Value, 0);
			}
		}

		if (WaveSpawns.Count > 0)
		{
			// Rounded up, so 25 monsters over 3 waves gives 9; a level with no waves leaves 0 and
			// skips the division.
			AverageAppearMonsterCount = Mathf.CeilToInt((float)TotalMonsterCount / WaveSpawns.Count);
		}
	}

	// A monster, the monsters it summons and the bullets and particles of its behaviours and actions.
	private void AddMonster(int monsterId, int count, int depth)
	{
		Monster monster;
		// The depth cap ends summon chains that loop through other monsters, which the self-filter
		// below does not catch. An id missing from the table is skipped together with its
		// resources.
		if (depth > 10 || Monster.Table == null || !Monster.Table.TryGetValue(monsterId, out monster))
		{
			return;
		}

		MonsterIds.Add(monsterId);
		KeepMax(TotalPrefabCount, monsterId.ToString(), count);

		var resources = new List<IMonsterResource>();
		if (monster.Behaviours != null)
		{
			resources.AddRange(monster.Behaviours.Cast<IMonsterResource>());
		}
		if (monster.Actions != null)
		{
			resources.AddRange(monster.Actions);
		}

		foreach (var resource in resources)
		{
			foreach (var prefab in resource.GetPrefabResources().Where(p => !string.IsNullOrEmpty(p)))
			{
				KeepMax(TotalPrefabCount, prefab, count);
			}
			foreach (var particle in resource.GetParticleResources().Where(p => !string.IsNullOrEmpty(p)))
			{
				KeepMax(TotalParticleCount, particle, count);
			}
			foreach (var summoned in resource.GetMonsterResources().Where(id => id != monsterId))
			{
				// A summoned monster is counted with its summoner's count.
				AddMonster(summoned, count, depth + 1);
			}
		}
	}

	private static void KeepMax(Dictionary<string, int> counts, string key, int count)
	{
		int current;
		// A key is written when it is new or when the count is larger, so a smaller count never
		// lowers it.
		if (!counts.TryGetValue(key, out current) || current < count)
		{
			counts[key] = count;
		}
	}
}
