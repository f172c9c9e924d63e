/*
 * Runs the compact team-change view of the adventure team screen, where the player flips through
 * team pages and tank pages. Show stores the argument and then, in order, sets the layout for the
 * region, builds the team pages and the tank pages, and refreshes the co-play frame. Team pages
 * resolve to team ids through _pageTeamIdMap, and tank pages index into the sorted _tankIds; the
 * page-control callbacks wired in Awake read both. Page changes write the chosen team to
 * G.MainContext.TeamId and the chosen tank through TankManager, then ask the parent component to
 * refresh its members and bottom bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using static GameContext;
using UnityEngine;

/// <summary>
/// 모험 – 팀변경 뷰의 간략 모드를 담당하는 컴포넌트입니다. 
/// 팀변경, 탱크변경, 캐릭터 나열 등을 수행하는 데 쓰입니다.
/// </summary>
public class MainScene_Adventure_Team_NormalView : MonoBehaviour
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
    /// 팀 정보 부분의 컨테이너 게임오브젝트입니다.
    /// </summary>
    public GameObject TeamFrame;

    /// <summary>
    /// 일반 뷰의 배경 스프라이트입니다.
    /// 신규 팀 코플레이를 사용할 수 있을 때 변화하기 때문에 미리 참조해 둡니다.
    /// </summary>
    public UISprite NormalViewBackground;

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
    /// 캐릭터 슬롯 템플릿 게임오브젝트입니다.
    /// </summary>
    public GameObject CharacterSlotTemplate;

    /// <summary>
    /// 팀 좌측 화살표 버튼입니다.
    /// </summary>
    public GameObject TeamLeftArrow;

    /// <summary>
    /// 팀 우측 화살표 버튼입니다.
    /// </summary>
    public GameObject TeamRightArrow;

    /// <summary>
    /// 탱크 좌측 화살표 버튼입니다.
    /// </summary>
    public GameObject TankLeftArrow;

    /// <summary>
    /// 탱크 우측 화살표 버튼입니다.
    /// </summary>
    public GameObject TankRightArrow;

    /// <summary>
    /// 탱크변경을 페이지로 나열하기 위한 페이지 컨트롤 컴포넌트입니다.
    /// </summary>
    public PageControl TankPageControl;

    /// <summary>
    /// 탱크 슬롯 템플릿 게임오브젝트입니다.
    /// </summary>
    public GameObject TankSlotTemplate;

    /// <summary>
    /// Owned tank ids in ascending order; tank page i shows _tankIds[i].
    /// </summary>
    private int[] _tankIds;

    /// <summary>
    /// True unless the region is Endless, Raid or GuildRaid; set by RefreshLayout and read to
    /// choose a 5-slot or 4-slot party and whether the co-play frame is used.
    /// </summary>
    private bool _isTakableFriend;

    /// <summary>
    /// Set by Show; the properties and page callbacks dereference it, so they need Show to have run
    /// first.
    /// </summary>
    private MainScene_Adventure_Team.Argument _arg;

    private string _background;

    /// <summary>
    /// Page index to team id, holding only teams with at least one member; keys run contiguously
    /// from 0.
    /// </summary>
    private readonly Dictionary<int, byte> _pageTeamIdMap = new Dictionary<int, byte>();

    /// <summary>
    /// The tank is stored per region in TankManager, so changing it here affects only the current
    /// region.
    /// </summary>
    public int CurrentTankId
    {
        get { return TankManager.GetTankId(_arg.RegionType); }

        set { TankManager.SetTankId(_arg.RegionType, value); }
    }

    /// <summary>
    /// Only the Endless region maps to the Endless team type; every other region, Raid included,
    /// uses Normal.
    /// </summary>
    public GameCommon.Model.UserTeamType TeamType
    {
        get
        {
            if (_arg.RegionType == GameCommon.Data.RegionType.Endless)
                return UserTeamType.Endless;

            return UserTeamType.Normal;
        }
    }

    public TeamCoplayFrame TeamCoplayFrame;

    /// <summary>
    /// OnPageShow fills a page's widgets, and OnPageChanged applies that page as the current
    /// selection.
    /// </summary>
    protected void Awake()
    {
        TeamPageControl.OnPageShow = OnTeamPageShow;
        TeamPageControl.OnPageChanged = OnTeamPageChanged;
        TankPageControl.OnPageShow = OnTankPageShow;
        TankPageControl.OnPageChanged = OnTankPageChanged;
    }

    /// <summary>
    /// Only redraws the current pages; the page count and team map are not rebuilt, so a team that
    /// gains or loses all its members keeps its old paging until Show runs again.
    /// </summary>
    public void OnUserTeamChange()
    {
        TeamPageControl.RefreshCurrentPage();
        TankPageControl.RefreshCurrentPage();
    }

    /// <summary>
    /// RefreshLayout must come first because it sets _isTakableFriend. PrepareTeamPages must
    /// precede RefreshTeamCoplayFrame, which looks up the current page in the map it fills.
    /// </summary>
    public void Show(object parameter)
    {
        _arg = (MainScene_Adventure_Team.Argument)parameter;

        RefreshLayout();
        PrepareTeamPages();
        PrepareTankPages();
        RefreshTeamCoplayFrame();
    }

    /// <summary>
    /// When the current page has no mapped team, as happens when no team has members, the first
    /// team id of the team type is used. In the hidden case only the tooltip is hidden, because
    /// RefreshLayout has already deactivated the frame.
    /// </summary>
    private void RefreshTeamCoplayFrame()
    {
        if (_isTakableFriend)
        {
            byte teamId;
            if (!_pageTeamIdMap.TryGetValue(TeamPageControl.CurrentPageIndex, out teamId))
                teamId = GameRule.Data.GetFirstTeamId(TeamType);

            TeamCoplayFrame.Show(
                new TeamCoplayFrame.Argument
                {
                    TeamId = teamId,
                    TeamArgument = _arg
                });
        }
        else
        {
            TeamCoplayFrame.HideGuildCoplayCountToolTip();
        }
    }

    private void RefreshLayout()
    {
        // Example: a Raid region gives false, so the frame is centred on an 800-wide background;
        // any other non-Endless region shifts the frame to -225 and widens the background to 1250
        // to make room for the co-play frame.
        _isTakableFriend = (_arg.RegionType != GameCommon.Data.RegionType.Endless &&
                            _arg.RegionType != GameCommon.Data.RegionType.Raid &&
                            _arg.RegionType != GameCommon.Data.RegionType.GuildRaid);

        if (_isTakableFriend)
        {
            // 상대 팀을 출력해야 하므로 좌측으로 이동시킵니다.
            TeamFrame.transform.SetLocalPositionX(-225f);
            NormalViewBackground.width = 1250;
            TeamCoplayFrame.gameObject.SetActive(true);
        }
        else
        {
            // 우측에 지원버튼이 없으니 중앙 정렬합니다.
            TeamFrame.transform.SetLocalPositionX(0f);
            NormalViewBackground.width = 800;
            TeamCoplayFrame.gameObject.SetActive(false);
        }
    }

    private void PrepareTeamPages()
    {
        var teams = _arg.RegionType == GameCommon.Data.RegionType.Endless
            ? G.Uc.GetEndlessTeams().ToArray()
            : G.Uc.GetNormalTeams().ToArray();

        // Cleared so that a repeated Show does not fail on duplicate keys.
        _pageTeamIdMap.Clear();

        int pageIndex = 0;

        // 최소 한 명 이상의 캐릭터가 배치된 팀만 페이지로 포함합니다.
        foreach (var p in teams.Where(t => t.Value.Members.Any(m => m != 0)))
        {
            // Empty teams are skipped without leaving gaps: if only the first and third teams have
            // members, page 0 maps to the first team and page 1 to the third.
            _pageTeamIdMap.Add(pageIndex, p.Key);
            pageIndex++;
        }

        // With no team holding a member there is still one page, and the callbacks resolve it to
        // the first team id.
        int pageSize = _pageTeamIdMap.Any() ? _pageTeamIdMap.Count() : 1;
        TeamPageControl.SetPageSize(pageSize);

        // 현재 팀으로 변경합니다.
        byte currentTeamId = _arg.RegionType == GameCommon.Data.RegionType.Endless
            ? G.MainContext.EndlessTeamId
            : G.MainContext.NormalTeamId;

        // The region's current team is reselected when it has a page, and G.MainContext.TeamId is
        // aligned to it.
        if (_pageTeamIdMap.Any(p => p.Value == currentTeamId))
        {
            var teamPageIndex = _pageTeamIdMap.First(p => p.Value == currentTeamId);
            G.MainContext.TeamId = teamPageIndex.Value;
            TeamPageControl.SetPage(teamPageIndex.Key);
        }
        else
        {
            // On an empty map FirstOrDefault yields a default pair with key 0, so page 0 is
            // chosen; G.MainContext.TeamId is left unchanged here.
            var pair = _pageTeamIdMap.FirstOrDefault();
            TeamPageControl.SetPage(pair.Key);
        }

        TeamLeftArrow.BindOnClick(p => TeamPageControl.MoveToPage(-1));
        TeamRightArrow.BindOnClick(p => TeamPageControl.MoveToPage(+1));
    }

    private void OnTeamPageShow(int pageIndex, GameObject page)
    {
        var firstTeamId = GameRule.Data.GetFirstTeamId(TeamType);

        // 실제 팀 ID, 팀이 없을 경우 기본값인 첫 팀 ID로 설정합니다.
        byte teamId = _pageTeamIdMap.TryGetValue(pageIndex, out teamId) ? teamId : firstTeamId;

        // Looks the team up by id in the user's team collection; the returned team is not read
        // further in this method.
        var team = G.Uc.Teams[teamId];

        LeaderSkillItem[] leaderSkills;
        LeaderSkillItem[] friendSkills;
        GameContext.Member[] members = MainSceneAdventureTeam.GetTeamMembersInfo(teamId,
            out leaderSkills,
            out friendSkills);

        AdventureTeamTeamTemplateAccessor accessor = page.GetComponent<AdventureTeamTeamTemplateAccessor>();
        accessor.LeaderEffect_Description.text = LeaderSkillExtensions.GetTargetEffectString(leaderSkills, false, true, false);
        accessor.FriendEffect_Description.text = LeaderSkillExtensions.GetTargetEffectString(friendSkills, false, true, false);
        /****** Team Power ******/

        UserItem[] attackers = members.Select(s =>
        {
            // Each member becomes a temporary UserItem carrying its character, level, power level
            // and awakening data, stamped with the current service time, so the skill and power
            // helpers below can take them.
            short level = s.Level;
            int awakeningData = s.AwakeningData;
            return new UserItem(Core.Utility.Clock.ServiceNow, s.CharacterId, 0, level, 0, s.PowerLevel, 0, 0,
                awakeningData);
        }).ToArray();

        var leaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkills, friendSkills);

        var attackPowerItems = GameRule.Data.GetAttackPowerItems(leaderSkillItems, attackers);
        /****** Team Power ******/

        int partySize = _isTakableFriend ? 5 : 4;
        // Centres the row on 0 with 115 between slots: 5 slots give -(4)*115*0.5 = -230, for
        // positions -230, -115, 0, 115, 230; 4 slots run from -172.5 to 172.5.
        float positionX = -(partySize - 1) * 115f * 0.5f;
        GameObject characters = page.transform.Find("Characters").gameObject;

        // Old slots are destroyed first so that redrawing a page does not stack duplicates.
        characters.DestroyChildAll();

        // Null entries are kept so that index i still lines up with slot i in the target arrays.
        Character[] characters1 = attackers.Select(i => i == null ? null : i.Character).ToArray();
        // leaderTargets[k][i] is true when leader skill k targets the character in slot i; it is
        // null when there are no leader skills.
        bool[][] leaderTargets = leaderSkills != null
            ? leaderSkills.Select(p => p.LeaderSkill.AreTargets(characters1)).ToArray()
            : null;
        bool[][] friendTargets = friendSkills != null
            ? friendSkills.Select(p => p.LeaderSkill.AreTargets(characters1)).ToArray()
            : null;
        // members[i] is read for every slot, so members must have at least partySize entries.
        for (int i = 0; i < partySize; i++)
        {
            // Slot 0 gets the leader frame and slot 4 gets the friend frame, so the 4-slot layout
            // shows no friend frame.
            bool isLeader = i == 0;
            bool isFriend = i == 4;

            GameObject slot = NGUITools.AddChild(characters, CharacterSlotTemplate);
            slot.SetActive(true);
            slot.transform.localPosition = new Vector3(positionX, 0f, 0f);

            GameContext.Member member = members[i];

            AdventureTeamCharacterTemplateAccessor accessor1 =
                slot.GetComponent<AdventureTeamCharacterTemplateAccessor>();

            accessor1.LeaderFrame.gameObject.SetActive(isLeader);
            accessor1.FriendFrame.gameObject.SetActive(isFriend);

            // A CharacterId of 0 is an empty slot, which keeps the template's widgets and gets no
            // click or effect binding.
            if (member.CharacterId != 0)
            {
                accessor1.CharacterSlot.gameObject.SetActive(true);
                // Drags on a character are forwarded to the team page control, so swiping across a
                // slot still flips pages.
                accessor1.CharacterSlot.GetComponent<UIDragForwarder>().Target = TeamPageControl;
                // The slot index i is passed to the parent's click handler.
                accessor1.CharacterSlot.BindOnClick(MainSceneAdventureTeam.OnTeamCharacterClick, i);

                // 친구 슬롯은 친구가 선택한 아이템을, 그 외에는 내 인벤토리 아이템을 표시합니다.
                accessor1.CharacterSlot.Set(
                    isFriend
                        ? (_arg.CoplayFriendSecondaryItem
                            ? G.UserDigestCache.Get(_arg.CoplayFriendUid).SecondaryItem
                            : G.UserDigestCache.Get(_arg.CoplayFriendUid).MainItem)
                        : G.Uc.Items[member.InventoryItemId],
                    0);

                // A slot shows the leader effect when any leader skill targets it; the friend
                // effect is computed the same way.
                bool hasLeaderEffect = leaderTargets != null && leaderTargets.Any(p => p[i]);
                bool hasFriendEffect = friendTargets != null && friendTargets.Any(p => p[i]);
                
                accessor1.LeaderEffect.gameObject.SetActive(hasLeaderEffect);
                accessor1.FriendEffect.gameObject.SetActive(hasFriendEffect);
            }

            positionX += 115f;
        }
    }

    private void OnTeamPageChanged(int pageIndex, GameObject page)
    {
        var firstTeamId = GameRule.Data.GetFirstTeamId(TeamType);

        // 실제 팀 ID, 팀이 없을 경우 기본값인 첫 팀 ID로 설정합니다.
        byte teamId = _pageTeamIdMap.TryGetValue(pageIndex, out teamId) ? teamId : firstTeamId;

        // The number label and, when the team has no name, the name label both show the same
        // team-number text.
        TeamNumberLabel.text = Core.Utility.Nls.Format("팀 {0}", GameRule.Data.GetTeamNumber(teamId));

        if (string.IsNullOrEmpty(G.Uc.Teams[teamId].Name))
        {
            TeamNameLabel.text = Core.Utility.Nls.Format("팀 {0}", GameRule.Data.GetTeamNumber(teamId));
        }
        else
        {
            TeamNameLabel.text = G.Uc.Teams[teamId].Name;
        }

        // The team id is stored before the parent rebuilds members and the bottom bar for that
        // team.
        G.MainContext.TeamId = teamId;
        MainSceneAdventureTeam.SetTeamMembers(G.MainContext.TeamId);
        RefreshTeamCoplayFrame();
        MainSceneAdventureTeam.RefreshBottomBar(teamId);
    }

    private void PrepareTankPages()
    {
        _tankIds = G.Uc.Tanks.Keys.ToArray();

        // Sorting gives a stable page order by ascending id, independent of the dictionary's key
        // order.
        Array.Sort(_tankIds);

        int pageSize = _tankIds.Length;
        TankPageControl.SetPageSize(pageSize);
        // FindIndex gives the page of the region's current tank, or -1 when that id is not among
        // the owned tanks.
        TankPageControl.SetPage(Array.FindIndex(_tankIds, t => t == TankManager.GetTankId(_arg.RegionType)));

        TankLeftArrow.BindOnClick(p => TankPageControl.MoveToPage(-1));
        TankRightArrow.BindOnClick(p => TankPageControl.MoveToPage(+1));
    }

    private void OnTankPageShow(int pageIndex, GameObject page)
    {
        AdventureTeamTankTemplateAccessor accessor = page.GetComponent<AdventureTeamTankTemplateAccessor>();
        // The portrait loads in a coroutine while the name and description are filled at once, so
        // the icon can appear after the text.
        StartCoroutine(ProcessLoadTankPortrait(accessor.Icon, _tankIds[pageIndex]));

        var tank = Tank.Table[_tankIds[pageIndex]];
        short level = G.Uc.Tanks[_tankIds[pageIndex]].Level;

        // Example: a tank at level 12 shows its name followed by " (Lv.12)".
        accessor.Name.text = tank.Name + string.Format(" (Lv.{0})", level);
        accessor.Description.text = tank.TeamPageDescription;
    }

    private void OnTankPageChanged(int pageIndex, GameObject page)
    {
        // Goes through the CurrentTankId setter, so the tank is saved for the current region only.
        CurrentTankId = _tankIds[pageIndex];
        MainSceneAdventureTeam.RefreshBottomBar(G.MainContext.TeamId);
    }

    private IEnumerator ProcessLoadTankPortrait(UITexture tank, int id)
    {
        // The resource id is "TankPortrait_" plus the tank id, e.g. tank 3 loads "TankPortrait_3".
        ResourceRequest<Texture2D> arg = new ResourceRequest<Texture2D> { Id = "TankPortrait_" + id };
        // Waits for the resource manager's coroutine, which places the loaded texture in
        // arg.Result.
        yield return StartCoroutine(G.ResourceManager.ProcessLoadTankPortrait(arg));

        tank.mainTexture = arg.Result;
        tank.MakePixelPerfect();
        // MakePixelPerfect sizes the widget to the texture's pixels, and the scale then shrinks it
        // to 30 percent.
        tank.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
    }
}
