/*
 * Dialog references for sending a reward to a co-op partner, split by name into a left and a right
 * side. The left side holds the profile card, the reward selector with its comment input, reward
 * template and special gift button, and a group request with OK, cancel and message. The right
 * side holds the friend character standee with a comment box and label.
 */
using UnityEngine;

/// <summary>
/// 協力プレイを終えた時に「仲間におくる」ダイアログ。
/// </summary>
public class ResultSceneFriendRewardDialogAccessor : MonoBehaviour
{
	public GameObject Frame;
	public UILabel CaptionLabel;
	public GameObject Left;
	public UISprite InnerFrame;
	public GameObject ProfileCard;
	public UILabel ProfileCard_CommentLabel;
	public UILabel ProfileCard_NameLabel;
	public UITexture ProfileCard_PortraitTexture;
	public GameObject RewardSelector;
	/// <summary>
	/// A UIInput that takes the typed comment. Its label is kept as a separate field,
	/// RewardSelector_CommentInput_Label.
	/// </summary>
	public UIInput RewardSelector_CommentInput;
	public UILabel RewardSelector_CommentInput_Label;
	public GameObject RewardSelector_Rewards;
	/// <summary>
	/// The reward template is a UIButton rather than a plain GameObject.
	/// </summary>
	public UIButton RewardSelector_RewardTemplate;
	public UIButton RewardSelector_SpecialGiftButton;
	public UILabel RewardSelector_SpecialGiftButton_Label;
	public UISprite RewardSelector_SpecialGiftButton_Sprite;
	public GameObject GroupRequest;
	public UIButton GroupRequest_ButtonCancel;
	public UIButton GroupRequest_ButtonOk;
	public UILabel GroupRequest_Message;
	public GameObject Right;
	public GameObject FriendCharacter;
	public CharacterStandeeTemplate FriendCharacter_CharacterStandeeTemplate;
	public UISprite FriendCharacter_CommentBox;
	public UILabel FriendCharacter_CommentLabel;
}
