/*
 * Shows a friend raid's four reward categories and dims the ones the player did not earn. OnShow
 * casts its parameter to Argument and looks up the raid definition by FriendRaidId. It then fills
 * each category's object through SetRewardInfo. A null RaidRewardTypes counts as all four earned.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using Core.Utility;
using GameCommon.Model;
using UnityEngine;

public class FriendRaidRewardDialog : UiDialog {
	public class Argument {
		public FriendRaidData FriendRaidInstance;
		public FriendRaidRewardType[] RaidRewardTypes;
	}

	public FriendRaidRewardDialogAccessor Accessor;

	public override void OnShow(object param) {
		var args = (Argument)param;
		var raid = FriendRaid.Table[args.FriendRaidInstance.FriendRaidId];
		var rewardTypes = args.RaidRewardTypes ?? new[] {
			FriendRaidRewardType.Finder, FriendRaidRewardType.Contribution,
			FriendRaidRewardType.Finisher, FriendRaidRewardType.Participant
		};

		SetRewardInfo(Accessor.FinderReward, raid.FinderReward, rewardTypes.Contains(FriendRaidRewardType.Finder));
		SetRewardInfo(Accessor.ContributionReward, raid.ContributionReward, rewardTypes.Contains(FriendRaidRewardType.Contribution));
		SetRewardInfo(Accessor.FinisherReward, raid.FinisherReward, rewardTypes.Contains(FriendRaidRewardType.Finisher));
		SetRewardInfo(Accessor.ParticipantReward, raid.ParticipantReward, rewardTypes.Contains(FriendRaidRewardType.Participant));
	}

	private static void SetRewardInfo(GameObject go, Goods reward, bool contributed) {
		var productSlot = Utility.FindChildComponent<ProductSlot>(go, "ProductSlot");
		productSlot.Goods = reward;
		// The slot's own count label is hidden because the amount is written to ValueLabel
		// instead.
		productSlot.CountLabel.gameObject.SetActive(false);

		var valueLabel = Utility.FindChildComponent<UILabel>(go, "ValueLabel");
		valueLabel.text = reward.Value.ToString();
		
		// Earned rewards keep full alpha and the others drop to 0.3, but every slot stays visible.
		Utility.SetChildWidgetContentAlpha(go, contributed ? 1f : 0.3f);
	}

	public void OnTipButtonClick() {
		// Each click flips the tip panel between shown and hidden.
		Accessor.Tip.SetActive(!Accessor.Tip.activeSelf);
	}
}
