/*
 * Keeps six CollisionWorld grids, one per CollisionLayer value, all built with the same bounds.
 * Init must run before any other call, and after Destroy the grids are gone. Instances are created
 * in their layer's world and subscribed to boundary hits. Those hits reach the object's
 * GameControlObject only while the object is spawned in the InGameObject pool. Every query writes
 * into one shared static array and returns that array, so callers must read results before the
 * next query overwrites them. The dev test switch turns queries and moves into no-ops.
 */
using System;
using UnityEngine;
using PathologicalGames;

public static class CollisionManager
{
	// 캐시 가능갯수(결과로 리턴하는 최대 갯수) 
	private const int MaxCacheCount = 1024;

	// 충돌계산을 위한 CollisionWorld 목록
	static CollisionWorld[] _worlds;

	// 결과로 사용하는 캐쉬
	static readonly CollisionInfo[] _resultCache = new CollisionInfo[MaxCacheCount];

	// 전역 초기화
	public static void Init(float x0, float y0, float x1, float y1, float segmentScale, int segmentShift)
	{
		// Six worlds are created, and layers are cast to int to index them, so every
		// CollisionLayer passed in later must have a value from 0 to 5.
		_worlds = new CollisionWorld[6];
		for (int i = 0; i < 6; ++i)
		{
			_worlds[i] = new CollisionWorld(x0, y0, x1, y1, segmentScale, segmentShift);
		}
	}

	// 전역 정리
	public static void Destroy()
	{
		// After this, any query or instance call dereferences a null array and throws until Init
		// runs again.
		_worlds = null;
	}


	// Query (Box, Layer 배열로)
	public static void QueryByBox(CollisionLayer[] layers, CollisionBounds bounds, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		// With the dev test switch on, queries report no hits and hand back a null array, so
		// callers must check resultCount before touching results.
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		// A negative or oversized limit falls back to the full cache of 1024; for example,
		// maxCount -1 becomes 1024.
		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		// 지정된 레이어에서 충돌체를 찾아서 합침
		resultCount = 0;
		for (int i = 0; i < layers.Length; ++i)
		{
			// Each layer writes after the hits already gathered and may fill only the remaining
			// budget: with maxCount 10 and 4 hits from the first layer, the second writes from
			// index 4 with a limit of 6.
			int count = _worlds[(int)layers[i]].QueryByBox(bounds, condition, _resultCache, resultCount, maxCount);
			resultCount += count;
			maxCount -= count;

			// Once the budget is used up, later layers are not searched, so layer order decides
			// which hits are kept.
			if (maxCount <= 0)
			{
				break;
			}
		}
		// The shared cache itself is returned; entries past resultCount may still hold data from
		// earlier queries.
		results = _resultCache;
	}

	// Query (Box, Layer 배열로)
	public static void QueryByBox(CollisionLayer[] layers, float x0, float y0, float x1, float y1, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		// 지정된 레이어에서 충돌체를 찾아서 합침
		resultCount = 0;
		for (int i = 0; i < layers.Length; ++i)
		{
			int count = _worlds[(int)layers[i]].QueryByBox(x0, y0, x1, y1, condition, _resultCache, resultCount, maxCount);
			resultCount += count;
			maxCount -= count;

			if (maxCount <= 0)
			{
				break;
			}
		}
		results = _resultCache;
	}

	// Query (Box, Layer 하나로)
	public static void QueryByBox(CollisionLayer layer, CollisionBounds bounds, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		// Single-layer queries write from index 0, so they overwrite any earlier results in the
		// shared cache.
		resultCount = _worlds[(int)layer].QueryByBox(bounds, condition, _resultCache, 0, maxCount);
		results = _resultCache;
	}

	// Query (Box, Layer 하나로)
	public static void QueryByBox(CollisionLayer layer, float x0, float y0, float x1, float y1, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		resultCount = _worlds[(int)layer].QueryByBox(x0, y0, x1, y1, condition, _resultCache, 0, maxCount);
		results = _resultCache;
	}


	// Query (Circle, Layer 배열로)
	public static void QueryByCircle(CollisionLayer[] layers, float cx, float cy, float radius, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		resultCount = 0;
		for (int i = 0; i < layers.Length; ++i)
		{
			int count = _worlds[(int)layers[i]].QueryByCircle(cx, cy, radius, condition, _resultCache, resultCount, maxCount);
			resultCount += count;
			maxCount -= count;

			if (maxCount <= 0)
			{
				break;
			}
		}
		results = _resultCache;
	}

	// Query (Circle, Layer 하나로)
	public static void QueryByCircle(CollisionLayer layer, float cx, float cy, float radius, int maxCount, Func<CollisionInfo, bool> condition, out CollisionInfo[] results, out int resultCount)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			results = null;
			resultCount = 0;
			return;
		}

		if (maxCount < 0 || maxCount > MaxCacheCount)
		{
			maxCount = MaxCacheCount;
		}

		resultCount = _worlds[(int)layer].QueryByCircle(cx, cy, radius, condition, _resultCache, 0, maxCount);
		results = _resultCache;
	}


	// 인스턴스 생성/제거
	public static CollisionInstance CreateInstance(CollisionLayer layer, GameObject go, float x, float y, float width, float height, Targetable targetable = null)
	{
		// The info holds the center position and the full size; the world derives integer bounds
		// and segment cells from it on Create.
		var tmp = new CollisionInfo() { Go = go, Targetable = targetable, X = x, Y = y, Width = width, Height = height };
		var e = _worlds[(int)layer].Create(tmp);
		var inst = new CollisionInstance(layer, e);
		// Boundary hits raised by the world during SetPosition reach OnHitBoundary below through
		// this subscription.
		inst.Entity.OnHitBoundaryEvent += OnHitBoundary;
		return inst;
	}
	public static void DeleteInstance(CollisionInstance inst)
	{
		// Unlike moves and queries, deletion is not skipped in dev test mode, so the entity leaves
		// its segments either way.
		_worlds[(int)inst.Layer].Destroy(inst.Entity);
	}

	// 인스턴스의 위치/사이즈를 변경
	public static void SetPosition(this CollisionInstance inst, float x, float y)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			return;
		}

		_worlds[(int)inst.Layer].SetPosition(inst.Entity, x, y);
	}
	public static void SetPosition(this CollisionInstance inst, Vector3 pos)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			return;
		}

		// The 3D position is projected onto the X/Z plane: pos.z becomes the collision Y
		// coordinate.
		_worlds[(int)inst.Layer].SetPosition(inst.Entity, pos.x, pos.z);
	}
	public static void SetSize(this CollisionInstance inst, float width, float height)
	{
		if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.DisableCollision)
		{
			return;
		}

		// Size is stored first, then the position is set again to its current value so the world
		// recomputes bounds and segment membership with the new size.
		inst.Entity.Info.Width = width;
		inst.Entity.Info.Height = height;
		_worlds[(int)inst.Layer].SetPosition(inst.Entity, inst.Entity.Info.X, inst.Entity.Info.Y);
	}

	static void OnHitBoundary(GameObject go, CollisionBoundaryDirection direction)
	{
		var transform = go.transform;
		var pool = PoolManager.Pools["InGameObject"];
		// Objects not currently spawned from the InGameObject pool are ignored, so a boundary hit
		// on a despawned object does nothing.
		if (pool.IsSpawned(transform) == false)
		{
			return;
		}

		// Objects without a GameControlObject component get no notification.
		var controlObject = go.GetComponent<GameControlObject>();
		if (controlObject != null)
		{
			controlObject.OnHitBoundary(direction);
		}
	}
}
