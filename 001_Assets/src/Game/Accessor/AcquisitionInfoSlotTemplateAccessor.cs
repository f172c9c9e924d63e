/*
 * Holds references to a slot template's widgets in public fields Unity serializes; it has no
 * logic.
 */
using UnityEngine;

public class AcquisitionInfoSlotTemplateAccessor : MonoBehaviour
{
    public UIButton Button;
    public GameObject CharacterSlotPrefabInstance;
    public UISprite HexagonIcon;
    public UILabel IconLabel;
    public UILabel Label;
    public UISprite ShopIcon;
}
