/*
 * Collects how many instances of each prefab should be pooled, then creates those prefab pools in
 * PoolManager's spawn pools. GameResourceEntry trees come in through AddResourceEntry or
 * AddResourceEntries. These add up counts per pool name and resource name, and each child's count
 * is multiplied by its parent's. LoadResourcePool must be called afterwards to build pools from
 * the totals.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Common.Logging;
using Common.Logging.Configuration;
using PathologicalGames;
using UnityEngine;

public class GameResourceEntry 
{
    public string PoolName;
    public string ResourceName;
    public Transform Prefab;
    public int Count;
    public List<GameResourceEntry> ChildEntries;

    public IEnumerable<GameResourceEntry> GetChildEntries()
    {
        // Lets callers iterate without a null check when no children were ever added.
        return ChildEntries ?? Enumerable.Empty<GameResourceEntry>();
    }

    public void AddChild(GameResourceEntry entry)
    {
        if (ChildEntries == null)
        {
            ChildEntries = new List<GameResourceEntry>();
        }

        ChildEntries.Add(entry);
    }

    public void AddChildren(IEnumerable<GameResourceEntry> entries)
    {
        foreach (var entry in entries)
        {
            AddChild(entry);
        }
    }
}

public class GameResourcePoolLoader
{
    private static readonly ILog _logger = LogManager.GetLogger("GameResourcePoolLoader");
    
    private readonly Dictionary<string, Dictionary<string, ResourcePool>> _poolContainer = new Dictionary<string, Dictionary<string, ResourcePool>>();

    public void AddResourceEntry(GameResourceEntry entry)
    {
        AddResourceRecursive(entry, 1);
    }

    public void AddResourceEntries(IEnumerable<GameResourceEntry> entries)
    {
        foreach (var entry in entries)
        {
            AddResourceRecursive(entry, 1);
        }
    }

    private void AddResourceRecursive(GameResourceEntry entry, int parentCount, int loopDepth = 0)
    {
        // Recursion stops past depth 100 and logs the resource name, so a cyclic entry tree cannot
        // recurse without end.
        if (loopDepth > 100)
        {
            _logger.ErrorFormat("GameResourcePoolLoader.AddResourceRecursive 무한 루프 예외 발생, {0}", entry.ResourceName);
            return;
        }

        // Example: an entry with Count 3 whose child has Count 4 adds 3 to its own total and 12 to
        // the child's.
        var count = parentCount * entry.Count;
        var poolName = entry.PoolName;

        Dictionary<string, ResourcePool> pool;
        if (_poolContainer.TryGetValue(poolName, out pool) == false)
        {
            pool = new Dictionary<string, ResourcePool>();
            _poolContainer.Add(poolName, pool);  
        }  

        ResourcePool resourcePool;
        if (pool.TryGetValue(entry.ResourceName, out resourcePool) == false)
        {
            // The prefab is taken from the first entry registered under this resource name; later
            // entries with the same name only add to Count.
            resourcePool = new ResourcePool
            {
                Prefab = entry.Prefab
            };
            pool.Add(entry.ResourceName, resourcePool);
        }

        resourcePool.Count += count;

        foreach (var childEntry in entry.GetChildEntries())
        {
            AddResourceRecursive(childEntry, count, ++loopDepth);
        }
    }

    public void LoadResourcePool()
    {
        foreach (var pool in _poolContainer)
        {
            // The indexer expects a spawn pool with this name to already exist in PoolManager.
            var spawnPool = PoolManager.Pools[pool.Key];

            foreach (var resourcePool in pool.Value)
            {
                var info = resourcePool.Value;
                // A null prefab is logged and skipped, and the other resources still load.
                if (info.Prefab == null)
                {
                    _logger.ErrorFormat("GameResourcePoolLoader.LoadResourcePool 존재하지 않는 리소스, {0}", resourcePool.Key);
                    continue;
                }

                // An existing prefab pool, matched by the prefab's name, is left as it is, and the
                // collected count is not applied to it.
                if (spawnPool.prefabPools.ContainsKey(info.Prefab.name))
                {
                    continue;
                }

                SpawnPoolUtil.CreatePrefabPool(spawnPool, info.Prefab, info.Count);
            }
        }
    }

    private class ResourcePool
    {
        public Transform Prefab;
        public int Count;
    }
}
