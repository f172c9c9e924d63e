/*
 * Draws editor gizmos for the collision system: an optional white outline of the region with its
 * interior grid lines at height 0, and the rectangle of each entity in the world's segments at
 * height 1, with each GameObject drawn once.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionGizmo : MonoBehaviour
{
    public CollisionWorld World;
    public Color DrawColor;

    public bool IsDrawRegion;
    public Rect CollisionRegion;
    public int SliceCountX;
    public int SliceCountY;

    protected void OnDrawGizmos()
    {
        if (IsDrawRegion)
        {
            DrawRect(CollisionRegion, Color.white, 0.0f);
            // Only interior lines are drawn: a region from x 0 to 100 with SliceCountX of 4 gets
            // lines at 25, 50 and 75.
            for (var i = 1; i < SliceCountX; ++i)
            {
                var x = CollisionRegion.xMin + CollisionRegion.width / SliceCountX * i;
                Gizmos.DrawLine(
                    new Vector3(x, 0.0f, CollisionRegion.yMin),
                    new Vector3(x, 0.0f, CollisionRegion.yMax));
            }
            for (var i = 1; i < SliceCountY; ++i)
            {
                var y = CollisionRegion.yMin + CollisionRegion.height / SliceCountY * i;
                Gizmos.DrawLine(
                    new Vector3(CollisionRegion.xMin, 0.0f, y),
                    new Vector3(CollisionRegion.xMax, 0.0f, y));
            }
        }

        if (World != null)
        {
            // Rectangles are keyed by GameObject instance id, so an object listed in several
            // segments is drawn once.
            var cache = new HashSet<int>();
            foreach (var segment in World.Segments)
            {
                foreach (var entity in segment.Entities)
                {
                    var info = entity.Info;
                    var key = info.Go.GetInstanceID();
                    if (cache.Contains(key)) continue;

                    // X and Y are treated as the center, and Y maps to world z.
                    DrawRect(new Rect(info.X - info.Width * 0.5f, info.Y - info.Height * 0.5f, info.Width, info.Height), DrawColor, 1.0f);
                    cache.Add(key);
                }
            }
        }
    }

    /// <summary>
    /// Rect y maps to world z, drawn flat at height offsetY.
    /// </summary>
    private void DrawRect(Rect rect, Color color, float offsetY)
    {
        Gizmos.color = color;
        Gizmos.DrawLine(new Vector3(rect.xMin, offsetY, rect.yMin), new Vector3(rect.xMax, offsetY, rect.yMin));
        Gizmos.DrawLine(new Vector3(rect.xMin, offsetY, rect.yMax), new Vector3(rect.xMax, offsetY, rect.yMax));
        Gizmos.DrawLine(new Vector3(rect.xMin, offsetY, rect.yMin), new Vector3(rect.xMin, offsetY, rect.yMax));
        Gizmos.DrawLine(new Vector3(rect.xMax, offsetY, rect.yMin), new Vector3(rect.xMax, offsetY, rect.yMax));
    }
}
