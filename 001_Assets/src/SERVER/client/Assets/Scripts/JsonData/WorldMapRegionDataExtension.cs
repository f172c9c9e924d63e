/*
 * Applies one region's layout data to a WorldMapRegion, looked up either by region id or by region
 * type. Both public overloads fetch every field from WorldMapRegionData and pass them to one
 * internal method. That method places the region, offsets its sprite, sizes it, stores the name
 * position and adds box colliders to the region button.
 */
using GameCommon.Data;
using UnityEngine;

public static class WorldMapRegionDataExtension
{
    public static void ApplyDataToRegion(this WorldMapRegionData data, WorldMapRegion region, int regionId)
    {
        ApplyDataToRegionInternal(region, data.GetSpritePosition(regionId), data.GetSpriteSize(regionId),
            data.GetCenterOffset(regionId), data.GetNamePosition(regionId), data.GetColliderData(regionId));
    }

    public static void ApplyDataToRegion(this WorldMapRegionData data, WorldMapRegion region, RegionType regionType)
    {
        ApplyDataToRegionInternal(region, data.GetSpritePosition(regionType), data.GetSpriteSize(regionType),
            data.GetCenterOffset(regionType), data.GetNamePosition(regionType), data.GetColliderData(regionType));
    }

    private static void ApplyDataToRegionInternal(WorldMapRegion region, Vector3 spritePos, Vector2i size, Vector3 centerOffset, Vector3 namePosition, ColliderData[] colliderDataList)
    {
        // Region origin goes to sprite position plus center offset, Y negated: sprite (100,50) and
        // offset (10,20) give (110,-70).
        Vector3 pos = new Vector3(spritePos.x + centerOffset.x, -spritePos.y - centerOffset.y);
        region.transform.localPosition = pos;

        // Undoes the offset so the sprite stays at (spritePos.x, -spritePos.y): (110,-70) +
        // (-10,20) = (100,-50).
        Vector3 localPos = new Vector3(-centerOffset.x, +centerOffset.y);
        region.Accessor.Sprite.transform.localPosition = localPos;

        region.Accessor.Sprite.width = (int)size.X;
        region.Accessor.Sprite.height = (int)size.Y;

        region.NamePosition = namePosition;

        //add collider on the game object for receiving pointer events
        GameObject regionButtonObj = region.Accessor.RegionButton.gameObject;

        // Colliders are added, not replaced, so any BoxColliders already on the button stay in
        // place.
        foreach (var data in colliderDataList)
        {
            var collider = regionButtonObj.AddComponent<BoxCollider>();
            collider.center = data.Center;
            collider.size = data.Size;
        }
    }
}
