/*
 * Stores layout arrays for world map regions, keyed by region id or by region type, and reads each
 * array by fixed slot: 0 sprite position, 1 sprite size, 2 center offset, 3 name position, then
 * pairs of collider center and size. Each public getter passes a slot parser to GetData. GetData
 * finds the array and returns default(T) when no table has the key. Thunder positions are only
 * converted to Vector3.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class WorldMapRegionData
{
    /// <summary>
    /// Id-keyed arrays, searched before SuperiorPositions; every array here and in the other tables
    /// uses the slot layout read by the parsers below.
    /// </summary>
    public Dictionary<int, Vector2i[]> NormalPositions;
    public Dictionary<RegionType, Vector2i[]> TypePositions;
    public Dictionary<int, Vector2i[]> SuperiorPositions;
    public Vector2i[] ThunderPositions;

    private static Vector3 ConvertToVector3(Vector2i vec)
    {
        // Z is left at zero, so all converted positions and sizes lie in the XY plane.
        return new Vector3(vec.X, vec.Y);
    }

    private Vector3 ParseSpritePosition(Vector2i[] raw)
    {
        return ConvertToVector3(raw[0]);
    }

    private Vector2i ParseSpriteSize(Vector2i[] raw)
    {
        return raw[1];
    }

    private Vector3 ParseCenterOffset(Vector2i[] raw)
    {
        return ConvertToVector3(raw[2]);
    }

    private Vector3 ParseNamePosition(Vector2i[] raw)
    {
        return ConvertToVector3(raw[3]);
    }

    private ColliderData[] ParseColliderData(Vector2i[] raw)
    {
        List<ColliderData> colliderData = new List<ColliderData>();
        // Pairs start at slot 4, and the bound Length - 1 drops a trailing unpaired entry: length
        // 9 gives j = 4 and 6, so two colliders, and raw[8] is ignored. Length 4 or 5 gives an
        // empty array.
        for (int j = 4; j < raw.Length - 1; j += 2)
        {
            colliderData.Add(new ColliderData()
            {
                Center = ConvertToVector3(raw[j]),
                Size = ConvertToVector3(raw[j + 1])
            });
        }
        return colliderData.ToArray();
    }

    private T GetData<T>(int regionId, System.Func<Vector2i[], T> parser)
    {
        // A region id present in both tables resolves to its NormalPositions entry. An id in
        // neither yields default(T), which is Vector3.zero for positions and null for the collider
        // array.
        if (NormalPositions.ContainsKey(regionId))
        {
            return parser(NormalPositions[regionId]);
        }
        else if (SuperiorPositions.ContainsKey(regionId))
        {
            return parser(SuperiorPositions[regionId]);
        }
        else
        {
            return default(T);
        }
    }

    /// <summary>
    /// Type lookups use only TypePositions and return default(T) on a missing type.
    /// </summary>
    private T GetData<T>(RegionType regionType, System.Func<Vector2i[], T> parser)
    {
        if (TypePositions.ContainsKey(regionType))
        {
            return parser(TypePositions[regionType]);
        }
        else
        {
            return default(T);
        }
    }

    public Vector3 GetSpritePosition(int regionId)
    {
        return GetData(regionId, ParseSpritePosition);
    }

    public Vector2i GetSpriteSize(int regionId)
    {
        return GetData(regionId, ParseSpriteSize);
    }

    public Vector3 GetCenterOffset(int regionId)
    {
        return GetData(regionId, ParseCenterOffset);
    }

    public Vector3 GetNamePosition(int regionId)
    {
        return GetData(regionId, ParseNamePosition);
    }

    public Vector3 GetSpritePosition(RegionType regionType)
    {
        return GetData(regionType, ParseSpritePosition);
    }

    public Vector2i GetSpriteSize(RegionType regionType)
    {
        return GetData(regionType, ParseSpriteSize);
    }

    public Vector3 GetCenterOffset(RegionType regionType)
    {
        return GetData(regionType, ParseCenterOffset);
    }

    public Vector3 GetNamePosition(RegionType regionType)
    {
        return GetData(regionType, ParseNamePosition);
    }

    public ColliderData[] GetColliderData(int regionId)
    {
        return GetData(regionId, ParseColliderData);
    }

    public ColliderData[] GetColliderData(RegionType regionType)
    {
        return GetData(regionType, ParseColliderData);
    }

    public Vector3[] GetThunderPositions()
    {
        return ThunderPositions.Select(ConvertToVector3).ToArray();
    }
}

public class ColliderData
{
    public Vector3 Center;
    public Vector3 Size;
}
