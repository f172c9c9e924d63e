using System.Collections.Generic;
using UnityEngine;

// The named move patterns of monsters (Resources Data_MonsterMovePattern.json): each a sequence of paths
// or other patterns, repeated Loops times (negative: for ever). MovePatternHelper plays them.
public static class MonsterMovePatternDescriptor
{
	private static Dictionary<string, MonsterMovePatternStyleDesc> _table;

	public static Dictionary<string, MonsterMovePatternStyleDesc> Table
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
		_table = ResourceManager.LoadGameDataJson<Dictionary<string, MonsterMovePatternStyleDesc>>("MonsterMovePattern", dataPostfix);
	}

	public static MonsterMovePatternStyleDesc GetDescriptor(string name)
	{
		MonsterMovePatternStyleDesc desc;
		if (name == null || Table == null || !Table.TryGetValue(name, out desc))
		{
			G.Logger.ErrorFormat("몬스터 이동 패턴을 찾을 수 없습니다, {0}", name);
			return null;
		}
		return desc;
	}
}

public class MonsterMovePatternStyleDesc
{
	public int Loops = 1;
	public MonsterMovePatternDetailDesc[] Sequence = new MonsterMovePatternDetailDesc[0];
}

// One step of a pattern: another pattern by name, or a path of moves (relative vectors) walked in Time seconds,
// repeated Loops times.
public class MonsterMovePatternDetailDesc
{
	public string Pattern;
	public Vector3[] Path;
	public float Time;
	public int Loops = 1;
}
