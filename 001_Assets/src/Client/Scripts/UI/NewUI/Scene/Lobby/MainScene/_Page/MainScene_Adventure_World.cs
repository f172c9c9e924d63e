/*
 * Drives the adventure world-map page: it builds one clickable marker per region and per dungeon
 * type from the world-map layout data, and it switches the whole map between a normal mode and a
 * superior mode. OnPageShow builds the markers once, restores the mode and selected stage,
 * refreshes each marker's look from region and user data, then runs a coroutine that plays
 * rank-up, reward, talk and nudge dialogs in a fixed order. Clicking a marker selects it, scrolls
 * the map to it and opens a region dialog tracked in _regionDialog. Hiding that dialog clears the
 * selection and the vignette and stores the returned stage id as the page parameter. The selected
 * marker and the layout data are static, so they are shared by every instance of the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using Core.Utility;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class MainScene_Adventure_World : PageItem
{
    /// <summary>
    /// Page parameter for OnPageShow; when present, the page opens the region that owns StageId.
    /// </summary>
    public class Argument
    {
        public int StageId;
    }

    public AdventureWorldAccessor Accessor;
    public RankUpDialog RankUpDialog;
    public NormalRegionDialog NormalRegionDialog;
    public GuerrillaRegionDialog GuerrillaRegionDialog;
    public SpecialRegionDialog SpecialRegionDialog;
    public EventRegionDialog EventRegionDialog;

    /// <summary>
    /// Inspector switch: when set, ProcessShowDialogs plays the rank-up dialog with fixed arguments
    /// instead of checking the last rank-up.
    /// </summary>
    public bool TestRankUpMovie;

    /// <summary>
    /// Markers for normal and superior regions keyed by region id, filled once by
    /// BuildRegionButtons.
    /// </summary>
    readonly Dictionary<int, WorldMapRegion> _regionIdMap = new Dictionary<int, WorldMapRegion>();
    /// <summary>
    /// Markers for dungeon types keyed by RegionType; each type gets one marker, and it opens a
    /// type dialog instead of a region dialog.
    /// </summary>
    readonly Dictionary<RegionType, WorldMapRegion> _regionTypeMap = new Dictionary<RegionType, WorldMapRegion>();
    /// <summary>
    /// Every particle system under the spawned thunder effects; ProcessThunder picks from this list
    /// at random.
    /// </summary>
    readonly List<ParticleSystem> _thunderList = new List<ParticleSystem>();

    /// <summary>
    /// Set after the first build on this page instance, so a backward return skips rebuilding and
    /// mode restore.
    /// </summary>
    bool _regionLoaded;
    static WorldMapRegionData _mapData;
    static WorldMapRegion _selectedWorldMapRegion;
    /// <summary>
    /// The dialog or message box currently opened from the map; each path that opens one hides the
    /// previous one first, and OnRegionDialogHide sets this back to null.
    /// </summary>
    UiDialogHandle _regionDialog;
    /// <summary>
    /// True while the map shows superior regions; only SetWorldMapSuperior changes it, after the
    /// rank check.
    /// </summary>
    bool _isSuperior;
    Tweener _vignettingAlphaTweener;
    Tweener _vignettingWidthTweener;

    public string TransitionSound = null;

    /// <summary>
    /// Loads the layout JSON on first access and caches it in a static, so later pages reuse the
    /// same data.
    /// </summary>
    public static WorldMapRegionData MapData
    {
        get { return _mapData ?? (_mapData = ResourceManager.LoadGameDataJson<WorldMapRegionData>("WorldRegionMap")); }
    }

    public void SetDragEnable(bool enable)
    {
        Accessor.PageScroll.IsDragable = enable;
    }

    public override string BGM
    {
        get { return "Adventure"; }
    }

    /// <summary>
    /// Forwards drags on the empty field to the scroll view, and makes a click on the field close
    /// the open dialog and clear the selection.
    /// </summary>
    public override void OnPageLoad()
    {
        Accessor.Atlas_Field.GetComponent<UIDragForwarder>().Target = Accessor.PageScroll;

        Utility.BindOnClick(Accessor.Atlas_Field, a =>
        {
            if (_regionDialog != null)
            {
                _regionDialog.Dialog.Hide();
            }

            SelectRegion(null);
        });

        // Keeps the background atlas aligned with the scroll offset through
        // UpdateBackgroundPosition.
        Accessor.PageScroll.OnScroll += UpdateBackgroundPosition;
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        // Markers are built only when moving forward or on the first show; a backward return keeps
        // the current mode and markers.
        if (forward || !_regionLoaded)
        {
            if (_regionIdMap.Count == 0)
            {
                BuildRegionButtons();
            }

            // If the player's current region is a superior one, the map opens in superior mode,
            // subject to the rank check inside SetWorldMapSuperior.
            var currentRegion = Region.Table.TryGet(G.MainContext.RegionId);
            if (currentRegion != null && currentRegion.Type == RegionType.Superior)
            {
                SetWorldMapSuperior(true);
            }

            _regionLoaded = true;
        }

        Accessor.Atlas_Field.SetActive(true);

        // superior에 따라 블랙홀 bloom색상 변경
        var particles = Accessor.Atlas_BlackHole.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
        {
            // Same alpha rule as in SetWorldMapSuperior: fully opaque in superior mode, 0.16 alpha
            // otherwise.
            particle.startColor = _isSuperior ? Color.white : new Color(1f, 1f, 1f, 0.16f);
        }

        // Refresh runs before ShowStage so marker visibility and render types are current when a
        // region is selected.
        Refresh();

        // A non-Argument parameter would throw on this cast; null simply skips ShowStage.
        var argument = (Argument) parameter;
        if (argument != null)
        {
            ShowStage(argument.StageId);
        }

        StartCoroutine(ProcessShowDialogs());

        ShowIndicator();
    }

    /// <summary>
    /// Unless the page is being destroyed, closes the region dialog and drops the vignette with no
    /// tween, then clears the selection.
    /// </summary>
    public override void OnPageHide(bool onDestroy)
    {
        if (_regionDialog != null && !onDestroy)
        {
            _regionDialog.Dialog.Hide();
            HideDialogVignetting(true);
        }

        SelectRegion(null, true);
    }

    /// <summary>
    /// Normal and superior regions are opened by id after switching to the matching map mode; any
    /// other region type is opened through its type marker, with the region passed to the dialog.
    /// </summary>
    void ShowStage(int stageId)
    {
        var stage = Stage.Table.TryGet(stageId);
        if (stage == null)
        {
            return;
        }

        var region = stage.ParentRegion;
        if (region.Type == RegionType.Normal || region.Type == RegionType.Superior)
        {
            SetWorldMapSuperior(region.Type == RegionType.Superior);
            SelectRegionById(region.Id);
        }
        else
        {
            SelectRegionByType(region.Type, region);
        }
    }

    /// <summary>
    /// Points the tutorial indicator at the region holding the player's next stage, for players
    /// whose MaxStage is below 200201.
    /// </summary>
    void ShowIndicator()
    {
        if (G.Uc.User.MaxStage >= 200201)
        {
            return;
        }

        // stage 바뀜
        var nextStageId = G.Uc.User.MaxStage == 0 ? EidTable.Stage.FirstStage : Stage.Table[G.Uc.User.MaxStage].NextStage.Id;
        var regionId = EidHelper.GetRegionId(nextStageId);
        // The indexer throws if that region has no marker, so the next stage's region must appear
        // in the layout positions.
        var worldMapRegion = _regionIdMap[regionId];

        TutorialToolkit.Toolkit.PlayIndicator(worldMapRegion.gameObject, GetComponent<UIPanel>(), TutorialIndicator.Type.Upper);
    }

    public void OnButtonElementsClick()
    {
        G.UiManager.ShowModalRoot<ElementsInfoDialog>(null, UiManager.ShowModalOption.BlackCurtain);
    }

    /// <summary>
    /// Runs after each page show and keeps tutorials suppressed while it plays, in order: the
    /// rank-up dialog, the clear reward, the reward-mail notice, the auth lead, the first-clear
    /// talk, then the rank-up talk. After that it re-enables tutorials, shows notices and at most
    /// one nudge.
    /// </summary>
    IEnumerator ProcessShowDialogs()
    {
        bool showLeadToAuthDialog = false;
        bool showRankUpTalkSequence = false;

        bool showRankUpNudgeMoment=false; 

        G.MainContext.TutorialSuppressed = true;

        if (TestRankUpMovie)
        {
            yield return StartCoroutine(ShowRankUpDialog(2, 200200));
        }
        else
        {
            // A rank-up dialog needs both a recorded rank-up and a cleared region; LastRankUp is
            // cleared afterwards, so it plays once.
            if (G.MainContext.LastRankUp.HasValue && G.MainContext.LastClearedRegionId.HasValue)
            {
                var regionId = G.MainContext.LastClearedRegionId.Value;
                yield return StartCoroutine(ShowRankUpDialog(G.Uc.User.Rank, regionId));
                G.MainContext.LastRankUp = null;
                showLeadToAuthDialog = true;
                showRankUpTalkSequence = true;
                showRankUpNudgeMoment = true;
            }
        }

        // The cleared region is consumed here even without a rank-up; input is blocked while the
        // reward popup runs so taps cannot reach the map.
        if (G.MainContext.LastClearedRegionId != null)
        {
            var regionId = G.MainContext.LastClearedRegionId.Value;
            G.UiManager.ShowInputBlocker();
            yield return StartCoroutine(ProcessShowRegionClearReward(regionId));
            G.MainContext.LastClearedRegionId = null;
            G.UiManager.HideInputBlocker();

            var clearedRegion = Region.Table[regionId];
            // Regions whose reward goods type is None get no mail notice.
            if (clearedRegion.RewardGoods.Type != GoodsType.None)
            {
                var goodsName = clearedRegion.RewardGoods.ToLocaleString();
                var dlg = UiMessageBox.ShowMessageBox(Nls.Format("우편함으로 {0}이(가) 지급되었습니다.", goodsName), Nls.Format("{0}랭크 달성 보상 지급", clearedRegion.RewardRank), null);
                yield return StartCoroutine(dlg.WaitForHide());
            }
        }

        if (showLeadToAuthDialog)
        {
            yield return StartCoroutine(MultiAuthProcessor.ProcessLeadToAuth(this));
        }

        if (G.MainContext.FirstClearedStageId != 0)
        {
            yield return StartCoroutine(TalkBox.ProcessTalkBox(this, TalkSequence.TalkSequenceAppearTime.InWorldMapAfterStageClear, G.MainContext.FirstClearedStageId));
            G.MainContext.FirstClearedStageId = 0;
        }

        // RankUp대사는 1번만 출력하도록
        if (showRankUpTalkSequence)
        {
            yield return StartCoroutine(TalkBox.ProcessTalkBox(this, TalkSequence.TalkSequenceAppearTime.RankUp, G.Uc.User.Rank));
        
            var maxNormalRegion = Region.Table[GameCommon.Data.GameRule.Data.NormalRegionMaxId];
            // The rank is taken from the region id: for id 10503, 10503 % 10000 = 503, 503 / 100 =
            // 5, plus 1 gives rank 6.
            var maxRank = maxNormalRegion.Id % 10000 / 100 + 1;
            if (G.Uc.User.Rank == maxRank)
            {
                yield return StartCoroutine(UiMessageBox.ShowMessageBox(RegionExtensions.GetLastRegionClearMessage(maxNormalRegion, maxRank), Nls.Str("안내"), null).WaitForHide());
            }
        }

        G.MainContext.TutorialSuppressed = false;
        G.UiNoticeManager.ShowNotice();

        // Makes the three nudge checks exclusive: the first one that applies claims the slot in
        // priority order, rank-up, then defeat, then game done. Both message flags are still
        // cleared.
        bool nudgeMomentDone = false;

        if (showRankUpNudgeMoment)
        {
            // Nudges are only shown when no tutorial sequence is active, but the slot is claimed
            // either way.
            if(G.MainContext.TutorialSequenceId == TutorialSequenceId.Invalid && !nudgeMomentDone)
                G.NudgeManager.ShowMessage(NudgeManager.MomentType.AfterRankUp);

            nudgeMomentDone = true;
        }

        if (G.MainContext.LastGameDefeatedAndNeedToShowMessage)
        {
            if (G.MainContext.TutorialSequenceId == TutorialSequenceId.Invalid && !nudgeMomentDone)
                G.NudgeManager.ShowMessage(NudgeManager.MomentType.StageAfterDefeat);

            nudgeMomentDone = true;
            G.MainContext.LastGameDefeatedAndNeedToShowMessage = false;
        }

        if (G.MainContext.LastGameDoneAndNeedToShowMessage)
        {
            if (G.MainContext.TutorialSequenceId == TutorialSequenceId.Invalid && !nudgeMomentDone)
                G.NudgeManager.ShowMessage(NudgeManager.MomentType.StageAfterGame);

            nudgeMomentDone = true;
            G.MainContext.LastGameDoneAndNeedToShowMessage = false;
        }
    }

    /// <summary>
    /// Rebuilds every marker and thunder effect from MapData and resets atlas and scroll positions
    /// to zero. It ends in normal mode, which also refreshes all markers.
    /// </summary>
    void BuildRegionButtons()
    {
        _regionIdMap.Clear();
        _thunderList.Clear();
        Utility.DestroyChildAll(Accessor.Atlas_Regions);
        Utility.DestroyChildAll(Accessor.Atlas_Effects);

        Utility.SetLocalPositionY(Accessor.Atlas.transform, 0);
        Accessor.Atlas_Field.transform.localPosition = Vector3.zero;
        Accessor.Atlas_Effects.transform.localPosition = Vector3.zero;
        Accessor.PageScroll.ResetPosition();

        // 지역
        foreach (var pair in MapData.NormalPositions.Concat(MapData.SuperiorPositions))
        {
            var id = pair.Key;
            var regionDesc = Region.Table.TryGet(id);
            // A region missing from the table counts as locked and gets an empty name here;
            // Refresh later replaces it.
            var isLock = regionDesc == null || regionDesc.IsLock(G.DeveloperMode);

            var child = NGUITools.AddChild(Accessor.Atlas_Regions, Accessor.Atlas_RegionTemplate.gameObject);
            var worldMapRegion = child.GetComponent<WorldMapRegion>();
            _regionIdMap.Add(id, worldMapRegion);

            worldMapRegion.Name = isLock ? string.Empty : regionDesc.ToLocaleString();
            worldMapRegion.SetRegionSprite(id);
            MapData.ApplyDataToRegion(worldMapRegion, id);

            Utility.BindOnClick(worldMapRegion.Accessor.RegionButton, OnRegionButtonClick, id);
            worldMapRegion.Accessor.RegionButton.gameObject.AddComponent<UIDragForwarder>().Target = Accessor.PageScroll;
            // Region markers start hidden; Refresh decides which ones show in the current mode.
            child.SetActive(false);
        }

        // 던전 - 강림, 일반, 특수, 이벤트
        foreach (var pair in MapData.TypePositions)
        {
            var regionType = pair.Key;

            var child = NGUITools.AddChild(Accessor.Atlas_Regions, Accessor.Atlas_RegionTemplate.gameObject);
            child.transform.localPosition = MapData.GetSpritePosition(regionType);
            var worldMapRegion = child.GetComponent<WorldMapRegion>();
            // Add throws on a duplicate key, so each RegionType may appear only once in
            // TypePositions.
            _regionTypeMap.Add(regionType, worldMapRegion);

            worldMapRegion.Name = regionType.GetWorldMapName();
            worldMapRegion.SetRegionSprite(regionType);
            MapData.ApplyDataToRegion(worldMapRegion, regionType);

            Utility.BindOnClick(worldMapRegion.Accessor.RegionButton, OnRegionTypeButtonClick, regionType);
            worldMapRegion.Accessor.RegionButton.gameObject.AddComponent<UIDragForwarder>().Target = Accessor.PageScroll;
            child.SetActive(true);
        }

        // 블랙홀에게 셀렉트 컬러 적용시키기
        var full = Accessor.Atlas_BlackHole.AddComponent<RenderQueueModifier>();
        // Requires a Superior entry in TypePositions; the black hole is drawn in front of that
        // marker's sprite.
        full.Target = _regionTypeMap[RegionType.Superior].GetComponentInChildren<UISprite>();
        full.Type = RenderQueueModifier.RenderType.FRONT;

        // 번개
        var thunderPositions = MapData.GetThunderPositions();
        foreach (var thunderPos in thunderPositions)
        {
            var child = NGUITools.AddChild(Accessor.Atlas_Effects, Accessor.Atlas_Thunder);
            child.transform.localPosition = thunderPos;
            child.SetActive(true);

            var particles = child.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                _thunderList.Add(particle);

                var render = particle.gameObject.AddComponent<RenderQueueModifier>();

                // superior 상태에서만 이펙트를 보여줘야함, 항상 위에 출력되도록 설정
                render.Target = Accessor.Atlas_Field_Superior;
                render.Type = RenderQueueModifier.RenderType.FRONT;
            }
        }

        SetWorldMapSuperior(false);
    }

    void Refresh()
    {
        // normal/superior 관련
        foreach (var pair in _regionIdMap)
        {
            RefreshRegion_NormalSuperior(pair.Value, pair.Key);
        }

        // 일반, 특수, 이벤트
        foreach (var pair in _regionTypeMap)
        {
            RefreshRegion_RegionType(pair.Value, pair.Key);
        }
    }

    /// <summary>
    /// Superior mode hides normal regions and regions missing from the table, and shows superior
    /// ones as enterable or locked. Normal mode does the reverse, except a missing region shows as
    /// NormalLocked. Event flags and friend lists are set only on enterable markers.
    /// </summary>
    void RefreshRegion_NormalSuperior(WorldMapRegion worldMapRegion, int regionId)
    {
        var region = Region.Table.TryGet(regionId);

        if (region != null && !region.IsLock(G.DeveloperMode))
        {
            worldMapRegion.Name = region.ToLocaleString();
        }
        else
        {
            // The bracketed prefix is an NGUI color tag placed before the not-ready label.
            worldMapRegion.Name = "[B24731]" + Nls.Str("준비중");
        }

        if (_isSuperior)
        {
            if (region == null || region.Type == RegionType.Normal)
            {
                worldMapRegion.gameObject.SetActive(false);
            }
            else if (region.IsEnterable(G.Uc, G.Uc.User.SuperiorMaxStage, G.DeveloperMode))
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = WorldMapRenderType.Superior;
                worldMapRegion.HasEvent = region.HasEvent(G.Uc);
                worldMapRegion.FriendList = G.Uc.GetFriendListInRegion(regionId);
            }
            else
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = WorldMapRenderType.SuperiorLocked;
            }
        }
        else
        {
            if (region == null)
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = WorldMapRenderType.NormalLocked;
            }
            else if (region.Type == RegionType.Superior)
            {
                worldMapRegion.gameObject.SetActive(false);
            }
            else if (region.IsEnterable(G.Uc, G.Uc.User.SuperiorMaxStage, G.DeveloperMode))
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = WorldMapRenderType.Normal;
                worldMapRegion.HasEvent = region.HasEvent(G.Uc);
                worldMapRegion.FriendList = G.Uc.GetFriendListInRegion(regionId);
            }
            else
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = WorldMapRenderType.NormalLocked;
            }
        }
    }

    /// <summary>
    /// In superior mode only the superior marker is visible, locked unless the user's rank meets
    /// the required rank or developer mode is on. In normal mode every type marker is visible and
    /// is unlocked by the rules below.
    /// </summary>
    void RefreshRegion_RegionType(WorldMapRegion worldMapRegion, RegionType regionType)
    {
        // superior상황에서만 superior sprite를 보여준다.
        if (_isSuperior)
        {
            if (regionType == RegionType.Superior)
            {
                worldMapRegion.gameObject.SetActive(true);
                worldMapRegion.RenderType = G.Uc.User.Rank >= GameCommon.Data.GameRule.Data.SuperiorRegionRequiredRank || G.DeveloperMode ? WorldMapRenderType.Superior : WorldMapRenderType.SuperiorLocked;
            }
            else
            {
                worldMapRegion.gameObject.SetActive(false);
            }
        }
        else
        {
            // 오픈된 지역에 대한 처리
            var openRegions = Region.Table.Values.
                Where(r => r.Type == regionType && r.IsEnterable(G.Uc, G.Uc.User.SuperiorMaxStage, G.DeveloperMode)).
                ToArray();

            worldMapRegion.gameObject.SetActive(true);

            if (regionType == RegionType.Special)
            {
                // Special dungeons unlock by the game rule check alone, not by whether any special
                // region is enterable.
                if (GameRule.Data.CanUserPlaySpecialStage(G.Uc.User) == false)
                {
                    worldMapRegion.RenderType = WorldMapRenderType.SpecialLocked;
                }
                else
                {
                    worldMapRegion.HasEvent = openRegions.Any(r => r.HasEvent(G.Uc));

                    worldMapRegion.RenderType = WorldMapRenderType.Special;
                }
            }
            else
            {
                // Other types unlock when at least one region of that type is enterable, and they
                // reuse the Special render types.
                if (openRegions.Any())
                {
                    worldMapRegion.RenderType = WorldMapRenderType.Special;
                    worldMapRegion.HasEvent = openRegions.Any(r => r.HasEvent(G.Uc));
                    worldMapRegion.FriendList = G.Uc.GetFriendListInRegionType(regionType);
                }
                else
                {
                    worldMapRegion.RenderType = WorldMapRenderType.SpecialLocked;
                }
            }
        }
    }

    public void Tutorial_SelectFirstRegion()
    {
        var worldMapRegion = _regionIdMap[EidTable.Region.FirstRegion];
        SelectRegion(worldMapRegion);
    }

    public WorldMapRegion Tutorial_GetFirstWorldMapRegion()
    {
        return _regionIdMap[EidTable.Region.FirstRegion];
    }

    /// <summary>
    /// Passing null clears the selection; passing the already selected marker does nothing, so it
    /// does not scroll again. With forceScroll, the map scrolls so the marker sits 300 units right
    /// of the scroll target: a marker at x 900 scrolls to 600.
    /// </summary>
    void SelectRegion(WorldMapRegion worldMapRegion, bool forceScroll = true)
    {
        if (_selectedWorldMapRegion == worldMapRegion)
        {
            return;
        }

        if (worldMapRegion == null)
        {
            if (_selectedWorldMapRegion != null)
            {
                _selectedWorldMapRegion.Selected = false;
                _selectedWorldMapRegion = null;
            }

            return;
        }

        if (_selectedWorldMapRegion != null)
        {
            _selectedWorldMapRegion.Selected = false;
        }

        _selectedWorldMapRegion = worldMapRegion;
        _selectedWorldMapRegion.Selected = true;

        // 지역+던전 이면 스크롤 X
        if (forceScroll)
        {
            Accessor.PageScroll.ForceScroll(worldMapRegion.transform.localPosition.x - 300);
        }
    }

    /// <summary>
    /// If ShowModal returns null, no dialog appears and the coroutine ends without waiting.
    /// </summary>
    IEnumerator ShowRankUpDialog(short rank, int regionId)
    {
        var dlg = G.UiManager.ShowModal(RankUpDialog, new RankUpDialog.Argument { Rank = rank, RegionId = regionId }, UiManager.ShowModalOption.BlackCurtain);
        if (dlg == null)
        {
            yield break;
        }

        // 완전히 사라짐을 대기한다.
        yield return StartCoroutine(dlg.WaitForHide());
    }

    /// <summary>
    /// Shows the reward character popup only when the region has a positive RewardCid and that id
    /// is among the newly added goods.
    /// </summary>
    IEnumerator ProcessShowRegionClearReward(int regionId)
    {
        var clearedRegion = Region.Table[regionId];
        var cid = clearedRegion.RewardCid;
        if (cid <= 0)
        {
            yield break;
        }

        var any = G.GetNewlyAddedItemGoodsList().Any(g => g.Value == cid);

        if (any == false)
        {
            yield break;
        }

        yield return StartCoroutine(G.ShowAcquiredItemsInfo(true, new[] { Goods.Character(cid, 0) }));
    }

    void OnRegionButtonClick(GameObject sender)
    {
        var regionId = Utility.GetBoundParameter<int>(sender);
        SelectRegionById(regionId);
    }

    /// <summary>
    /// Locked or missing regions get a message box instead of a dialog. It is still stored in
    /// _regionDialog, so its Hidden event runs the same cleanup as a region dialog.
    /// </summary>
    void SelectRegionById(int regionId)
    {
        var regionDesc = Region.Table.TryGet(regionId);

        // The marker lookup runs before the lock check and throws for ids without a marker.
        WorldMapRegion worldMapRegion = _regionIdMap[regionId];

        if (_regionDialog != null)
        {
            _regionDialog.Dialog.Hide();
        }

        if (regionDesc == null || regionDesc.IsLock(G.DeveloperMode))
        {
            _regionDialog = UiMessageBox.ShowMessageBox(Nls.Str("준비 중입니다."), Nls.Str("알림"), null);
        }
        else
        {
            SelectRegion(worldMapRegion);

            _regionDialog = G.UiManager.ShowModal(NormalRegionDialog, new NormalRegionDialog.Argument { RegionDesc = regionDesc }, UiManager.ShowModalOption.None);
            ShowDialogVignetting(_regionDialog);
        }

        _regionDialog.Hidden += OnRegionDialogHide;
    }

    void OnRegionTypeButtonClick(GameObject sender)
    {
        var regionType = Utility.GetBoundParameter<RegionType>(sender);
        SelectRegionByType(regionType);
    }

    /// <summary>
    /// The superior marker toggles the map mode instead of opening a dialog. Event and guerrilla
    /// markers first check that something is open; those message boxes are not tracked in
    /// _regionDialog.
    /// </summary>
    void SelectRegionByType(RegionType regionType, Region region = null)
    {
        if (_regionTypeMap.ContainsKey(regionType) == false)
        {
            return;
        }

        if (regionType == RegionType.Superior)
        {
            ToggleSuperiorRegion();
            return;
        }

        if (_regionDialog != null)
        {
            _regionDialog.Dialog.Hide();
        }

        if (regionType == RegionType.Event && FestivalManager.Instance.EventRegionOpenContext.GetFestivals(G.Uc).Any() == false)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("열려 있는 강림 던전이 없습니다."), Nls.Str("알림"), null);
            return;
        }

        if (regionType == RegionType.Guerrilla)
        {
            if (Region.Table.Values.Any(r => r.Type == RegionType.Guerrilla && r.IsOpen(G.Uc)) == false)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("열려 있는 게릴라 던전이 없습니다."), Nls.Str("알림"), null);
                return;
            }
        }

        WorldMapRegion worldMapRegion = _regionTypeMap[regionType];
        // Selection here does not scroll; each case below scrolls with its own offset, so a
        // special marker at x 900 scrolls to 700.
        SelectRegion(worldMapRegion, false);

        switch (regionType)
        {
            case RegionType.Special:
                Accessor.PageScroll.ForceScroll(worldMapRegion.transform.localPosition.x - 200);
                _regionDialog = G.UiManager.ShowModal(SpecialRegionDialog, region, UiManager.ShowModalOption.None);
                ShowDialogVignetting(_regionDialog);
                break;
            case RegionType.Event:
                Accessor.PageScroll.ForceScroll(worldMapRegion.transform.localPosition.x - 640);
                // The event dialog uses a black curtain that closes it on click, so it gets no
                // vignette.
                _regionDialog = G.UiManager.ShowModal(EventRegionDialog, region, UiManager.ShowModalOption.BlackCurtain | UiManager.ShowModalOption.ClickCurtainToClose);
                break;
            case RegionType.Guerrilla:
                Accessor.PageScroll.ForceScroll(worldMapRegion.transform.localPosition.x - 200);
                _regionDialog = G.UiManager.ShowModal(GuerrillaRegionDialog, region, UiManager.ShowModalOption.None);
                ShowDialogVignetting(_regionDialog);
                break;
            // Any other type selects the marker but opens no dialog and subscribes nothing.
            default:
                return;
        }

        _regionDialog.Hidden += OnRegionDialogHide;
    }

    void ToggleSuperiorRegion()
    {
        if (_regionDialog != null)
        {
            _regionDialog.Dialog.Hide();
        }

        SetWorldMapSuperior(!_isSuperior);
    }

    /// <summary>
    /// Turning superior on below the required rank, outside developer mode, shows a locked message
    /// and leaves the mode unchanged. Otherwise it switches thunder, black-hole alpha and field
    /// visibility, then refreshes every marker.
    /// </summary>
    void SetWorldMapSuperior(bool isSuperior)
    {
        // 강림설정시, 래벨체크해서 다시 돌림
        if (G.DeveloperMode == false && isSuperior && G.Uc.User.Rank < GameCommon.Data.GameRule.Data.SuperiorRegionRequiredRank)
        {
            _regionDialog = UiMessageBox.ShowMessageBox(Nls.Str("잠겨 있는 지역입니다.") + "\n(" + Nls.Format("{0}랭크 도달시 오픈", GameCommon.Data.GameRule.Data.SuperiorRegionRequiredRank) + ")", Nls.Str("알림"), null);
            _regionDialog.Hidden += OnRegionDialogHide;
            return;
        }

        _isSuperior = isSuperior;

        // 번개
        foreach (var thunder in _thunderList)
        {
            thunder.gameObject.SetActive(_isSuperior);
            // All thunder particles stop on every switch; in superior mode ProcessThunder restarts
            // them one at a time.
            thunder.Stop();
        }

        if (_isSuperior)
        {
            StartCoroutine(ProcessThunder());
        }

        var particles = Accessor.Atlas_BlackHole.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
        {
            particle.startColor = _isSuperior ? Color.white : new Color(1f, 1f, 1f, 0.16f);
        }

        Accessor.Atlas_Field_Normal.gameObject.SetActive(!_isSuperior);
        Accessor.Atlas_Field_Superior.gameObject.SetActive(_isSuperior);

        Refresh();
    }

    /// <summary>
    /// Each frame while superior mode lasts, once the timer has expired it restarts with a random 0
    /// to 0.8 second delay and plays one random thunder if that one is not already playing. The
    /// loop ends on the first frame after the mode turns off.
    /// </summary>
    IEnumerator ProcessThunder()
    {
        var emitTimer = new ActiveTimer(TimerUpdateType.Update);
        while (_isSuperior)
        {
            if (emitTimer.Active == false)
            {
                emitTimer.Start(UnityEngine.Random.Range(0f, 0.8f));

                var thunder = _thunderList[UnityEngine.Random.Range(0, _thunderList.Count)];

                if (thunder.isPlaying == false)
                {
                    thunder.Play();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shared cleanup for every tracked dialog: clears the selection and vignette, and records a
    /// returned stage id as this page's parameter. OnPageShow turns that parameter back into a
    /// stage selection.
    /// </summary>
    void OnRegionDialogHide(UiDialog dialog, object returnValue)
    {
        _regionDialog = null;
        SelectRegion(null);
        HideDialogVignetting();

        G.ActivePageNavigator.SetCurrentPageParameter("Adventure_World", returnValue != null ? new Argument { StageId = (int)returnValue } : null);
        ShowIndicator();
    }

    void UpdateBackgroundPosition(float offset)
    {
        // Moves the atlas opposite to the scroll, shifted by half the UI width: offset 100 with
        // width 1280 gives x = -740.
        Utility.SetLocalPositionX(Accessor.Atlas.transform, -offset - G.UiManager.Width / 2f);
    }

    /// <summary>
    /// Kills any running width or alpha tween before starting a new 0.2 second one, so show and
    /// hide calls in quick succession do not fight; each field is set back to null when its tween
    /// completes.
    /// </summary>
    void TweenVignetting(int width, float alpha)
    {
        if (_vignettingWidthTweener != null)
        {
            _vignettingWidthTweener.Kill();
        }

        _vignettingWidthTweener = Accessor.DialogVignetting.TweenTo("width", width, 0.2f, onComplete: () => _vignettingWidthTweener = null);

        if (_vignettingAlphaTweener != null)
        {
            _vignettingAlphaTweener.Kill();
        }

        _vignettingAlphaTweener = Accessor.DialogVignetting.TweenTo("alpha", alpha, 0.2f, onComplete: () => _vignettingAlphaTweener = null);
    }

    void ShowDialogVignetting(UiDialogHandle handle)
    {
        // The vignette is 200 units wider than the dialog, so a NormalRegionDialog gives 868.
        TweenVignetting(GetDialogWidth(handle.Dialog) + 200, 0.7f);
    }

    int GetDialogWidth(UiDialog dialog)
    {
        var type = dialog.GetType();
        if (type == typeof(NormalRegionDialog))
        {
            return 668;
        }

        if (type == typeof(GuerrillaRegionDialog))
        {
            return 808;
        }

        if (type == typeof(SpecialRegionDialog))
        {
            return 808;
        }

        // Dialog types not listed here get width 0, which yields a 200-unit vignette.
        return 0;
    }

    void HideDialogVignetting(bool immediate = false)
    {
        // The immediate path sets width and alpha directly without killing tweens that may still
        // be running.
        if (immediate)
        {
            Accessor.DialogVignetting.width = 0;
            Accessor.DialogVignetting.alpha = 0;
        }
        else
        {
            TweenVignetting(0, 0);
        }
    }
}
