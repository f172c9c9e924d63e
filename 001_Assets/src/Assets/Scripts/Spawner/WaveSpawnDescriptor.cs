using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;

// One spawn of a wave: a monster (or a named spawn group) placed in a grid of Count cells over SpawnRange
// at each position of PositionRange, SpawnTime seconds into the wave, after a warning of SpawnDelay seconds.
public class WaveSpawnDescriptor
{
	public int MonsterId;
	public string SpawnGroup;
	public float SpawnTime;
	public float SpawnDelay;
	public Vector3[] PositionRange = { Vector3.zero };
	public Vector3 SpawnRange;
	public Vector3 PositionDelta;
	public int[] Count;
	public string MovePattern;
	public SpawnAppearDescriptor SpawnAppear;
	public CircularMoveDescriptor CircularMove;
	public string ZigzagMove;
	public int ZigzagIndex;
	public bool SkipWave;
	public float CoolDownMultiplier = 1f;
	public BuffItemDropDescriptor[] ItemDrops;
}

// A named group of spawns (Resources Data_SpawnGroup.json) that a WaveSpawnDescriptor refers to by name.
public class SpawnGroupDescriptor
{
	private static Dictionary<string, SpawnGroupDescriptor> _table;

	public WaveSpawnDescriptor[] Spawns;

	public static Dictionary<string, SpawnGroupDescriptor> Table
	{
		get
		{
			if (_table == null)
			{
				Reload();
			}
			return _table;
		}
	}

	public static void Reload(string dataPostfix = null)
	{
		_table = ResourceManager.LoadGameDataJson<Dictionary<string, SpawnGroupDescriptor>>("SpawnGroup", dataPostfix);
	}

	public static SpawnGroupDescriptor GetDescriptor(string name)
	{
		SpawnGroupDescriptor desc;
		if (name == null || Table == null || !Table.TryGetValue(name, out desc))
		{
			G.Logger.ErrorFormat("스폰 그룹을 찾을 수 없습니다, {0}", name);
			return null;
		}
		return desc;
	}
}

// A buff item a monster of a spawn group may drop, with its chance.
public class BuffItemDropDescriptor
{
	public string Name;
	public float Probability;
}
