using UnityEngine;

/// <summary>
/// Holds the description label, four reward group objects, the take-reward button and a tip object
/// for a reward dialog.
/// </summary>
public class FriendRaidRewardDialogAccessor : MonoBehaviour
{
	public UILabel Description2;
	public GameObject RewardInfos;
	public GameObject ContributionReward;
	public GameObject FinderReward;
	public GameObject FinisherReward;
	public GameObject ParticipantReward;
	public UIButton TakeRewardButton;
	public GameObject Tip;
}
