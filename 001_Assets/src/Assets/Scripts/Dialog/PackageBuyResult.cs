/*
 * Shows the result of a shop purchase. OnShow looks up the product by Argument.ProductId, sets the
 * title, and picks the message and frame height by product type. General packages also get one
 * slot per item, laid out in a centred row. OnHide removes those slots.
 */
using System;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using TemplateTable;
using UnityEngine;

public class PackageBuyResultDialog : UiDialog
{
    public class Argument
    {
        public int ProductId;
    }

    public GameObject ProductSlotTemplate;

    private PackageBuyResultDialogAccessor _accessor;

    private void Awake()
    {
        // The accessor on this object holds the labels and frame, so it must be found before
        // OnShow runs.
        _accessor = GetComponent<PackageBuyResultDialogAccessor>();
    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        var product = ShopProduct.Table[arg.ProductId];

        // UI 초기화
        _accessor.TitleLabel.text = Nls.Format("{0} 구매 완료!", product.Name);

        // NPC 친구 업그레이드인 경우
        if (product.Type == ShopProductType.NpcUpgrade)
        {
            var npcName = "NPC";
            var npcUid = G.Uc.Friends.Keys.FirstOrDefault(Npc.IsNpcUid);
            // A uid of 0 means no NPC friend was found, and the generic name is kept.
            if (npcUid != 0)
            {
                var npc = Npc.Table[Npc.GetIdFromUid(npcUid)];
                npcName = npc.Name;
            }
            _accessor.Frame.height = 420;
            _accessor.MessageLabel.text = Nls.Format("{0}가 업그레이드 되었습니다.", npcName) + "\n\n" + Nls.Str("친구 대기시간이 초기화되었습니다.");
        }
        // 빠른 전투 횟수 증가권의 경우
        else if (product.Type == ShopProductType.QuickPlayBonus)
        {
            _accessor.Frame.height = 420;
            _accessor.MessageLabel.text = Nls.Format("{0}일동안 빠른 전투 일일 횟수가 {1}회 증가합니다.", product.PurchaseCoolTimeDays, product.GetValue(G.Uc.User.VipLevel));
        }
        // 그 외 패키지 상품인 경우
        else
        {
            _accessor.Frame.height = 500;
            _accessor.MessageLabel.text = Nls.Str("다음의 상품들을 얻었습니다.");

            var itemGoodsList = product.GetPackageItems(G.Uc);
            // An empty package shows only the message.
            if (!itemGoodsList.Any())
                return;

            // For example, four items use a spacing of 130, so the start is -(3)*130/2 = -195 and
            // the slots sit at -195, -65, 65 and 195.
            var slotSpacing = itemGoodsList.Count() > 5 ? 70 : 130;
            // With more than five items, SecretBox goods move to the end. OrderBy is stable, so
            // the other items keep their order.
            var orderedItemlist = itemGoodsList.Count() > 5 ? itemGoodsList.OrderBy(i => i.Type == GoodsType.SecretBox ? 1 : 0) : itemGoodsList.AsEnumerable();
            var goodsLocalPositionX = -(itemGoodsList.Count() - 1) * slotSpacing / 2f;
            var depthLevel = 0;
            foreach (var item in orderedItemlist)
            {
                var slot = NGUITools.AddChild(_accessor.Items, ProductSlotTemplate);
                Utility.SetLocalPositionX(slot.transform, goodsLocalPositionX);
                goodsLocalPositionX += slotSpacing;

                var controller = slot.GetComponent<ProductSlot>();
                controller.Goods = item;
                controller.IconFrame.gameObject.SetActive(item.Type != GoodsType.Random);

                foreach (var widget in slot.GetComponentsInChildren<UIWidget>(true))
                {
                    // Each slot's widgets are raised 10 depth levels above the previous slot, so
                    // later slots draw on top where they overlap.
                    widget.depth += depthLevel * 10;
                }
                depthLevel++;
            }
        }
    }

	public override void OnHide()
    {
        // Removes the slots so that showing the dialog again does not stack a new row on top of
        // the old one.
        Utility.DestroyChildAll(_accessor.Items);
    }
}
