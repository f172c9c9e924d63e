/*
 * Holds every widget reference the post-battle result scene uses, grouped by name. The groups are
 * the user level bar, stage info, play result texts and times, the reward list, team members, two
 * return button sets, tooltips and the tip panel. Reward and member entries are typed as
 * RewardTemplateAccessor and ResultMemberSlotAccessor, so code reaches each entry's widgets
 * through those template fields.
 */
using UnityEngine;

/// <summary>
/// バトル終了後のリザルトシーンのアクセサ。
/// </summary>
public class ResultSceneAccessor : MonoBehaviour
{
	public UISprite Background;
	public GameObject BottomFrame;
	public UISprite Frame;
	public GameObject UserLevelInfo;
	public UISlider UserExpBar;
	public UILabel UserExpLabel;
	public UILabel UserLevelLabel;
	/// <summary>
	/// The defeat set has raise, tank, gacha, retry and OK buttons, and the ReturnButtons set has
	/// retry, next stage and OK. Each set therefore has its own OK and retry button references.
	/// </summary>
	public GameObject DefeatReturnButtons;
	public UIButton DefeatReturnButtons_RaiseButton;
	public UIButton DefeatReturnButtons_TankButton;
	public UIButton DefeatReturnButtons_GachaButton;
	public UIButton DefeatReturnButtons_TryAgainButton;
	public UIButton DefeatReturnButtons_OkButton;
	public UISprite DefeatReturnButtons_Frame;
	public GameObject EffectCamera;
	public GameObject RaiseUnlockToolTip;
	public GameObject ResultCaption;
	public GameObject Stage;
	public UILabel Stage_NameLabel;
	public UISprite Stage_RegionIcon;
	public UILabel Stage_RegionNumber;
	public GameObject ResultPlayInfo;
	public GameObject PlayResult;
	/// <summary>
	/// Defeat and victory texts are separate labels, one for each outcome.
	/// </summary>
	public UILabel DefeatText;
	public UILabel VictoryText;
	public GameObject PlayTime;
	public UILabel PlayTimeText;
	public GameObject RequireTime;
	public UILabel RequireTimeLabel;
	public UISpine ResultSplash;
	public GameObject ResultReward;
	public GameObject Rewards;
	public RewardTemplateAccessor RewardTemplate;
	public GameObject ResultTeam;
	public GameObject Members;
	public ResultMemberSlotAccessor MemberTemplate;
	public GameObject ReturnButtons;
	public UIButton ReturnButtons_TryAgainButton;
	public UIButton ReturnButtons_NextStageButton;
	public UIButton ReturnButtons_OkButton;
	public GameObject ShiningIconEffectPrefab;
	public GameObject TankUnlockToolTip;
	public GameObject TipPanel;
	public UILabel TipPanel_Caption;
	public UISprite TipPanel_Icon;
	public UILabel TipPanel_TipLabel;
}
