/*
 * Builds a row of menu buttons, one for each event region the server lists as open for the user,
 * locks those above the user's rank, and selects one when the dialog opens. Selecting a region
 * moves the shared marker, restyles the old and new buttons, fills the scroll view with that
 * region's stages and starts a coroutine that loads rankings. Ranking replies are cached per
 * region in RegionRankingData, and a timer in each entry decides whether to reuse the cache or
 * send a new request. _regionButtonMap and _isRegionActive are rebuilt together, because
 * ToggleRegionButton reads the second for any id it finds in the first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using TemplateTable;
using UnityEngine;

public class EventRegionDialog : UiDialog
{
    /// <summary>
    /// Horizontal spacing between buttons: button i sits at x = 325*i, and Menus is then shifted by
    /// -325*(n-1)/2 to centre the row, so three buttons end up at -325, 0 and 325.
    /// </summary>
    private const float MenuWidth = 325f;

    public RegionScrollView RegionScrollView;
    public GameObject Menus;
    public UIButton SelectRegionButton;
    public GameObject MenuMarker;
    /// <summary>
    /// Zero means nothing is selected. OnRegionSelected ignores a repeat of this id, so OnShow
    /// resets it to 0 to force the first selection through.
    /// </summary>
    private int _selectedRegionId;
    private GameObject _menuMarker;
    public UILabel MyRankLabel;
    /// <summary>
    /// Created lazily in OnRegionSelected and never cleared by OnShow or OnHide, so cached rankings
    /// and their timers outlive a close and reopen of the dialog.
    /// </summary>
    private Dictionary<int, RegionRankingData> _rankingCache;
    public TabController TabController;
    public EventRewardInfoDialog EventRewardInfoDialog;

    public EventRegionDialog()
    {
        this._regionButtonMap = new Dictionary<int, EventRegionMenuAccessor>();
        this._isRegionActive = new Dictionary<int, bool>();
    }

    private Dictionary<int, EventRegionMenuAccessor> _regionButtonMap { get; set; }
    private Dictionary<int, bool> _isRegionActive { get; set; }

    public override void OnShow(object param)
    {
        // Both maps must be emptied before the loop, or Add would throw on duplicate region ids
        // the second time the dialog is shown. The old marker is destroyed along with the children
        // and is recreated below.
        this._regionButtonMap.Clear();
        this._isRegionActive.Clear();
        Utility.DestroyChildAll(this.Menus);
        this._menuMarker = NGUITools.AddChild(this.Menus, this.MenuMarker);
        this._menuMarker.SetActive(true);

        IList<FestivalEventRegionOpen> eventRegionOpens = FestivalManager.Instance.EventRegionOpenContext.GetFestivals(G.Uc);
        int menuIndex = 0;
        foreach (FestivalEventRegionOpen eventRegionOpen in eventRegionOpens)
        {
            Region region = Region.Table.TryGet(eventRegionOpen.RegionId);
            GameObject menuObject = NGUITools.AddChild(this.Menus, this.SelectRegionButton.gameObject);
            menuObject.SetActive(true);
            menuObject.transform.localPosition = new Vector3(EventRegionDialog.MenuWidth * menuIndex, 0, 0);
            EventRegionMenuAccessor menuAccessor = menuObject.GetComponent<EventRegionMenuAccessor>();
            // Add throws if two open festivals report the same RegionId.
            this._regionButtonMap.Add(region.Id, menuAccessor);

            Utility.SetLocalPositionXY(menuAccessor.CharacterPortrait.transform, region.MascotPosX, region.MascotPosY - 43);
            menuAccessor.CharacterPortrait.SetCharacterAsync(region.MascotCharacterId, (CharacterPortrait portrait) =>
            {
                portrait.PlayAnimation("Idle", true);
            });

            TimeSpan? leftTime = eventRegionOpen.GetLeftTimeUntilClose(Core.Utility.Clock.ServiceNow);
            // A null remaining time leaves the label empty.
            menuAccessor.TimeLabel.text = leftTime.HasValue ? this.GetFormatString(leftTime.Value) : string.Empty;
            // Developer mode unlocks every region. A locked region still gets a click handler
            // below, so it can still be selected.
            if (G.Uc.User.Rank < region.RequiredRank && G.DeveloperMode == false)
            {
                this._isRegionActive.Add(region.Id, false);
				menuAccessor.GetComponent<UIButton>().defaultColor = Color.gray;

                Color tmp = Color.red;
                menuAccessor.RankLabel.color = tmp;
                menuAccessor.TimeLabel.color = tmp;

                menuAccessor.RankLabel.text = Core.Utility.Nls.Format("{0}랭크", region.RequiredRank);
                menuAccessor.RankLabel.gameObject.SetActive(true);
                menuAccessor.NameLabel.alpha = 0.5f;
                menuAccessor.CharacterPortrait.GetComponent<UISpine>().TintColor = new Color(0, 0, 0, 0.6f);
                menuAccessor.LockIcon.gameObject.SetActive(true);
            }
            else
            {
                this._isRegionActive.Add(region.Id, true);
                menuAccessor.LockIcon.gameObject.SetActive(false);
            }

            menuAccessor.NameLabel.text =
                Core.Utility.Nls.Format("{0} 강림!", Character.Table[region.MascotCharacterId].BaseCharacter.Name);

            Utility.BindOnClick(menuObject, (sender) =>
            {
                this.OnRegionSelected(Utility.GetBoundParameter<int>(sender));
            }, region.Id);
            // Each button starts in the unselected style. This call has to come after the
            // _isRegionActive entry is added, because ToggleRegionButton indexes that dictionary
            // directly.
            this.ToggleRegionButton(region.Id, false);
            ++menuIndex;
        }

        // 메뉴 정렬
        Utility.SetLocalPositionX(this.Menus.transform, -EventRegionDialog.MenuWidth * (this._regionButtonMap.Count - 1) / 2);

        // The requested region is used only if it is among the open ones. Otherwise the first
        // button's id is used, and FirstOrDefault yields 0 when there are no buttons at all.
        Region selectedRegion = (Region)param;
        int selectedRegionId = selectedRegion != null && this._regionButtonMap.ContainsKey(selectedRegion.Id) ?
                        selectedRegion.Id : this._regionButtonMap.Keys.FirstOrDefault();

        // 오픈된 지역이 없다면 - 이벤트 종료 된 직후 서버시간은 정시로 넘어가나 로컬은 안그런 상황으로 강제 이탈(#27105)
        // 이 상태에서 몇분 뒤에 이벤트 접속하려고하면 종료되었다고 나옴.
        if (selectedRegionId == 0)
        {
            // With no open region there is nothing to show, so the dialog closes itself.
            this.Hide(null); return;
        }

        // OnRegionSelected call이 중복으로 되면서 깜박이는 문제가 있음, 개선책
        _selectedRegionId = 0;
        this.OnRegionSelected(selectedRegionId);
    }

    public override void OnHide()
    {
        this.RegionScrollView.Clear();
    }

    /// <summary>
    /// Shows only the largest nonzero unit and truncates the rest. For example, 1 day 5 hours gives
    /// 1 day, 2 h 30 min gives 2 hours, and 45 s gives 0 minutes.
    /// </summary>
    private string GetFormatString(TimeSpan leftTime)
    {
        if (leftTime.Days > 0)
        {
            return Core.Utility.Nls.Format("{0}일 남음", leftTime.Days);
        }
        else if (leftTime.Hours > 0)
        {
            return Core.Utility.Nls.Format("{0}시간 남음", leftTime.Hours);
        }
        else
        {
            return Core.Utility.Nls.Format("{0}분 남음", leftTime.Minutes);
        }
    }

    private void ToggleRegionButton(int regionId, bool selected)
    {
        EventRegionMenuAccessor menuAccessor;
        // Unknown ids return quietly. This includes 0, which OnRegionSelected passes when
        // deselecting while nothing was selected yet.
        if (this._regionButtonMap.TryGetValue(regionId, out menuAccessor) == false)
	        return;

        if (selected && this._menuMarker != null)
        {
            // The marker follows the button in world space, and its EffectBack child is shown only
            // for unlocked regions.
            this._menuMarker.transform.position = menuAccessor.transform.position;
            var back =  Utility.FindChildComponent<UISprite>(_menuMarker, "EffectBack");
            back.gameObject.SetActive(_isRegionActive[regionId]);
        }
        
        menuAccessor.CharacterPortrait.GetComponent<UISpine>().depth = selected ? -1 : -3;
        
        // The portrait loads asynchronously, so Idle2 is played only once a skeleton exists. A
        // portrait still loading ends up with the Idle loop set by its load callback.
        if(selected && menuAccessor.CharacterPortrait.Spine.skeleton != null)
            menuAccessor.CharacterPortrait.PlayAnimation("Idle2", true);
        
        menuAccessor.CharacterPortrait.transform.localScale = selected ? new Vector3(1.2f, 1.2f, 1) : new Vector3(1, 1, 1);

        menuAccessor.NameLabel.color = selected ? Color.white : new Color(0.95f, 0.71f, 0.22f);

        // Locked buttons stay gray and at half alpha whether or not they are selected. The
        // selection colours apply only to active regions.
        if (_isRegionActive[regionId] == false)
            menuAccessor.GetComponent<UIButton>().defaultColor = Color.gray;
        else
            menuAccessor.GetComponent<UIButton>().defaultColor = selected ? Color.white : new Color(0.74f, 0.69f, 0.26f);
        if(!_isRegionActive[regionId])
            menuAccessor.NameLabel.alpha =0.5f;
    }

    private void OnRegionSelected(int regionId)
    {
        if (this._selectedRegionId == regionId)
            return;

        this.ToggleRegionButton(this._selectedRegionId, false);
        this._selectedRegionId = regionId;
        this.ToggleRegionButton(this._selectedRegionId, true);

		G.MainContext.RegionId = regionId;

        Region region = Region.Table[regionId];
        // Picking a stage closes the dialog and passes the stage id as the hide argument.
        this.RegionScrollView.Show(region, 3.2857f, (stageId) => Hide(stageId), null);    // do not culling target id

        // 데이터 동기화
        if (_rankingCache == null)
        {
            _rankingCache = new Dictionary<int, RegionRankingData>();
        }
        
        RegionRankingData rankingData;
        if (_rankingCache.TryGetValue(regionId, out rankingData) == false)
        {
            rankingData = new RegionRankingData();
            _rankingCache.Add(regionId, rankingData);
        }

        // 랭킹 업데이트
        if (rankingData.UpdateTimer == null)
        {
            rankingData.UpdateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
            rankingData.UpdateTimer.Start(0);
        }

        TabController.NotifyShow();
        
        // A new coroutine starts on every selection, so switching regions quickly can leave
        // several requests in flight at once.
        StartCoroutine(ProcessGetRankings(rankingData));
    }

    IEnumerator ProcessGetRankings(RegionRankingData data)
    {
        if (G.Comm == null)
	        yield break;

        // While the timer is active, the cached data is redrawn and no request is sent.
        if (data.UpdateTimer.Active)
        {
            UpdateRankingList(data);
            yield break;
        }
        
        // The id is captured before the request yields, because the user may pick another region
        // while it is in flight.
        int regionId = this._selectedRegionId;
        var call = new Communicator.Call(new GameCommon.Message.PqGetEventRegionRankings{ RegionId = regionId });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));

        var pr = (GameCommon.Message.PrGetEventRegionRankings)call.Reply.Message;
        // A null reply leaves the cache and the timer untouched, so the next selection of this
        // region tries again.
        if (pr == null)
        //연결이 끊겨있는 상태 일 경우 에러메시지가 난다..(예상가능한 상황)
 	    {
            yield break;
        }

        data.TotalRankingCount = pr.TotalRankingCount;
        data.MyRanking = pr.MyRanking;
        // Null lists become empty lists, so the ranking views always receive a list.
        data.Rankings = pr.Rankings ?? new List<EventRegionPlayData>();
        data.TopRankings = pr.TopRankings ?? new List<EventRegionPlayData>();

        // A missing score is stored as 0.
        G.MainContext.RegionMaxScores[regionId] = (int)(pr.MyScore ?? 0);

        // The cache is always updated, but the labels are redrawn only if this region is still the
        // selected one.
        if (regionId == this._selectedRegionId)
            UpdateRankingList(data);
        data.UpdateTimer.Start(3 * 60); // 랭킹 요청주기 - 3분
    }

    void UpdateRankingList(RegionRankingData data)
    {
        // MyRanking is zero-based. For example, MyRanking 9 with 200 entries shows rank 10, and
        // 10/200 = 0.05 is formatted by "#%" as 5%. With no ranking the label shows "-".
        MyRankLabel.text = data.MyRanking != null
            ? Core.Utility.Nls.Format("내 기록:") + " " + Core.Utility.Nls.Format("{0}위", data.MyRanking + 1) + " " + Core.Utility.Nls.Format("(상위 {0})", ((float)((int)data.MyRanking + 1) / data.TotalRankingCount).ToString("#%"))
            : "-";

        // Tab page 0 lists the top rankings and tab page 1 lists the rankings around the user.
        var topListController =
            TabController.TabPages[0].GetComponent<MainScene_Adventure_Event_RankingList>();

        var ranksListController =
            TabController.TabPages[1].GetComponent<MainScene_Adventure_Event_RankingList>();

        // 누적 랭킹에 순위가 없고, 전체 데이터가 누적 랭킹수보다 작으면 누적 랭킹 그대로 출력
        if (data.TotalRankingCount < GameRule.Data.EventRegionRankShowCount &&
            data.MyRanking != null)
        {
            // This assignment also replaces Rankings in the cached entry, so later redraws from
            // the cache show the top list in both tabs.
            data.Rankings = data.TopRankings;
        }

        // 탑 랭킹 아닌 원본
        topListController.OnRankingListUpdate(data.TopRankings, rankingStartFrom:1);

        // 원본 리스트 출력을 위해서 순위 데이터 변경 (ORIGINAL)
        var firstrank = data.MyRanking != null ? Math.Max(0, (int)data.MyRanking
                                                              - GameRule.Data.EventRegionRankShowCount/2) : 0;
        // Numbering of the second list starts half a page above the user, clamped at 0. For
        // example, MyRanking 30 with a show count of 20 gives a firstrank of 20, so the labels
        // start at 21.
        ranksListController.OnRankingListUpdate(data.Rankings, rankingStartFrom:firstrank+1);
    }

    /// <summary>
    /// Cached ranking reply for one region, together with the timer that controls when it is
    /// fetched again.
    /// </summary>
    public class RegionRankingData
    {
        public ActiveTimer UpdateTimer;
        public List<EventRegionPlayData> TopRankings;
        public List<EventRegionPlayData> Rankings;
        public int TotalRankingCount;
        public int? MyRanking;
    }

    public void OnRewardInfoButtonClick()
    {
        // Passes the currently selected region, which is 0 if nothing has been selected yet.
        G.UiManager.ShowModal(this.EventRewardInfoDialog, new EventRewardInfoDialog.Argument{ RegionId = _selectedRegionId }, UiManager.ShowModalOption.BlackCurtain);
    }
}
