using UnityEngine;

/// <summary>
/// Holds the condition and comment labels, given-state sprite and reward image of one reward slot.
/// </summary>
public class FacebookFriendInviteRewardSlotAccessor : MonoBehaviour
{
	public UILabel ConditionLabel;
	public UILabel RewardCommentLabel;
	public UISprite RewardGiven;
	public UITexture RewardImage;
}
