/*
 * Listeners are registered while the page is enabled and dropped on disable. OnPageLoad binds the
 * buttons and sets up the team page control. Each show refreshes buttons and teams, then loads the
 * background, and once showing is done the dialogs left by login run. RefreshButtons recomputes
 * every lock tool tip, notice, badge, event tag and optional button from rule data, the user and
 * festivals, and most change events re-run it. RefreshTeams rebuilds the pages from the user's
 * normal teams, and the page control calls back to draw standees and arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

// The main scene's first page: the buttons to the other pages and dialogs with their notices, badges and
// unlock tool tips, the user's normal teams (starting at the main team) and the lobby background.
public class MainScene_Lobby : PageItem
{
    private MainSceneLobbyAccessor _accessor;
    /// <summary>
    /// Normal teams sorted by key, where page index i shows _teams[i]. The array starts empty so
    /// page callbacks before the first refresh find no team.
    /// </summary>
    private KeyValuePair<byte, UserTeam>[] _teams = new KeyValuePair<byte, UserTeam>[0];
    /// <summary>
    /// The level last seen, compared in OnUserDataChange to detect a level-up.
    /// </summary>
    private int _userLevel;

    public override string BGM { get { return "Lobby"; } }

    protected void OnEnable()
    {
        // A user data change also checks for a level-up, a team change rebuilds the team pages,
        // and the other events only redraw the buttons.
        G.EventSystem.RegisterListener<UserDataChangeEvent>(OnUserDataChange);
        G.EventSystem.RegisterListener<UserItemChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<UserSoulStoneChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<UserMissionChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<UserPostChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<UserFriendChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<FriendRequestChangeEvent>(RefreshButtons);
        G.EventSystem.RegisterListener<GuildJoinRequestReceived>(RefreshButtons);
        G.EventSystem.RegisterListener<UserTeamChangeEvent>(RefreshTeams);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    public override void OnPageLoad()
    {
        _accessor = GetComponent<MainSceneLobbyAccessor>();
        var a = _accessor;

        // Buttons that can be locked ask CheckUnlocked first, so while locked a click shows the
        // unlock tool tip instead of acting.
        a.PlazaButton.BindOnClick(_ => { if (CheckUnlocked(a.PlazaButton_UnlockToolTip)) GoToWithButtonZoom("Plaza"); });
        a.CharacterButton.BindOnClick(_ => GoToWithButtonZoom("Character"));
        a.GachaButton.BindOnClick(_ => GoToWithButtonZoom("Gacha"));
        a.ShopButton.BindOnClick(_ => GoToWithButtonZoom("Shop"));
        a.TankButton.BindOnClick(_ => { if (CheckUnlocked(a.TankButton_UnlockToolTip)) GoToWithButtonZoom("Tank"); });
        a.AdventureButton.BindOnClick(_ => GoToWithButtonZoom("Adventure_World"));
        a.ChallengingRegionButton.BindOnClick(_ => { if (CheckUnlocked(a.ChallengingRegionButton_UnlockToolTip)) ShowDialog<SelectChallengingRegionDialog>(); });
        a.CommunityButton.BindOnClick(_ => { if (CheckUnlocked(a.CommunityButton_UnlockToolTip)) OnCommunityButtonClick(); });
        a.MissionButton.BindOnClick(_ => { if (CheckUnlocked(a.MissionButton_UnlockToolTip)) ShowDialog<MissionDialog>(); });
        a.HallOfFameButton.BindOnClick(_ => { if (CheckUnlocked(a.HallOfFameButton_UnlockToolTip)) ShowDialog<HallOfFameDialog>(); });
        a.FreeRubyButton.BindOnClick(_ => ShowDialog<FreeRubyDialog>());
        a.JackpotBoxButton.BindOnClick(_ => ShowDialog<JackpotBoxDialog>(new JackpotBoxDialog.Argument { ProductId = EidTable.ShopProduct.JackpotBox, OnBuyJackpotBox = RefreshButtons }));
        a.GrowPackageButton.BindOnClick(_ => ShowDialog<GrowPackageDialog>());
        a.RubySubscriptionButton.BindOnClick(_ => OnRubySubscriptionButtonClick());
        a.CouponButton.BindOnClick(_ => ShowDialog<CouponDialog>());
        a.EventButton.BindOnClick(_ => FestivalNoticeListDialog.Show(true));
        a.EventNoticeButton.BindOnClick(_ => StartCoroutine(NoticeDialog.ProcessShowingNotice(this, true)));
        a.FestivalVisitButton.BindOnClick(_ => ShowDialog<FestivalVisitDialog>());
        a.FestivalCustomVisitButton.BindOnClick(_ => FestivalCustomVisitDialog.ShowCustomVisitDialog());
        a.NewUserSupportButton.BindOnClick(_ => FestivalUserSupportDialog.ShowNewUserSupportDialog());
        a.ReturnUserSupportButton.BindOnClick(_ => FestivalUserSupportDialog.ShowReturnUserSupportDialog());
        a.GooglePlayButton.BindOnClick(_ => SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI());
        a.GameCenterButton.BindOnClick(_ => GameCenterManager.ShowAchievements());

        var settings = G.GameSettings;
        // A character id of 0 in the settings leaves the button's portrait untouched.
        SetButtonCharacter(a.AdventureButton_CharacterPortrait, settings.LobbyAdventureButtonCharacterId, settings.LobbyAdventureButtonCharacterXPosDelta,
            settings.LobbyAdventureButtonCharacterYPosDelta, settings.LobbyAdventureButtonCharacterScale);
        SetButtonCharacter(a.ChallengingRegionButton_CharacterPortrait, settings.LobbyChallengingButtonCharacterId, settings.LobbyChallengingButtonCharacterXPosDelta,
            settings.LobbyChallengingButtonCharacterYPosDelta, settings.LobbyChallengingButtonCharacterScale);

        // The team pages are TeamTemplate copies under Teams, each carrying the team's standees; arrows,
        // no page indicator (the accessor names none), tell of the other teams.
        a.PageControl.PagePlaceholder = a.Teams;
        a.PageControl.PageTemplate = a.TeamTemplate;
        a.PageControl.PageIndicatorControl = null;
        a.TeamTemplate.SetActive(false);
        a.CharacterStandeeTemplate.gameObject.SetActive(false);
        a.PageControl.OnPageShow += OnTeamPageShow;
        a.PageControl.OnPageChanged += OnTeamPageChanged;

        // Taken at load, so any level gained later is seen as a rise.
        _userLevel = G.Uc.User.Level;
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        RefreshButtons();
        RefreshTeams();
        // Buttons and teams are set at once, while the background loads over later frames.
        StartCoroutine(ProcessLoadBackground());
    }

    public override void OnPageShowDone()
    {
        // The triggered dialogs wait until the page has finished showing.
        StartCoroutine(ProcessShowTriggeredDialogs());
    }

    #region Buttons

    private void RefreshButtons()
    {
        var a = _accessor;
        // Events can arrive before OnPageLoad has set the accessor, and then there is nothing to
        // refresh.
        if (a == null)
        {
            return;
        }
        var rule = GameRule.Data;
        var uc = G.Uc;
        var festivals = FestivalManager.Instance;

        // Each tool tip gets the rule's check and the stage that unlocks the feature;
        // CheckUnlocked later treats an active tool tip as locked.
        a.PlazaButton_UnlockToolTip.CheckEnterableOrSetToolTip(rule.ShowPlazaButton, rule.PlazaButtonRequiredStageId);
        a.CommunityButton_UnlockToolTip.CheckEnterableOrSetToolTip(rule.ShowCommunityButton, rule.CommunityButtonRequiredStageId);
        a.MissionButton_UnlockToolTip.CheckEnterableOrSetToolTip(rule.CanUserGetMission, rule.MissionRequiredStageId);
        a.HallOfFameButton_UnlockToolTip.CheckEnterableOrSetToolTip(rule.ShowHallOfFameButton, rule.HallOfFameButtonRequiredStageId);
        a.TankButton_UnlockToolTip.CheckEnterableOrSetToolTip(rule.CanUserTankManage, rule.TankManageRequiredStageId);
        a.ChallengingRegionButton_UnlockToolTip.CheckEnterableOrSetToolTip(CanUserPlayChallengingRegion, ChallengingRegionRequiredStageId());

        // The last argument hides the notice of a feature the user can't use yet, whatever its
        // count.
        SetNotice(a.PlazaButton_Notice, BadgeCountingHelper.GetPlazaBadgeCount(), rule.ShowPlazaButton(uc.User));
        SetNotice(a.CharacterButton_Notice, BadgeCountingHelper.GetCharacterBadgeCount());
        SetNotice(a.CommunityButton_Notice, BadgeCountingHelper.GetFriendBadgeCount() + BadgeCountingHelper.GetGuildBadgeCount(), rule.ShowCommunityButton(uc.User));
        SetNotice(a.MissionButton_Notice, BadgeCountingHelper.GetMissionBadgeCount(), rule.CanUserGetMission(uc.User));
        SetNotice(a.TankButton_Notice, BadgeCountingHelper.GetTankBadgeCount(), rule.CanUserTankManage(uc.User));
        SetNotice(a.GachaButton_Notice, BadgeCountingHelper.GetGachaBadgeCount());

        // Counts the friend raids the user can enter now, but only when friend raids are enabled
        // and allowed for the user; otherwise 0 hides the notice.
        var raidCount = rule.EnableFriendRaid && rule.CanUserPlayFriendRaid(uc.User) && G.FriendRaidInstances != null
            ? G.FriendRaidInstances.Count(f => f.Value.IsEnterable(uc, G.Uid)) : 0;
        a.ChallengingRegionButton_FriendRaidNotice.SetActive(raidCount > 0);
        a.ChallengingRegionButton_FriendRaidNotice_Label.text = raidCount.ToString();

        // The shop tag shows when any of the four sale stands has an event.
        a.ShopButton_EventTag.gameObject.SetActive(new[] { SaleStandType.Premium, SaleStandType.Medal, SaleStandType.Functional, SaleStandType.Ruby }.Any(s => s.HasEvent()));
        a.GachaButton_EventTag.gameObject.SetActive(festivals.RubyGachaContext.GetSpecialFestival(uc) != null
            || festivals.RubyGachaContext.GetNormalFestival(uc) != null || festivals.FameGachaContext.GetNormalFestival(uc) != null);
        // IsChallengingRegion splits the regions: an event in a horde, friend raid or endless
        // region tags the challenging button, and one in any other region tags the adventure
        // button.
        a.AdventureButton_EventTag.gameObject.SetActive(Region.Table.Values.Any(r => !IsChallengingRegion(r) && r.HasEvent(uc)));
        a.ChallengingRegionButton_EventTag.gameObject.SetActive(Region.Table.Values.Any(r => IsChallengingRegion(r) && r.HasEvent(uc)));

        SetBadge(a.FreeRubyButton_Badge, a.FreeRubyButton_Badge_Count, uc.User.GetRubyMakeCount());

        var jackpotProduct = ShopProduct.Table.TryGet(EidTable.ShopProduct.JackpotBox);
        // A missing jackpot product hides the button, as does having no festival box for the
        // user's register country and the product's type.
        var jackpotBox = jackpotProduct != null ? festivals.JackpotBoxContext.GetFestivalJackpotBox(uc.User.RegisterCountry, jackpotProduct.Type) : null;
        a.JackpotBoxButton.gameObject.SetActive(jackpotBox != null);
        SetBadge(a.JackpotBoxButton_Badge, a.JackpotBoxButton_Badge_Count, uc.User.JackpotKey);

        var growPackageRewards = GetTakeableGrowPackageRewardCount();
        // The package can be bought only with no progress at all and up to the level limit. The
        // button also stays while rewards are left to take.
        var canBuyGrowPackage = uc.User.GrowPackageRewardProgress == 0 && uc.User.Level <= rule.GrowPackageLevelLimit;
        a.GrowPackageButton.gameObject.SetActive(canBuyGrowPackage || growPackageRewards > 0);
        SetBadge(a.GrowPackageButton_Badge, a.GrowPackageButton_Badge_Count, growPackageRewards);

        a.RubySubscriptionButton.gameObject.SetActive(ShopProduct.Table.Values.Any(p => p.Type == ShopProductType.RubySubscription));
        // The badge shows 1 while an active subscription still has a reward to take.
        SetBadge(a.RubySubscriptionButton_Badge, a.RubySubscriptionButton_Badge_Count, uc.HasRubySubscription(Clock.ServiceNow) && uc.CanTakeRubySubscriptionReward() ? 1 : 0);

        a.FestivalVisitButton.gameObject.SetActive(festivals.VisitContext.GetFestival(uc) != null);
        a.FestivalCustomVisitButton.gameObject.SetActive(festivals.CustomVisitContext.GetFestival(uc) != null);
        a.NewUserSupportButton.gameObject.SetActive(festivals.UserSupport.GetFestivalNewUserSupport(uc) != null);
        a.ReturnUserSupportButton.gameObject.SetActive(festivals.UserSupport.GetFestivalReturnUserSupport(uc) != null);
        a.GooglePlayButton.gameObject.SetActive(G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlay));
        a.GameCenterButton.gameObject.SetActive(G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter));
    }

    private static bool CheckUnlocked(UnlockToolTip toolTip)
    {
        // An active tool tip means the feature is still locked, so the tip is shown and the click
        // goes no further.
        if (toolTip.gameObject.activeSelf)
        {
            toolTip.Show();
            return false;
        }
        return true;
    }

    // BadgeUiHelper's notice (its "Label" child shows the count), for a notice whose label may be missing.
    private static void SetNotice(GameObject notice, int count, bool show = true)
    {
        var label = notice.FindChildComponent<UILabel>("Label");
        if (label == null)
        {
            // Without a label the notice is only switched on or off, with no count shown.
            notice.SetActive(count > 0 && show);
            return;
        }
        BadgeUiHelper.SetCount(notice, count, show);
    }

    private static void SetBadge(GameObject badge, UILabel countLabel, int count)
    {
        badge.SetActive(count > 0);
        if (count > 0)
        {
            // Counts of 100 and up show as 99+.
            countLabel.text = count < 100 ? count.ToString() : "99+";
        }
    }

    private static bool IsChallengingRegion(Region region)
    {
        return region.Type == RegionType.Horde || region.Type == RegionType.FriendRaid || region.Type == RegionType.Endless;
    }

    // The challenging regions' button opens with the first of them that is enabled.
    private static bool CanUserPlayChallengingRegion(TrackableUserData user)
    {
        var rule = GameRule.Data;
        // Any of the three modes, when enabled and allowed for the user, unlocks the button.
        return (rule.EnableHorde && rule.CanUserPlayHorde(user)) || (rule.EnableFriendRaid && rule.CanUserPlayFriendRaid(user))
            || (rule.EnableEndless && rule.CanUserPlayEndless(user));
    }

    private static int ChallengingRegionRequiredStageId()
    {
        var rule = GameRule.Data;
        // Disabled modes become 0 and are dropped, and the smallest remaining stage id wins; with
        // all disabled, the horde's stage id is used. E.g. horde disabled, friend raid 30 and
        // endless 50 give 30.
        var ids = new[] { rule.EnableHorde ? rule.HordeRequiredStageId : 0, rule.EnableFriendRaid ? rule.FriendRaidRequiredStageId : 0,
            rule.EnableEndless ? rule.EndlessRequiredStageId : 0 }.Where(id => id != 0).ToArray();
        return ids.Length > 0 ? ids.Min() : rule.HordeRequiredStageId;
    }

    // GrowPackageDialog's rewards: index 0 is the purchase reward, index i the reward of GrowPackageRewardRequireLevels[i - 1];
    // bit (index + 1) of the progress marks a taken reward, bit 0 the purchase.
    private static int GetTakeableGrowPackageRewardCount()
    {
        var user = G.Uc.User;
        // Without bit 0 the package was not bought, so no reward is takeable.
        if ((user.GrowPackageRewardProgress & 1) == 0)
        {
            return 0;
        }
        var levels = GameRule.Data.GrowPackageRewardRequireLevels ?? new int[0];
        // Index i counts when bit i+1 is clear and, past the purchase reward, the user has reached
        // levels[i-1]. E.g. progress 3 (bought, purchase reward taken), levels {10, 20} and level
        // 15: i=0 is taken, i=1 counts, and i=2 needs 20, giving 1.
        return Enumerable.Range(0, levels.Length + 1)
            .Count(i => (user.GrowPackageRewardProgress & (1 << (i + 1))) == 0 && (i == 0 || user.Level >= levels[i - 1]));
    }

    private void ShowDialog<T>(object param = null) where T : UiDialog
    {
        G.UiManager.ShowModalRoot<T>(param, UiManager.ShowModalOption.BlackCurtain);
    }

    private void OnCommunityButtonClick()
    {
        var handle = G.UiManager.ShowModalRoot<CommunityDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        // A null handle means the dialog did not open, so no hide callback is attached.
        if (handle == null)
        {
            return;
        }
        handle.Hidden = (dialog, returnValue) =>
        {
            var page = returnValue as string;
            // The community dialog can hide with a page name to go to; without one the lobby
            // stays.
            if (!string.IsNullOrEmpty(page))
            {
                GoTo(page);
            }
        };
    }

    // With a running subscription the day's rubies are taken (to the post box); without one the shop offers it.
    private void OnRubySubscriptionButtonClick()
    {
        var subscription = G.Uc.GetRubySubscription(Clock.ServiceNow);
        if (subscription == null)
        {
            // RefreshButtons shows this button only while a subscription product exists, which
            // First relies on here.
            var product = ShopProduct.Table.Values.First(p => p.Type == ShopProductType.RubySubscription);
            GoToWithButtonZoom("Shop", new MainScene_Shop.Argument { SaleStand = product.SaleStand, ProductId = product.Id });
        }
        else if (G.Uc.CanTakeRubySubscriptionReward())
        {
            StartCoroutine(ProcessTakeRubySubscription(subscription.Id));
        }
        else
        {
            UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.RubySubscriptionAlreadyReceived), Nls.Str("매일 루비 수령"));
        }
    }

    private IEnumerator ProcessTakeRubySubscription(int productId)
    {
        // Offline there is nothing to ask, so the click does nothing.
        if (G.Comm == null)
        {
            yield break;
        }
        var call = new Communicator.Call(new PqTakeRubySubscriptionProduct { ProductId = productId });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        // A negative reply code is a failure, and then no message is shown and the buttons are not
        // refreshed.
        if (call.Reply.Code >= 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("우편함을 확인해 주세요."), Nls.Str("매일 루비 수령"));
            RefreshButtons();
        }
    }

    private static void SetButtonCharacter(CharacterPortrait portrait, int characterId, float xDelta, float yDelta, float scale)
    {
        // 0 means no character is configured for this button, so the portrait stays as placed.
        if (characterId == 0)
        {
            return;
        }
        portrait.Scale = scale;
        // The deltas are added to the portrait's placed position rather than replacing it.
        portrait.transform.localPosition += new Vector3(xDelta, yDelta, 0f);
        portrait.SetCharacterAsync(characterId, p => p.PlayAnimation("Idle", true));
    }

    #endregion

    #region User state

    private void OnUserDataChange()
    {
        RefreshButtons();

        int level = G.Uc.User.Level;
        // The dialog shows only while the page is active, but _userLevel is updated either way, so
        // a level gained while away is not announced later.
        if (level > _userLevel && _accessor != null && Active)
        {
            G.UiManager.ShowModal(_accessor.UserLevelUpDialog,
                new UserLevelUpDialog.Argument { LevelBefore = _userLevel, LevelAfter = level }, UiManager.ShowModalOption.BlackCurtain);
        }
        _userLevel = level;
    }

    // Dialogs that the login or a day change left to show in the lobby.
    private IEnumerator ProcessShowTriggeredDialogs()
    {
        var context = G.MainContext;
        var festivals = FestivalManager.Instance;

        // Each flag is cleared before its dialog opens, and each step waits for the previous
        // dialog to hide, so the dialogs come one at a time.
        if (context.FestivalVisitTriggered)
        {
            context.FestivalVisitTriggered = false;
            yield return StartCoroutine(WaitForHide(G.UiManager.ShowModalRoot<FestivalVisitDialog>(null, UiManager.ShowModalOption.BlackCurtain)));
        }
        // One trigger covers both supports: first the new-user dialog, then the return-user one,
        // each only if its festival exists.
        if (context.FestivalNewUserSupportTriggered)
        {
            context.FestivalNewUserSupportTriggered = false;
            if (festivals.UserSupport.GetFestivalNewUserSupport(G.Uc) != null)
            {
                yield return StartCoroutine(WaitForHide(FestivalUserSupportDialog.ShowNewUserSupportDialog()));
            }
            if (festivals.UserSupport.GetFestivalReturnUserSupport(G.Uc) != null)
            {
                yield return StartCoroutine(WaitForHide(FestivalUserSupportDialog.ShowReturnUserSupportDialog()));
            }
        }
        if (context.FestivalCustomVisitTriggered)
        {
            context.FestivalCustomVisitTriggered = false;
            yield return StartCoroutine(WaitForHide(FestivalCustomVisitDialog.ShowCustomVisitDialog()));
        }
        if (context.LeadToAuthTriggered)
        {
            context.LeadToAuthTriggered = false;
            yield return StartCoroutine(MultiAuthProcessor.ProcessLeadToAuth(this));
        }
        // Refreshed last, once every triggered dialog has closed.
        RefreshButtons();
    }

    private static IEnumerator WaitForHide(UiDialogHandle handle)
    {
        // A dialog that did not open yields an empty enumerator, so the caller continues at once.
        return handle != null ? handle.WaitForHide() : Enumerable.Empty<object>().GetEnumerator();
    }

    #endregion

    #region Teams

    private void RefreshTeams()
    {
        if (_accessor == null)
        {
            return;
        }
        var pageControl = _accessor.PageControl;
        // Sorting by key keeps the pages in a stable order.
        _teams = G.Uc.GetNormalTeams().OrderBy(t => t.Key).ToArray();
        // This is -1 when the main team is not among the normal teams, and Mathf.Max then opens
        // the first page.
        var mainIndex = Array.FindIndex(_teams, t => t.Key == G.Uc.User.MainTeamId);

        pageControl.Clear();
        pageControl.SetPageSize(_teams.Length);
        if (_teams.Length > 0)
        {
            pageControl.SetPage(Mathf.Max(mainIndex, 0));
        }
        else
        {
            // With no teams no page is set, so the arrows are updated directly: index 0 of 0 pages
            // turns both off.
            OnTeamPageChanged(0, null);
        }
    }

    private void OnTeamPageShow(int pageIndex, GameObject page)
    {
        // Pages past the team list are left untouched.
        if (pageIndex >= _teams.Length)
        {
            return;
        }
        // Earlier standees are destroyed before the page is drawn again.
        Utility.DestroyChildAll(page);

        const int gap = 270;
        // Standees sit 270 apart starting at -405, so slots 0 to 3 land at -405, -135, 135 and
        // 405, centred for four members.
        float x = -3 * gap * 0.5f;
        var members = _teams[pageIndex].Value.Members;
        for (int i = 0; i < members.Length; ++i, x += gap)
        {
            // Empty slots (0) and items not found are skipped but keep their x step, so the other
            // standees stay in place.
            var item = members[i] != 0 ? G.Uc.GetItem(members[i]) : null;
            if (item == null)
            {
                continue;
            }
            var standee = NGUITools.AddChild(page, _accessor.CharacterStandeeTemplate.gameObject);
            standee.SetActive(true);
            standee.transform.localPosition = new Vector3(x, 0, 0);
            standee.BindOnClick(OnStandeeClick, members[i]);
            var dragForwarder = standee.GetComponent<UIDragForwarder>();
            if (dragForwarder != null)
            {
                // Drags on a standee are forwarded to the page control, so swiping between teams
                // works over the standees too.
                dragForwarder.Target = _accessor.PageControl;
            }
            // The last argument is true only for slot 0.
            standee.GetComponent<CharacterStandeeTemplate>().SetCharacter(item.CharacterId, item.Level, i == 0);
        }
    }

    private void OnTeamPageChanged(int pageIndex, GameObject page)
    {
        _accessor.TeamLeftArrow.gameObject.SetActive(pageIndex > 0);
        _accessor.TeamRightArrow.gameObject.SetActive(pageIndex < _teams.Length - 1);
    }

    private void OnStandeeClick(GameObject sender)
    {
        // The item id bound to the standee when the page was drawn.
        var itemId = sender.GetBoundParameter<int>();
        var handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if (handle != null)
        {
            ((CharacterDetailDialog)handle.Dialog).SetItem(G.Uc.GetItem(itemId), itemId);
        }
    }

    #endregion

    // The lobby's layers: the village, the user's main tank before it and the fixed frame.
    private IEnumerator ProcessLoadBackground()
    {
        var a = _accessor;
        // The three layers load in turn, and the background is shown only once all of them are
        // set.
        yield return StartCoroutine(LoadBackground(a.Background_Background, "Village"));
        // The tank layer's id comes from the main tank, so a changed main tank loads a new texture
        // on the next show.
        yield return StartCoroutine(LoadBackground(a.Background_Tank, string.Format("TankPreview_{0}", G.Uc.User.MainTankId)));
        yield return StartCoroutine(LoadBackground(a.Background_Fixed, "Fixed"));
        a.Background.SetActive(true);
    }

    private IEnumerator LoadBackground(UITexture texture, string id)
    {
        // A texture already named after the id is kept without loading, so showing the page again
        // reloads only the layers that changed.
        if (texture.mainTexture != null && texture.mainTexture.name == id)
        {
            yield break;
        }
        var arg = new ResourceRequest<Texture2D> { Id = id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadLobbyBackground(arg));
        texture.mainTexture = arg.Result;
    }
}
