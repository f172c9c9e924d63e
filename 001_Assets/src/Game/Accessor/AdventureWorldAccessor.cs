/*
 * Holds references to the world map's objects, among them a WorldMapRegion template and a
 * PageScroll, in public fields Unity serializes; it has no logic.
 */
using UnityEngine;

public class AdventureWorldAccessor : MonoBehaviour
{
    public GameObject Atlas;
    public GameObject Atlas_BlackHole;
    public GameObject Atlas_Effects;
    public GameObject Atlas_Field;
    public UITexture Atlas_Field_Normal;
    public UITexture Atlas_Field_Superior;
    public WorldMapRegion Atlas_RegionTemplate;
    public GameObject Atlas_Regions;
    public GameObject Atlas_Thunder;
    public UISprite DialogVignetting;
    public PageScroll PageScroll;
}
