/*
 * Copies this component's inspector materials into WorldMapRegion's shared static materials when
 * it wakes. This must happen before regions set their RenderType.
 */
using UnityEngine;

// 배치??맵에 설정 해준다.
public class WorldMapSetting : MonoBehaviour
{
    public Material NormalMaterial;
    public Material SuperiorMaterial;
    public Material DisabledMaterial;

    public void Awake()
    {
        // Each static field is filled only while it is null, so the first WorldMapSetting to wake
        // decides the materials and later instances change nothing.
        if (WorldMapRegion.NormalMaterial == null)
        {
            WorldMapRegion.NormalMaterial = NormalMaterial;
        }

        if (WorldMapRegion.SuperialMaterial == null)
        {
            WorldMapRegion.SuperialMaterial = SuperiorMaterial;
        }

        if (WorldMapRegion.NormalDisabledMaterial == null)
        {
            // DisabledMaterial fills only NormalDisabledMaterial.
            WorldMapRegion.NormalDisabledMaterial = DisabledMaterial;
        }
    }
}
