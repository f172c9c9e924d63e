/*
 * Holds serialized references to the purchase confirm dialog's labels, including the cost before
 * and after buying.
 */
using UnityEngine;

public class BuyShopProductConfirmDialogAccessor : MonoBehaviour
{
    public UILabel ButtonConfirm_Label;
    public UILabel CaptionLabel;
    public UILabel Cost_AfterBuyLabel;
    public UILabel Cost_BeforeBuyLabel;
    public UILabel Cost_CaptionLabel;
    public UILabel Cost_Message;
    public UILabel MessageLabel;
}
