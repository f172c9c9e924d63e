/*
 * Shows the shop's products for one sale stand as a scrolling two-column grid and runs each
 * purchase from the button click to the server call. ShowItems filters the stand's available
 * products into _productList, pads the list with empty ids and adds one scroll row for each pair.
 * The scroll view then calls OnShowItem and OnHideItem to build, reuse and fill row objects from
 * _itemCache. A click starts ProcessBuyProduct, which sends gacha products to a confirm dialog;
 * every other product goes through a buy dialog and a currency check, then the premium or the
 * normal purchase path. OnPageLoad must run before any rows are shown, and OnPageShow supplies the
 * stand type and filter that later refreshes reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using ModalResult = UiMessageBox.QuestionResult;

public class ShopProductView : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Minimum list length: shorter lists are padded with id 0, so the page always has at least
    /// this many slots, and RefreshItem draws those slots as empty.
    /// </summary>
    private const int DefaultMaxCount = 6;
    private const int ColsInRow = 2;

    /// <summary>
    /// Column spacing used by OnShowItem, which places column c at x = c*496-248, so the two
    /// columns sit at -248 and 248.
    /// </summary>
    private const int ProductWidth = 496;
    /// <summary>
    /// Every row is added to the scroll view with this height.
    /// </summary>
    private const int ProductHeight = 220;

    #endregion

    public TabController TabController;
    public UiDialog BuyShopProductConfirmDialog;
    public UiDialog JackpotBoxDialog;
    public UiDialog BuyShopProductDialog;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;

    #region Field

    /// <summary>
    /// 현재 뷰의 타입은?
    /// </summary>
    private SaleStandType _viewSaleStandType;

    /// <summary>
    /// 필터를 적용한 상품 목록
    /// </summary>
    private List<int> _productList = new List<int>();

    /// <summary>
    /// 현재 뷰의 상점 필터 조건
    /// </summary>
    private Predicate<ShopProduct> _viewPredicate;

    /// <summary>
    /// Pool of hidden row objects handed back by OnHideItem; OnShowItem takes from the end of this
    /// list before it builds any new row.
    /// </summary>
    readonly List<GameObject> _itemCache = new List<GameObject>();

    #endregion

    #region Setup Behaviour

    protected void OnEnable()
    {
        // Registered only while the component is enabled, so a user data change rebuilds the list
        // with the stand and filter last given to OnPageShow.
        G.EventSystem.RegisterListener<UserDataChangeEvent>(RefreshProducts);
    }

    protected void OnDisable()
    {
        // Removes every listener this component registered, including RefreshProducts.
        G.EventSystem.UnregisterListenerAll(this);
    }

    #endregion

    #region Page Method
    /// <summary>
    /// 페이지 로드
    /// </summary>
    public void OnPageLoad()
    {
        // These must be set before any row becomes visible, because the scroll view creates and
        // recycles row objects only through them.
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
    }

    /// <summary>
    /// 페이지 보여주기
    /// </summary>
    public void OnPageShow(SaleStandType saleStandType, Predicate<ShopProduct> predicate = null)
    {
        // Stored so that RefreshProducts and purchase completions rebuild the same view; a null
        // predicate keeps every available product that passes the built-in filters.
        _viewSaleStandType = saleStandType;
        _viewPredicate = predicate;
        ShowItems();
    }

    /// <summary>
    /// 상품 새로 고침
    /// </summary>
    private void RefreshProducts()
    {
        ShowItems();
    }

    #endregion
    
    #region Public Method

    public void SelectProduct(int productId)
    {
        // Turns the product's list index into its row, e.g. index 5 with two columns is row 2,
        // then shifts the view so that row sits near the middle. An id that is not in the list
        // gives index -1, which integer division turns into row 0.
        var productPos = Slots.GetItemPos(_productList.IndexOf(productId)/ColsInRow);
        Slots.ViewOffset = productPos - Slots.ViewSize*0.5f + 155f;
    }

    /// <summary>
    /// 상품 표시
    /// </summary>
    public void ShowItems()
    {
        // Both are cleared first, so a refresh replaces all rows and the scroll view asks
        // OnShowItem for fresh row content.
        Slots.Clear();
        _productList.Clear();

        var availProducts = ShopProduct.Table.GetAvailableProducts(_viewSaleStandType);

        foreach (var product in availProducts)
        {
            // Predicate 적용
            if (_viewPredicate != null &&
                !_viewPredicate(product))
            {
                continue;
            }

            // 뽑기 상품 클래스 전직에 따른 상품 숨김
            if (product.Type == ShopProductType.FameGachaDiscount &&
                product.ReferenceId == 0)
            {
                // A fame-gacha discount with no reference id stays listed only if the festival
                // context returns at least one medal character for it.
                var medalCharacters = FestivalManager.Instance.ShopProductContext.GetMedalCharacters(G.Uc, product.Id);

                if (medalCharacters == null || medalCharacters.Length == 0)
                {
                    continue;
                }
            }

            // 선행 구매 확인
            if (product.RequiredPrePurchaseProductId > 0)
            {
                // A product is hidden while its prerequisite can still be bought or is already
                // owned. A prerequisite id that is missing from the table does not hide it.
                var prerequisiteProduct = ShopProduct.Table.TryGet(product.RequiredPrePurchaseProductId);

                if (prerequisiteProduct != null &&
                    (prerequisiteProduct.CanPurchaseProduct(G.Uc) ||
                     prerequisiteProduct.HasProduct(G.Uc)))
                {
                    continue;
                }
            }

            // 팔레트의 경우, IAP가 활성화 되지 않은 경우에는 필터링...
            if (product.PaymentOption == ShopProductPaymentOption.Pay)
            {
                // Paid products appear only while the in-app purchase manager reports them as on
                // sale.
                if (!G.InAppPurchaseManager.IsOnSale(product.Id))
                    continue;
            }

            // 구매 제한일이 지나지 않은 경우는 표시하지 않음...
            if (product.PurchaseCoolTimeDays >= 3650)
            {
                // Only products with a cool time of at least 3650 days are hidden when they cannot
                // be bought; products with shorter cool times stay listed either way.
                if (!product.CanPurchaseProduct(G.Uc))
                {
                    continue;
                }
            }

            _productList.Add(product.Id);
        }

        // Example: three matching products give 3 ids followed by three zeros, so the six entries
        // still fill three rows.
        for (var i = _productList.Count; i < DefaultMaxCount; ++i)
        {
            _productList.Add(0);
        }

        // Ceiling division: 7 entries give (7+1)/2 = 4 rows, and OnShowItem hides the eighth slot
        // because index 7 is past the end of the list.
        var maxRows = (_productList.Count + ColsInRow - 1) / ColsInRow;

        for (var row = 0; row < maxRows; ++row)
        {
            Slots.AddItem(row, ProductHeight);
        }
    }

    /// <summary>
    /// The scroll view calls this with a row index. It reuses the most recently pooled row, or
    /// builds a new one with ColsInRow children from SlotTemplate, then fills each child from
    /// _productList.
    /// </summary>
    GameObject OnShowItem(int id)
    {
        GameObject ret;
        if (_itemCache.Any())
        {
            ret = _itemCache[_itemCache.Count - 1];
            ret.SetActive(true);
            _itemCache.RemoveAt(_itemCache.Count - 1);
        }
        else
        {
            ret = NGUITools.AddChild(Slots.gameObject);
            ret.name = "Page";

            for (var col = 0; col < ColsInRow; ++col)
            {
                var slot = NGUITools.AddChild(ret, SlotTemplate);
                slot.transform.localPosition = new Vector3(col*ProductWidth-248f, -110f, 0f);

                var shopProductButton = slot.GetComponent<ShopProductButton>();
                // New slots start with their character slot cleared and hidden.
                shopProductButton.CharacterSlot.CharacterId = 0;
                shopProductButton.CharacterSlot.gameObject.SetActive(false);

                // Pointing the drag forwarders at the scroll view lets a drag that starts on a
                // product button scroll the list.
                var dragForwarders = slot.GetComponentsInChildren<UIDragForwarder>(true);
                foreach (var dragForwarder in dragForwarders)
                {
                    dragForwarder.Target = Slots;
                }
            }
        }

        for (var col = 0; col < ColsInRow; ++col)
        {
            // Relies on the row's children keeping their creation order, so child number col is
            // column col.
            var child = ret.transform.GetChild(col).gameObject;
            var productId = id*ColsInRow + col;
            if (productId < _productList.Count)
            {
                child.SetActive(true);
                RefreshItem(_productList[productId], child);
            }
            else
            {
                child.SetActive(false);
            }
        }
        return ret;
    }

    /// <summary>
    /// Fills one slot. An id of 0 or below marks a padding entry and shows the empty state.
    /// </summary>
    private void RefreshItem(int id, GameObject go)
    {
        var view = go.GetComponent<ShopProductButton>();

        if (id <= 0)
        {
            view.SetEmpty();
            return;
        }

        view.SetProduct(id, OnProductButtonClick);

        ShopProduct product = ShopProduct.Table[id];

        // Multi-pull products show the number of pulls the user can make now, capped by the
        // per-purchase limit. Example: 3 remaining, limit 10 and price 300 show count 3 and cost
        // 900. With 0 remaining, both Max calls fall back to count 1 and cost 300.
        if (product.Id == EidTable.ShopProduct.FameGachaMultiple)
        {
            var remainingCount =
                Math.Min(G.Uc.GetRemainingFameGachaCount(), product.BuyCountLimitAtOneTime);
            var price = G.Uc.GetProductPrice(product);

            view.Accessor.Default_Name.text =
                Nls.Format("우정 {0}회 뽑기", Math.Max(remainingCount, 1));

            view.Accessor.Default_Cost_Label.text =
                string.Format("{0}", Math.Max(price*remainingCount, price));
        }

        if (product.Id == EidTable.ShopProduct.MedalGachaMultiple) // 사자의 메달 뽑기 10회의 경우...
        {
            var remainingCount =
                Math.Min(G.Uc.GetRemainingMedalGachaCount(), product.BuyCountLimitAtOneTime);
            var price = G.Uc.GetProductPrice(product);

            view.Accessor.Default_Name.text =
                Nls.Format("메달 {0}회 뽑기", Math.Max(remainingCount, 1));

            view.Accessor.Default_Cost_Label.text =
                string.Format("{0}", Math.Max(price*remainingCount, price));
        }
    }

    private void OnHideItem(int id, GameObject go)
    {
        // Hidden rows are kept for reuse instead of being destroyed.
        go.SetActive(false);
        _itemCache.Add(go);
    }
    #endregion

    #region UI Event
    public void OnProductButtonClick(int id)
    {
        var product = ShopProduct.Table[id];
        // The purchase flow runs as a coroutine on this component so that it can wait for dialogs
        // to close.
        StartCoroutine(ProcessBuyProduct(product));
    }
    #endregion

    #region Worker
    private IEnumerator ProcessBuyProduct(ShopProduct product)
    {
        // When the festival context has first-order bonus rewards for this product, a dialog shows
        // them first; if it closes without a true result, the purchase ends.
        var firstOrderBonus = FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(
            G.Uc,
            product.Id,
            G.Uc.GetProductBuyTime(product));

        if (firstOrderBonus != null && firstOrderBonus.Length > 0)
        {
            var dlg = G.UiManager.ShowModal<UiDialog>(
                BuyShopProductDialog,
                new BuyShopProductDialog.Argument
                {
                    ShopProductId = product.Id,
                    FirstOrderBonus = firstOrderBonus,
                    EnableContinueButton = true
                },
                UiManager.ShowModalOption.BlackCurtain);

            yield return StartCoroutine(dlg.WaitForHide());

            if (dlg.ReturnValue == null || !(bool) dlg.ReturnValue)
                yield break;
        }

        // Gacha products skip the generic buy dialog and use their own confirm dialog.
        switch (product.Type)
        {
            case ShopProductType.GachaNew:
                OnGachaButtonClick(product.Id);
                break;
            case ShopProductType.GachaMedal:
                OnGachaButtonClick(product.Id);
                break;
            default:
                var dlg = G.UiManager.ShowModal<UiDialog>(
                    BuyShopProductDialog,
                    new BuyShopProductDialog.Argument
                    {
                        ShopProductId = product.Id
                    },
                    UiManager.ShowModalOption.BlackCurtain);

                yield return StartCoroutine(dlg.WaitForHide());
                // Only a true result goes on. Fame, medal and ruby prices are checked locally
                // before anything is sent; other payment options, including Pay, pass through
                // unchecked here.
                if (dlg.ReturnValue != null && (bool) dlg.ReturnValue)
                {
                    switch (product.PaymentOption)
                    {
                        case ShopProductPaymentOption.Fame:
                            if (!CheckAvailableFame(product.Id))
                            {
                                ShowInsufficientFameMessage();
                                yield break;
                            }
                            break;
                        case ShopProductPaymentOption.Medal:
                            if (!CheckAvailableMedal(product.Id))
                            {
                                ShowInsufficientMedalMessage();
                                yield break;
                            }
                            break;
                        case ShopProductPaymentOption.Ruby:
                            if (!CheckAvailableRuby(product.Id))
                            {
                                ShowBuyRubyQuestionDialog();
                                yield break;
                            }
                            break;
                    }

                    // Products on the premium stand take the path that handles in-app purchase and
                    // exclusivity. Products on every other stand use ProcessBuyGoods and then
                    // refresh a single slot.
                    switch (product.SaleStand)
                    {
                        case SaleStandType.Premium:
                            OnPremiumButtonClick(product);
                            break;
                        default:
                            OnNormalButtonClick(product);
                            break;
                    }
                }
                break;
        }
    }

    private void OnPremiumButtonClick(ShopProduct product)
    {
        StartCoroutine(ProcessBuyPremium(product));
    }

    private IEnumerator ProcessBuyPremium(ShopProduct product)
    {
        // Looks for any other premium product on sale that does not require this one as a
        // prerequisite; if one exists, the user is warned before buying.
        if (product.Type == ShopProductType.Premium)
        {
            // 구매하려는 상품이 타입이 Premium이고
            var exclusiveProduct = ShopProduct.Table.Values.FirstOrDefault(p =>
                p.OnSale && // Premium 상품 중에
                p.Type == ShopProductType.Premium && // 구매하려는 상품과 다르고
                p.Id != product.Id && // 선구매가 선행 조건이 아닌
                p.RequiredPrePurchaseProductId != product.Id); // 상품(Exclusive)이 있으면...

            if (exclusiveProduct != null)
            {
                var message =
                    Nls.Format("{0} 구매시\n{1} 상품은 구매 할 수 없습니다.", product.Name, exclusiveProduct.Name) +
                    "\n\n" + Nls.Str("구매하시겠습니까?");

                var dlg = UiMessageBox.ShowQuestionBox(message, Nls.Str("확인"), UiMessageBox.QuestionType.YesNo);
                yield return StartCoroutine(dlg.WaitForHide());

                // A null return value counts as consent, and the purchase goes on.
                if (dlg.ReturnValue != null && (int) dlg.ReturnValue != (int) ModalResult.Yes)
                {
                    yield break;
                }
            }
        }

        if (product.PaymentOption == ShopProductPaymentOption.Pay)
        {
            yield return StartCoroutine(G.InAppPurchaseManager.ProcessPurchase(product.Id));
        }
        else
        {
            yield return StartCoroutine(ShopTaskProcessor.ProcessBuyGoods(product));
        }

        // Rebuilds the whole list after either path finishes, whatever the outcome.
        ShowItems();
    }

    private void OnNormalButtonClick(ShopProduct product)
    {
        // Runs only after a successful purchase and redraws just this product's slot. It returns
        // early if the product is no longer listed or if the scroll view has no object for its
        // row.
        Action completeAction = () =>
        {
            var index = _productList.IndexOf(product.Id);
            if (index == -1)
            {
                return;
            }

            // Uses the same row and column split as the layout, e.g. index 3 is row 1, column 1.
            var row = Slots.GetItemGameObject(index/2);
            if (row == null)
            {
                return;
            }
            var col = index%2;
            var item = row.transform.GetChild(col).gameObject;
            if (item != null)
            {
                RefreshItem(product.Id, item);
            }
        };

        StartCoroutine(ShopTaskProcessor.ProcessBuyGoods(
            product,
            0,
            completeAction));
    }

    /// <summary>
    /// Without a communicator this check always passes, and so do the fame and medal checks below.
    /// </summary>
    private static bool CheckAvailableRuby(int productId)
    {
        if (G.Comm == null)
            return true;

        var uc = G.Uc;
        return uc.User.GetRuby() >= uc.GetProductPrice(ShopProduct.Table[productId]);
    }

    private void ShowBuyRubyQuestionDialog()
    {
        UiMessageBox.ShowQuestionBox(
            Nls.Str("루비가 부족합니다.") + "\n" + Nls.Str("구매를 위해 이동하시겠습니까?"),
            Nls.Str("루비구매"),
            UiMessageBox.QuestionType.OkCancel,
            result =>
            {
                if (result == UiMessageBox.QuestionResult.Ok)
                {
                    // Switches to the ruby shop tab only when the user picks OK.
                    TabController.SelectTab<MainScene_Shop_Ruby>();
                }
            },
            Nls.Str("루비구매"));
    }

    private static bool CheckAvailableFame(int productId)
    {
        if (G.Comm == null)
            return true;

        var uc = G.Uc;
        return uc.User.Fame >= uc.GetProductPrice(ShopProduct.Table[productId]);
    }

    private static bool CheckAvailableMedal(int productId)
    {
        if (G.Comm == null)
            return true;

        var uc = G.Uc;
        return uc.User.Medal >= uc.GetProductPrice(ShopProduct.Table[productId]);
    }

    private static void ShowInsufficientFameMessage()
    {
        UiMessageBox.ShowMessageBox(
            Nls.Str("우정 포인트가 부족합니다"),
            Nls.Str("뽑기"));
    }

    private static void ShowInsufficientMedalMessage()
    {
        ShopTaskProcessor.ShowMedalInsufficientDialog(Nls.Str("뽑기"));
    }

    /// <summary>
    /// Works out how many pulls to request and shows the confirm dialog; the purchase runs only if
    /// the dialog closes with true, and ShowItems rebuilds the list afterwards.
    /// </summary>
    private void OnGachaButtonClick(int productId)
    {
        var product = ShopProduct.Table[productId];
        var updateProductView = new Action(ShowItems);
        var productCount = 0;

        // Multi-pull products use the same count that RefreshItem displays, which can be 0 when no
        // pulls remain; every other gacha product buys one.
        switch (productId)
        {
            case EidTable.ShopProduct.FameGachaMultiple:
                productCount =
                    Math.Min(G.Uc.GetRemainingFameGachaCount(), product.BuyCountLimitAtOneTime);
                break;
            case EidTable.ShopProduct.MedalGachaMultiple:
                productCount =
                    Math.Min(G.Uc.GetRemainingMedalGachaCount(), product.BuyCountLimitAtOneTime);
                break;
            default:
                productCount = 1;
                break;
        }

        var confirmDlg = G.UiManager.ShowModal<UiDialog>(
            BuyShopProductConfirmDialog,
            new BuyShopProductConfirmDialog.Argument
            {
                ProductId = productId,
                Count = productCount
            },
            UiManager.ShowModalOption.BlackCurtain);

        // If the dialog could not be shown, nothing else happens.
        if (confirmDlg == null)
        {
            return;
        }

        // The purchase starts from the dialog's Hidden callback instead of a wait, so this method
        // returns at once.
        confirmDlg.Hidden = (dialog, param) =>
        {
            if (param == null || !(bool) param)
            {
                return;
            }

            StartCoroutine(ShopTaskProcessor.ProcessBuyGacha(product, productCount, updateProductView));
        };
    }
    #endregion
}
