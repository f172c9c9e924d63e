// How WorldMapRegion draws a region on the world map: its kind, open or locked.
public enum WorldMapRenderType
{
    Normal,
    NormalLocked,
    Superior,
    SuperiorLocked,
    Special,
    SpecialLocked,
}
