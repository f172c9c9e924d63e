/*
 * Shows one row per guild level with the member cap, the co-play count and the benefit unlocked at
 * that level, tagging the levels the user's guild has reached. GetBenefits builds a level-indexed
 * list of benefit texts, which OnShow walks starting from level 1.
 */
using Core.Utility;
using System.Collections.Generic;
using UnityEngine;

public class GuildBenefitDialog : UiDialog
{
	public GameObject Slots;
	public GameObject SlotTemplate;

	public override void OnShow(object param)
	{
		var benefits = GetBenefits();

		Slots.DestroyChildAll();

		/* 레벨은 1 base */
		for (var level = 1; level < benefits.Count; ++level)
		{
			var go = NGUITools.AddChild(Slots, SlotTemplate);
			go.SetActive(true);
			// Rows start at y = 88 and step 46 down; level 1 sits at 88 and level 5 at -96.
			go.transform.SetLocalPositionY(88 + (-46) * (level - 1));

			var current_level = level;
			var desc = benefits[level];

			var accessor = go.GetComponent<GuildBenefitDialogSlotAccessor>();
			accessor.LevelLabel.text = string.Format("{0}", current_level);
			accessor.MemberCountLabel.text = string.Format("{0}", GameCommon.Data.GameRule.Data.GetGuildMemberMaxCount(current_level));
			// GuildMaxCoplayCount is zero-based, so level n reads index n-1, while benefits are
			// indexed by level directly.
			accessor.CoplayCountLabel.text = string.Format("{0}", GameCommon.Data.GameRule.Data.GuildMaxCoplayCount[level - 1]);
			accessor.DescLabel.text = desc;
			// The tag marks every level up to and including the user's guild level.
			accessor.TagBenefit.SetActive(current_level <= G.Uc.User.GuildLevel);

			accessor.Line.gameObject.SetActive(level > 1);
		}
	}

	private List<string> GetBenefits()
	{
		/* 1 base, level 0는 없음을 표시한다 */
		var result = new List<string>();

		// Six entries cover index 0 plus levels 1 to 5, and each starts with the none text.
		for (var i = 0; i < 6; ++i)
		{
			result.Add(Nls.Str("없음"));
		}

		/* 각 레벨에 맞게 추가 */
		result[(int)GameCommon.Data.GameRule.Data.GuildEffectRequiredLevelRewardsForFreeContribution] = Nls.Str("무료 기부 시 행동력 보상");
		// Each effect's required level picks the entry it overwrites. Two effects at one level
		// leave only the later text, and a level of 6 or more throws.
		result[(int)GameCommon.Data.GameRule.Data.GuildEffectRequiredLevelCoplayCoolTimeReduce] = Nls.Format("절친 쿨타임 {0}시간 감소", GameCommon.Data.GameRule.Data.GuildEffectCoplayCoolTimeReduce.TotalHours);
		result[(int)GameCommon.Data.GameRule.Data.GuildEffectRequiredLevelDoubleRewardsForFreeContribution] = Nls.Str("행동력 보상량 2배 상승");
		// The multiplier is shown as the configured value plus one, so 1 displays as 2.
		result[(int)GameCommon.Data.GameRule.Data.GuildEffectRequiredLevelRaiseLuckProbability] = Nls.Format("강화 대성공 확률 {0}배 상승", GameCommon.Data.GameRule.Data.GuildEffectRaiseLuckProbability + 1);
		result[(int)GameCommon.Data.GameRule.Data.GuildEffectRequiredLevelMinimumAwakening] = Nls.Format("각성 시 {0} 등급 이상 보장", Nls.Str(((GameCommon.Data.AwakeningGrade)GameCommon.Data.GameRule.Data.GuildEffectMinimumAwakening)));

		return result;
	}
}
