/*
 * Holds serialized references to one chat request slot's widgets; it has no logic.
 */
using UnityEngine;

public class AddPrivateChatRequestDialogSlotTemplateAccessor : MonoBehaviour
{
    public UIButton AddRequestButton;
    public GameObject CharacterSlotPrefab;
    public UISprite Hide;
    public UITexture ProfileTexture;
    public UILabel UserName;
}
