/*
 * Drives the top bar of the main scene: stat labels, post and chat badges, which bar sections are
 * shown and where, back and escape handling, and background server requests. Awake caches the
 * accessor and navigator and hooks PageChanged, so every page change re-runs
 * SetLayoutByCurrentPage and picks a Layout. OnEnable subscribes to user, post and chat change
 * events, and Start fills the labels once. Each frame, Update redraws the refill countdowns and
 * may send stamina, raid stamina or day-change requests. Busy flags on this instance, plus
 * last-check times kept on G.MainContext, keep those requests from overlapping or repeating too
 * often.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using GameCommon.Utility;
using Object = UnityEngine.Object;

/// <summary>
/// Component that must sit on the same GameObject as a TopBarAccessor and a PageNavigator, because
/// Awake fetches both with GetComponent and uses them without null checks.
/// </summary>
public class TopBar : MonoBehaviour
{
	/// <summary>
	/// Selects which bar sections SetLayoutInternal shows and where it places them; a value without
	/// its own branch there, such as None or ShopFunctional, gets the default layout.
	/// </summary>
	public enum Layout
	{
		None,
		Lobby,
		Plaza,
		Visit,
		Shop,
		ShopCharacter,
		ShopFunctional,
		Gacha,
		Tank,
		FriendRaid,
		FriendRaidTeam,
		Guild,
		Character,
		Friend,
		AdventureTeam,
		AdventureWorld,
	}

	TopBarAccessor _accessor;
	PageNavigator _navigator;
	
	/// <summary>
	/// Set when a stamina refill coroutine starts and cleared when it ends, so CheckStaminaRefill
	/// starts at most one request at a time.
	/// </summary>
	bool _isRefillStaminaBusy;
	/// <summary>
	/// Same guard as _isRefillStaminaBusy, for the raid stamina refill request.
	/// </summary>
	bool _isRefillRaidStaminaBusy;
	/// <summary>
	/// Same guard, for the day-change request started by CheckDayChange.
	/// </summary>
	bool _isCheckDayChangeBusy;

	#region Unity Message

	/// <summary>
	/// Listeners are added on every enable and all of this object's listeners are removed on
	/// disable, so a disabled top bar gets no change events.
	/// </summary>
	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<UserDataChangeEvent>(OnUserDataChange);
		G.EventSystem.RegisterListener<UserPostChangeEvent>(OnPostChange);
		G.EventSystem.RegisterListener<UserChatChangeEvent>(OnChatChange);
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	protected void Awake()
	{
		// Awake runs before Start, so _accessor is ready when Start and the event handlers read
		// it.
		_accessor = GetComponent<TopBarAccessor>();
		
		_accessor.ControlBar_PostButton_Animation.Initialize();
		// The button animations loop, but they only play while OnPostChange or OnChatChange sets
		// animationName to "Play".
		_accessor.ControlBar_PostButton_Animation.loop = true;

		_accessor.ControlBar_ChatButton_Animation.Initialize();
		_accessor.ControlBar_ChatButton_Animation.loop = true;

		_navigator = GetComponent<PageNavigator>();
		_navigator.PageChanged += OnPageChange;

		// Makes this navigator the shared active one; OnDestroy sets it back to null.
		G.ActivePageNavigator = _navigator;
	}

	protected void OnDestroy()
	{
		G.ActivePageNavigator = null;
	}

	protected void Start()
	{
		// Change events only fire when data changes, so the handlers run once here to fill the
		// labels and badges on first show.
		OnUserDataChange();
		OnPostChange();
		OnChatChange();

		UIEventListener.Get(_accessor.StatBar_Fame_TouchButton).onClick = OnFameButtonClick;

		UIEventListener.Get(_accessor.ControlBar_DevButton.gameObject).onClick = OnDeveloperModeButtonClick;
		// Shows or hides the developer button from the current release mode, permission and
		// developer flag.
		RefreshDeveloperButton();

		// Start picks the first layout; after that OnPageChange picks it again on each page
		// change.
		SetLayoutByCurrentPage();
	}

	protected void Update()
	{
		// The per-frame checks read G.Uc.User, so they are skipped until G.Uc is set; the escape
		// key is still handled.
		if (G.Uc != null)
		{
			DisplayStaminaRefillRemainingTime();
			CheckStaminaRefill();
			CheckRaidStaminaRefill();
			CheckDayChange();
		}

		if (Input.GetKeyUp(KeyCode.Escape))
			OnEscapeButtonClick();
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Rewrites every stat label from the current user. Stamina and raid stamina show "current/max"
	/// (for example "12/30"). Fame is shown against GameRule.Data.FameMax. Gold, ruby and medal use
	/// "#,###0", so 1234567 shows as "1,234,567" and 0 shows as "0".
	/// </summary>
	void OnUserDataChange()
	{
		TrackableUserData user = G.Uc.User;
		_accessor.StatBar_Stamina_Label.text = string.Format("{0}/{1}", user.Stamina, user.GetStaminaMaxCount());
		_accessor.StatBar_RaidStamina_Label.text = string.Format("{0}/{1}", user.RaidStamina, user.GetRaidStaminaMaxCount());
		_accessor.StatBar_Fame_Label.text = string.Format("{0}/{1}", user.Fame, GameRule.Data.FameMax);
		_accessor.StatBar_Gold_Label.text = string.Format("{0:#,###0}", user.Gold);
		_accessor.StatBar_Ruby_Label.text = string.Format("{0:#,###0}", user.GetRuby());
		_accessor.StatBar_Medal_Label.text = string.Format("{0:#,###0}", user.Medal);
	}
	
	/// <summary>
	/// The badge counts posts whose SenderUid is 0. With a count of 3 the badge reads "3" and the
	/// animation plays; with 0, or with no posts at all, the badge is hidden and the animation name
	/// is cleared.
	/// </summary>
	void OnPostChange()
	{
		int notReadCount = 0;
		if (G.Uc.Posts != null && G.Uc.Posts.Count > 0)
			notReadCount = G.Uc.Posts.Values.Count(x => x.SenderUid == 0);
		
		if (notReadCount > 0)
		{
			_accessor.ControlBar_PostButton_Notice_Label.text = notReadCount.ToInvariantString();
			_accessor.ControlBar_PostButton_Notice.SetActive(true);
			_accessor.ControlBar_PostButton_Animation.animationName = "Play";
		}
		else
		{
			_accessor.ControlBar_PostButton_Notice.SetActive(false);
			_accessor.ControlBar_PostButton_Animation.animationName = null;
		}
	}

	/// <summary>
	/// Same badge logic as OnPostChange, driven by G.ChatManager.PrivateChatRequestCount.
	/// </summary>
	void OnChatChange()
	{
		int privateCount = G.ChatManager.PrivateChatRequestCount;

		if (privateCount > 0)
		{
			_accessor.ControlBar_ChatButton_Notice_Label.text = privateCount.ToInvariantString();
			_accessor.ControlBar_ChatButton_Notice.SetActive(true);
			_accessor.ControlBar_ChatButton_Animation.animationName = "Play";
		}
		else
		{
			_accessor.ControlBar_ChatButton_Notice.SetActive(false);
			_accessor.ControlBar_ChatButton_Animation.animationName = null;
		}
	}

	#endregion
	
	#region Layout

	/// <summary>
	/// Passing null re-derives the layout from the current page; a value forces that layout
	/// whatever page is showing.
	/// </summary>
	public void SetLayout(Layout? layout)
	{
		if (layout == null)
			SetLayoutByCurrentPage();
		else
			SetLayoutInternal(layout.Value);
	}

	/// <summary>
	/// The checks run in order and the first match wins. The FriendRaid region test must come
	/// before the plain Adventure_Team test, or FriendRaidTeam could never be chosen. RegionId is
	/// checked for 0 before the Region.Table lookup. A Tank page the user cannot manage falls
	/// through to the depth test. Any other page at depth 1 gets Lobby, and deeper pages get None.
	/// </summary>
	void SetLayoutByCurrentPage()
	{
		if (_navigator.CurrentPageName == "Plaza")
			SetLayout(Layout.Plaza);
		else if (_navigator.CurrentPageName == "Visit")
			SetLayout(Layout.Visit);
		else if (_navigator.CurrentPageName == "Shop")
			SetLayout(Layout.Shop);
		else if (_navigator.CurrentPageName == "Character")
			SetLayout(Layout.Character);
		else if (_navigator.CurrentPageName == "Gacha")
			SetLayout(Layout.Gacha);
		else if (_navigator.CurrentPageName == "Guild")
			SetLayout(Layout.Guild);
		else if (_navigator.CurrentPageName == "Friend")
			SetLayout(Layout.Friend);
		else if (_navigator.CurrentPageName == "Tank" && GameRule.Data.CanUserTankManage(G.Uc.User))
			SetLayout(Layout.Tank);
		else if (_navigator.CurrentPageName == "FriendRaid_List" || _navigator.CurrentPageName == "FriendRaid_Entrance")
			SetLayout(Layout.FriendRaid);
		else if (_navigator.CurrentPageName == "Adventure_Team" && G.MainContext.RegionId != 0
			&& Region.Table[G.MainContext.RegionId].Type == RegionType.FriendRaid)
			SetLayout(Layout.FriendRaidTeam); 
		else if (_navigator.CurrentPageName == "Adventure_Team")
			SetLayout(Layout.AdventureTeam);
		else if (_navigator.CurrentPageName == "Adventure_World")
			SetLayout(Layout.AdventureWorld);
		else if (_navigator.CurrentDepth == 1)
			SetLayout(Layout.Lobby);
		else
			SetLayout(Layout.None);
	}

	[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
	void SetLayoutInternal(Layout layout)
	{
		// Every section is hidden first and each branch below turns on only what it needs, so
		// nothing from the previous layout stays visible.
		_accessor.NavBar_BackButton.gameObject.SetActive(false);
		_accessor.NavBar_PageInfo.SetActive(false);

		_accessor.ProfileBar.SetActive(false);

		_accessor.StatBar.SetActive(false);
		_accessor.StatBar_Gold.SetActive(false);
		_accessor.StatBar_Ruby.SetActive(false);
		_accessor.StatBar_Stamina.SetActive(false);
		_accessor.StatBar_RaidStamina.SetActive(false);
		_accessor.StatBar_Fame.SetActive(false);
		_accessor.StatBar_Medal.SetActive(false);
		// The medal button follows developer mode in every layout, because OnMedalButtonClick only
		// does something in that mode.
		_accessor.StatBar_Medal_MedalButton.gameObject.SetActive(G.DeveloperMode);

		// Lobby, Plaza, Visit and AdventureWorld share the lobby frame sprite; every other layout
		// uses the top-bar frame. All six stat backgrounds get the same sprite.
		string resourceFrame = (layout == Layout.Lobby || layout == Layout.Plaza || layout == Layout.Visit || layout == Layout.AdventureWorld)
			? "Resource_Frame_Lobby" : "Gnb_Top_ResourceFrame";
		_accessor.StatBar_Gold_Background.spriteName = resourceFrame;
		_accessor.StatBar_Ruby_Background.spriteName = resourceFrame;
		_accessor.StatBar_Stamina_Background.spriteName = resourceFrame;
		_accessor.StatBar_RaidStamina_Background.spriteName = resourceFrame;
		_accessor.StatBar_Fame_Background.spriteName = resourceFrame;
		_accessor.StatBar_Medal_Background.spriteName = resourceFrame;
		
		if (layout == Layout.Plaza)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			_accessor.NavBar_PageInfo.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Stamina.SetActive(true);
			_accessor.StatBar_Medal.SetActive(true);
			_accessor.StatBar_Gold.SetActive(true);

			// These X offsets are local positions fixed per layout; changing which sections a
			// layout shows usually means changing these offsets as well.
			Utility.SetLocalPositionX(_accessor.StatBar.transform, -449);
			Utility.SetLocalPositionX(_accessor.StatBar_Stamina.transform, 247);
			Utility.SetLocalPositionX(_accessor.StatBar_Medal.transform, 487);
			Utility.SetLocalPositionX(_accessor.StatBar_Gold.transform, 712);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.Visit)
		{
			// Visit shows only the back button; the stat bar stays hidden.
			_accessor.NavBar_BackButton.gameObject.SetActive(true);

			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.Shop || layout == Layout.Character || layout == Layout.Friend || layout == Layout.Tank || layout == Layout.Guild)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			_accessor.NavBar_PageInfo.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Medal.SetActive(true);
			_accessor.StatBar_Gold.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -449);
			Utility.SetLocalPositionX(_accessor.StatBar_Medal.transform, 293);
			Utility.SetLocalPositionX(_accessor.StatBar_Gold.transform, 516);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.ShopCharacter || layout == Layout.Gacha)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			_accessor.NavBar_PageInfo.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Gold.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);
			_accessor.StatBar_Fame.SetActive(true);

			// This branch shows Fame but positions Medal, and Fame is not moved here, so Fame
			// keeps whatever local X it already had.
			Utility.SetLocalPositionX(_accessor.StatBar.transform, -645);
			Utility.SetLocalPositionX(_accessor.StatBar_Medal.transform, 293);
			Utility.SetLocalPositionX(_accessor.StatBar_Gold.transform, 516);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.FriendRaid)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			_accessor.NavBar_PageInfo.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_RaidStamina.SetActive(true);
			_accessor.StatBar_Medal.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -449);
			Utility.SetLocalPositionX(_accessor.StatBar_Medal.transform, 519);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.FriendRaidTeam)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			// Like FriendRaid except the page info block stays hidden.
			_accessor.NavBar_PageInfo.SetActive(false);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_RaidStamina.SetActive(true);
			_accessor.StatBar_Medal.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -449);
			Utility.SetLocalPositionX(_accessor.StatBar_Medal.transform, 519);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.AdventureTeam)
		{
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			// AdventureTeam hides page info and places Stamina at 504, further right than in the
			// other layouts.
			_accessor.NavBar_PageInfo.SetActive(false);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Stamina.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);
			_accessor.StatBar_Fame.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -645);
			Utility.SetLocalPositionX(_accessor.StatBar_Stamina.transform, 504);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
		else if (layout == Layout.Lobby)
		{
			// Lobby is the only layout that shows the profile bar and hides the back button.
			_accessor.ProfileBar.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Stamina.SetActive(true);
			_accessor.StatBar_Gold.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);
			_accessor.StatBar_Fame.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -503);
			Utility.SetLocalPositionX(_accessor.StatBar_Stamina.transform, 278);
			Utility.SetLocalPositionX(_accessor.StatBar_Gold.transform, 516);
			// Lobby is the only layout that lowers the control bar (Y -65, presumably so it sits
			// below the profile bar); every other branch puts it back at 0.
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, -65);

			// Profile fields are refreshed only when the lobby layout is applied, not on user data
			// change events.
			RefreshProfileInfo();
		}
		else
		{
			// Default layout for None, ShopFunctional and any other value without its own branch.
			_accessor.NavBar_BackButton.gameObject.SetActive(true);
			_accessor.NavBar_PageInfo.SetActive(true);

			_accessor.StatBar.SetActive(true);
			_accessor.StatBar_Stamina.SetActive(true);
			_accessor.StatBar_Gold.SetActive(true);
			_accessor.StatBar_Ruby.SetActive(true);

			Utility.SetLocalPositionX(_accessor.StatBar.transform, -449);
			Utility.SetLocalPositionX(_accessor.StatBar_Stamina.transform, 278);
			Utility.SetLocalPositionX(_accessor.StatBar_Gold.transform, 516);
			Utility.SetLocalPositionY(_accessor.ControlBar.transform, 0);
		}
	}

	#endregion

	#region Event from UI
	
	public void OnBackButtonClick()
	{
		// Navigation is blocked while G.IsChannelBusy is set; the escape path goes through this
		// same check.
		if (G.IsChannelBusy)
			return;

		_navigator.GoBack();
	}

	/// <summary>
	/// Escape is handled in priority order: a playing cutscene gets it, an active unsuppressed
	/// tutorial or a visible talk box swallows it, then the last modal dialog gets it. With no
	/// modal open, the root page asks to quit and a deeper page goes back.
	/// </summary>
	void OnEscapeButtonClick()
	{
		if (G.IsChannelBusy)
			return;

		if (G.CutSceneManager != null && G.CutSceneManager.IsPlayingCutScene)
		{
			// Assumes a CutSceneObject exists while a cutscene is playing; the result is used
			// without a null check.
			CutSceneObject cutSceneObject = Object.FindObjectOfType<CutSceneObject>();
			cutSceneObject.OnBackButtonClick();
			return;
		}
		else if (!G.MainContext.TutorialSuppressed && G.MainContext.TutorialSequenceId != 0)
		{
			return;
		}
		else if (G.UiManager.IsShowTalkBox())
		{
			return;
		}

		UiDialogHandle modalHandle = G.UiManager.GetLastModalHandle();
		if (modalHandle != null)
		{
			modalHandle.Dialog.OnBackButtonClick();
		}
		else
		{
			if (_navigator.CurrentDepth == 1)
				G.UiManager.ShowModalRoot<AppQuitDialog>(null, UiManager.ShowModalOption.BlackCurtain);
			else if (!G.UiManager.BlackCurtainVisible && !G.UiManager.InputBlocked)
				OnBackButtonClick();
		}
	}

	/// <summary>
	/// Handler for the navigator's PageChanged event, subscribed in Awake.
	/// </summary>
	void OnPageChange(string pageName, PageItem pageItem)
	{
		SetLayoutByCurrentPage();

		_accessor.NavBar_PageInfo_Label.text = pageItem.Title;
		_accessor.NavBar_PageInfo_LabelShadow.text = pageItem.Title;

		// An empty or null title hides the title background, but both labels are still set.
		_accessor.NavBar_PageInfo_Background.gameObject.SetActive(!string.IsNullOrEmpty(pageItem.Title));

		G.ActivityLogger.LogScreen("Main/" + pageItem.name);
	}

	/// <summary>
	/// Fills the profile bar from G.Uc.User. The comment input is only overwritten when the stored
	/// comment is non-empty, so with no saved comment whatever the input holds stays there.
	/// </summary>
	void RefreshProfileInfo()
	{
		_accessor.ProfileBar_RankLabel.text = G.Uc.User.Rank.ToInvariantString();
		_accessor.ProfileBar_Name.text = G.Uc.User.Name;
		_accessor.ProfileBar_UserLevelText.text = "Lv." + G.Uc.User.Level.ToInvariantString();
		UiUtility.SetUserExpInfo(G.Uc.User.Exp, G.Uc.User.Level, _accessor.ProfileBar_UserExpSlider, _accessor.ProfileBar_UserExpText);

		if (!string.IsNullOrEmpty(G.Uc.User.Comment))
			_accessor.ProfileBar_CommentInput.value = G.Uc.User.Comment;

		StartCoroutine(ProcessRefreshProfilePhoto());
	}

	/// <summary>
	/// Written as a coroutine but never yields a value; it only hands the photo URL to the
	/// WebTexture component.
	/// </summary>
	IEnumerator ProcessRefreshProfilePhoto()
	{
		if (string.IsNullOrEmpty(G.AuthPhotoUrl))
			yield break;

		_accessor.ProfileBar_ProfileTexture.GetComponent<WebTexture>().Url = G.AuthPhotoUrl;
	}

	/// <summary>
	/// Does nothing when the input matches the stored comment. When WordChecker rejects the text,
	/// the input is reset to the stored comment and an error box is shown; otherwise the comment is
	/// sent to the server.
	/// </summary>
	public void OnCommentSubmit()
	{
		string comment = _accessor.ProfileBar_CommentInput.value;

		if (G.Uc.User.Comment != comment)
		{
			if (!WordChecker.IsValid(comment))
			{
				_accessor.ProfileBar_CommentInput.value = G.Uc.User.Comment;
				UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.NotProperWord), Nls.Str("오류"));
			}
			else
			{
				StartCoroutine(ProcessChangeComment(comment));	
			}
		}
	}

	IEnumerator ProcessChangeComment(string comment)
	{
		Communicator.Call call = new Communicator.Call(new PqSetComment() { Comment = comment });
		if (G.Comm != null)
		{
			// Sent with NoErrorDialog, so a failure shows nothing by default; a negative reply
			// code shows the message box below instead.
			yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
			if (call.Reply.Code < 0)
				UiMessageBox.ShowMessageBox(Nls.Str("입력할 수 없는 문구가 포함되어 있습니다."), Nls.Str("오늘의 한마디"));
		}
	}

	/// <summary>
	/// The countdown shows only the Minutes and Seconds parts of the remaining time as "mm:ss", so
	/// 4 min 7 s reads "04:07". Each label is shown only while that stamina is below its max.
	/// </summary>
	void DisplayStaminaRefillRemainingTime()
	{
		TrackableUserData user = G.Uc.User;

		if (user.Stamina < user.GetStaminaMaxCount())
		{
			TimeSpan remaining = G.Uc.GetStaminaRefillRemainingTime();
			_accessor.StatBar_Stamina_RemainingTimeLabel.text = string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
			_accessor.StatBar_Stamina_RemainingTimeLabel.gameObject.SetActive(true);
		}
		else
		{
			_accessor.StatBar_Stamina_RemainingTimeLabel.gameObject.SetActive(false);
		}

		if (user.RaidStamina < user.GetRaidStaminaMaxCount())
		{
			TimeSpan remaining = G.Uc.GetRaidStaminaRefillRemainingTime();
			_accessor.StatBar_RaidStamina_RemainingTimeLabel.text = string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
			_accessor.StatBar_RaidStamina_RemainingTimeLabel.gameObject.SetActive(true);
		}
		else
		{
			_accessor.StatBar_RaidStamina_RemainingTimeLabel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A refill request is sent only when all of these hold: no request is in flight, stamina is
	/// below max, a full refill period has passed since user.StaminaRefillTime, and at least 10
	/// seconds have passed since the last attempt. For example, with a 5-minute period and a refill
	/// time of 12:00:00, the period is met at 12:05:03, but if the last attempt was at 12:04:58 the
	/// request waits until 12:05:08.
	/// </summary>
	void CheckStaminaRefill()
	{
		if (_isRefillStaminaBusy)
			return;

		TrackableUserData user = G.Uc.User;

		if (user.Stamina < user.GetStaminaMaxCount())
		{
			DateTime serviceNow = Clock.ServiceNow;
			TimeSpan remaining = serviceNow - user.StaminaRefillTime;

			if (remaining >= GameRule.Data.StaminaRefillPeriod)
			{
				if ((serviceNow - G.MainContext.LastCheckStaminaTime).TotalSeconds >= 10)
				{
					_isRefillStaminaBusy = true;
					StartCoroutine(ProcessRefillStamina());
					// The attempt time is stored on G.MainContext rather than on this component,
					// and is recorded whether or not the request succeeds.
					G.MainContext.LastCheckStaminaTime = serviceNow;
				}
			}
		}
	}

	/// <summary>
	/// Same rules as CheckStaminaRefill, using the raid stamina fields and period.
	/// </summary>
	void CheckRaidStaminaRefill()
	{
		if (_isRefillRaidStaminaBusy)
			return;

		TrackableUserData user = G.Uc.User;

		if (user.RaidStamina < user.GetRaidStaminaMaxCount())
		{
			DateTime serviceNow = Clock.ServiceNow;
			TimeSpan remaining = serviceNow - user.RaidStaminaRefillTime;

			if (remaining >= GameRule.Data.RaidStaminaRefillPeriod)
			{
				if ((serviceNow - G.MainContext.LastCheckRaidStaminaTime).TotalSeconds >= 10)
				{
					_isRefillRaidStaminaBusy = true;
					StartCoroutine(ProcessRefillRaidStamina());
					G.MainContext.LastCheckRaidStaminaTime = serviceNow;
				}
			}
		}
	}

	void CheckDayChange()
	{
		if (_isCheckDayChangeBusy)
			return;

		// Acts once the user's stored day-change time is before the start of today in service
		// time.
		if (G.Uc.User.DayChangeTime < Clock.ServiceNow.Date)
		{
			// The uid modulo 65535 gives a delay of 0 to 65534 ms after midnight (for a
			// non-negative uid), so users send at staggered times. For example, uid 70000 gives
			// 4465, so the request waits until 00:00:04.465. The 10-second throttle below also
			// applies.
			int uidSpreader = G.Uid % 65535;

			if (Clock.ServiceNow.TimeOfDay.TotalMilliseconds > uidSpreader)
			{
				DateTime serviceNow = Clock.ServiceNow;
				if ((serviceNow - G.MainContext.LastCheckDayChangeTime).TotalSeconds >= 10)
				{
					_isCheckDayChangeBusy = true;
					StartCoroutine(ProcessDayChange());
					G.MainContext.LastCheckDayChangeTime = serviceNow;
				}
			}
		}
	}

	/// <summary>
	/// Each request coroutine clears its busy flag on both paths: at once when G.Comm is null, or
	/// after the send finishes. If the flag were not cleared, no later check would ever send again.
	/// </summary>
	IEnumerator ProcessDayChange()
	{
		if (G.Comm == null)
		{
			_isCheckDayChangeBusy = false;
			yield break;
		}

		Communicator.Call call = new Communicator.Call(new PqProcessDayChange());
		// NoInputBlocking keeps this background request from freezing the UI, and NoErrorDialog
		// keeps failures silent.
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog | SendOption.NoInputBlocking));

		_isCheckDayChangeBusy = false;
	}

	IEnumerator ProcessRefillStamina()
	{
		if (G.Comm == null)
		{
			_isRefillStaminaBusy = false;
			yield break;
		}

		Communicator.Call call = new Communicator.Call(new PqRefillStamina());
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog | SendOption.NoInputBlocking));

		_isRefillStaminaBusy = false;
	}

	IEnumerator ProcessRefillRaidStamina()
	{
		if (G.Comm == null)
		{
			_isRefillRaidStaminaBusy = false;
			yield break;
		}

		Communicator.Call call = new Communicator.Call(new PqRefillRaidStamina());
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog | SendOption.NoInputBlocking));

		_isRefillRaidStaminaBusy = false;
	}

	/// <summary>
	/// In developer mode this grants 20 stamina through the server. Otherwise it opens the shop on
	/// the stamina refill product, and does nothing when the shop is already showing.
	/// </summary>
	public void OnStaminaButtonClick()
	{
		if (G.DeveloperMode)
		{
			StartCoroutine(ProcessDevGainStamina(20));
		}
		else
		{
			if (_navigator.CurrentPageName != "Shop")
			{
				// The argument tells the shop page which product to open on.
				MainScene_Shop.Argument arg = new MainScene_Shop.Argument
				{
					ProductId = EidTable.ShopProduct.RefillStamina
				};
				_navigator.CurrentPageItem.GoTo("Shop", arg);
			}
		}
	}

	IEnumerator ProcessDevGainStamina(int amount)
	{
		if (G.Comm == null)
			yield break;

		Communicator.Call call = new Communicator.Call(new PqDevGainStamina() { Amount = amount });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
	}

	/// <summary>
	/// Wired to the fame touch button in Start; it only acts in developer mode and grants 100 fame.
	/// </summary>
	public void OnFameButtonClick(GameObject sender)
	{
		if (G.DeveloperMode)
		{
			StartCoroutine(ProcessDevGainFame(100));
		}
	}

	IEnumerator ProcessDevGainFame(int amount)
	{
		if (G.Comm == null)
			yield break;

		Communicator.Call call = new Communicator.Call(new PqDevGainFame() { Amount = amount });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
	}

	/// <summary>
	/// In developer mode this grants 10000 gold. Otherwise it opens the shop on the gold product,
	/// or, when the shop is already showing, switches it to the functional tab instead of
	/// navigating again.
	/// </summary>
	public void OnGoldButtonClick(GameObject sender)
	{
		if (G.DeveloperMode)
		{
			StartCoroutine(ProcessDevGainGold(10000));
		}
		else
		{
			MainScene_Shop.Argument arg = new MainScene_Shop.Argument
			{
				ProductId = EidTable.ShopProduct.Gold
			};

			if (_navigator.CurrentPageName != "Shop")
			{
				_navigator.CurrentPageItem.GoTo("Shop", arg);
			}
			else
			{
				// Assumes the current page carries a MainScene_Shop component whenever its name is
				// "Shop".
				MainScene_Shop shopPage = _navigator.CurrentPageItem.GetComponent<MainScene_Shop>();
				shopPage.TabController.SelectTab<MainScene_Shop_Functional>();
			}
		}
	}

	IEnumerator ProcessDevGainGold(int amount)
	{
		if (G.Comm == null)
			yield break;

		Communicator.Call call = new Communicator.Call(new PqDevGainGold() { Amount = amount });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
	}

	public void OnRubyButtonClick()
	{
		// The developer grant also requires that no tutorial sequence is running; otherwise this
		// behaves like a normal ruby purchase shortcut.
		if (G.DeveloperMode && G.MainContext.TutorialSequenceId == 0)
		{
			StartCoroutine(ProcessDevGainRuby(10));
		}
		else
		{
			MainScene_Shop.Argument arg = new MainScene_Shop.Argument
			{
				ProductId = EidTable.ShopProduct.Ruby
			};

			if (_navigator.CurrentPageName != "Shop")
			{
				_navigator.CurrentPageItem.GoTo("Shop", arg);
			}
			else
			{
				MainScene_Shop shopPage = _navigator.CurrentPageItem.GetComponent<MainScene_Shop>();
				// Already on the shop, so this only switches to the ruby tab.
				shopPage.TabController.SelectTab<MainScene_Shop_Ruby>();
			}
		}
	}

	IEnumerator ProcessDevGainRuby(int amount)
	{
		if (G.Comm == null)
			yield break;

		Communicator.Call call = new Communicator.Call(new PqDevGainRuby() { Amount = amount });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
	}

	public void OnMedalButtonClick()
	{
		// Only acts in developer mode with no tutorial running, and grants 1000 medals.
		if (G.DeveloperMode && G.MainContext.TutorialSequenceId == 0)
		{
			StartCoroutine(ProcessDevGainMedal(1000));
		}
	}

	IEnumerator ProcessDevGainMedal(int amount)
	{
		if (G.Comm == null)
			yield break;

		Communicator.Call call = new Communicator.Call(new PqDevGainMedal() { Amount = amount });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
	}

	public void OnConfigButtonClick()
	{
		G.UiManager.ShowModalRoot<MyPageDialog>(MyPageTab.Option, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnPostButtonClick()
	{
		G.UiManager.ShowModalRoot<PostInboxDialog>(null, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnChatButtonClick()
	{
		G.UiManager.ShowModalRoot<ChatDialog>(null, UiManager.ShowModalOption.BlackCurtain);
	}

	/// <summary>
	/// In release mode this only shows a message. Otherwise it flips G.DeveloperMode and stores it
	/// in PlayerPrefs under "DeveloperMode" as 1 or 0, then refreshes the button.
	/// </summary>
	void OnDeveloperModeButtonClick(GameObject sender)
	{
		if (G.ReleaseMode)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("Public 에서는 개발자 모드를 사용할 수 없습니다"), Nls.Str("개발자 모드"));
		}
		else
		{
			if (G.DeveloperMode)
			{
				UiMessageBox.ShowMessageBox(Nls.Str("개발자 모드 OFF"), Nls.Str("개발자 모드"));
				G.DeveloperMode = false;
				PlayerPrefs.SetInt("DeveloperMode", 0);
			}
			else
			{
				UiMessageBox.ShowMessageBox(Nls.Str("개발자 모드 ON"), Nls.Str("개발자 모드"));
				G.DeveloperMode = true;
				PlayerPrefs.SetInt("DeveloperMode", 1);
			}

			RefreshDeveloperButton();
		}
	}

	void RefreshDeveloperButton()
	{
		// The button is hidden in release mode and for users without Development permission.
		// Otherwise it stays visible, with its label at full alpha when developer mode is on and
		// 0.2 when it is off.
		if (G.ReleaseMode || G.Uc.User.Permission != UserPermission.Development)
		{
			_accessor.ControlBar_DevButton.gameObject.SetActive(false);
		}
		else
		{
			float alpha = (G.DeveloperMode) ? 1.0f : 0.2f;
			_accessor.ControlBar_DevButton.gameObject.SetActive(true);
			_accessor.ControlBar_DevButton.GetComponentInChildren<UILabel>().alpha = alpha;
		}
	}
	#endregion

	/// <summary>
	/// Opens the same dialog as the config button, but on the user level tab instead of the option
	/// tab.
	/// </summary>
	public void OnProfileButtonClick()
	{
		G.UiManager.ShowModalRoot<MyPageDialog>(MyPageTab.UserLevel, UiManager.ShowModalOption.BlackCurtain);
	}
}
