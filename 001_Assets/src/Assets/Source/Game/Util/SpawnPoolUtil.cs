using PathologicalGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SpawnPoolUtil
{
    public static void CreatePrefabPool(string poolName, string resourceName, int count)
    {
        var pool = PoolManager.Pools[poolName];
        var prefab = Resources.Load<Transform>(resourceName);
        if (prefab == null)
        {
            G.Logger.InfoFormat("리소스 로드에 실패했습니다. {0}", resourceName);
            return;
        }

        CreatePrefabPool(pool, prefab, count);
    }

    public static void CreatePrefabPool(string poolName, Transform prefab, int count)
    {
        var pool = PoolManager.Pools[poolName];
        CreatePrefabPool(pool, prefab, count);
    }

    public static void CreatePrefabPool(SpawnPool pool, Transform prefab, int count)
    {
        if (pool.prefabPools.ContainsKey(prefab.name))
        {
            G.Logger.InfoFormat("이미 풀에 존재하는 프리팹입니다 {0}", prefab.name);
            return;
        }

        var prefabPool = new PrefabPool(prefab)
        {
            preloadAmount = count,
        };
        pool.CreatePrefabPool(prefabPool);
    }

    public static void CreatePrefabPoolInFolder(string poolName, string resourceFolderName, int count)
    {
        var pool = PoolManager.Pools[poolName];
        var prefabs = Resources.LoadAll<Transform>(resourceFolderName);
        if (prefabs == null)
        {
            G.Logger.InfoFormat("리소스 로드에 실패했습니다. {0}", resourceFolderName);
            return;
        }

        foreach (var prefab in prefabs)
        {
            if (pool.prefabPools.ContainsKey(prefab.name))
                continue;

            var prefabPool = new PrefabPool(prefab)
            {
                preloadAmount = count,
            };
            pool.CreatePrefabPool(prefabPool);
        }
    }

    public static void Despawn(SpawnPool pool, Transform tf)
    {
        pool.Despawn(tf);
        tf.parent = pool.transform;
    }

    public static void Despawn(string poolName, Transform tf)
    {
        var pool = PoolManager.Pools[poolName];
        Despawn(pool, tf);
    }

    public static IEnumerable<T> GetActiveObjects<T>(string poolName) where T : Component
    {
        var pool = PoolManager.Pools[poolName];
        return pool.Select(t => t.GetComponent<T>()).Where(t => t != null && t.gameObject.activeSelf);
    }
}
