/// <summary>
/// Tab page for the functional sale stand. Load and show are forwarded to ShopProductView with
/// SaleStandType.Functional. The top bar switches to the ShopFunctional layout one frame after
/// show, and its layout is reset to null when the page hides without being destroyed.
/// </summary>
public class MainScene_Shop_Functional : TabPage
{
	public ShopProductView ShopProductView;

	public override void OnPageLoad()
	{
		ShopProductView.OnPageLoad();
	}

	public override void OnPageShow(object parameter)
	{
		StartCoroutine(SetTopBarLayout());
		ShopProductView.OnPageShow(GameCommon.Data.SaleStandType.Functional);
	}

	System.Collections.IEnumerator SetTopBarLayout()
	{
		yield return null;
		var topBar = G.ActivePageNavigator.GetComponent<TopBar>();
		topBar.SetLayout(TopBar.Layout.ShopFunctional);
	}

	public override void OnPageHide(bool onDestroy)
	{
		if (onDestroy == false)
		{
			var topBar = G.ActivePageNavigator.GetComponent<TopBar>();
			topBar.SetLayout(null);
		}
	}
}
