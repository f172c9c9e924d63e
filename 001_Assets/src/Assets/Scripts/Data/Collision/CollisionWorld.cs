/*
 * Splits a rectangular area into a grid of equal square segments and records which segments each
 * entity's box touches, so a query visits only entities in the segments its own box covers. World
 * coordinates are shifted so the area's lower corner sits at zero and then scaled into integer
 * units. Shifting those units right by segmentShift gives a segment index. Moving an entity
 * rebuilds its segment list only when its segment range changes, and reports when its box leaves
 * the area. A per-query stamp keeps an entity that lies in several segments from being returned
 * twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 충돌계산을 수행하는 세상 (Box flat)
/// 세그먼트 단위로 나누어서 세그먼트에 있는 유닛들만 비교하는 방식이다.
/// </summary>
public class CollisionWorld
{
	// Segment (Segment Boundary)
	public class Segment
	{
		public int X0;
		public int Y0;
		public int X1;
		public int Y1;
		/// <summary>
		/// Holds only enabled entities; SetEnable and Destroy remove entries, and UpdateSegment and
		/// SetEnable add them.
		/// </summary>
		public List<Entity> Entities = new List<Entity>();
	}

	// 충돌체 Entity (Info + Boundary + Segment)
	public class Entity
	{
		public CollisionInfo Info;
		/// <summary>
		/// Stamp of the last query that visited this entity; it starts at 0 while query stamps
		/// start at 1, so a fresh entity is never skipped.
		/// </summary>
		public int HitCache;

		/// <summary>
		/// A disabled entity keeps its Segments list but is absent from those segments' Entities,
		/// so queries cannot see it.
		/// </summary>
		public bool Enabled = true;
		public event CollisionCallbackDelegate OnHitBoundaryEvent;

		/// <summary>
		/// Every segment covered by the entity's current bounds, whether enabled or not.
		/// </summary>
		public List<Segment> Segments = new List<Segment>();

		public void SetEnable(bool enable)
		{
			// 새로 화성화 된 경우 segment에 다시 등록 해준다.
			if (Enabled == false && enable == true)
			{
				// Only a real change of state touches the segments, so repeating the current value
				// never adds the entity to a segment twice.
				for (int i = 0; i < Segments.Count; ++i)
				{
					var segment = Segments[i];
					segment.Entities.Add(this);
				}
			}

			// 새로 비화성화 된 경우 segment에서 제거 해준다.
			if (Enabled == true && enable == false)
			{
				for (int i = 0; i < Segments.Count; ++i)
				{
					var segment = Segments[i];
					segment.Entities.Remove(this);
				}
			}

			Enabled = enable;
		}

		public void OnHitBoundary(CollisionBoundaryDirection direction)
		{
			if (OnHitBoundaryEvent != null)
			{
				// Listeners receive the entity's GameObject, not the entity.
				OnHitBoundaryEvent(Info.Go, direction);
			}
		}
	}


	// 작은 구획(세그먼트)들이 소속된 배열
	Segment[] _segments = null;

	// 전체 영역(x0/y0 ~ x1/y1)을 세그먼트 분할 했을 때 한개의 구획에 해당하는 범위
	int _x0;
	int _y0;
	int _x1;
	int _y1;
	float _segmentScale;
	/// <summary>
	/// Added to world coordinates so the area's lower-left corner maps to 0.
	/// </summary>
	float _segmentOffsetX;
	float _segmentOffsetY;
	/// <summary>
	/// Segment side length is 2^_segmentShift integer units.
	/// </summary>
	int _segmentShift;
	int _segmentCountX;
	int _segmentCountY;
	Rect _realRect;

	// hit 캐시
	int _hitCache;
	/// <summary>
	/// Raised by UpdateSegment and lowered by Destroy; queries return 0 at once while it is 0.
	/// </summary>
	int _entityCount;

	// 생성자
	public CollisionWorld(float x0, float y0, float x1, float y1, float segmentScale, int segmentShift)
	{
		Init(x0, y0, x1, y1, segmentScale, segmentShift);
	}

	// 세그먼트 보기
	public IEnumerable<Segment> Segments { get { return _segments; } }

	// 초기화
	public void Init(float x0, float y0, float x1, float y1, float segmentScale, int segmentShift)
	{
		// 초기화
		_segmentScale = segmentScale;
		// Example: x0 -10, x1 10, scale 10 and shift 4 give an offset of 10, _x0 0 and _x1 200.
		_segmentOffsetX = 0f - x0;
		_segmentOffsetY = 0f - y0;
		_segmentShift = segmentShift;
		_x0 = (int)((x0 + _segmentOffsetX) * _segmentScale);
		_y0 = (int)((y0 + _segmentOffsetY) * _segmentScale);
		_x1 = (int)((x1 + _segmentOffsetX) * _segmentScale);
		_y1 = (int)((y1 + _segmentOffsetY) * _segmentScale);
		// Continuing the example: 200 units split into cells of 16 give CeilToInt(12.5) = 13
		// columns, the last only partly inside the area.
		_segmentCountX = Mathf.CeilToInt((x1 - x0) * _segmentScale / Mathf.Pow(2.0f, _segmentShift));
		_segmentCountY = Mathf.CeilToInt((y1 - y0) * _segmentScale / Mathf.Pow(2.0f, _segmentShift));
		// Segments are stored row by row at index sy * _segmentCountX + sx.
		_segments = new Segment[_segmentCountX * _segmentCountY];
		for (int sy = 0; sy < _segmentCountY; ++sy)
		{
			for (int sx = 0; sx < _segmentCountX; ++sx)
			{
				_segments[sy * _segmentCountX + sx] = new Segment();
			}
		}
		_entityCount = 0;

		// 실제 좌표 기준의 전체 영역
		_realRect = Rect.MinMaxRect(x0, y0, x1, y1);
	}

	// Entity 를 생성한다.
	public Entity Create(CollisionInfo info)
	{
		// Bounds must be computed before UpdateSegment, which reads the segment range from them.
		var e = new Entity() { Info = info };
		UpdateBounds(e.Info);
		UpdateSegment(e);
		return e;
	}

	// 충돌 정보에 바운드 정보를 갱신 한다.
	void UpdateBounds(CollisionInfo info)
	{
		// Box
		GetSegmentBounds(info.X - info.Width * 0.5f, info.Y - info.Height * 0.5f, info.X + info.Width * 0.5f, info.Y + info.Height * 0.5f, ref info.Bounds);
	}

	// x0/y0 x1/y1 좌표에 대해 가질 수 있는 최대/최소 세그먼트(SmX0 ...)를 갱신한다.
	void GetSegmentBounds(float x0, float y0, float x1, float y1, ref CollisionBounds bounds)
	{
		// X1/Y1/X2/Y2
		bounds.X0 = (int)((x0 + _segmentOffsetX) * _segmentScale);
		// The int cast truncates toward zero, so in the example x -10.05 gives -0.5 units, which
		// becomes 0 and still counts as inside the area.
		bounds.Y0 = (int)((y0 + _segmentOffsetY) * _segmentScale);
		bounds.X1 = (int)((x1 + _segmentOffsetX) * _segmentScale);
		bounds.Y1 = (int)((y1 + _segmentOffsetY) * _segmentScale);

		// 세그먼트
		bounds.SmX0 = Mathf.Min(Mathf.Max(bounds.X0 >> _segmentShift, 0), _segmentCountX - 1);
		// Coordinates outside the area clamp to the edge cells: x -10.5 gives -5 units, -5 >> 4 =
		// -1, which is clamped to column 0.
		bounds.SmY0 = Mathf.Min(Mathf.Max(bounds.Y0 >> _segmentShift, 0), _segmentCountY - 1);
		bounds.SmX1 = Mathf.Min(Mathf.Max(bounds.X1 >> _segmentShift, 0), _segmentCountX - 1);
		bounds.SmY1 = Mathf.Min(Mathf.Max(bounds.Y1 >> _segmentShift, 0), _segmentCountY - 1);
	}

	/// <summary>
	/// Same conversion as GetSegmentBounds, returned through out parameters for query boxes that
	/// are not stored on an entity.
	/// </summary>
	void GetSegmentBound(float x0, float y0, float x1, float y1, out int ix0, out int iy0, out int ix1, out int iy1, out int sx0, out int sy0, out int sx1, out int sy1)
	{
		// X1/Y1/X2/Y2
		ix0 = (int)((x0 + _segmentOffsetX) * _segmentScale);
		iy0 = (int)((y0 + _segmentOffsetY) * _segmentScale);
		ix1 = (int)((x1 + _segmentOffsetX) * _segmentScale);
		iy1 = (int)((y1 + _segmentOffsetY) * _segmentScale);

		// 세그먼트
		sx0 = Mathf.Min(Mathf.Max(ix0 >> _segmentShift, 0), _segmentCountX - 1);
		sy0 = Mathf.Min(Mathf.Max(iy0 >> _segmentShift, 0), _segmentCountY - 1);
		sx1 = Mathf.Min(Mathf.Max(ix1 >> _segmentShift, 0), _segmentCountX - 1);
		sy1 = Mathf.Min(Mathf.Max(iy1 >> _segmentShift, 0), _segmentCountY - 1);
	}

	// Entity에 대해 세그먼트 충돌 목록을 만든다.
	void UpdateSegment(Entity e)
	{
		// Adds the entity to every cell in its clamped range; e.Segments is not cleared here, so
		// re-registering needs Destroy first, as SetPosition does.
		for (int sy = e.Info.Bounds.SmY0; sy <= e.Info.Bounds.SmY1; ++sy)
		{
			for (int sx = e.Info.Bounds.SmX0; sx <= e.Info.Bounds.SmX1; ++sx)
			{
				Segment segment = _segments[sy * _segmentCountX + sx];
				e.Segments.Add(segment);

				// Disabled entities still record their cells so SetEnable can add them back later.
				if (e.Enabled)
				{
					segment.Entities.Add(e);
				}
			}
		}

		_entityCount++;
	}

	// Entity를 파괴 한다.
	public void Destroy(Entity e)
	{
		// For a disabled entity the segments no longer list it, and Remove leaves them unchanged.
		for (int i = 0; i < e.Segments.Count; ++i)
		{
			Segment segment = e.Segments[i];
			segment.Entities.Remove(e);
		}
		e.Segments.Clear();
		// SetPosition also runs this, paired with the increment in UpdateSegment, so the count
		// stays balanced.
		_entityCount--;
	}

	// Entity의 위치 / 크기 갱신
	public void SetPosition(Entity e, float x, float y)
	{
		e.Info.X = x;
		e.Info.Y = y;

		CollisionBounds oldBounds = e.Info.Bounds;
		UpdateBounds(e.Info);
		// Membership is rebuilt only when the clamped cell range changes; a move within the same
		// cells just updates the bounds.
		if (oldBounds.SmX0 != e.Info.Bounds.SmX0 || oldBounds.SmY0 != e.Info.Bounds.SmY0 || oldBounds.SmX1 != e.Info.Bounds.SmX1 || oldBounds.SmY1 != e.Info.Bounds.SmY1)
		{
			Destroy(e);
			UpdateSegment(e);
		}

		// One side at most is reported per call, checked left, down, right, up. It is reported
		// again on every call while the box stays outside, and disabled entities report nothing.
		if (e.Enabled)
		{
			// The comparison is in integer units: X0 below _x0 means the box's left edge crossed
			// the area's left edge.
			if (e.Info.Bounds.X0 < _x0)
			{
				e.OnHitBoundary(CollisionBoundaryDirection.Left);
			}
			else if (e.Info.Bounds.Y0 < _y0)
			{
				e.OnHitBoundary(CollisionBoundaryDirection.Down);
			}
			else if (e.Info.Bounds.X1 > _x1)
			{
				e.OnHitBoundary(CollisionBoundaryDirection.Right);
			}
			else if (e.Info.Bounds.Y1 > _y1)
			{
				e.OnHitBoundary(CollisionBoundaryDirection.Up);
			}
		}
	}

	// 충돌체 대상 쿼리 - 사각 영역 
	public int QueryByBox(int ix0, int iy0, int ix1, int iy1, int sx0, int sy0, int sx1, int sy1, Func<CollisionInfo, bool> condition, CollisionInfo[] result, int offset, int count)
	{
		// A count of 0 leaves no room for results, so nothing is visited.
		if (_entityCount == 0)
		{
			return 0;
		}

		if (count == 0)
		{
			return 0;
		}

		// 파라미터 체크 (디버깅 용)
		CheckParamValidation(sx0, sy0, sx1, sy1, result, offset, count);

		// 캐쉬 값을 늘린다. 1~이다.
		_hitCache++;
		// The stamp wraps after 0x00010000 back to 1, never 0, so it cannot equal the starting
		// HitCache of new entities.
		if (_hitCache > 0x00010000)
		{
			_hitCache = 1;
		}

		// 중복 판정을 걸려낸 상태로, 충돌계산을 하여, 결과 리턴
		int returnCount = 0;
		for (int sy = sy0; sy <= sy1; ++sy)
		{
			for (int sx = sx0; sx <= sx1; ++sx)
			{
				Segment s = _segments[sy * _segmentCountX + sx];
				for (int i = 0; i < s.Entities.Count; ++i)
				{
					Entity e = s.Entities[i];
					// An entity spanning several cells is stamped on its first visit and skipped
					// in the others, so it is tested at most once per query.
					if (e.HitCache != _hitCache)
					{
						e.HitCache = _hitCache;
					}
					else
					{
						continue;
					}

					// Inclusive integer overlap: boxes that share only an edge unit count as
					// touching.
					if (e.Info.Bounds.X0 <= ix1 && e.Info.Bounds.Y0 <= iy1 && e.Info.Bounds.X1 >= ix0 && e.Info.Bounds.Y1 >= iy0)
					{
						// 충돌체 컨디션 검사
						if (condition != null && condition(e.Info) == false)
						{
							// A rejected entity stays stamped, so it is not reconsidered in
							// another cell.
							continue;
						}

						// Results are written after offset, which lets the manager append hits
						// from several worlds into one array.
						result[offset + returnCount] = e.Info;
						returnCount += 1;
						// The query stops once the limit is reached, so which entities come back
						// depends on cell order and insertion order.
						if (returnCount >= count)
						{
							return returnCount;
						}
					}
				}
			}
		}
		return returnCount;
	}

	// 충돌체 대상 쿼리 - 사각 영역 
	public int QueryByBox(CollisionBounds bounds, Func<CollisionInfo, bool> condition, CollisionInfo[] result, int offset, int count)
	{
		// Takes bounds already converted to units and cells, such as an entity's own Info.Bounds.
		return QueryByBox(bounds.X0, bounds.Y0, bounds.X1, bounds.Y1, bounds.SmX0, bounds.SmY0, bounds.SmX1, bounds.SmY1, condition, result, offset, count);
	}

	// 충돌체 대상 쿼리 - 사각 영역 
	public int QueryByBox(float x0, float y0, float x1, float y1, Func<CollisionInfo, bool> condition, CollisionInfo[] result, int offset, int count)
	{
		if (_entityCount == 0)
		{
			return 0;
		}

		if (count == 0)
		{
			return 0;
		}

		// 영역 구하기
		int ix0, iy0, ix1, iy1, sx0, sy0, sx1, sy1;
		// Only the segment indexes are clamped; the unit box is not, so the overlap test uses the
		// query's true extent.
		GetSegmentBound(x0, y0, x1, y1, out ix0, out iy0, out ix1, out iy1, out sx0, out sy0, out sx1, out sy1);

		// 쿼리
		return QueryByBox(ix0, iy0, ix1, iy1, sx0, sy0, sx1, sy1, condition, result, offset, count);
	}

	// 충돌체 대상 쿼리 - 원형 영역 대상 
	public int QueryByCircle(float cx, float cy, float radius, int ix0, int iy0, int ix1, int iy1, int sx0, int sy0, int sx1, int sy1, Func<CollisionInfo, bool> condition, CollisionInfo[] result, int offset, int count)
	{
		if (_entityCount == 0)
		{
			return 0;
		}

		if (count == 0)
		{
			return 0;
		}

		// 캐쉬 값을 늘린다. 1~이다.
		_hitCache++;
		if (_hitCache > 0x00010000)
		{
			_hitCache = 1;
		}

		// 중복 판정을 걸려낸 상태로, 충돌계산을 하여, 결과 리턴
		int returnCount = 0;
		for (int sy = sy0; sy <= sy1; ++sy)
		{
			for (int sx = sx0; sx <= sx1; ++sx)
			{
				Segment s = _segments[sy * _segmentCountX + sx];
				for (int i = 0; i < s.Entities.Count; ++i)
				{
					Entity e = s.Entities[i];
					if (e.HitCache != _hitCache)
					{
						e.HitCache = _hitCache;
					}
					else
					{
						continue;
					}

					// Testing against the circle's bounding square is a cheap filter before the
					// distance check.
					if (e.Info.Bounds.X0 <= ix1 && e.Info.Bounds.Y0 <= iy1 && e.Info.Bounds.X1 >= ix0 && e.Info.Bounds.Y1 >= iy0)
					{
						float dx = e.Info.X - cx;
						float dy = e.Info.Y - cy;
						float distanceSq = (dx * dx + dy * dy);
						// Example: query radius 2 and entity Width 1 at a center distance of 2.5
						// give sumRadius 3, and 6.25 <= 9, so it hits; Width serves as the
						// entity's radius.
						float sumRadius = (radius + e.Info.Width); // 충돌체 자신의 반지름도 판정에 포함한다.
						if (distanceSq <= sumRadius * sumRadius)
						{
							// 충돌체 컨디션 검사
							if (condition != null && condition(e.Info) == false)
							{
								continue;
							}

							result[offset + returnCount] = e.Info;
							returnCount += 1;
							if (returnCount >= count)
							{
								return returnCount;
							}
						}
					}
				}
			}
		}
		return returnCount;
	}

	// 충돌체 대상 쿼리 - 원형 영역 대상 
	public int QueryByCircle(float cx, float cy, float radius, Func<CollisionInfo, bool> condition, CollisionInfo[] result, int offset, int count)
	{
		if (_entityCount == 0)
		{
			return 0;
		}

		if (count == 0)
		{
			return 0;
		}

		// 원형 쿼리를 위한 바운드 처리
		float x0 = cx - radius;
		// The circle's bounding square selects the cells and the filter box.
		float y0 = cy - radius;
		float x1 = cx + radius;
		float y1 = cy + radius;

		// 영역 구하기
		int ix0, iy0, ix1, iy1, sx0, sy0, sx1, sy1;
		GetSegmentBound(x0, y0, x1, y1, out ix0, out iy0, out ix1, out iy1, out sx0, out sy0, out sx1, out sy1);

		// 쿼리
		return QueryByCircle(cx, cy, radius, ix0, iy0, ix1, iy1, sx0, sy0, sx1, sy1, condition, result, offset, count);
	}

	// 디버깅용 기즈모 생성
	public void CreateGizmo(bool isDrawRegion, Color drawColor)
	{
		// Each call adds a new GameObject whose gizmo gets this world, the area and the grid size.
		var go = new GameObject("Gizmo");
		var gizmo = go.AddComponent<CollisionGizmo>();
		gizmo.World = this;
		gizmo.DrawColor = drawColor;
		gizmo.IsDrawRegion = isDrawRegion;
		gizmo.CollisionRegion = new Rect(_realRect);
		gizmo.SliceCountX = _segmentCountX;
		gizmo.SliceCountY = _segmentCountY;
	}

	// 파라미터 체크
	void CheckParamValidation(int sx0, int sy0, int sx1, int sy1, CollisionInfo[] result, int offset, int count)
	{
		// Checks the cell indexes and that offset + count fits inside the result array.
		if (sx0 >= 0 && sx0 < _segmentCountX && sy0 >= 0 && sy0 < _segmentCountY && sx1 >= 0 && sx1 < _segmentCountX && sy1 >= 0 && sy1 < _segmentCountY && result.Length > offset && result.Length >= offset + count)
		{
			return;
		}
		// A failure is only logged, and the query still runs with the same arguments.
		G.Logger.ErrorFormat("Collision Query Parameter Validation fail!, sx0: {0}, sy0: {1}, sx1: {2}, sy1: {3}, resultMaxLength: {4}, offset: {5}, count: {6}", sx0, sy0, sx1, sy1, result.Length, offset, count);
	}
}
