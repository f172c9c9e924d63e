/*
 * Keeps a small pool of prefab instances created as children of this object. Awake tops the pool
 * up to the preload amount with inactive free entries. Spawn reuses a free entry or creates a new
 * one, and Despawn or DespawnAll deactivate entries and return them to the free list. The spawned
 * set lets Despawn refuse any transform this pool did not hand out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Message;

public class GameObjectSmallPool : MonoBehaviour {
	public GameObject Prefab;
    public int PreloadAmount;

	private HashSet<Transform> _spawnedSet = new HashSet<Transform>();
	private List<Transform> _freeList = new List<Transform>();

	public void Awake() {
        int count = _spawnedSet.Count + _freeList.Count;
        if (count < PreloadAmount)
        {
            for (int i = 0; i < PreloadAmount - count; ++i)
            {
                var spawned = Alloc();
                spawned.gameObject.SetActive(false);
                _freeList.Add(spawned);
            }
        }
	}

	Transform Alloc() {
		return NGUITools.AddChild(gameObject, Prefab).transform;
	}

	public Transform Spawn(bool spawnedActive = true) {
		Transform spawned;
		if (_freeList.Any()) {
			// Takes from the front of the list, so freed entries are reused in the order they were
			// returned.
			spawned = _freeList[0];
			_freeList.RemoveAt(0);
		} else {
			spawned = Alloc();
		}
		spawned.gameObject.SetActive(spawnedActive);
		_spawnedSet.Add(spawned);
		return spawned;
	}

	public void Despawn(Transform spawned) {
		if (!_spawnedSet.Remove(spawned)) {
			Debug.LogError("Despawn failed because not mine.");
			return;
		}

		spawned.gameObject.SetActive(false);
		_freeList.Add(spawned);
	}

	public void DespawnAll() {
		foreach (var spawned in _spawnedSet) {
			spawned.gameObject.SetActive(false);
			_freeList.Add(spawned);
		}
		_spawnedSet.Clear();
	}
}
