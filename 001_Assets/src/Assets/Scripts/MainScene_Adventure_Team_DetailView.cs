/*
 * Shows the adventure team screen in detail mode, with one page for each team that has at least
 * one character placed. Show stores the argument, and PrepareTeamPages maps page indexes to
 * endless or normal team ids, then opens the page of the current team. The page control calls
 * OnTeamPageShow to build the character standees, with attack power and leader and friend skill
 * effects, and OnTeamPageChanged to update the labels, set the context team id and refresh the
 * parent view. The skill visibility flag is shared by the page builder and the toggle handler, so
 * pages built later keep the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using static GameContext;
using UnityEngine;

/// <summary>
/// 모험 – 팀변경 뷰의 상세 모드를 담당하는 컴포넌트입니다. 
/// 팀별로 캐릭터 스탠디 등을 표시해 자세한 팀 정보를 보여주는 데 쓰입니다.
/// </summary>
public class MainScene_Adventure_Team_DetailView : MonoBehaviour
{
    /// <summary>
    /// 모험 – 팀변경 코플레이 정보입니다.
    /// 코플레이 캐릭터와 캐릭터 타입, 2번 아이템 사용 여부를 표시합니다.
    /// </summary>
    public class Coplayer
    {
        /// <summary>
        /// 친구 ID입니다.
        /// </summary>
        public int Uid;

        /// <summary>
        /// 코플레이 타입입니다.
        /// </summary>
        public CoplayType CoplayType;
        
        /// <summary>
        /// 2번 아이템 사용여부 입니다.
        /// </summary>
        public bool UseSecondaryItem;
    }

    /// <summary>
    /// 팀변경 요소의 부모인 컴포넌트입니다.
    /// </summary>
    public MainScene_Adventure_Team MainSceneAdventureTeam;

    /// <summary>
    /// 팀 번호를 표시하는 라벨입니다.
    /// </summary>
    public UILabel TeamNumberLabel;

    /// <summary>
    /// 팀 이름을 표시하는 라벨입니다.
    /// </summary>
    public UILabel TeamNameLabel;

    /// <summary>
    /// 팀변경을 페이지로 나열하기 위한 페이지 컨트롤 컴포넌트입니다.
    /// </summary>
    public PageControl TeamPageControl;

    /// <summary>
    /// 캐릭터 스탠디 템플릿 게임오브젝트입니다.
    /// </summary>
    public GameObject CharacterStandeeTemplate;

    /// <summary>
    /// Set only by Show. TeamType and both page handlers read it to choose between endless and
    /// normal teams.
    /// </summary>
    private MainScene_Adventure_Team.Argument _arg;

    private GameContext.Member[] _members = new GameContext.Member[5];

    /// <summary>
    /// Applied to each new standee in OnTeamPageShow and flipped by OnSkillToggleButtonClick.
    /// </summary>
    private bool _showSkill;

    /// <summary>
    /// Page indexes are contiguous from 0, and only teams with a member get one. For example, if
    /// teams 1 and 3 have members and team 2 is empty, the map is 0→1 and 1→3.
    /// </summary>
    private readonly Dictionary<int, byte> _pageTeamIdMap = new Dictionary<int, byte>();

    public GameCommon.Model.UserTeamType TeamType
    {
        get
        {
            // An Endless region uses endless teams, and every other region uses normal teams.
            if (_arg.RegionType == GameCommon.Data.RegionType.Endless)
                return UserTeamType.Endless;

            return UserTeamType.Normal;
        }
    }

    protected void Awake()
    {
        // The handlers are wired in Awake, so they are already in place when Show calls
        // SetPageSize and SetPage.
        TeamPageControl.OnPageShow = OnTeamPageShow;
        TeamPageControl.OnPageChanged = OnTeamPageChanged;
    }

    public void OnUserTeamChange()
    {
        TeamPageControl.RefreshCurrentPage();
    }

    public void Show(object parameter)
    {
        _arg = (MainScene_Adventure_Team.Argument)parameter;

        PrepareTeamPages();
    }

    private void PrepareTeamPages()
    {
        var teams = _arg.RegionType == GameCommon.Data.RegionType.Endless
            ? G.Uc.GetEndlessTeams().ToArray()
            : G.Uc.GetNormalTeams().ToArray();

        _pageTeamIdMap.Clear();

        int pageIndex = 0;

        // 최소 한 명 이상의 캐릭터가 배치된 팀만 페이지로 포함합니다.
        foreach (var p in teams.Where(t => t.Value.Members.Any(m => m != 0)))
        {
            _pageTeamIdMap.Add(pageIndex, p.Key);
            pageIndex++;
        }

        // If no team has a member, the control still gets one page. That page has no map entry, so
        // both handlers fall back to the first team id.
        int pageSize = _pageTeamIdMap.Any() ? _pageTeamIdMap.Count() : 1;
        TeamPageControl.SetPageSize(pageSize);

        // 현재 팀으로 변경합니다.
        byte currentTeamId = _arg.RegionType == GameCommon.Data.RegionType.Endless
            ? G.MainContext.EndlessTeamId
            : G.MainContext.NormalTeamId;

        // When the current team has a page, the context team id is set and its page is opened.
        // Otherwise the first map entry is used, which gives key 0 when the map is empty.
        if (_pageTeamIdMap.Any(p => p.Value == currentTeamId))
        {
            var teamPageIndex = _pageTeamIdMap.First(p => p.Value == currentTeamId);
            G.MainContext.TeamId = teamPageIndex.Value;
            TeamPageControl.SetPage(teamPageIndex.Key);
        }
        else
        {
            var pair = _pageTeamIdMap.FirstOrDefault();
            TeamPageControl.SetPage(pair.Key);
        }
    }

    private void OnTeamPageShow(int pageIndex, GameObject page)
    {
        var firstTeamId = GameRule.Data.GetFirstTeamId(TeamType);

        // 실제 팀 ID, 팀이 없을 경우 기본값인 첫 팀 ID로 설정합니다.
        byte teamId = _pageTeamIdMap.TryGetValue(pageIndex, out teamId) ? teamId : firstTeamId;

        var team = G.Uc.Teams[teamId];

        LeaderSkillItem[] leaderSkills;
        LeaderSkillItem[] friendSkills;
        GameContext.Member[] members = MainSceneAdventureTeam.GetTeamMembersInfo(teamId,
            out leaderSkills,
            out friendSkills);

        /****** Team Power ******/

        UserItem[] attackers = members.Select(s =>
        {
            short level = s.Level;
            int awakeningData = s.AwakeningData;
            return new UserItem(Core.Utility.Clock.ServiceNow, s.CharacterId, 0, level, 0, s.PowerLevel, 0, 0,
                awakeningData);
        }).ToArray();

        var leaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkills, friendSkills);

        var attackPowerItems = GameRule.Data.GetAttackPowerItems(leaderSkillItems, attackers);
        /****** Team Power ******/

        int memberCount = members.Count(m => m.CharacterId != 0);
        // Centers the standees 240 units apart. With 3 members, x runs -240, 0, 240.
        float positionX = -(memberCount - 1) * 240f * 0.5f;
        GameObject characters = page.transform.Find("Characters").gameObject;

        // Clears any standees left by an earlier build of this page object.
        characters.DestroyChildAll();

        Character[] characters1 = attackers.Select(i => i == null ? null : i.Character).ToArray();
        // leaderTargets[s][i] is true when leader skill s targets the character in slot i. It is
        // null when there are no leader skills, and the same holds for friendTargets.
        bool[][] leaderTargets = leaderSkills != null
            ? leaderSkills.Select(p => p.LeaderSkill.AreTargets(characters1)).ToArray()
            : null;
        bool[][] friendTargets = friendSkills != null
            ? friendSkills.Select(p => p.LeaderSkill.AreTargets(characters1)).ToArray()
            : null;
        // Slot 0 is the leader and slot 4 is the friend. Empty slots don't advance x, so the
        // standees stay packed, while attackPowerItems is still indexed by slot.
        for (int i = 0; i < 5; i++)
        {
            GameContext.Member member = members[i];
            if (member.CharacterId != 0)
            {
                bool isLeader = i == 0;
                bool isFriend = i == 4;
                GameObject standee = NGUITools.AddChild(characters, CharacterStandeeTemplate);
                standee.SetActive(true);
                standee.transform.localPosition = new Vector3(positionX, 0f, 0f);
                standee.BindOnClick(MainSceneAdventureTeam.OnTeamCharacterClick, i);

                bool hasLeaderEffect = leaderTargets != null && leaderTargets.Any(p => p[i]);
                bool hasFriendEffect = friendTargets != null && friendTargets.Any(p => p[i]);

                CharacterStandeeTemplate standeeTemplate = standee.GetComponent<CharacterStandeeTemplate>();
                standeeTemplate.SetCharacterDetail(member.CharacterId, member.Level, isLeader, isFriend,
                    hasLeaderEffect, hasFriendEffect, leaderSkills, friendSkills, attackPowerItems[i]);

                CharacterStandeeTemplateAccessor accessor = standee.GetComponent<CharacterStandeeTemplateAccessor>();
                accessor.Skill.SetActive(_showSkill);

                positionX += 240f;
            }
        }
    }

    private void OnTeamPageChanged(int pageIndex, GameObject page)
    {
        var firstTeamId = GameRule.Data.GetFirstTeamId(TeamType);

        // 실제 팀 ID, 팀이 없을 경우 기본값인 첫 팀 ID로 설정합니다.
        byte teamId = _pageTeamIdMap.TryGetValue(pageIndex, out teamId) ? teamId : firstTeamId;

        TeamNumberLabel.text = Core.Utility.Nls.Format("팀 {0}", GameRule.Data.GetTeamNumber(teamId));

        // A team without a name shows the same numbered label as the team number.
        if (string.IsNullOrEmpty(G.Uc.Teams[teamId].Name))
        {
            TeamNameLabel.text = Core.Utility.Nls.Format("팀 {0}", GameRule.Data.GetTeamNumber(teamId));
        }
        else
        {
            TeamNameLabel.text = G.Uc.Teams[teamId].Name;
        }

        // The context team id is updated before SetTeamMembers, which reads it back, and before
        // the bottom bar is refreshed.
        G.MainContext.TeamId = teamId;
        MainSceneAdventureTeam.SetTeamMembers(G.MainContext.TeamId);
        MainSceneAdventureTeam.RefreshBottomBar(teamId);
    }

    public void OnSkillToggleButtonClick()
    {
        _showSkill = !_showSkill;
        // Only standees under the current placeholder are updated. Other pages pick up the flag
        // when they are next built.
        GameObject page = TeamPageControl.PagePlaceholder;
        foreach (CharacterStandeeTemplateAccessor accessor in page.GetComponentsInChildren<CharacterStandeeTemplateAccessor>())
        {
            accessor.Skill.SetActive(_showSkill);
        }
    }
}
