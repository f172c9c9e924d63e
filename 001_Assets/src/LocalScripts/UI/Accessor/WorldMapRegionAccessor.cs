/*
 * Holds seven references; its first five fields match WorldMapRegionButtonAccessor by name and
 * type, and it adds RegionButton and Sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldMapRegionAccessor : MonoBehaviour
{
    public UISprite EventTag;
    public FriendProfile FriendProfile;
    public UISprite LockIcon;
    public UILabel NameLabel;
    public UILabel NameLabelShadow;
    public UIStateChangeEventButton RegionButton;
    public UIMaterialSprite Sprite;
}
