/*
 * Holds Inspector-assigned references for a sell price entry: a GachaOnly group and a Normal
 * group, each with a count label and ProductSlot, plus a line sprite and a star root and template.
 */
using UnityEngine;

public class CharacterSellPriceInfoTemplateAccessor : MonoBehaviour
{
    public UnityEngine.GameObject GachaOnly;
    public UILabel GachaOnly_CountLabel;
    public ProductSlot GachaOnly_ProductSlot;
    public UISprite Line;
    public UnityEngine.GameObject Normal;
    public UILabel Normal_CountLabel;
    public ProductSlot Normal_ProductSlot;
    public UnityEngine.GameObject StarsRoot;
    public UISprite StarTemplate;
}
