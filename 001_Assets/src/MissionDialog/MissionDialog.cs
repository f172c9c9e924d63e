/*
 * Mission window with daily, weekly, monthly and infinite tabs. While enabled, it listens for
 * mission change events and refreshes the tab badge counts. OnShow also recomputes the
 * completed/total labels for the daily, weekly and monthly tabs. Tab changes recolour those labels
 * so that only the selected one is highlighted.
 */
using GameCommon.Data;
using System.Linq;
using TemplateTable;
using UnityEngine;

public class MissionDialog : UiDialog
{
    /// <summary>
    /// Order must match the tab indices TabController reports, since OnTabChange casts the int
    /// directly.
    /// </summary>
    enum TabIndex
    {
        Daily,
        Weekly,
        Monthly,
        Infinitly,
    }

    public TabController TabController;
    public GameObject DailyNotice;
    public GameObject WeeklyNotice;
    public GameObject MonthlyNotice;
    public GameObject InfinitlyNotice;
    public UILabel DailyCountLabel;
    public UILabel WeeklyCountLabel;
    public UILabel MonthlyCountLabel;

    void Awake()
    {
        TabController.TabChanged += new System.Action<int>(OnTabChange);
    }
    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<UserMissionChangeEvent>(RefreshNotice);
    }

    protected void OnDisable()
    {
        // Removes every listener this object registered, not just RefreshNotice.
        G.EventSystem.UnregisterListenerAll(this);
    }
    public override void OnShow(object param)
    {
        TabController.NotifyShow();
        TabController.NotifyShowDone();

        // Counts are computed only on show; mission change events refresh badges but not these
        // labels.
        RefreshMissionCount();
        RefreshNotice();
    }

    public override void OnHide()
    {
        TabController.NotifyHide(false);
    }

    void RefreshNotice()
    {
        BadgeUiHelper.SetCount(DailyNotice, BadgeCountingHelper.GetMissionBadgeCount(MissionPeriodType.Daily));
        BadgeUiHelper.SetCount(WeeklyNotice, BadgeCountingHelper.GetMissionBadgeCount(MissionPeriodType.Weekly));
        BadgeUiHelper.SetCount(MonthlyNotice, BadgeCountingHelper.GetMissionBadgeCount(MissionPeriodType.Monthly));
        BadgeUiHelper.SetCount(InfinitlyNotice, BadgeCountingHelper.GetMissionBadgeCount(MissionPeriodType.Infinite));
    }

    void RefreshMissionCount()
    {
        // Maps each user mission key to its table row and keeps the daily ones. A mission counts
        // as done when Progress reaches Goal, so 5 daily missions with 3 done gives "(3/5)".
        var missionList = G.Uc.Missions.Select(m => Mission.Table[m.Key]).Where(m => m.Period == MissionPeriodType.Daily).ToList();
        var count = missionList.Count(m => m.Goal <= G.Uc.Missions[m.Id].Progress);
        DailyCountLabel.text = string.Format("({0}/{1})", count, missionList.Count);

        missionList = G.Uc.Missions.Select(m => Mission.Table[m.Key]).Where(m => m.Period == MissionPeriodType.Weekly).ToList();
        count = missionList.Count(m => m.Goal <= G.Uc.Missions[m.Id].Progress);
        WeeklyCountLabel.text = string.Format("({0}/{1})", count, missionList.Count);

        missionList = G.Uc.Missions.Select(m => Mission.Table[m.Key]).Where(m => m.Period == MissionPeriodType.Monthly).ToList();
        count = missionList.Count(m => m.Goal <= G.Uc.Missions[m.Id].Progress);
        MonthlyCountLabel.text = string.Format("({0}/{1})", count, missionList.Count);
    }

    public void OnAchievementsResetButtonClick()
    {
        // Google Play is checked first. If neither platform is authenticated, nothing is reset.
        if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlayGame))
        {
            SA_Singleton<GooglePlayManager>.instance.ResetAllAchievements();
        }
        else if (G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter))
        {
            GameCenterManager.ResetAchievements();
        }
    }

    void OnTabChange(int tabIdx)
    {
        // Channels are written as 0–255 values divided down to Unity's 0–1 range.
        var defaultColor = new Color(240f / 255f, 234f / 255f, 166f / 255f);
        var enabledColor = new Color(255f / 255f, 216f / 255f, 0f);
        DailyCountLabel.color = defaultColor;
        WeeklyCountLabel.color = defaultColor;
        MonthlyCountLabel.color = defaultColor;

        // The infinite tab has no count label, so selecting it leaves all three labels in the
        // default colour.
        switch ((TabIndex)tabIdx)
        {
            case TabIndex.Daily:
                DailyCountLabel.color = enabledColor;
                break;
            case TabIndex.Weekly:
                WeeklyCountLabel.color = enabledColor;
                break;
            case TabIndex.Monthly:
                MonthlyCountLabel.color = enabledColor;
                break;
        }
    }
}
