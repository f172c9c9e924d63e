/*
 * Holds Inspector-assigned references to a shop purchase slot's count label, character slot, icon
 * texture and label.
 */
using UnityEngine;

public class BuyShopProductDialogSlotTemplateAccessor : MonoBehaviour
{
    public UILabel Count;
    public CharacterSlot CharacterSlot;
    public UITexture Icon;
    public UILabel Label;
}
