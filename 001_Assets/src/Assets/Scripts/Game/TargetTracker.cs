/*
 * Finds Targetable objects near this transform by asking CollisionManager for a box or circle on
 * the x-z plane, offset along the facing direction and capped at NumberOfTargets. Targets builds a
 * list, optionally sorted by distance, and passes it through OnPostSortEvent. AnyTargets runs the
 * same query capped at one hit and only reports whether something was found. Both return nothing
 * when the component is disabled, the count is zero, no layers are set or the shape is None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TargetTracker : MonoBehaviour
{
    /// <summary>
    /// The handler's result is copied with ToList, so it may return a lazy sequence.
    /// </summary>
    public delegate IEnumerable<Targetable> PostSortDelegate(IEnumerable<Targetable> targets);

    public enum PerimeterShapes
    {
        None,
        Box,
        Sphere
    }

    public enum SortingStyles
    {
        None,
        Nearest,
        Farthest
    }

    /// <summary>
    /// The offset is rotated by the facing direction before being added, so (0,0,5) means 5 units
    /// ahead.
    /// </summary>
    private Vector3 _perimeterPositionOffset = Vector3.zero;
    private PerimeterShapes _perimeterShape = PerimeterShapes.Box;
    /// <summary>
    /// A box uses x and z as half-extents and a circle uses x as its radius; y is never read.
    /// </summary>
    private Vector3 _range = Vector3.one;
    private SortingStyles _sortingStyle;
    public CollisionLayer[] TargetLayers;

    private Transform _tf;
    /// <summary>
    /// Passed to the query as the maximum number of results.
    /// </summary>
    public int NumberOfTargets = 1;

    public SortingStyles SortingStyle
    {
        get { return _sortingStyle; }
        set { _sortingStyle = value; }
    }

    public Vector3 Range
    {
        get { return _range; }
        set { _range = value; }
    }

    public PerimeterShapes PerimeterShape
    {
        get { return _perimeterShape; }
        set { _perimeterShape = value; }
    }

    public Vector3 PerimeterPositionOffset
    {
        get { return _perimeterPositionOffset; }
        set { _perimeterPositionOffset = value; }
    }

    protected void Awake()
    {
        _tf = transform;
    }

    public event PostSortDelegate OnPostSortEvent;

    public IEnumerable<Targetable> Targets
    {
        get
        {
            if (!enabled)
            {
                return Enumerable.Empty<Targetable>();
            }

            if (NumberOfTargets == 0)
            {
                return Enumerable.Empty<Targetable>();
            }

            if (TargetLayers == null || TargetLayers.Length == 0)
            {
                return Enumerable.Empty<Targetable>();
            }

            CollisionInfo[] cachedTargets;
            int numCachedTargets;

            if (PerimeterShape == PerimeterShapes.Box)
            {
                var boxCenter = _tf.position + Quaternion.LookRotation(_tf.forward)*PerimeterPositionOffset;
                float minX = boxCenter.x - Range.x;
                // The query's Y axis holds world z. A centre of (10,0,20) with range (2,1,3) gives
                // x 8..12 and z 17..23.
                float minY = boxCenter.z - Range.z;
                float maxX = boxCenter.x + Range.x;
                float maxY = boxCenter.z + Range.z;

                CollisionManager.QueryByBox(TargetLayers, minX, minY, maxX, maxY, NumberOfTargets, CollisionPredicate.TargetablePredicate, out cachedTargets, out numCachedTargets);
            }
            else if (PerimeterShape == PerimeterShapes.Sphere)
            {
                var boxCenter = _tf.position + Quaternion.LookRotation(_tf.forward)*PerimeterPositionOffset;
                // Circle radius is Range.x; a sphere shape ignores the y and z of Range.
                CollisionManager.QueryByCircle(TargetLayers, boxCenter.x, boxCenter.z, Range.x, NumberOfTargets, CollisionPredicate.TargetablePredicate, out cachedTargets, out numCachedTargets);
            }
            else
            {
                return Enumerable.Empty<Targetable>();
            }

            var newTargets = new List<Targetable>();

            // Only the first numCachedTargets entries of the returned array are read.
            for (int i = 0; i < numCachedTargets; i++)
            {
                var info = cachedTargets[i];
                var targetable = info.Targetable;
                newTargets.Add(targetable);
            }

            switch (SortingStyle)
            {
                case SortingStyles.Nearest:
                    // OrderBy is stable, so targets at equal distance keep the query's order.
                    newTargets = newTargets.OrderBy(t => Vector3.Distance(t.transform.position, _tf.position)).ToList();
                    break;
                case SortingStyles.Farthest:
                    newTargets = newTargets.OrderByDescending(t => Vector3.Distance(t.transform.position, _tf.position)).ToList();
                    break;
            }

            // If several handlers subscribe, only the last handler's result is returned.
            return OnPostSortEvent != null ? OnPostSortEvent(newTargets).ToList() : newTargets;
        }
    }

    public bool AnyTargets()
    {
        if (!enabled)
        {
            return false;
        }

        if (NumberOfTargets == 0)
        {
            return false;
        }

        if (TargetLayers == null || TargetLayers.Length == 0)
        {
            return false;
        }

        CollisionInfo[] cachedTargets;
        int numCachedTargets;

        if (PerimeterShape == PerimeterShapes.Box)
        {
            var boxCenter = _tf.position + Quaternion.LookRotation(_tf.forward)*PerimeterPositionOffset;
            float minX = boxCenter.x - Range.x;
            float minY = boxCenter.z - Range.z;
            float maxX = boxCenter.x + Range.x;
            float maxY = boxCenter.z + Range.z;

            // Capping the query at one result is enough for a yes/no answer.
            CollisionManager.QueryByBox(TargetLayers, minX, minY, maxX, maxY, 1, CollisionPredicate.TargetablePredicate, out cachedTargets, out numCachedTargets);
        }
        else if (PerimeterShape == PerimeterShapes.Sphere)
        {
            var boxCenter = _tf.position + Quaternion.LookRotation(_tf.forward)*PerimeterPositionOffset;
            CollisionManager.QueryByCircle(TargetLayers, boxCenter.x, boxCenter.z, Range.x, 1, CollisionPredicate.TargetablePredicate, out cachedTargets, out numCachedTargets);
        }
        else
        {
            return false;
        }

        return numCachedTargets > 0;
    }
}
