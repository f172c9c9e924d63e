/*
 * Fills the VIP page for the user's current level. It shows a progress slider, the points still
 * needed for the next level, and a list of that level's benefits gathered from game rule tables
 * and level extension methods. The buttons navigate to the VIP level-up shop section or open info
 * dialogs.
 */
using Core.Utility;
using GameCommon.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 사용자 VIP 페이지.
/// </summary>
public class MyPageDialog_Vip : TabPage
{
    public UiDialog MyPageDialog;
    public CharacterPortrait Character;
    public UISlider VipPointSlider;
    public UILabel VipPointSliderLabel;
    public UILabel VipRequirePointLabel;
    public UILabel VipRankLabel;
    public UILabel VipAdvantageTitleLabel;
    public UILabel VipAdvantageContentsLabel;

    public override void OnPageShow(object param)
    {
        // 옛 버전 VIP Level 이 최대치보다 높을 수 있어 범위 확인 필수.
        var level = (short)(Math.Min(G.Uc.User.VipLevel, GameRule.Data.VipLevelPoints.Length));
        var point = G.Uc.User.VipPoint;
        UiUtility.SetVipPointSlider(level, point, VipPointSlider, VipPointSliderLabel);

        if (level < GameRule.Data.VipLevelPoints.Length)
        {
            // Entry level holds the point total for the next level: at level 3, with
            // VipLevelPoints[3] = 500 and 320 points held, the label asks for 180 points to reach
            // VIP 4.
            var requirePoint = GameRule.Data.VipLevelPoints[level] - point;
            VipRequirePointLabel.text = Nls.Format("{0}포인트 획득 시 VIP {1}등급 달성", requirePoint, level + 1);
        }
        else
        {
            VipRequirePointLabel.text = String.Empty;
        }

        VipAdvantageTitleLabel.text = Nls.Format("VIP {0}등급 혜택", level);
        VipRankLabel.text = Nls.Format("{0}등급", level.ToString());

        var texts = new List<string>();

        // 즉시 지급 루비.
        var rewards = (level - 1 < GameRule.Data.VipLevelUpGifts.Count && level > 0) ? GameRule.Data.VipLevelUpGifts[level - 1] : null;
        if (rewards != null)
        {
            var rubyGoods = rewards.FirstOrDefault(p => p.Type == GoodsType.Point);
            if (rubyGoods.Value > 0)
            {
                texts.Add(Nls.Format("{0}루비 즉시 지급", rubyGoods.Value));
            }
        }

        texts.Add(Nls.Format("매일 빠른전투 티켓 {0}장 지급", GameRule.Data.DailyIncreaseQuickPlayTicketCounts[level]));
        texts.Add(Nls.Format("빠른전투 구매 가능 횟수 {0}회", ShopProduct.Table[EidTable.ShopProduct.RechargeQuickPlayCount].GetQuota(level)));

        // The friend-limit line appears only when this level raised the size over the previous
        // level, and shows the total gain over level 0; sizes 20, 20, 25 give +5 at level 2.
        if (level > 0 && GameRule.Data.GroupBaseSizes[level - 1] != GameRule.Data.GroupBaseSizes[level])
        {
            texts.Add(Nls.Format("최대 절친수 +{0}", GameRule.Data.GroupBaseSizes[level] - GameRule.Data.GroupBaseSizes[0]));
        }

        texts.AddRange(level.GetLevelUpRewardItemTexts());

        var coolTime = level.GetCoplayCoolTimeReduceText();
        if (!string.IsNullOrEmpty(coolTime))
        {
            texts.Add(Nls.Str("혜택 추가:") + " " + coolTime);
        }

        var discountShopProduct = level.GetDiscountShopProductText();
        if (!string.IsNullOrEmpty(discountShopProduct))
        {
            texts.Add(Nls.Str("혜택 추가:") + " " + discountShopProduct);
        }

        VipAdvantageContentsLabel.text = string.Join("\n", texts.ToArray());

        Character.SetCharacterAsync(10020731, portrait =>
        {
            portrait.PlayAnimation("Idle", true, false);
        });
    }

    public void OnShopButtonClick()
    {
        G.ActivePageNavigator.CurrentPageItem.GoTo("Shop", new MainScene_Shop.Argument()
        {
            SaleStand = SaleStandType.VipLevelUp,
        });
        // The dialog is hidden after navigation so it does not cover the shop page.
        MyPageDialog.Hide();
    }

    public void OnVipAdvantageInformationButtonClick()
    {
        G.UiManager.ShowModalRoot<VipAdvantageGuideDialog>(null, UiManager.ShowModalOption.BlackCurtain);
    }

    public void OnVipPointInformationButtomClick()
    {
        G.UiManager.ShowModalRoot<VipPointInfoDialog>(null, UiManager.ShowModalOption.BlackCurtain);
    }
}
