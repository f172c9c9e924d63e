// Stand-in for PoolManager (PathologicalGames): named SpawnPools that reuse instances made with Object.Instantiate,
// deactivating them on Despawn and reactivating them on Spawn (with OnSpawned/OnDespawned messages).
// A pool asked for by name is created on first use, as the scene would have held it.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                // An unknown name, or a pool whose object was destroyed, gets a new pool here;
                // PoolManager throws KeyNotFoundException for a name it does not hold.
                if (!_pools.TryGetValue(key, out pool) || pool == null)
                {
                    pool = new GameObject(key).AddComponent<SpawnPool>();
                    pool.poolName = key;
                    _pools[key] = pool;
                }
                return pool;
            }
        }
    }

    public class PrefabPool
    {
        internal readonly Transform prefab;
        /// <summary>
        /// preloadAmount is never read in this stub; PoolManager makes that many inactive instances
        /// when the prefab pool is created.
        /// </summary>
        public int preloadAmount = 1;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    public class PrefabsDict
    {
        readonly Dictionary<string, Transform> _prefabs = new Dictionary<string, Transform>();
        readonly SpawnPool _pool;

        internal PrefabsDict(SpawnPool pool)
        {
            _pool = pool;
        }

        // A prefab the pool was never given stands in as a blank placeholder (missing art).
        public Transform this[string key]
        {
            get
            {
                Transform prefab;
                if (!_prefabs.TryGetValue(key, out prefab))
                {
                    Debug.LogWarning("PoolManager: pool " + _pool.poolName + " has no prefab " + key + "; using a blank placeholder");
                    // The prefab comes from Resources.Load under the same key and is registered
                    // only when it loads; otherwise null is returned, nothing is cached and the
                    // warning repeats on the next lookup. PoolManager throws KeyNotFoundException
                    // for a prefab name the pool was never given.
                    prefab = Resources.Load<Transform>(key);
                    if (prefab != null)
                    {
                        _pool.CreatePrefabPool(new PrefabPool(prefab));
                        _prefabs[key] = prefab;
                    }
                }
                return prefab;
            }
        }

        public bool TryGetValue(string key, out Transform prefab)
        {
            return _prefabs.TryGetValue(key, out prefab);
        }

        internal void Add(string key, Transform prefab)
        {
            _prefabs[key] = prefab;
        }
    }

    public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
    {
        internal string poolName = "";
        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
        readonly List<PrefabPool> _allPools = new List<PrefabPool>();
        readonly List<Transform> _spawned = new List<Transform>();
        PrefabsDict _prefabs;

        public PrefabsDict prefabs
        {
            get { return _prefabs ?? (_prefabs = new PrefabsDict(this)); }
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            var name = prefabPool.prefab.name;
            _allPools.Add(prefabPool);
            if (!prefabPools.ContainsKey(name))
            {
                prefabPools[name] = prefabPool;
                prefabs.Add(name, prefabPool.prefab);
            }
        }

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabs[prefabName]);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity, null);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, null);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var prefabPool = FindPrefabPool(prefab);
            Transform inst = null;
            while (prefabPool.despawned.Count > 0 && inst == null)
            {
                inst = prefabPool.despawned[prefabPool.despawned.Count - 1];
                prefabPool.despawned.RemoveAt(prefabPool.despawned.Count - 1);
            }
            if (inst == null)
            {
                inst = Instantiate(prefab, pos, rot);
                inst.name = prefab.name + (prefabPool.spawned.Count + 1).ToString("000");
            }
            inst.parent = parent != null ? parent : transform;
            inst.position = pos;
            inst.rotation = rot;
            prefabPool.spawned.Add(inst);
            _spawned.Add(inst);
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            var prefabPool = FindSpawner(instance);
            if (prefabPool == null)
            {
                Debug.LogWarning("PoolManager: " + instance.name + " was not spawned by pool " + poolName);
                return;
            }
            prefabPool.spawned.Remove(instance);
            _spawned.Remove(instance);
            prefabPool.despawned.Add(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
            instance.parent = transform;
            instance.gameObject.SetActive(false);
        }

        public bool IsSpawned(Transform instance)
        {
            return _spawned.Contains(instance);
        }

        public GameObject GetPrefab(GameObject instance)
        {
            var prefabPool = instance == null ? null : FindSpawner(instance.transform);
            return prefabPool == null ? null : prefabPool.prefab.gameObject;
        }

        public IEnumerator<Transform> GetEnumerator()
        {
            _spawned.RemoveAll(t => t == null);
            return new List<Transform>(_spawned).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        PrefabPool FindPrefabPool(Transform prefab)
        {
            foreach (var p in _allPools)
            {
                if (p.prefab == prefab)
                {
                    return p;
                }
            }
            var created = new PrefabPool(prefab);
            CreatePrefabPool(created);
            return created;
        }

        PrefabPool FindSpawner(Transform instance)
        {
            foreach (var p in _allPools)
            {
                if (p.spawned.Contains(instance))
                {
                    return p;
                }
            }
            return null;
        }
    }
}
