/*
 * Holds Inspector-assigned references for a chat user list slot: a CharacterSlotPrefab object, a
 * hide sprite, a photo object, a profile texture and the user name.
 */
using UnityEngine;

public class ChatUserListDialogSlotTemplateAccessor : MonoBehaviour
{
    public UnityEngine.GameObject CharacterSlotPrefab;
    public UISprite Hide;
    public UnityEngine.GameObject Photo;
    public UITexture ProfileTexture;
    public UILabel UserName;
}
