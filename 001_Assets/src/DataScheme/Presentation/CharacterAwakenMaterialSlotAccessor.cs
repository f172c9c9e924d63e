/*
 * Holds Inspector-assigned references for an awaken material slot: a character slot, an empty-slot
 * object with its element, frame, overlay and star widgets, and a label for when no material
 * exists.
 */
using UnityEngine;

public class CharacterAwakenMaterialSlotAccessor : MonoBehaviour
{
    public CharacterSlot CharacterSlot;
    public UnityEngine.GameObject EmptySlot;
    public UISprite EmptySlot_ElementImage;
    public UISprite EmptySlot_FrameImage;
    public UISprite EmptySlot_Overlay;
    public UISprite EmptySlot_StarImageTemplate;
    public UnityEngine.GameObject EmptySlot_StarsRoot;
    public UILabel MaterialNotExist;
}
