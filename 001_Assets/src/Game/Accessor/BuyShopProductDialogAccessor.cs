/*
 * Holds serialized references to the buy dialog's widgets in public fields Unity serializes; it
 * has no logic.
 */
using UnityEngine;

public class BuyShopProductDialogAccessor : MonoBehaviour
{
    public UISprite Background;
    public UIButton BuyButton;
    public UISprite BuyButton_PriceIcon;
    public UILabel BuyButton_PriceLabel;
    public UILabel CaptionLabel;
    public UIButton ContinueButton;
    public GameObject CostDesc;
    public UILabel CostDesc_CostLabel;
    public UILabel CostDesc_DescLabel;
    public UISprite Line1;
    public UISprite Line2;
    public UILabel MessageLabel;
    /// <summary>
    /// The slot template is typed as its own accessor, so its widgets are reached through that
    /// accessor.
    /// </summary>
    public BuyShopProductDialogSlotTemplateAccessor SlotTemplate;
    public GameObject Slots;
}
