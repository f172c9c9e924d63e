using UnityEngine;

/// <summary>
/// Holds references for one raid list row: boss image, finder info, health bar, play count, reward,
/// time blocks and enter button.
/// </summary>
public class FriendRaidListSlotAccessor : MonoBehaviour
{
	public GameObject BossSlot;
	public UISprite BossSlot_EliteFrame;
	public UITexture BossSlot_Image;
	public GameObject Finder;
	public UILabel Finder_Label;
	public UITexture Finder_ProfileTexture;
	public UILabel RaidNameLabel;
	/// <summary>
	/// NGUI slider with its foreground sprite and text label exposed separately, so bar fill and
	/// text are set independently.
	/// </summary>
	public UISlider HpBar;
	public UISprite HpBar_Foreground;
	public UILabel HpBar_Label;
	public GameObject PlayCount;
	public UISprite PlayCount_Frame;
	public UILabel PlayCount_Label;
	/// <summary>
	/// Each GameObject group here is followed by the label, sprite or product slot fields for its
	/// own children.
	/// </summary>
	public GameObject Reward;
	public UILabel Reward_Label;
	public ProductSlot Reward_ProductSlot;
	public GameObject OpenTime;
	public UILabel OpenTime_Label;
	public GameObject RewardTime;
	public UISprite RewardTime_Frame;
	public UILabel RewardTime_Label;
	public UISprite Background;
	public UISprite ClearFailedFrame;
	public UIButton EnterButton;
}
