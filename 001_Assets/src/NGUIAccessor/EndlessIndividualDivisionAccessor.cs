/*
 * Holds Unity-serialized references to the widgets of an individual division screen, including two
 * dialog components, a tab controller and the daily and weekly reward panes. It has no methods, so
 * each field keeps whatever reference the inspector or another script assigns.
 */
using UnityEngine;

public class EndlessIndividualDivisionAccessor : MonoBehaviour
{
    public UILabel Description;
	public GameObject Dialogs;
	/// <summary>
	/// Typed as the dialog components themselves rather than GameObject, so callers reach their
	/// members without a GetComponent lookup.
	/// </summary>
	public EndlessLeagueConditionDialog EndlessLeagueConditionDialog;
	public LeaguePlacementDialog LeaguePlacementDialog;
	public UISprite MyRecord;
	public UILabel MyRecord_Info;
	public UILabel MyRecord_Record;
	public UISprite RewardPane;
	public GameObject RewardPane_DailyRewardFrame;
	public UILabel RewardPane_DailyRewardFrame_AccumDistance;
	public GameObject RewardPane_DailyRewardFrame_DailyRewards;
	public UILabel RewardPane_DailyRewardFrame_PlayCount;
	/// <summary>
	/// An NGUI slider, whose value runs from 0 to 1 as a fraction of the bar.
	/// </summary>
	public UISlider RewardPane_DailyRewardFrame_ProgressBar;
	public UILabel RewardPane_DailyRewardFrame_RemainTime;
	public UISprite RewardPane_LeagueTitle;
	public UILabel RewardPane_LeagueTitle_Label;
	public UISprite RewardPane_LeagueTitle_Mark;
	public UILabel RewardPane_UserCountInGroup;
	public GameObject RewardPane_WeeklyRewardInfos;
	public TabController TabController;
	public UISprite TitleFrame;
	public UILabel TitleFrame_MyRankCaption;
	public UILabel TitleFrame_MyRankLabel;
}
