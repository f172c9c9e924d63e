/*
 * Shows the local player's result in a friend raid. It lists this play's damage, the player's
 * total damage and the boss's remaining HP, each with its share of the boss's max HP, along with
 * the remaining attempts and an optional reward. It returns early, leaving the view untouched,
 * when the raid result or this player's participant entry is missing.
 */
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using System.Linq;
using TemplateTable;

public class GameFriendRaidResultDialog : UiDialog
{
    public class Argument
    {
        public int FriendRaidAttackDamageBeforePlay;
        public FriendRaidData FriendRaidResultInstance;
        public GameCommon.Data.Goods Reward;
        public bool IsQuickPlay;
    }

	public GameFriendRaidResultDialogAccessor Accessor;

	/// <summary>
	/// Looks up the slot on every read by taking the ProductSlot component from the instance
	/// returned by the reward prefab holder.
	/// </summary>
	private ProductSlot ProductSlot
	{
		get
		{
	        var instance = Accessor.Reward_ProductSlotPrefab.GetComponent<PrefabInstance>();
	        return instance.GetInstance().GetComponent<ProductSlot>();
		}
	}

	public override void OnShow(object param) {
        var arg = (Argument)param;
        var raidInstance = arg.FriendRaidResultInstance;
        if (null == raidInstance)
        { return; }
        var participant = arg.FriendRaidResultInstance.GetParticipantData(G.Uid);
        if (null == participant)
        { return; }

		Accessor.Curtain.alpha = arg.IsQuickPlay ? 1f : 0f;

        var friendRaid = FriendRaid.Table[raidInstance.FriendRaidId];

		// 결과 정보를 보여주는 탭
		Accessor.RaidNameLabel.text = friendRaid.Name;
        // This play's damage is the participant's running total minus the total recorded before
        // play. For example, 1500 now and 1000 before, with a boss max HP of 10000, shows 500(5%).
        var damage = participant.Damage - arg.FriendRaidAttackDamageBeforePlay;
        Accessor.DamageLabel.text = string.Format("{0}({1:0%})", damage, damage / (float)friendRaid.BossMaxHp);
        Accessor.TotalDamageLabel.text = string.Format("{0}({1:0%})", participant.Damage, participant.Damage / (float)friendRaid.BossMaxHp);
        Accessor.BossHpLabel.text = string.Format("{0}({1:0%})", raidInstance.BossHp, raidInstance.BossHp / (float)friendRaid.BossMaxHp);
        Accessor.RemainingCountLabel.text = string.Format("{0}", Mathf.Max(friendRaid.GetMaxPlayCount(G.Uc) - participant.PlayCount, 0));  //지금 도전은 아직 포함안되어있으니까 0보다 작지는 않을것
		Accessor.FinishSuccessEffect.SetActive(raidInstance.FinderUid != G.Uid && raidInstance.FinisherUid == G.Uid); // 자신이 만든 방은 보여주지 않는다.

        // With no reward, the whole reward group is hidden. Otherwise the slot's own count label
        // is hidden and the amount is written to a separate label.
        if (arg.Reward.Type != GameCommon.Data.GoodsType.None)
        {
            Accessor.Reward.SetActive(true);
            ProductSlot.Goods = arg.Reward;
            ProductSlot.CountLabel.gameObject.SetActive(false);
            Accessor.Reward_ValueLabel.text = "" + arg.Reward.Value;
        }
        else
        {
            Accessor.Reward.SetActive(false);
        }
	}

}
