using UnityEngine;

/// <summary>
/// Holds references for a raid summary panel: boss image, name and time labels, a health slider,
/// two reward blocks and result tags.
/// </summary>
public class FriendRaidInfoAccessor : MonoBehaviour
{
	public GameObject BossSlot;
	public UISprite BossSlot_EliteFrame;
	public UITexture BossSlot_Image;
	public UILabel RaidNameLabel;
	public UILabel TimeLabel;
	/// <summary>
	/// The slider value is a 0 to 1 fraction; the foreground sprite and the label are separate
	/// fields.
	/// </summary>
	public UISlider HpBar;
	public UISprite HpBar_Foreground;
	public UILabel HpBar_Label;
	public GameObject PlayReward;
	public UILabel PlayReward_Label;
	public ProductSlot PlayReward_ProductSlot;
	public GameObject ClearReward;
	public UILabel ClearReward_Label;
	public ProductSlot ClearReward_ProductSlot;
	public UISprite FrameFailure;
	/// <summary>
	/// Holds two labels, one for failure and one for success, under a single tag sprite.
	/// </summary>
	public UISprite ResultTag;
	public UILabel ResultTag_Failure;
	public UILabel ResultTag_Success;
}
