/*
 * Holds Inspector-assigned references for an endless guild division view. These include a
 * description, a dialogs object with condition, detail and placement dialogs, a ranking list, a
 * guild record, and a reward pane. The reward pane has a guild count, guild info with progress,
 * off and on season title objects, and weekly reward infos. The dialog and list fields are typed
 * as their own components rather than GameObjects, so code can call them directly, and an
 * unassigned one stays null.
 */
using UnityEngine;

public class EndlessGuildDivisionAccessor : MonoBehaviour
{
    public UILabel Description;
    public UnityEngine.GameObject Dialogs;
    public EndlessGuildLeagueConditionDialog EndlessGuildLeagueConditionDialog;
    public EndlessViewDetailDialog EndlessViewDetailDialog;
    public GuildLeaguePlacementDialog GuildLeaguePlacementDialog;
    public EndlessGuildRankingList EndlessGuildRankingList;
    public UISprite GuildRecord;
    public UILabel GuildRecord_Record;
    public UISprite GuildRewardPane;
    public UILabel GuildRewardPane_GuildCountInGroup;
    public UnityEngine.GameObject GuildRewardPane_GuildInfoFrame;
    public UILabel GuildRewardPane_GuildInfoFrame_GuildName;
    public UILabel GuildRewardPane_GuildInfoFrame_MemberCount;
    /// <summary>
    /// This is an NGUI UISlider with a value from 0 to 1; its text sits in the separate
    /// GuildRewardPane_GuildInfoFrame_ProgressBar_Label field.
    /// </summary>
    public UISlider GuildRewardPane_GuildInfoFrame_ProgressBar;
    public UILabel GuildRewardPane_GuildInfoFrame_ProgressBar_Label;
    public UISprite GuildRewardPane_LeagueTitle;
    public UnityEngine.GameObject GuildRewardPane_LeagueTitle_OffSeason;
    public UnityEngine.GameObject GuildRewardPane_LeagueTitle_OnSeason;
    public UILabel GuildRewardPane_LeagueTitle_OnSeason_Label;
    public UISprite GuildRewardPane_LeagueTitle_OnSeason_Mark;
    public UnityEngine.GameObject GuildRewardPane_WeeklyRewardInfos;
}
