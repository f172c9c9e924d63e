using UnityEngine;

/// <summary>
/// Holds references for a user info panel: a character slot object, name, three reward tags,
/// remaining count, total damage and a divider line.
/// </summary>
public class FriendRaidUserInfoAccessor : MonoBehaviour
{
	/// <summary>
	/// Kept as a plain GameObject rather than a CharacterSlot component.
	/// </summary>
	public GameObject CharacterSlot;
	public UILabel NameLabel;
	/// <summary>
	/// Each of the three reward tags has two labels, Label and LabelDisable, beside its background
	/// sprite.
	/// </summary>
	public GameObject RewardTag;
	public GameObject RewardTag_Contribution;
	public UISprite RewardTag_Contribution_Background;
	public UILabel RewardTag_Contribution_Label;
	public UILabel RewardTag_Contribution_LabelDisable;
	public GameObject RewardTag_Finder;
	public UISprite RewardTag_Finder_Background;
	public UILabel RewardTag_Finder_Label;
	public UILabel RewardTag_Finder_LabelDisable;
	public GameObject RewardTag_Finisher;
	public UISprite RewardTag_Finisher_Background;
	public UILabel RewardTag_Finisher_Label;
	public UILabel RewardTag_Finisher_LabelDisable;
	public GameObject RemainingCount;
	public UILabel RemainingCount_Label;
	public GameObject TotalDamage;
	public UILabel TotalDamage_Label;
	public UISprite Line;
}
