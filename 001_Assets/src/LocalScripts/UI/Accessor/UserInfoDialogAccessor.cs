/*
 * Exposes eleven serialized references, among them a UITexture and a GroupRequestButton with its
 * own sprites and label.
 */
using System;
using UnityEngine;

[Serializable]
public class UserInfoDialogAccessor : MonoBehaviour
{
    public GameObject Buttons;
    public UIButton GroupRequestButton;
    public UISprite GroupRequestButton_Background;
    public UISprite GroupRequestButton_Icon;
    public UILabel GroupRequestButton_Label;
    public GameObject Contents;
    /// <summary>
    /// This CharacterSlot is a GameObject, unlike the CharacterSlot component fields in other
    /// accessors, so its component must be looked up.
    /// </summary>
    public GameObject CharacterSlot;
    public GameObject Photo;
    public UITexture ProfileTexture;
    public UILabel NameLabel;
    public UILabel CommentLabel;
}
