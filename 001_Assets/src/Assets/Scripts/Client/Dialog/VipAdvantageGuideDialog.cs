/*
 * Builds one row per VIP level when the dialog wakes, cloning the slot template for each entry in
 * the level point table. Each row is filled from per-level game rule tables. After all rows are
 * added, the grid is laid out and the scroll position is reset.
 */
using System;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

public class VipAdvantageGuideDialog : UiDialog
{
    public VipAdvantageSlotAccessor SlotTemplate;
    public GameObject Slots;

    public void Awake()
    {
        int[] levels = GameRule.Data.VipLevelPoints;
        // Levels count from 1, and most tables are read at lv - 1. GroupBaseSizes and
        // DailyIncreaseQuickPlayTicketCounts are read at lv, so they need one more entry than
        // VipLevelPoints.
        for (int lv = 1; lv <= levels.Length; lv++)
        {
            var slot = NGUITools.AddChild(Slots, SlotTemplate.gameObject);
            // Each clone is linked to the parent scroll view so that dragging a row scrolls the
            // list.
            slot.GetComponent<UIDragScrollView>().scrollView = Slots.GetComponent<UIScrollView>();
            slot.SetActive(true);
            var accessor = slot.GetComponent<VipAdvantageSlotAccessor>();
            accessor.VipLevel.text = lv.ToString();
            accessor.TotalPoint.text = levels[lv - 1].ToString("#,###0");
            
            int additionalFriendCount = GameRule.Data.GroupBaseSizes[lv] - GameRule.Data.GroupBaseSizes[0];
            // The text appears only when this level's size differs from the one before it. It
            // shows the total gain over index 0; for example, sizes 20 and 25 at lv 1 give "+5".
            accessor.GroupFriendCount.text = GameRule.Data.GroupBaseSizes[lv - 1] != GameRule.Data.GroupBaseSizes[lv] ? string.Format("+{0}",additionalFriendCount) : string.Empty;
            accessor.Advantage.text = VipExtensions.GetLevelAdvantageText(lv);
            // Levels beyond the gift list get null, which leaves RubyBonus unchanged.
            var gifts = lv - 1 < GameRule.Data.VipLevelUpGifts.Count ? GameRule.Data.VipLevelUpGifts[lv - 1] : null;
            if (gifts != null)
            {
                var ruby = gifts.FirstOrDefault(p => p.Type == GoodsType.Ruby);
                if (ruby.Value > 0)
                    accessor.RubyBonus.text = ruby.ToLocaleString();
            }

            accessor.GroupGiftSlotCount.text = string.Format("{0}", GameRule.Data.GroupPostBoxBaseSizes[lv - 1]);
            accessor.QuickPlayTicket.text = GameRule.Data.DailyIncreaseQuickPlayTicketCounts[lv].ToString();
            accessor.QuickPlayChargeCount.text =
                ShopProduct.Table[EidTable.ShopProduct.RechargeQuickPlayCount].GetQuota((short) lv).ToString();
        }
        // Laying out the grid only after the loop places every added row.
        Slots.GetComponent<UIGrid>().Reposition();
        Slots.GetComponent<UIScrollView>().ResetPosition();
    }
}
