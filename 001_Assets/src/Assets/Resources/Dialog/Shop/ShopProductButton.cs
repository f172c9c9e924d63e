/*
 * A shop list cell takes a product id and fills in the product's name, lock and sold-out state,
 * price display, notice and tag badges, and either a single icon or a row of package items, then
 * passes clicks on to a handler. SetProduct is the entry point: it stores the id and handler,
 * checks quotas and whether the product can be bought, sets the price widgets, then calls
 * SetLayout (which calls SetIcon and sometimes SetPackage) and finally SetNotice. All visible
 * state lives in the Accessor widgets. The character slot is created on first use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Model;
using Core.Utility;


/// <summary>
/// 버튼을 누르면 켜지는 제품구매 박스
/// </summary>
public class ShopProductButton : MonoBehaviour {
    public ShopProductButtonAccessor Accessor;

    /// <summary>
    /// Set by SetProduct and called with _productId from OnButtonClick.
    /// </summary>
    Action<int> _onClickListener;
    int _productId;
    CharacterSlot _characterSlot;

    /// <summary>
    /// The first read creates the slot from the default prefab's instance and caches it, so later
    /// product setups reuse the same slot. Only SetIcon reads it.
    /// </summary>
    public CharacterSlot CharacterSlot {
        get {
            if (_characterSlot == null) {
                var prefab = Accessor.Default_CharacterSlotPrefab;
                _characterSlot = prefab.GetComponent<PrefabInstance>().GetInstance().GetComponent<CharacterSlot>();
            }
            return _characterSlot;
        }
    }
    


    /// <summary>
    /// 제품을 세팅해준다
    /// </summary>
    /// <param name="id">제공할 제품의 id</param>
    /// <param name="handler">이 버튼을 선택하면 호출될 핸들러</param>
    public void SetProduct(int id, Action<int> handler) {
        // 리스트 칸수가 맞지 않아서 비워야할 공간일때
        if (id <= 0) {
            // Shows the empty placeholder and returns before the id and handler are stored.
            // OnButtonClick ignores clicks while Empty is active.
            Accessor.Contents.SetActive(false);
            Accessor.Empty.SetActive(true);
            return;
        } else {
            Accessor.Contents.SetActive(true);
            Accessor.Empty.SetActive(false);
        }


        _productId = id;
        _onClickListener = handler;

        GameCommon.Data.ShopProduct product = GameCommon.Data.ShopProduct.Table[id];

        // 제공할 상품
        if (product.Type == GameCommon.Data.ShopProductType.CharacterPackage && product.GetPackageItems(G.Uc).Length > 0) {
            // A character package with at least one item is named after its first item's character
            // instead of the product.
            Accessor.Default_Name.text = GameCommon.Data.Character.Table[product.GetPackageItems(G.Uc).First().Value].Name;
        } else {
            // ShopName is used when it is non-null, and each '|' becomes a line break, so "A|B"
            // shows on two lines.
            string name = product.ShopName ?? product.Name;
            bool contains = name.Contains("|");
            if (contains) {
                name = name.Replace('|','\n');
            }
            Accessor.Default_Name.text = name;
        }

        // 상품을 살 수 없음
        Accessor.Lock.SetActive(true);
        Accessor.Lock_SoldoutLabel.gameObject.SetActive(false);


        // A quota of zero or less means no limit for that check. For example, with quota 3 and 3
        // purchases the product shows as sold out.
        int quota = product.GetQuota(G.Uc.User.VipLevel);
        int quotaMonthly = product.GetMonthlyQuota(G.Uc.User.VipLevel);

        if (quota > 0 && G.Uc.GetProductBuyCount(product) >= quota) {
            Accessor.GetComponent<UIButton>().isEnabled = false;
            Accessor.Lock_SoldoutLabel.gameObject.SetActive(true);
        }
        else if (quotaMonthly > 0 && G.Uc.GetProductBuyCountMonthly(product) >= quotaMonthly) {
            Accessor.GetComponent<UIButton>().isEnabled = false;
            Accessor.Lock_SoldoutLabel.gameObject.SetActive(true);
        } else if(!CanPurchase(product)) {
            Accessor.GetComponent<UIButton>().isEnabled = false;
            Accessor.Lock_SoldoutLabel.gameObject.SetActive(true);
        } else {
            Accessor.GetComponent<UIButton>().isEnabled = true;

            Accessor.Lock.SetActive(false);
        }


        // 구매 비용
        int cost = G.Uc.GetProductPrice(product);

        // Both cost labels start hidden, and the branches below turn on the one that fits the
        // product kind.
        Accessor.Default_Cost_TextLabel.gameObject.SetActive(false);
        Accessor.Default_Cost_Label.gameObject.SetActive(false);

        // The "#,#" format turns 0 into an empty string, so zero is written out explicitly. For
        // example, 12000 becomes "12,000" with the current culture's separator.
        Accessor.Default_Cost_Label.text = cost != 0 ? cost.ToString("#,#") : "0";

        Accessor.Default_Cost_Icon.gameObject.SetActive(false);

        // Highlights a ruby product when the user's ruby balance covers its cost.
        Accessor.Default_Blink.gameObject.SetActive(product.Type == GameCommon.Data.ShopProductType.Ruby && cost <= G.Uc.User.GetRuby());

        // Enhance packs show only a text label. Real-money products replace the cost text with the
        // store's price string, and all other products show the cost next to a currency icon.
        if (product.Type == GameCommon.Data.ShopProductType.EnhancePack) {
            Accessor.Default_Cost_TextLabel.gameObject.SetActive(true);
            Accessor.Default_Cost_TextLabel.text = Nls.Str("상자열기");
        } else if (product.PaymentOption == GameCommon.Data.ShopProductPaymentOption.Real) {
            Accessor.Default_Cost_Label.text = G.InAppPurchaseManager.GetStoreProductPrice(product.Id);
            Accessor.Default_Cost_Label.gameObject.SetActive(true);
            Accessor.Default_Cost_Icon.gameObject.SetActive(false);
        } else {
            Accessor.Default_Cost_Label.gameObject.SetActive(true);
            Accessor.Default_Cost_Icon.spriteName = product.GetPriceIconSpriteName();
            Accessor.Default_Cost_Icon.gameObject.SetActive(true);
        }
 
        // SetNotice runs last because it may overwrite the notice label that earlier steps set.
        SetLayout(product);
        SetNotice(product);
    }



    /// <summary>
    /// Notice priority: a repurchase-discount countdown, otherwise a daily first-purchase discount
    /// or a bonus-reward note. Then comes the cooldown or monthly-remaining tag. Finally, a
    /// free-use notice overwrites the label; if there is none, the discount tag is set instead.
    /// </summary>
    void SetNotice(GameCommon.Data.ShopProduct product) {
        Accessor.Default_Notice.gameObject.SetActive(false);

        // 재구매 할인..
        if (product.RepurchaseDiscountRate.HasValue) {
            DateTime buyTime = G.Uc.GetProductBuyTime(product);
            // Time passed since the last purchase. Inside the discount window, the remaining
            // minutes are rounded up: with a 60-minute window and 20.5 minutes passed, 39.5 shows
            // as 40.
            TimeSpan ts = Clock.ServiceNow - buyTime;
            if (ts < GameCommon.Data.GameRule.Data.RepurchaseDiscountDuration) {
                double duration = (GameCommon.Data.GameRule.Data.RepurchaseDiscountDuration - ts).TotalMinutes;
                Accessor.Default_Notice_Label.text = Nls.Format("{0}분내 재구매 할인 {1}!", Mathf.CeilToInt((float)duration), product.RepurchaseDiscountRate.Value.ToString("#%"));

                // Recomputes the remaining minutes from the current clock each time it runs.
                Action header = () => {
                    // 갱신
                    TimeSpan ts2 = GameCommon.Data.GameRule.Data.RepurchaseDiscountDuration - (Clock.ServiceNow - buyTime);
                    double duration2 = ts2.TotalMinutes;
                    Accessor.Default_Notice_Label.text = Nls.Format("{0}분내 재구매 할인 {1}!", Mathf.CeilToInt((float)duration2), product.RepurchaseDiscountRate.Value.ToString("#%"));
                };

                // The component is added to the label's object and given the remaining time in
                // seconds, the refresh action, 1f, and an action that hides the label.
                var comp = Accessor.Default_Notice_Label.gameObject.AddComponent<TimerCallbackComponent>();
                comp.Init((float)duration * 60f, header, 1f, () => Accessor.Default_Notice_Label.gameObject.SetActive(false));
            }
        } else {
            // 첫 구매
            float discountRate = G.Uc.GetDailyFirstDiscountRate(product);

            // Fetched in every case, but used only when there is no daily discount, so the
            // discount text takes priority.
            GameCommon.Data.Goods[] firstOrderBonusRewards = GameCommon.Data.FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(G.Uc, product.Id, G.Uc.GetProductBuyTime(product));
            if (discountRate > 0.0f) {
                Accessor.Default_Notice.SetActive(true);
                Accessor.Default_Notice_Label.text = Nls.Format("매일 첫 구매시 {0} 할인!", discountRate.ToString("#%"));
            } else if (firstOrderBonusRewards != null && firstOrderBonusRewards.Length > 0) {
                Accessor.Default_Notice.SetActive(true);
                // A product with no cooldown gets the "first purchase" bonus wording; otherwise
                // the plain bonus wording is used.
                Accessor.Default_Notice_Label.text = product.PurchaseCoolTimeDays == 0 ? Nls.Str("첫 구매 보너스 상품 지급") : Nls.Str("보너스 상품 지급");
            }
        }

        // 월 제한 개수
        int monthlyBuyableCount = product.GetMonthlyQuota(G.Uc.User.VipLevel) - G.Uc.GetProductBuyCountMonthly(product);
        if (product.PurchaseCoolTimeDays > 0) {
            Accessor.Default_TagPurchaseCoolTime.gameObject.SetActive(true);
            // A cooldown of 3650 days or more is shown as once per account. Anything shorter is
            // shown as once per N days.
            if (product.PurchaseCoolTimeDays >= 3650) {
                Accessor.Default_TagPurchaseCoolTime_Icon.spriteName = "Frame_SaleInfo_02";
                Accessor.Default_TagPurchaseCoolTime_Label.text = Nls.Str("계정당 1회");
            } else {
                Accessor.Default_TagPurchaseCoolTime_Icon.spriteName = "Frame_SaleInfo_01";
                Accessor.Default_TagPurchaseCoolTime_Label.text= Nls.Format("{0}일당 1회", product.PurchaseCoolTimeDays);
            }                
        } else if (monthlyBuyableCount > 0) {    // 월한도 있음
            Accessor.Default_TagPurchaseCoolTime.gameObject.SetActive(true);
            Accessor.Default_TagPurchaseCoolTime_Icon.spriteName = "Frame_SaleInfo_01";
            Accessor.Default_TagPurchaseCoolTime_Label.text= Nls.Format("{0}개 남음", monthlyBuyableCount);
        } else {
            Accessor.Default_TagPurchaseCoolTime.gameObject.SetActive(false);
        }

        // For example, 3 free uses per day with 1 purchase leaves 2.
        int dailyLeft = GameCommon.Data.FestivalManager.Instance.ShopProductContext.GetDailyFreeCount(G.Uc, product.Id) - G.Uc.GetProductBuyCount(product);
        if (dailyLeft > 0) {
            Accessor.Default_Notice.SetActive(true);
            Accessor.Default_Notice_Label.text = Nls.Format("{0}회 무료 사용 이벤트", dailyLeft);
        } else if (G.Uc.HasFirstFreeProduct(product)) {
            Accessor.Default_Notice.SetActive(true);
            Accessor.Default_Notice_Label.text = Nls.Str("최초 1회 무료");
        } else {
            // 퍼센트 소거법으로 역산해보자
            float discountRate = 1.0f - (float)G.Uc.GetProductPrice(product) / (float)product.Price;
            if (discountRate > 0.0f && discountRate <= 1.0f) {
                Accessor.Default_TagDiscount.SetActive(true);
                Accessor.Default_TagDiscount_RateLabel.text = discountRate.ToString("#%");
            } else {
                Accessor.Default_TagDiscount.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Toggles only the lock overlay, which also makes OnButtonClick ignore clicks. The UIButton's
    /// enabled state is not changed.
    /// </summary>
    public void SetDisable(bool disable) {
        Accessor.Lock.SetActive(disable);
    }

    /// <summary>
    /// Same display as the id &lt;= 0 path of SetProduct, and the stored id and handler are left as
    /// they are.
    /// </summary>
    public void SetEmpty(){
        Accessor.Contents.SetActive(false);
        Accessor.Empty.SetActive(true);
    }

    
    

    //상품 설명 및 보여줄 캐릭터 아이콘 등 을 세팅한다.
    void SetLayout(GameCommon.Data.ShopProduct product) {
        string description = product.GetDescription().Replace('|', '\n');
        string subDescription = product.GetSubDescription().Replace('|', '\n') ;

        // Clears the old character slots, and the Characters panel stays hidden.
        Utility.DestroyChildAll(Accessor.Characters_CharacterSlots);
        Accessor.Item_SubDescription.text = string.Empty;

        //기본설정
        Accessor.Default.SetActive(true);
        Accessor.Item.SetActive(false);
        Accessor.Characters.SetActive(false);
        Accessor.Package.SetActive(false);

        // 캐릭터+설명
        if ((product.Type == GameCommon.Data.ShopProductType.GoldPackage && product.GetPackageItems(G.Uc).Length > 1) || (product.Type == GameCommon.Data.ShopProductType.RubySubscription)) {
            Accessor.Package.SetActive(true);
            Accessor.Package_Description.text = description;
            SetIcon(product);
            SetPackage(product);

        } else {
            Accessor.Item.SetActive(true);
            Accessor.Item_Description.text = description;
            Accessor.Item_SubDescription.text = subDescription;
            SetIcon(product);
        }
    }

    //패키지상품 세팅
    void SetPackage(GameCommon.Data.ShopProduct product){
        // Keyed by Goods.ToString(), so identical goods merge into one cell. The count also sets
        // each new cell's position.
        Dictionary<string, ShopProductPackageTemplateAccessor> packageItems = new Dictionary<string, ShopProductPackageTemplateAccessor>();
        Utility.DestroyChildAll(Accessor.Package_Products);

        // 정기결제인 경우 하드코딩..
        if (product.Type == GameCommon.Data.ShopProductType.RubySubscription) {
            // A subscription gets a fixed first cell at x = 0 whose texture name depends on the
            // service days, for example 30 gives "ShopIcon/PackageItem_Subscription30".
            GameObject newItem = NGUITools.AddChild(Accessor.Package_Products, Accessor.Package_ProductTemplate.gameObject);
            newItem.SetActive(true);

            ShopProductPackageTemplateAccessor accessor = newItem.GetComponent<ShopProductPackageTemplateAccessor>();
            newItem.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            
            string textureName = string.Format("ShopIcon/PackageItem_Subscription{0}", product.PurchaseServiceDays);
            StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.Icon, textureName));
            accessor.CountLabel.text = "1";
            // Keyed by the goods type name, so a package item whose ToString matches this key adds
            // to this cell's count.
            packageItems.Add(GameCommon.Data.GoodsType.RubySubscription.ToString(), accessor);
        }
        
        
        foreach (GameCommon.Data.Goods packageItem in product.GetPackageItems(G.Uc)) {
            ShopProductPackageTemplateAccessor accessor;
            if (packageItems.TryGetValue(packageItem.ToString(), out accessor)) {
                // Merging reads the running total back from the label text and adds this item's
                // count to it.
                int totalCount = int.Parse(accessor.CountLabel.text) + packageItem.GetPackageItemCount();
                accessor.CountLabel.text = totalCount.ToString();
            } else {
                GameObject newItem = NGUITools.AddChild(Accessor.Package_Products, Accessor.Package_ProductTemplate.gameObject);
                accessor = newItem.GetComponent<ShopProductPackageTemplateAccessor>();
                // Each new cell sits 90 units to the right of the previous one, using the count
                // before it is added: the third cell lands at x = 180.
                newItem.transform.localPosition = new Vector3(packageItems.Count * 90.0f, 0.0f, 0.0f);
                newItem.SetActive(true);
                
                packageItems.Add(packageItem.ToString(), accessor);
                // Character goods show a character slot with their id and power level. Other goods
                // load a texture into the icon.
                if (packageItem.Type == GameCommon.Data.GoodsType.Character) {
                    accessor.CharacterSlotPrefab.gameObject.SetActive(true);
                    PrefabInstance prefab = accessor.CharacterSlotPrefab.GetComponent<PrefabInstance>();
                    CharacterSlot slot = prefab.GetInstance().GetComponent<CharacterSlot>();
                    slot.CharacterId = packageItem.Value;
                    slot.PowerLevel = (short)packageItem.ValueExtra;
                    accessor.Icon.gameObject.SetActive(false);
                } else {
                    accessor.CharacterSlotPrefab.gameObject.SetActive(false);
                    accessor.Icon.gameObject.SetActive(true);
                    string textureName = "ShopIcon/" + packageItem.GetPackageItemIconName();
                    StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.Icon, textureName));
                }

                accessor.CountLabel.text = packageItem.GetPackageItemCount().ToString();
            }
           
        }

        foreach (var accessor in packageItems.Values) {
            // Counts of 1 or less are blanked, so only quantities above one show a number.
            accessor.CountLabel.text = int.Parse(accessor.CountLabel.text) > 1 ? string.Format("{0}", accessor.CountLabel.text) : string.Empty;
        }

        // The first divider needs at least one cell and the second needs at least two.
        Accessor.Package_Line1.gameObject.SetActive(packageItems.Count > 0);
        Accessor.Package_Line2.gameObject.SetActive(packageItems.Count > 1);
    }
    
    void SetIcon(GameCommon.Data.ShopProduct product) {
        GameCommon.Data.Goods[] packageItems = product.GetPackageItems(G.Uc);
        // A single character item shows the shared character slot, with long-press opening
        // details. Everything else loads a texture into Default_Icon.
        if (packageItems != null && packageItems.Length == 1 && packageItems.First().Type == GameCommon.Data.GoodsType.Character) {
            CharacterSlot.gameObject.SetActive(true);
            GameCommon.Data.Goods goods = packageItems.First();
            CharacterSlot.CharacterId = goods.Value;
            CharacterSlot.PowerLevel = (short)goods.ValueExtra;
            CharacterSlot.BindLongPressToDetailDialog(true);
        } else {
            string textureName = "ShopIcon/" + product.GetProductIconTextureName();
            StartCoroutine(ProcessSetIcon(textureName));
        }
    }

    IEnumerator ProcessSetIcon(string textureName) {
        // Waits for the texture to load before resizing, because MakePixelPerfect uses the
        // texture's size.
        yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(Accessor.Default_Icon, textureName));
        // With a free aspect, MakePixelPerfect sets the native size. Switching to width-based
        // aspect and setting width 120 then scales the height to match: a 240x180 texture becomes
        // 120x90.
        Accessor.Default_Icon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        Accessor.Default_Icon.MakePixelPerfect();
        Accessor.Default_Icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        Accessor.Default_Icon.width = 120;
    }

    /// <summary>
    /// Checks run in order: the VIP level requirement, then blocking a subscription product while a
    /// subscription is active, then the general purchase rule.
    /// </summary>
    static bool CanPurchase(GameCommon.Data.ShopProduct product) {
        if (G.Uc.User.VipLevel < product.VipLevel) {
            return false;
        }

        if (product.Type == GameCommon.Data.ShopProductType.RubySubscription && G.Uc.HasRubySubscription(Clock.ServiceNow)) {
            return false;
        }

        return G.Uc.CanPurchaseProduct(product);
    }

    //상품버튼을 누르면
    public void OnButtonClick() {
        // Clicks are ignored while the cell is locked or empty, so the handler never gets a
        // sold-out or placeholder id.
        if ( Accessor.Lock.activeSelf || Accessor.Empty.gameObject.activeSelf )
            return ;

        if (_onClickListener != null) {
            _onClickListener(_productId);
        }
    }  
}
