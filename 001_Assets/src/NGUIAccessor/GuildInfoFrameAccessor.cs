using UnityEngine;

/// <summary>
/// Holds references for a guild info panel grouped into functional, join, management, notice,
/// reputation and title frames.
/// </summary>
public class GuildInfoFrameAccessor : MonoBehaviour
{
	public GameObject FunctionalFrame;
	/// <summary>
	/// The contribution button has a label, sprite and notice object exposed alongside it.
	/// </summary>
	public UIButton ContributionButton;
	public UILabel ContributionButton_Label;
	public GameObject ContributionButton_Notice;
	public UISprite ContributionButton_Sprite;
	public UIButton LeaveButton;
	public GameObject JoinButtonFrame;
	public UIButton AutoJoinButton;
	public UIButton JoinButton;
	public GameObject ManagementFrame;
	/// <summary>
	/// AutoApprovalButton is a plain GameObject, while KickButton and LeaderChangeButton are
	/// UIButtons.
	/// </summary>
	public GameObject AutoApprovalButton;
	public UIButton KickButton;
	public UIButton LeaderChangeButton;
	/// <summary>
	/// Declared as UIInput, not UIButton, so it carries NGUI's editable text input.
	/// </summary>
	public UIInput NoticeButton;
	public GameObject NoticeFrame;
	public UILabel NoticeLabel;
	public GameObject ReputationFrame;
	public UISprite GuildMarkBack;
	public UISprite GuildMark;
	/// <summary>
	/// An NGUI slider whose value is a 0 to 1 fraction, with its text kept in a separate label.
	/// </summary>
	public UISlider ReputationBar;
	public UILabel ReputationBar_Label;
	public UILabel ReputationRanking;
	public UILabel ReputationScore;
	public GameObject TitleFrame;
	public UISprite GuildLevelBackground;
	public UILabel GuildLevel;
	public UILabel GuildName;
}
