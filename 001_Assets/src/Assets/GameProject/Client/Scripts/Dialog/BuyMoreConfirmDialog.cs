/// <summary>
/// Shows a price and closes with true when confirmed or false when cancelled, so the caller
/// receives a bool from Hide.
/// </summary>
public class BuyMoreConfirmDialog : UiDialog
{
    #region Parameter Definition

    public class Argument
    {
        public int Price;
    }

    #endregion

    public UILabel PriceLabel;

    public override void OnShow(object param)
    {
        var arg = (Argument) param;
        this.PriceLabel.text = string.Format("{0}", arg.Price);
    }

    public void OnConfirmButtonClick()
    {
        this.Hide(true);
    }

    public void OnCancelButtonClick()
    {
        this.Hide(false);
    }
}
