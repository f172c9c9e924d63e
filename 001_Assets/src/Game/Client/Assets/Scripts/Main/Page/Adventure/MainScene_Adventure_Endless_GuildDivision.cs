/*
 * Shows the endless-mode guild league panel. It covers the guild's level progress, the reward rows
 * for the current league, the weekly group ranking, and a countdown to the weekly reset.
 * ProcessUpdateCache takes a group-info reply, switches the league, and makes sure guild digests
 * are cached. It then builds _weeklyAllRankings, which UpdateRanking later reads to fill labels,
 * highlight the player's reward tier and feed the ranking list. UpdateLeague rebuilds the reward
 * rows only when the league changes. Off-season shows one row per league, and a real league shows
 * one row per reward grade plus a participation row. Once per week, the first refresh in a real
 * league also shows a placement dialog with last week's results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class MainScene_Adventure_Endless_GuildDivision : TabPage
{
    public GameObject WeeklyRewardInfoTemplate;
    public GameObject OffSeasonTemplate;

    private EndlessGuildDivisionAccessor _accessor;
    private List<EndlessGuildRewardInfoAccessor> _weeklyRewardInfoList;
    /// <summary>
    /// Only filled in off-season. _weeklyRewardInfoList is only filled for a real league, so each
    /// list is valid only for its own mode.
    /// </summary>
    private List<EndlessGuildOffSeasonAccessor> _leagueRewardInfoList;
    /// <summary>
    /// Pairs of guild digest and weekly score, in the reply's order, so an entry's index is the
    /// guild's 0-based rank.
    /// </summary>
    private List<KeyValuePair<GuildDigestData, int>> _weeklyAllRankings;
    private int _leagueId, _groupId;

    public override void OnPageLoad()
    {
        _accessor = GetComponent<EndlessGuildDivisionAccessor>();

        _accessor.EndlessGuildRankingList.OnViewDetailButtonClick = OnViewDetailButtonClick;

        // _groupId is set after UpdateLeague because UpdateLeague does not read it. The league
        // itself is cached in _leagueId, which starts at 0.
        UpdateLeague((int)EndlessGuildLeagueType.Excellent);
        _groupId = 1;
    }

    public override void OnPageShow(object parameter)
    {
        GuildDigestData guildDigestData = G.Guild.GuildDigestData;
        // The array holds the reputation needed per level, indexed by level - 1. For example, at
        // level 2 with entry 500 and reputation 200, the bar shows 0.4 and the label shows 300.
        // Levels past the array's end are shown as maxed.
        if (guildDigestData.Level <= GameRule.Data.GuildLevelUpRequiredReputation.Length)
        {
            int upgradeReputation = GameRule.Data.GuildLevelUpRequiredReputation[G.Guild.GuildDigestData.Level - 1];
            _accessor.GuildRewardPane_GuildInfoFrame_ProgressBar.value =
                (float)guildDigestData.Reputation / upgradeReputation;
            _accessor.GuildRewardPane_GuildInfoFrame_ProgressBar_Label.text =
                Nls.Format("다음 레벨까지 {0}명성 필요", upgradeReputation - guildDigestData.Reputation);
        }
        else
        {
            _accessor.GuildRewardPane_GuildInfoFrame_ProgressBar.value = 1.0f;
            _accessor.GuildRewardPane_GuildInfoFrame_ProgressBar_Label.text = "MAX";
        }
    }

    public IEnumerator ProcessUpdateCache(PrGetEndlessGroupInfo pr)
    {
        UpdateLeague((int)pr.GuildLeagueKey.LeagueType);
        _groupId = pr.GuildLeagueKey.GroupId;

        if (pr.GuildScores != null)
        {
            var noCacheList = new List<int>();
            // Ids that are the player's own uid, already in the friend list, or already cached are
            // skipped. Only the rest are fetched, in one Ensure call.
            foreach (GuildScore guild in pr.GuildScores.Where((g) => g.GuildId != G.Uid &&
                                                               G.Uc.Friends.ContainsKey(g.GuildId) == false &&
                                                               G.GuildDigestCache.Get(g.GuildId) == null))
            {
                noCacheList.Add(guild.GuildId);
            }

            if (noCacheList.Any())
            {
                yield return StartCoroutine(G.GuildDigestCache.Ensure(noCacheList));
            }
        }

        List<GuildScore> weeklyAllRankings = pr.GuildScores ??
                                             new List<GuildScore>();
        // Guilds whose digest still is not cached after Ensure are left out, except the player's
        // own guild, which always uses the live G.Guild digest. Left-out guilds shift the
        // index-based ranks of those below them.
        _weeklyAllRankings = (from r in weeklyAllRankings
                              where r.GuildId == G.Uc.User.GuildId || G.GuildDigestCache.Get(r.GuildId) != null
                              select new KeyValuePair<GuildDigestData, int>((r.GuildId == G.Uc.User.GuildId
                                                                                 ? G.Guild.GuildDigestData
                                                                                 : G.GuildDigestCache.Get(r.GuildId)),
                                                                             r.Score)
                             ).ToList();

        // Off-season and group 0 have no placement, so the weekly placement dialog is only
        // considered for a real league group.
        if (pr.GuildLeagueKey.LeagueType != EndlessGuildLeagueType.OffSeason && pr.GuildLeagueKey.GroupId != 0)
        {
            yield return StartCoroutine(ShowLeaguePlacement());
        }
    }

    public void UpdateRanking()
    {
        UpdateNewRecordReward();

        _accessor.GuildRewardPane_LeagueTitle_OnSeason_Label.text = Nls.Str((EndlessGuildLeagueType)_leagueId) + " " +
                                                                    Nls.Format("{0}조", _groupId);

        _accessor.GuildRewardPane_GuildCountInGroup.text = Nls.Format(
            "총 길드 {0}개",
            _weeklyAllRankings != null ? _weeklyAllRankings.Count : 0);

        _accessor.GuildRewardPane_GuildInfoFrame_GuildName.text = "Lv. " + G.Uc.User.GuildLevel + " " +
                                                                  G.Guild.GuildDigestData.Name;
        _accessor.GuildRewardPane_GuildInfoFrame_MemberCount.text = string.Format("{0}/{1}", G.Guild.GuildMembers.Count,
                                                                                  GameRule.Data.
                                                                                      GetGuildMemberMaxCount(
                                                                                          G.Uc.User.GuildLevel));

        // League 0 is off-season, which has no graded reward rows to highlight.
        if (_leagueId > 0)
        {
            int myRanking = _weeklyAllRankings.FindIndex((r) => r.Key.GuildId == G.Uc.User.GuildId);
            if (myRanking >= 0)
            {
                // Row r covers ranks from EndlessGuildRewardGrades[r-1] up to
                // EndlessGuildRewardGrades[r]. The first row covers everything below grades[0],
                // and the last row covers everything from the final grade up. For example, with
                // grades {1,3,10}: rank index 0 highlights row 0, 5 highlights row 2, and 12
                // highlights row 3. A negative score leaves every row's sprite as it was.
                for (int rankingGrade = 0; rankingGrade < _weeklyRewardInfoList.Count; rankingGrade++)
                {
                    UISprite sprite = _weeklyRewardInfoList[rankingGrade].GetComponent<UISprite>();
                    if (_weeklyAllRankings[myRanking].Value >= 0)
                    {
                        if (rankingGrade == 0)
                        {
                            sprite.spriteName = myRanking < GameRule.Data.EndlessGuildRewardGrades[rankingGrade]
                                                    ? "LeagueReward_Frame_MyRank"
                                                    : "LeagueReward_Frame";
                        }
                        else if (rankingGrade == _weeklyRewardInfoList.Count - 1)
                        {
                            sprite.spriteName =
                                myRanking >= GameRule.Data.EndlessGuildRewardGrades[rankingGrade - 1]
                                    ? "LeagueReward_Frame_MyRank"
                                    : "LeagueReward_Frame";
                        }
                        else
                        {
                            sprite.spriteName =
                                myRanking >= GameRule.Data.EndlessGuildRewardGrades[rankingGrade - 1] &&
                                myRanking < GameRule.Data.EndlessGuildRewardGrades[rankingGrade]
                                    ? "LeagueReward_Frame_MyRank"
                                    : "LeagueReward_Frame";
                        }
                    }
                }
            }
        }

        List<KeyValuePair<GuildDigestData, int>> rankings = _weeklyAllRankings;
        if (rankings != null)
        {
            _accessor.EndlessGuildRankingList.OnRankingListUpdate(rankings);
        }

        // Shifts DayOfWeek so Monday is 0 and Sunday is 6. Adding 7 - weekday days to today's date
        // then gives next Monday 00:00. For example, Wednesday 15:00 gives weekday 2 and a
        // remaining time of 4 days 9 hours. On Monday the countdown is a full week.
        int weekday = ((int)Clock.ServiceNow.DayOfWeek - 1 + 7) % 7;
        TimeSpan time = Clock.ServiceNow.Date.AddDays(7 - weekday) - Clock.ServiceNow;
        _accessor.Description.text = Nls.Format("{0}일 {1}시간 후 시즌이 종료되며, 순위 보상이 지급되고 기록이 초기화됩니다.",
                                                time.Days, time.Hours);
    }

    private void UpdateLeague(int leagueId)
    {
        // Rows are only rebuilt when the league changes, so repeated refreshes in the same league
        // keep the existing rows and highlights.
        if (_leagueId == leagueId)
        {
            return;
        }

        _leagueId = leagueId;

        Utility.DestroyChildAll(_accessor.GuildRewardPane_WeeklyRewardInfos);

        if (leagueId == 0)
        {
            _leagueRewardInfoList = new List<EndlessGuildOffSeasonAccessor>();

            _accessor.GuildRewardPane_LeagueTitle_OnSeason.SetActive(false);
            _accessor.GuildRewardPane_LeagueTitle_OffSeason.SetActive(true);

            // Runs from Expert down to the league just above OffSeason, placing rows 61 units
            // apart with Expert at the top. Each row shows that league's reputation range as
            // last~first of its reward array, which is indexed by league - 1.
            for (EndlessGuildLeagueType bar = EndlessGuildLeagueType.Expert; bar > EndlessGuildLeagueType.OffSeason;
                 --bar)
            {
                GameObject offSeasonGo =
                    NGUITools.AddChild(_accessor.GuildRewardPane_WeeklyRewardInfos, OffSeasonTemplate);
                offSeasonGo.transform.localPosition = Vector3.down *
                                                      (((int)EndlessGuildLeagueType.Expert - (int)bar) * 61);
                var offSeasonInfo = offSeasonGo.GetComponent<EndlessGuildOffSeasonAccessor>();
                _leagueRewardInfoList.Add(offSeasonInfo);

                int[] listCandidate = GameRule.Data.EndlessGuildReputationRewards[(int)bar - 1];
                offSeasonInfo.Ranking.text = Nls.Str(bar);
                offSeasonInfo.Reward.text = Nls.Str("길드 명성") + " " + listCandidate.Last()
                                            + "~" + listCandidate.First();
            }
        }
        else
        {
            _weeklyRewardInfoList = new List<EndlessGuildRewardInfoAccessor>();

            _accessor.GuildRewardPane_LeagueTitle_OnSeason.SetActive(true);
            _accessor.GuildRewardPane_LeagueTitle_OffSeason.SetActive(false);
            // D2 pads the league number, so league 3 uses the sprite "GuildMark_03".
            _accessor.GuildRewardPane_LeagueTitle_OnSeason_Mark.spriteName = string.Format("GuildMark_{0:D2}", leagueId);

            int[] rankingGrades = GameRule.Data.EndlessGuildRewardGrades;
            // Makes grades.Length + 1 rows: row 0 carries the first-place marker, the last row is
            // the participation prize, and the rows between show the grade value as a rank. Each
            // league's reward array therefore needs at least grades.Length + 1 entries.
            for (int grade = 0; grade <= rankingGrades.Length; ++grade)
            {
                GameObject weeklyRewardInfoGo = NGUITools.AddChild(_accessor.GuildRewardPane_WeeklyRewardInfos,
                                                                   WeeklyRewardInfoTemplate);
                weeklyRewardInfoGo.transform.localPosition = Vector3.down * (grade * 61);
                var weeklyRewardInfo = weeklyRewardInfoGo.GetComponent<EndlessGuildRewardInfoAccessor>();
                _weeklyRewardInfoList.Add(weeklyRewardInfo);

                if (grade == 0)
                {
                    weeklyRewardInfo.FirstPlace.gameObject.SetActive(true);
                    weeklyRewardInfo.Ranking.gameObject.SetActive(false);
                }
                else
                {
                    weeklyRewardInfo.FirstPlace.gameObject.SetActive(false);
                    weeklyRewardInfo.Ranking.gameObject.SetActive(true);
                    weeklyRewardInfo.Ranking.text = grade >= rankingGrades.Length
                                                        ? Nls.Str("참가상")
                                                        : (weeklyRewardInfo.Ranking.text =
                                                           Nls.Format("{0}위", rankingGrades[grade]));
                }

                weeklyRewardInfo.Reward.text = Nls.Str("길드 명성") + " " +
                                               GameRule.Data.EndlessGuildReputationRewards[_leagueId - 1][grade];
            }
        }
    }

    private void UpdateNewRecordReward()
    {
        // Uses thousands separators, so a max score of 12345 shows as "12,345m".
        _accessor.GuildRecord_Record.text = string.Format("{0:#,###0}m", G.Guild.GuildDigestData.MaxScore);
    }

    private IEnumerator ShowLeaguePlacement()
    {
        if (G.MainContext.TutorialSequenceId != TutorialSequenceId.None)
        {
            yield break;
        }

        // The key is per uid, so each account on a device tracks its own shown week.
        var prefKey = string.Format("EndlessGuildLeaguePlacedWeek_{0}", G.Uid);
        var weekKey = DateHelper.GetWeekKey(Clock.ServiceNow);

        var savedWeekKey = PlayerPrefs.GetString(prefKey);
        if (savedWeekKey == null || savedWeekKey != weekKey)
        {
            // The week is stored before the request, so a failed or empty reply does not bring the
            // dialog back until the next week.
            PlayerPrefs.SetString(prefKey, weekKey);

            var call = new Communicator.Call(new PqGetLastWeekEndlessGuildInfo());
            yield return StartCoroutine(G.ChannelSend(call));

            var pr = (PrGetLastWeekEndlessGuildInfo)call.Reply.Message;
            if (pr == null)
            {
                yield break;
            }

            var arg = new GuildLeaguePlacementDialog.Argument
            {
                League = pr.CurrentWeekLeague,
                GuildName = G.Guild.GuildDigestData.Name,
                LastWeekGuildRank = pr.LastWeekGuildRank,
                LastWeekGuildRecord = pr.LastWeekGuildRecord,
                LastWeekMyRank = pr.LastWeekMyRank,
                LastWeekMyRecord = pr.LastWeekMyRecord
            };

            UiDialogHandle dlg = G.UiManager.ShowModal(_accessor.GuildLeaguePlacementDialog, arg,
                                                       UiManager.ShowModalOption.BlackCurtain);
            // Waiting for the dialog to close keeps ProcessUpdateCache from finishing while it is
            // open.
            yield return StartCoroutine(dlg.WaitForHide());
        }
    }

    public void OnLeagueConditionClick()
    {
        G.UiManager.ShowModal(_accessor.EndlessGuildLeagueConditionDialog,
                              null,
                              UiManager.ShowModalOption.BlackCurtain);
    }

    public void OnViewDetailButtonClick(GameObject sender)
    {
        // The guild id is read from the parameter bound to the clicked row's button.
        var id = sender.GetBoundParameter<int>();
        G.UiManager.ShowModal(_accessor.EndlessViewDetailDialog,
                              new EndlessViewDetailDialog.Argument
                              {
                                  GuildId = id
                              },
                              UiManager.ShowModalOption.BlackCurtain);
    }
}
