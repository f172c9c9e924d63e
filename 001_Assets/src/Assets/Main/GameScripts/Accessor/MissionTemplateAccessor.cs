/*
 * Mission slot references. These cover the background and curtain sprites, the icon, the title and
 * description labels, and the complete, lock, move and receive-reward controls. A progress bar
 * with its sprites and label and a reward container with its template complete the set.
 */
using UnityEngine;

/// <summary>
/// ミッションのスロット用のアクセサ。
/// </summary>
public class MissionTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UISprite Background;
	/// <summary>
	/// CompleteButton and LockButton are plain GameObjects, while MoveButton and
	/// ReceiveRewardButton are UIButtons.
	/// </summary>
	public GameObject CompleteButton;
	public UISprite Curtain;
	public GameObject Icon;
	public UISprite Icon_Sprite;
	public GameObject LockButton;
	public UILabel MissionDescription;
	public UILabel MissionTitle;
	public UIButton MoveButton;
	public UIProgressBar ProgressBar;
	public UISprite ProgressBar_Background;
	public UISprite ProgressBar_Foreground;
	public UILabel ProgressBar_Label;
	public UIButton ReceiveRewardButton;
	public GameObject Rewards;
	/// <summary>
	/// Typed as MissionRewardAccessor, which carries only a ProductSlot field.
	/// </summary>
	public MissionRewardAccessor RewardTemplate;
}
