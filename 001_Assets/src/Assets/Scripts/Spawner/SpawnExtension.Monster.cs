using System.Collections;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

public static partial class SpawnExtension
{
	// After the pools are made: checks that every monster of the level has its table row and its pooled prefab,
	// one monster a frame so the loading screen keeps updating.
	private static IEnumerator ProcessLoadMonster(GameController controller, LevelAnalyzer analyzer)
	{
		var pool = PoolManager.Pools["InGameObject"];
		foreach (var monsterId in analyzer.MonsterIds)
		{
			Transform prefab;
			if (!Monster.Table.ContainsKey(monsterId) || !pool.prefabs.TryGetValue(monsterId.ToString(), out prefab))
			{
				G.Logger.ErrorFormat("몬스터를 불러오지 못했습니다, {0}", monsterId);
				continue;
			}

			yield return null;
		}
	}
}
