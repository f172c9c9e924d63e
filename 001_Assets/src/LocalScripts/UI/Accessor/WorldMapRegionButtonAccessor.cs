/*
 * Holds five references with the same names and types as the first five of WorldMapRegionAccessor,
 * without any shared base class between them.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldMapRegionButtonAccessor : MonoBehaviour
{
    public UISprite EventTag;
    public FriendProfile FriendProfile;
    public UISprite LockIcon;
    public UILabel NameLabel;
    public UILabel NameLabelShadow;
}
