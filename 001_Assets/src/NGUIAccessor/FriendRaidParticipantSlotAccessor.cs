using UnityEngine;

/// <summary>
/// Holds references for one raid participant row: a characters area with its own slot template,
/// name, three reward tags, play count, total damage and a request button.
/// </summary>
public class FriendRaidParticipantSlotAccessor : MonoBehaviour
{
	public GameObject Characters;
	public GameObject Characters_Slots;
	/// <summary>
	/// Kept as a plain GameObject, so its slot components have to be looked up from the object
	/// itself.
	/// </summary>
	public GameObject Characters_SlotTemplate;
	public UILabel NameLabel;
	/// <summary>
	/// The three reward tags each pair a background sprite with a label, grouped under one
	/// RewardTag object.
	/// </summary>
	public GameObject RewardTag;
	public GameObject RewardTag_Contribution;
	public UISprite RewardTag_Contribution_Background;
	public UILabel RewardTag_Contribution_Label;
	public GameObject RewardTag_Finder;
	public UISprite RewardTag_Finder_Background;
	public UILabel RewardTag_Finder_Label;
	public GameObject RewardTag_Finisher;
	public UISprite RewardTag_Finisher_Background;
	public UILabel RewardTag_Finisher_Label;
	public GameObject PlayCount;
	public UILabel PlayCount_Label;
	public GameObject TotalDamage;
	public UILabel TotalDamage_Label;
	public UIButton GroupRequestButton;
	public UISprite Frame;
	public UISprite InnerFrame;
	public UISprite Line;
}
