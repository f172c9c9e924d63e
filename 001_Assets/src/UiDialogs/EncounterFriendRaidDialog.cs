/*
 * Announces a discovered friend raid and lets the player enter or close it; Hide returns true for
 * enter and false for close. OnShow looks the raid up by id and fills in the name, the boss
 * portrait, the play and clear rewards, and a caption. The caption's text and gradient depend on
 * whether the raid is elite, and the caption decorations are then spaced around the caption width.
 */
using System;
using System.Linq;
using UnityEngine;
using TemplateTable;
using GameCommon.Data;
using GameCommon.Message;

public class EncounterFriendRaidDialog : UiDialog
{
	public class Argument
	{
		public int FriendRaidId;
	}

	public EncounterFriendRaidDialogAccessor Accessor;

	private CharacterPortrait _characterPortrait;

	public CharacterPortrait CharacterPortrait
	{
		get
		{
			// The portrait component is fetched from the accessor once, on first use, and cached.
			return _characterPortrait ?? (_characterPortrait = Accessor.Character_Portrait.GetComponent<CharacterPortrait>());
		}
	}

	public override void OnShow(object param)
	{
		var arg = (Argument)param;

		var friendRaid = ((FriendRaid)FriendRaid.Table[arg.FriendRaidId]);

		// 이름
		Accessor.NameLabel.text = friendRaid.Name;

		// 플레이 보상
		CharacterPortrait.SetCharacterAsync(friendRaid.BossMonster.CharacterId, portrait =>
			{
				// This runs when the portrait finishes loading; the shadow is sized to 80 percent
				// of the skeleton's bounds width.
				portrait.PlayAnimation("Idle", true);
				Accessor.Character_Shadow.width = (int)(portrait.Spine.GetBounds().size.x * 0.8);
			});

		// First needs at least one stage reward. If its goods type is Unknown, the play reward
		// slot and description keep whatever they already showed.
		var playReward = friendRaid.Stage.Rewards.First().Goods;
		if (playReward.Type != GoodsType.Unknown)
		{
			Accessor.PlayReward_Description.text = playReward.ToLocaleString();
			Accessor.PlayReward_ProductSlot.Goods = playReward;
			Accessor.PlayReward_ProductSlot.CountLabel.gameObject.SetActive(false);
		}

		// 클리어 보상
		var clearReward = friendRaid.GetReward(FriendRaidRewardType.First, FriendRaidRewardType.Point);
		Accessor.ClearReward_ProductSlot.Goods = clearReward;
		Accessor.ClearReward_ProductSlot.CountLabel.gameObject.SetActive(false);
		Accessor.ClearReward_Description.text = clearReward.ToLocaleString();

		// 레이드 종류
		if (friendRaid.Type != FriendRaidType.Elite)
		{
			Accessor.Caption_Label.text = Core.Utility.Nls.Str("레이드 발견");
			Accessor.Caption_Label.gradientTop = new Color(1f, 0.91764706f, 0.2627451f);
			Accessor.Caption_Label.gradientBottom = new Color(1f, 0.7137255f, 0.078431375f);
		}
		else
		{
			Accessor.Caption_Label.text = Core.Utility.Nls.Str("엘리트 레이드 발견");
			Accessor.Caption_Label.gradientTop = new Color(1f, 0.6313726f, 0.25490198f);
			Accessor.Caption_Label.gradientBottom = new Color(1f, 0.31764707f, 0.007843138f);
		}

		// 레이드 제목 위치 조정
		float panelAddHalfWidth = Accessor.Caption_Label.width / 2f + 60f;
		// The decorations sit 60 units outside each edge of the caption, so a 200-wide caption
		// puts them at -160 and 160.
		Accessor.Caption_DecorationLeft.transform.SetLocalPositionX(-panelAddHalfWidth);
		Accessor.Caption_DecorationRight.transform.SetLocalPositionX(panelAddHalfWidth);
	}

	public void OnEnterButtonClick()
	{
		Hide(true);
	}

	public void OnCloseButtonClick()
	{
		Hide(false);
	}
}
