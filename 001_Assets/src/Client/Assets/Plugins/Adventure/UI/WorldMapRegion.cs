/*
 * Drives one clickable region on the world map through its WorldMapRegionAccessor widgets. The
 * write-only properties push name, position, event tag and friend data straight into those
 * widgets. RenderType picks the region's material, button colours, lock icon and label gradient.
 * Selected, together with the button's state-change callback wired in Start, lifts the sprite one
 * depth step closer to the name label while the region is highlighted. All regions share the
 * static materials, which WorldMapSetting.Awake fills in.
 */
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class WorldMapRegion : MonoBehaviour
{
    /// <summary>
    /// These static fields are shared by every region and are set only from outside, by
    /// WorldMapSetting.
    /// </summary>
    public static Material NormalMaterial;
    public static Material SuperialMaterial;
    public static Material NormalDisabledMaterial;
    public static Material SuperiorDisabledMaterial;

    public WorldMapRegionAccessor Accessor;
    private Material _material;

    private WorldMapRenderType _renderType;
    private bool _selected;




    public bool HasEvent
    {
        set { Accessor.EventTag.gameObject.SetActive(value); }
    }

    public string Name
    {
        set { Accessor.NameLabel.text = Accessor.NameLabelShadow.text = value; }
    }

    public Vector3 NamePosition
    {
        set
        {
            Accessor.NameLabel.transform.localPosition = value;
            // The shadow label sits 2 units below the name label.
            Accessor.NameLabelShadow.transform.localPosition = value + Vector3.down * 2;

            // The friend profile sits to the right of the label's printed text. For a label at
            // (100, 50) that prints 80 wide, the profile goes to (100 + 40 + 22, 50 + 19) = (162,
            // 69).
            Accessor.FriendProfile.transform.SetLocalPositionXY(Accessor.NameLabel.transform.localPosition.x + Accessor.NameLabel.printedSize.x / 2 + 22,
                Accessor.NameLabel.transform.localPosition.y + 19);
        }
    }

    public List<UserDigestData> FriendList
    {
        set { Accessor.FriendProfile.FriendList = value; }
    }

    private Material Material
    {
        set
        {
            // The sprite material is reassigned only when the value actually changes.
            if (_material != value)
            {
                _material = value;
                Accessor.Sprite.SpriteMaterial = _material;
            }
        }
    }

    public WorldMapRenderType RenderType
    {
        get { return _renderType; }
        set
        {
            // Setting the same value again does nothing. Because _renderType starts at the enum's
            // default value, a first assignment of that same value applies no material, colours or
            // lock state.
            if (_renderType != value)
            {
                _renderType = value;

                // Any of the three locked types shows the lock icon and disables the button, so
                // locked regions can't be clicked.
                bool lockState = _renderType == WorldMapRenderType.NormalLocked ||
                                 _renderType == WorldMapRenderType.SuperiorLocked
                                 || _renderType == WorldMapRenderType.SpecialLocked;

                Material = GetBlendingMaterial(value);

                Accessor.RegionButton.defaultColor = GetNormalColor(value);
                // Hover and pressed share the glow colour. Selected later reuses the glow colour
                // as the default colour to keep the region lit.
                Accessor.RegionButton.pressed = Accessor.RegionButton.hover = GetGlowColor(value);

                Accessor.LockIcon.gameObject.SetActive(lockState);
                Accessor.RegionButton.enabled = !lockState;

                SetLabelColor(Accessor.NameLabel, value);
            }
        }
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            if (_selected != value)
            {
                _selected = value;
                if (value)
                {
                    Accessor.RegionButton.defaultColor = GetGlowColor(_renderType);
                    Accessor.RegionButton.SetState(UIButtonColor.State.Pressed, false);
                    // The selected sprite goes to label depth - 1 and the unselected one to - 2.
                    // ChangeSpriteDepth uses the same pair.
                    Accessor.Sprite.depth = Accessor.NameLabel.depth - 1;
                }
                else
                {
                    Accessor.RegionButton.defaultColor = GetNormalColor(_renderType);
                    Accessor.RegionButton.SetState(UIButtonColor.State.Normal, false);
                    Accessor.Sprite.depth = Accessor.NameLabel.depth - 2;
                }
            }
        }
    }


    void Start()
    {
        if (Accessor.RegionButton != null)
        {
            // Selected may already have been set before Start runs, so the default colour is
            // recomputed from the current state here.
            Accessor.RegionButton.defaultColor = Selected
                                                     ? GetGlowColor(_renderType)
                                                     : GetNormalColor(_renderType);
            Accessor.RegionButton.disabledColor = GetNormalColor(_renderType);
            // After this, every button state change passes through ChangeSpriteDepth.
            Accessor.RegionButton.OnStateChange = ChangeSpriteDepth;
        }
    }






    public void SetRegionSprite(RegionType regionType)
    {
        // The enum name becomes part of the sprite name, for example "RegionGroup_Normal".
        Accessor.Sprite.spriteName = string.Format("RegionGroup_{0}", regionType);
    }

    public void SetRegionSprite(int regionId)
    {
        var region = Region.Table.TryGet(regionId);

        if (region == null)
        {
            // An id missing from the table still gets a sprite name built from the raw id.
            Accessor.Sprite.spriteName = string.Format("Region_{0}", regionId);
            return;
        }

        switch (region.Type)
        {
            case RegionType.Normal:
                Accessor.Sprite.spriteName = string.Format("Region_{0}", region.Id);
                break;

            case RegionType.Superior:
                // A superior region uses its normal region's sprite, so a superior region linked
                // to normal region 12 shows "Region_12". Its look differs only by the material and
                // colours that RenderType sets.
                Accessor.Sprite.spriteName = string.Format("Region_{0}", region.NormalRegion.Id);
                break;

            default:
                // Any other region type gets an empty sprite name.
                Accessor.Sprite.spriteName = string.Empty;
                break;
        }
    }

    private void ChangeSpriteDepth(UIButtonColor.State state)
    {
        // The sprite stays raised while Selected is true, even when the button returns to its
        // normal state.
        if (state == UIButtonColor.State.Hover || state == UIButtonColor.State.Pressed || Selected)
        {
            Accessor.Sprite.depth = Accessor.NameLabel.depth - 1;
        }
        else
        {
            Accessor.Sprite.depth = Accessor.NameLabel.depth - 2;
        }
    }

    private Color GetNormalColor(WorldMapRenderType renderType)
    {
        switch (renderType)
        {
            case WorldMapRenderType.Normal:
            case WorldMapRenderType.Special:
                // The unlocked normal colours have an alpha of 1 out of 255, while GetGlowColor
                // gives the same RGB at 255. Locked types use 216 here. Special shares Normal's
                // colours.
                return new Color32(255, 253, 43, 1);
            case WorldMapRenderType.Superior:
                return new Color32(0, 252, 255, 1);
            case WorldMapRenderType.NormalLocked:
            case WorldMapRenderType.SuperiorLocked:
            case WorldMapRenderType.SpecialLocked:
                return new Color32(13, 22, 27, 216);
            default:
                // Any unlisted render type gets fully transparent black.
                return new Color32(0, 0, 0, 0);
        }
    }

    private Color GetGlowColor(WorldMapRenderType renderType)
    {
        switch (renderType)
        {
            case WorldMapRenderType.Normal:
            case WorldMapRenderType.Special:
                return new Color32(255, 253, 43, 255);
            case WorldMapRenderType.Superior:
                return new Color32(0, 252, 255, 255);
            case WorldMapRenderType.NormalLocked:
            case WorldMapRenderType.SuperiorLocked:
            case WorldMapRenderType.SpecialLocked:
                return new Color32(13, 22, 27, 255);
            default:
                return new Color32(0, 0, 0, 0);
        }
    }

    private void SetLabelColor(UILabel label, WorldMapRenderType renderType)
    {
        switch (renderType)
        {
            case WorldMapRenderType.Normal:
                label.gradientTop = Color.white;
                label.gradientBottom = new Color32(171, 255, 252, 255);
                label.effectColor = new Color32(0, 18, 46, 255);
                break;
            case WorldMapRenderType.Superior:
            // Special uses Superior's label gradient, although its button colours and material
            // match Normal.
            case WorldMapRenderType.Special:
                label.gradientTop = new Color32(255, 241, 120, 255);
                label.gradientBottom = new Color32(255, 144, 0, 255);
                label.effectColor = new Color32(46, 0, 0, 255);
                break;
            case WorldMapRenderType.NormalLocked:
                label.gradientTop = new Color32(239, 192, 151, 255);
                label.gradientBottom = new Color32(120, 94, 75, 255);
                label.effectColor = Color.black;
                break;
            case WorldMapRenderType.SuperiorLocked:
            case WorldMapRenderType.SpecialLocked:
                label.gradientTop = new Color32(184, 162, 162, 255);
                label.gradientBottom = new Color32(130, 58, 43, 255);
                label.effectColor = Color.black;
                // Any render type not listed leaves the label's colours as they were.
                break;
        }
    }

    private Material GetBlendingMaterial(WorldMapRenderType renderType)
    {
        switch (renderType)
        {
            case WorldMapRenderType.Normal:
            case WorldMapRenderType.Special:
                return NormalMaterial;
            case WorldMapRenderType.Superior:
                return SuperialMaterial;
            case WorldMapRenderType.NormalLocked:
            case WorldMapRenderType.SuperiorLocked:
            case WorldMapRenderType.SpecialLocked:
                // All three locked types share NormalDisabledMaterial, and an unlisted type
                // returns null.
                return NormalDisabledMaterial;
            default:
                return null;
        }
    }
}
