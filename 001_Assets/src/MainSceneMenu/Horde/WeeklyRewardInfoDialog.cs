/*
 * Builds a fixed weekly reward info panel once, in Awake. It adds one slot per top-rank grade,
 * then one per score threshold, placed left to right 168 units apart starting at x = -420. Each
 * slot's goods come from GameRule tables and rotate by week when a table row has several entries.
 * Character rewards are clickable and open a character detail modal.
 */
using Core.Utility;
using GameCommon.Data;
using System;
using TemplateTable;
using UnityEngine;

public class MainScene_Adventure_Horde_WeeklyRewardInfoDialog : UiDialog
{
    public GameObject SlotTemplate;
    public GameObject Slots;

    void Awake()
    {
        var x = -420f;
        // Cycles 0, 1, 2 by week. Rows with more than one entry are indexed by it, so such rows
        // need at least three entries.
        var reward_index = DateHelper.WeekIndex % 3;

        for (int i=0; i<GameRule.Data.HordeWeeklyTopRankRewardsGrade.Length; ++i)
        {
            var slot = NGUITools.AddChild(Slots, SlotTemplate);
            slot.transform.SetLocalPositionXY(x, 21f);

            var accr = slot.GetComponent<HordeWeeklyRewardInfoSlotAccessor>();
            accr.CaptionLabel.text = Nls.Str("주간순위");
            accr.ValueLabel.text = Nls.Format("{0}위 이내", GameRule.Data.HordeWeeklyTopRankRewardsGrade[i]);

            var goods = GameRule.Data.HordeWeeklyTopRankRewardTable[i].Length > 1 ? GameRule.Data.HordeWeeklyTopRankRewardTable[i][reward_index] : GameRule.Data.HordeWeeklyTopRankRewardTable[i][0];
            SetGoodsInfo(accr, goods);
            x += 168;
        }

        // x carries on from the rank loop, so score slots follow the rank slots. With 3 rank
        // grades, the first score slot sits at -420 + 3 * 168 = 84.
        for (int i = 0; i < GameRule.Data.HordeWeeklyRankRewardsScore.Length; ++i)
        {
            var slot = NGUITools.AddChild(Slots, SlotTemplate);
            slot.transform.SetLocalPositionXY(x, 21f);

            var accr = slot.GetComponent<HordeWeeklyRewardInfoSlotAccessor>();
            accr.CaptionLabel.text = Nls.Str("주간점수");
            accr.ValueLabel.text = Nls.Format("{0}점 이상", GameRule.Data.HordeWeeklyRankRewardsScore[i]);

            var goods = GameRule.Data.HordeWeeklyRankRewardTable[i].Length > 1 ? GameRule.Data.HordeWeeklyRankRewardTable[i][reward_index] : GameRule.Data.HordeWeeklyRankRewardTable[i][0];
            SetGoodsInfo(accr, goods);
            x += 168;
        }
    }

    void OnRewardClicked(GameObject sender)
    {
        // The card id is the value that SetGoodsInfo bound to the character slot.
        var cardId = sender.GetBoundParameter<int>();

        var cd = Character.Table.TryGet(cardId);
        // Ids missing from the character table do nothing.
        if (cd == null) return;

        var dlg = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if (dlg == null) return;

        ((CharacterDetailDialog)dlg.Dialog).SetCardBook(cardId, 0, 0, 0);
    }

    /// <summary>
    /// Chooses the name and count text by goods type. Only character goods get a click handler.
    /// </summary>
    void SetGoodsInfo(HordeWeeklyRewardInfoSlotAccessor accessor, Goods goods)
    {
        accessor.ProductSlot.Goods = goods;
        if (goods.Type == GoodsType.Character)
        {
            accessor.ProductSlot.CharacterSlot.BindOnClick(OnRewardClicked, goods.Value);
            accessor.NameLabel.text = Character.Table[goods.Value].Name;
            accessor.CountLabel.text = "x1";
        }
        else if(goods.Type == GoodsType.Gacha)
        {
            var gachaData = Gacha.Table[goods.Value];
            accessor.NameLabel.text = gachaData.Name;
            // For gacha goods ValueExtra is the count; anything not above 1 shows as x1.
            accessor.CountLabel.text = goods.ValueExtra > 1 ? String.Format("x{0}", goods.ValueExtra) : "x1";
        }
        else
        {
            // Other goods put their full locale text in the name label, with no separate count.
            accessor.NameLabel.text = goods.ToLocaleString();
            accessor.CountLabel.text = String.Empty;
        }
    }
}
