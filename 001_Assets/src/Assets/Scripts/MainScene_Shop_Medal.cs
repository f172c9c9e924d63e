/// <summary>
/// Tab page that forwards load and show to ShopProductView, showing the Medal sale stand.
/// </summary>
public class MainScene_Shop_Medal : TabPage
{
	public ShopProductView ShopProductView;

	public override void OnPageLoad()
	{
		ShopProductView.OnPageLoad();
	}

	public override void OnPageShow(object parameter)
	{
		ShopProductView.OnPageShow(GameCommon.Data.SaleStandType.Medal);
	}
}
