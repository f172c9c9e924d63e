/*
 * Fills a purchase dialog for one shop product. OnShow casts its parameter to Argument, looks the
 * product up by id, clears old slots and sets the price line, then shows either first-order bonus
 * goods or the product's own contents. Contents become slots cloned from SlotTemplate under Slots:
 * SetPackageItems merges duplicate goods and lays them out side by side, while SetSingleItem shows
 * one slot. Icons load through ProcessSetIcon coroutines, so textures can appear after the dialog
 * is already visible. Both branches bind the visible button to Hide(true).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;

public class BuyShopProductDialog : UiDialog
{
 public class Argument
 {
  public int ShopProductId;
  /// <summary>
  /// When this is non-null and non-empty, OnShow shows these goods instead of the product's
  /// contents.
  /// </summary>
  public Goods[] FirstOrderBonus = null;
  /// <summary>
  /// Read only in the bonus branch, where it swaps the buy button for the continue button.
  /// </summary>
  public bool EnableContinueButton = false;
 }

 public BuyShopProductDialogAccessor Accessor;

 /// <summary>
 /// Horizontal gap between slots in local units, and also the x of a lone centred slot.
 /// </summary>
 const float ProductWidth = 230f;

 // UiDialog Methods
 public override void OnShow(object param)
 {
  // Any other argument type throws InvalidCastException here.
  var arg = (Argument)param;
  var product = ShopProduct.Table[arg.ShopProductId];

  // Removes earlier slots so that map.Count in SetPackageItems matches the slots actually on
  // screen.
  Utility.DestroyChildAll(Accessor.Slots);

  if (product.PaymentOption == ShopProductPaymentOption.InAppPurchase)
  {
   Accessor.BuyButton_PriceLabel.text = G.InAppPurchaseManager.GetStoreProductPrice(product.Id);
   Accessor.BuyButton_PriceIcon.gameObject.SetActive(false);
  }
  else
  {
   var price = G.Uc.GetProductPrice(product, 0);
   // The "#,#" format turns zero into an empty string, so zero is written as "0" explicitly; 12000
   // becomes "12,000".
   Accessor.BuyButton_PriceLabel.text = price != 0 ? price.ToString("#,#") : "0";
   Accessor.BuyButton_PriceIcon.spriteName = product.GetPriceIconSpriteName();
   Accessor.BuyButton_PriceIcon.gameObject.SetActive(true);
  }

  if (arg.FirstOrderBonus != null && 0 < arg.FirstOrderBonus.Length)
  {
   ShowFirstOrderBonus(product, arg.FirstOrderBonus, arg.EnableContinueButton);
  }
  else
  {
   ShowShopProduct(product);
  }
 } // OnShow

 // Methods
 void ShowShopProduct(ShopProduct product)
 {
  Accessor.CaptionLabel.text = Nls.Str("상품 구입하기");
  Accessor.MessageLabel.text = product.GetDetailDescription();

  // A positive OriginalPrice shows the original-cost row and a taller background (650 instead of
  // 552).
  if (0 < product.OriginalPrice)
  {
   Accessor.Background.height = 650;
   Accessor.CostDesc.SetActive(true);

   Accessor.CostDesc_DescLabel.text = product.GetDiscountDescription();
   Accessor.CostDesc_CostLabel.text = product.OriginalPrice.ToString("#,#");
  }
  else
  {
   Accessor.Background.height = 552;
   Accessor.CostDesc.SetActive(false);
  }

  BuyShopProductDialogSlotTemplateAccessor accesor = null;
  // Subscription products get an extra slot at x=0 that shows days and daily value; it is passed
  // to SetPackageItems as dummyItem so it takes the first layout position.
  if (product.Type == ShopProductType.SubscriptionItem)
  {
   var slot = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
   slot.SetActive(true);
   slot.transform.localPosition = new Vector3(0f, 0f, 0f);
   var acce = slot.GetComponent<BuyShopProductDialogSlotTemplateAccessor>();

   var iconName = string.Format("ShopIcon/PackageItem_Subscription{0}", product.PurchaseServiceDays);
   StartCoroutine(ProcessSetIcon(acce.Icon, iconName));
   acce.Count.text = "1";
   acce.Label.text = Nls.Format("{0}일간 매일 루비 {1}개 지급!", product.PurchaseServiceDays, product.Value);
   accesor = acce;
  }

  var packageItems = product.GetPackageItems(G.Uc);

  // A null package list means the product is shown as one item.
  if (packageItems != null)
  {
   SetPackageItems(packageItems, accesor);
  }
  else
  {
   SetSingleItem(product);
  }

  Accessor.BuyButton.gameObject.SetActive(true);
  Accessor.ContinueButton.gameObject.SetActive(false);

  Utility.BindOnClick(Accessor.BuyButton, go => Hide(true));
 }

 void ShowFirstOrderBonus(ShopProduct product, Goods[] bonus, bool enableContinueButton)
 {
  Accessor.CaptionLabel.text = product.Name;
  // A PurchaseCoolTimeDays of 0 selects the first-purchase message; any other value selects the
  // general bonus message.
  Accessor.MessageLabel.text = product.PurchaseCoolTimeDays == 0 ?
      Nls.Str("첫 구매 보너스 상품이 지급됩니다.") :
      Nls.Str("보너스 상품이 지급됩니다.");

  Accessor.CostDesc.SetActive(false);
  SetPackageItems(bonus, null);

  Accessor.BuyButton.gameObject.SetActive(!enableContinueButton);
  Accessor.ContinueButton.gameObject.SetActive(enableContinueButton);

  var button = (enableContinueButton) ?
   Accessor.ContinueButton : Accessor.BuyButton;

  Utility.BindOnClick(button, go => Hide(true));
 }

 /// <summary>
 /// Goods are merged by their ToString key, so repeated goods share one slot and their counts add
 /// up. If dummyItem is given it takes position 0, and real items start at 230.
 /// </summary>
 void SetPackageItems(Goods[] packageItems, BuyShopProductDialogSlotTemplateAccessor dummyItem = null)
 {
  var map = new Dictionary<string, BuyShopProductDialogSlotTemplateAccessor>();
  var cmap = new Dictionary<string, int>();

  if (dummyItem != null)
  {
   map.Add("dummy", dummyItem);
   cmap.Add("dummy", 1);
  }

  foreach (var packageItem in packageItems)
  {
   BuyShopProductDialogSlotTemplateAccessor accesor;
   string key = packageItem.ToString();

   if (map.TryGetValue(key, out accesor))
   {
    cmap[key] += packageItem.GetPackageItemCount();
   }
   else
   {
    var slot = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
    accesor = slot.GetComponent<BuyShopProductDialogSlotTemplateAccessor>();
    // The x position comes from the count before this item is added, so slots land at 0, 230, 460
    // and so on.
    slot.transform.localPosition = new Vector3(map.Count * ProductWidth, 0f, 0f);
    slot.SetActive(true);

    if (packageItem.Type == GoodsType.Character)
    {
     accesor.CharacterSlot.gameObject.SetActive(true);
     accesor.Icon.gameObject.SetActive(false);

     accesor.CharacterSlot.CharacterId = packageItem.Value;
     accesor.CharacterSlot.PowerLevel = (short)packageItem.ValueExtra;
     accesor.CharacterSlot.BindClickToDetailDialog(true);
    }
    else
    {
     accesor.CharacterSlot.gameObject.SetActive(false);
     accesor.Icon.gameObject.SetActive(true);

     var iconName = "ShopIcon/" + packageItem.GetPackageItemIconName();
     StartCoroutine(ProcessSetIcon(accesor.Icon, iconName));
    }

    accesor.Label.text = packageItem.ToPackageItemString();
    map.Add(key, accesor);
    cmap.Add(key, packageItem.GetPackageItemCount());
   }
  }

  // This pass runs after all counts are summed. The dummy is skipped, so its count of "1" from
  // ShowShopProduct stays.
  foreach (var key in map.Keys)
  {
   var ser = map[key];
   var count = cmap[key];

   if (key == "dummy")
   {
    continue;
   }

   // This parses back the ToString key, so both must round-trip.
   var packageItem = Goods.Parse(key);

   // Only character and soul stone labels get " xN"; for example, two identical characters give
   // "... x2". The count text appears only when the count is above 1.
   if (packageItem.Type == GoodsType.Character ||
       packageItem.Type == GoodsType.SoulStoneItem)
    ser.Label.text += string.Format(" x{0}", count);

   ser.Count.text = 1 < count ? string.Format("{0}", count) : string.Empty;
  }

  // Line1 shows with at least two slots and Line2 with at least three.
  var isActiveLine1 = 1 < map.Count;
  var isActiveLine2 = 2 < map.Count;

  Accessor.Line1.gameObject.SetActive(isActiveLine1);
  Accessor.Line2.gameObject.SetActive(isActiveLine2);

  // One slot is recentred at 230. Two slots move to 115 and 345, with Line1 at 0 between them.
  // Three or more keep their 0/230/460 spacing with Line1 at -115, and an empty map also lands
  // here, with the lines already hidden.
  if (map.Count == 1)
  {
   map.First().Value.transform.SetLocalPositionX(ProductWidth);
  }
  else if (map.Count == 2)
  {
   Accessor.Line1.transform.SetLocalPositionX(0f);
   map.First().Value.transform.SetLocalPositionX(115f);
   map.Last().Value.transform.SetLocalPositionX(345f);
  }
  else
  {
   Accessor.Line1.transform.SetLocalPositionX(-115f);
  }
 }

 void SetSingleItem(ShopProduct product)
 {
  var slot = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
  slot.SetActive(true);
  var accesor = slot.GetComponent<BuyShopProductDialogSlotTemplateAccessor>();
  slot.transform.localPosition = new Vector3(ProductWidth, 0f, 0f);

  string iconName = "ShopIcon/" + product.GetProductIconTextureName();
  StartCoroutine(ProcessSetIcon(accesor.Icon, iconName));

  accesor.Label.text = product.GetDescription();
  accesor.Count.text = string.Empty;

  Accessor.Line1.gameObject.SetActive(false);
  Accessor.Line2.gameObject.SetActive(false);
 }

 /// <summary>
 /// Waits for the texture, then uses MakePixelPerfect with a free aspect to get its native size. It
 /// then locks the aspect to the width and sets the width to 150, so the height scales along: a
 /// 300x200 texture becomes 150x100.
 /// </summary>
 IEnumerator ProcessSetIcon(UITexture texture, string textureName)
 {
  yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(texture, textureName, makePixelPerfect: true));
  texture.keepAspectRatio = UIWidget.AspectRatioSource.Free;
  texture.MakePixelPerfect();
  texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
  texture.width = 150;
 }
}
