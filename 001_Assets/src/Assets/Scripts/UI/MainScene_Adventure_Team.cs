/*
 * Drives the team confirmation page shown before entering a stage: it shows the stage, the chosen
 * team and an optional co-play character, estimates attack power and win rate, and launches the
 * matching start flow for normal, quick-play, horde, endless and friend-raid play. OnPageShow
 * takes an Argument, resolves the co-play member, lays out the page and shows the normal view.
 * Team slots 0 to 3 and the co-play slot 4 of _members are kept current by SetTeamMembers and
 * SetFriendMember. Each start path is a coroutine that runs its checks, calls PrepareGameContext
 * to build G.GameContext from that state, asks the server to start, and then loads the next scene.
 * Quick-play toggles are remembered per user in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Logging;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Core.Utility;

/// <summary>
/// Page that owns the entry flow; it keeps the selected team and the co-play member in _members and
/// rewrites the co-play fields of the shared Argument as the co-player changes.
/// </summary>
public class MainScene_Adventure_Team : PageItem {
	// UI
	public UILabel StageCaption; // 스테이지 이름

	/// <summary>
	/// The page switches between these two views; at most one is active after OnPageShow,
	/// OnDetailViewButtonClick or OnNormalViewButtonClick, and team-change and refresh calls go
	/// only to the active one.
	/// </summary>
	public MainScene_Adventure_Team_NormalView NormalView;
	public MainScene_Adventure_Team_DetailView DetailView;

	public UITexture Background;

	/// <summary>
	/// Shown once the game scene starts loading; LoadingBar then follows the async load progress.
	/// </summary>
	public GameObject StartLoading;
	public UIProgressBar LoadingBar;

	public UILabel AttackPowerLabel;
	public UILabel WinRateLabel;
	/// <summary>
	/// Root of the quick-play switch; it is hidden when the stage cannot quick play, and disabled
	/// and greyed when the current team does not qualify.
	/// </summary>
	public GameObject QuickPlayGo;
	/// <summary>
	/// Hidden for Endless and Horde regions, where no stamina cost is shown.
	/// </summary>
	public GameObject StaminaRoot;
	public UIButton StartButton;

	// 하단바
	public UILabel QuickPlayCountLabel;
	public UISprite StaminaIcon;
	public UILabel StaminaLabel;

	// 자유 전투 or 공격하기 - UIButton에서 UILabel 분리 (StartButton 안에 넣으니깐 버튼도 같이 움직임 ㅡㅡ)
	public UILabel StartButtonLabel;

	/// <summary>
	/// Its value decides whether the start button runs a quick play, and every change is saved to
	/// PlayerPrefs by OnQuickPlayToggleChanged.
	/// </summary>
	public UIToggleButton QuickPlayToggleButton;

	/// <summary>
	/// Set by RefreshLayout from the stage's CanQuickPlay flag and read by RefreshBottomBar and
	/// RefreshQuickPlayCount.
	/// </summary>
	private bool _showQuickPlay; // 빠른전투 활성화 여부
	/// <summary>
	/// Set by RefreshLayout; when false, RefreshBottomBar leaves the stamina label and icon
	/// untouched.
	/// </summary>
	private bool _showStamina; // 소모 스테미나 표시 여부

	/// <summary>
	/// Result channel for the CheckHarmonicLeaderSkill coroutine: true means the player backed out
	/// of a failed harmonic-skill match and the caller must stop.
	/// </summary>
	private bool _skillMatchConfirm;

	/// <summary>
	/// Slots 0 to 3 hold the player's team members and slot 4 holds the co-play character;
	/// PrepareGameContext hands this same array to the game context.
	/// </summary>
	private GameContext.Member[] _members = new GameContext.Member[5];

	// argument
	private MainScene_Adventure_Team.Argument _arg;
	/// <summary>
	/// Holds whatever OnPageShow received, or the offline default it builds.
	/// </summary>
	public MainScene_Adventure_Team.Argument Arg { get { return _arg; } }

	/// <summary>
	/// Endless stages use their own team set; all other regions share the common one.
	/// </summary>
	public UserTeamType TeamType {
		get {
			return _arg.RegionType == RegionType.Endless ? UserTeamType.Endless : UserTeamType.Common;
		}
	}

	/// <summary>
	/// The tank is stored per region type by TankManager, so changing it here affects only the
	/// current region type.
	/// </summary>
	public int CurrentTankId {
		get {
			return TankManager.GetTankId(_arg.RegionType);
		}
		set {
			TankManager.SetTankId(_arg.RegionType, value);
		}
	}

	/// <summary>
	/// Background name kept for pooling release so the same release does not run twice.
	/// </summary>
	private string _background;	// Pooling 해제 코드 중복방지
	/// <summary>
	/// Page parameter; the Coplay fields are also written back by SetFriendMember, so they always
	/// describe the co-player that is actually resolved.
	/// </summary>
	public class Argument {
		public int StageId;
		public CoplayType CoplayType;
		public int CoplayFriendUid;
		public bool CoplayQuickBonus;
		public bool CoplayFriendSecondaryItem;
		public FriendRaidData FriendRaidInstance;

		/// <summary>
		/// Looks the stage up by id on each access; TryGet suggests a missing id gives no stage
		/// rather than an exception.
		/// </summary>
		public Stage StageDesc {
			get { return Stage.Table.TryGet(this.StageId); }
		}

		public RegionType RegionType {
			// A friend-raid instance overrides the stage's own region type, so friend-raid stages
			// are detected by the instance and not by stage data.
			get { return this.FriendRaidInstance == null ? this.StageDesc.Type : RegionType.FriendRaid; }
		}
	}

	/// <summary>
	/// Request passed to SetFriendMember; a default instance (Uid 0, default type) ends up with no
	/// co-player.
	/// </summary>
	public class Coplayer {
		public int Uid;
		public CoplayType CoplayType;
		public bool UseSecondaryItem;
	}

	public override string Title {
		get { return Core.Utility.Nls.Str("입장확인"); }
	}

	/// <summary>
	/// Polls the stage entry rules every frame while an argument is set, so a closing event region
	/// sends the player back to the world map even mid-page.
	/// </summary>
	protected void Update() {
		if (this._arg != null) {
			CheckStageEnterCondition();
		}
	}

	/// <summary>
	/// Listeners are registered on each enable and dropped together on disable, so a hidden page
	/// gets no team or post events.
	/// </summary>
	protected void OnEnable() {
		G.EventSystem.RegisterListener<UserTeamChangeEvent>(OnUserTeamChange);
		G.EventSystem.RegisterListener<UserPostChangeEvent>(OnUserPostChange);
	}

	protected void OnDisable() {
		G.EventSystem.UnregisterListenerAll(this);
	}

	/// <summary>
	/// Passes team changes only to the view that is visible at the moment.
	/// </summary>
	private void OnUserTeamChange() {
		if(this.NormalView.gameObject.activeSelf) {
			this.NormalView.OnUserTeamChange();
		}

		if(this.DetailView.gameObject.activeSelf) {
			this.DetailView.OnUserTeamChange();
		}
	}

	/// <summary>
	/// Only post changes that bring an event quick-play count notice refresh the counter, and only
	/// while the quick-play switch is shown.
	/// </summary>
	private void OnUserPostChange(UserPostChangeEvent param) {
		if(this.QuickPlayGo.activeSelf && param != null) {
			if(param.PostsTracker.ChangeMap.Any(p => p.Value.NewValue != null && p.Value.NewValue.Goods.Type == GoodsType.EventQuickPlayCountNotice)) {
				RefreshQuickPlayCount();
			}
		}
	}

	/// <summary>
	/// The key combines the user id and the raid instance id, so each raid has its own flag per
	/// account; a missing key reads as 0, meaning off.
	/// </summary>
	public bool IsFriendRaidQuickplayEnable(int id) {
		return PlayerPrefs.GetInt(String.Format("FriendRaidQuickplayEnable_{0}_{1}", G.Uid, id), 0) == 1;
	}

	/// <summary>
	/// Written true after a quick-play raid attack and false after a normal raid start, which is
	/// what RefreshBottomBar later restores into the toggle.
	/// </summary>
	public void SetFriendRaidQuickplayEnable(int id, bool enable) {
		PlayerPrefs.SetInt(String.Format("FriendRaidQuickplayEnable_{0}_{1}", G.Uid, id), enable ? 1 : 0);
	}

	public override void OnPageLoad() {
		// Subscribed once on page load rather than on each show, so the handler is not attached
		// twice.
		this.QuickPlayToggleButton.ValueChanged += this.OnQuickPlayToggleChanged;
	}

	public override void OnPageShow(object parameter, bool forward) {
		// The cast throws if the page gets a parameter of another type; null is handled below.
		this._arg = (MainScene_Adventure_Team.Argument)parameter;
		if(this._arg == null) {
			// Without a communicator the page runs offline: offline data is set up and the first
			// stage is used. With one, a missing argument stops the connection explicitly.
			if(G.Comm == null) {
				OfflineHelper.Init();
				G.MainContext.StageId = EidTable.Stage.FirstStage;
				this._arg = new MainScene_Adventure_Team.Argument { StageId = G.MainContext.StageId };
			}
			else {
				G.Logger.Error("MainScene_Adventure_Team requires argument.");
				G.Comm.Stop(Communicator.StopReasonType.Explicit);
				return;
			}
		}

		// The initializer reads the current Coplay fields before SetFriendMember clears them, so
		// the saved co-player is checked again and restored only if still valid.
		SetFriendMember(new MainScene_Adventure_Team.Coplayer() {
			Uid = this._arg.CoplayFriendUid,
			CoplayType = this._arg.CoplayType,
			UseSecondaryItem = this._arg.CoplayFriendSecondaryItem,
		});

		// Friend-raid captions add the raid's rank in parentheses after the stage name.
		if(this._arg.RegionType == RegionType.FriendRaid) {
			FriendRaid friendRaid = FriendRaid.Table[this._arg.FriendRaidInstance.FriendRaidId];
			StageCaption.text = StageCaption.text = this._arg.StageDesc.ToLocaleStringWithRegionNumber() + "(" + Core.Utility.Nls.Format("랭크{0}", friendRaid.Rank) + ")";
		}
		else {
			StageCaption.text = this._arg.StageDesc.ToLocaleStringWithRegionNumber();
		}

		// Layout must run before the normal view is shown so the stamina root, the start label and
		// the quick-play visibility fit the region.
		RefreshLayout();

		RefreshQuickPlayCount();

		NormalView.gameObject.SetActive(true);
		NormalView.Show(this._arg);
		DetailView.gameObject.SetActive(false);
	}

	public override void OnPageHide(bool onDestroy) {
	}

	/// <summary>
	/// Builds a fresh five-slot member array for any team id without touching _members, except that
	/// slot 4 is copied from the current co-player. It also returns the leader skills of slot 0
	/// and, when the co-player still resolves through the guild, friend list or adventurer list for
	/// its co-play type, the co-player's leader skills; otherwise each stays null.
	/// </summary>
	public GameContext.Member[] GetTeamMembersInfo(byte teamId, out LeaderSkillItem[] leaderSkillItems, out LeaderSkillItem[] friendLeaderSkillItems) {
		var team = G.Uc.Teams[teamId];
		var members = new GameContext.Member[5];
		// An empty slot or an id with no inventory item gives a default Member, whose CharacterId
		// is checked later as 0.
		for(int i = 0; i < 4; ++i) {
			var item = G.Uc.GetItem(team.MembersGet(i));
			members[i] = item != null ? new GameContext.Member(team.MembersGet(i), item) : new GameContext.Member();
		}

		// 0~3 은 내 팀원 정보이고 4는 지원액션으로 사용되는 친구의 캐릭터 정보
		members[4] = this._members[4];

		// LeaderSkills
		leaderSkillItems = null;
		if(members[0].CharacterId != 0) {
			leaderSkillItems = members[0].GetLeaderSkillItems();
		}

		// FriendLeaderSkills
		friendLeaderSkillItems = null;
		// The friend's leader skills count only while that friend is still found in the source
		// matching the co-play type; a friend who has left yields null.
		if(this._arg.CoplayFriendUid != 0) {
			if(this._arg.CoplayType == CoplayType.Guild) {
				GuildMemberDigest friend = G.Guild.GetGuildMember(this._arg.CoplayFriendUid);
				if(members[4].CharacterId != 0 && friend != null) {
					friendLeaderSkillItems = members[4].GetLeaderSkillItems();
				}
			}
			else if(this._arg.CoplayType == CoplayType.Friend) {
				UserFriend friend = G.Uc.GetFriend(this._arg.CoplayFriendUid);
				if(members[4].CharacterId != 0 && friend != null) {
					friendLeaderSkillItems = members[4].GetLeaderSkillItems();
				}
			}
			else if(this._arg.CoplayType == CoplayType.Adventure) {
				if(members[4].CharacterId != 0 && G.AdventurerList != null && G.AdventurerList.Contains(this._arg.CoplayFriendUid)) {
					friendLeaderSkillItems = members[4].GetLeaderSkillItems();
				}
			}
		}

		return members;
	}

	/// <summary>
	/// Turns each member into a temporary UserItem with only character, level, power level and
	/// awakening data filled, then has GameRule score the team with both leader-skill sets
	/// combined; the result is sent to the server with start requests.
	/// </summary>
	private int GetTeamAttackPower(byte teamId) {
		LeaderSkillItem[] leaderSkillItems;
		LeaderSkillItem[] friendLeaderSkillItems;

		var members = GetTeamMembersInfo(teamId, out leaderSkillItems, out friendLeaderSkillItems);
		var items = (from s in members select new UserItem(Core.Utility.Clock.ServiceNow, s.CharacterId, 0, s.Level, 0, s.PowerLevel, 0, 0, s.AwakeningData)).ToArray();
		return GameRule.Data.GetTeamAttackPower(GameRule.ConcatenateLeaderSkillItems(leaderSkillItems, friendLeaderSkillItems), items);
	}

	// 화면의 하단 바 데이터 갱신
	public void RefreshBottomBar(byte teamId) {
		// 예상 승률
		float winRate = CalcWinRate(teamId) * 100.0f;
		// The quick-play cutoff is the second-to-last category bound; the win rate must be
		// strictly above it. If the categories were {30, 50, 70, 90, 100}, the cutoff would be 90.
		float minWinRate = GameRule.Data.QuickPlayWinRateCategory[GameRule.Data.QuickPlayWinRateCategory.Length - 2];

		// Friend raids qualify whenever quick play is shown. Other stages need to be cleared, need
		// a grade of at least B unless the region is Epic or Event, must lie outside the Goddess
		// region and must beat the win-rate cutoff.
		var canPlay = this._showQuickPlay && (
			(this._arg.RegionType == RegionType.FriendRaid) ||
			(G.Uc.IsStageCleared(this._arg.StageDesc.Id) &&
			(this._arg.RegionType == RegionType.Epic ||
			this._arg.RegionType == RegionType.Event ||
			G.Uc.GetStageGrade(this._arg.StageDesc.GradeId) >= UserStageGrade.B) &&
			this._arg.StageDesc.ParentRegion.Id != EidTable.Region.Goddess && winRate > minWinRate));

		// 예상 장비 승률에 따라서 Switch 기능 활성화 여부 설정
		if(this._showQuickPlay) {
			if(canPlay) {
				// The saved quick-play choice is per user; friend raids replace it with the
				// per-instance flag, so each raid remembers its own toggle.
				bool enabled = PlayerPrefs.GetInt(String.Format("QuickPlayEnabled_{0}", G.Uid), 0) != 0;
				if(_arg.RegionType == RegionType.FriendRaid) {
					enabled = _arg != null && _arg.FriendRaidInstance != null && IsFriendRaidQuickplayEnable(_arg.FriendRaidInstance.Id);
				}
				QuickPlayGo.GetComponentInChildren<BoxCollider>().enabled = true;
				QuickPlayGo.GetComponentInChildren<UISprite>().color = Color.white;
				QuickPlayToggleButton.SetEnable(enabled);
				QuickPlayToggleButton.GetComponentInChildren<UISprite>().color = Color.white;
				foreach(var label in QuickPlayGo.GetComponentsInChildren<UILabel>()) {
					label.color = Color.white;
				}
			}
			else {
				QuickPlayGo.GetComponentInChildren<BoxCollider>().enabled = false;
				QuickPlayGo.GetComponentInChildren<UISprite>().color = Color.grey;
				QuickPlayToggleButton.SetEnable(false);
				QuickPlayToggleButton.GetComponentInChildren<UISprite>().color = Color.grey;
				foreach(var label in QuickPlayGo.GetComponentsInChildren<UILabel>()) {
					label.color = Color.grey;
				}
			}
		}
		else {
			// The quick-play root is inactive in this branch, so the lookups include inactive
			// children to still find the collider and sprite.
			QuickPlayGo.GetComponentInChildren<BoxCollider>(true).enabled = false;
			QuickPlayGo.GetComponentInChildren<UISprite>(true).color = Color.grey;
			QuickPlayToggleButton.SetEnable(false);
			QuickPlayToggleButton.GetComponentInChildren<UISprite>().color = Color.grey;
			foreach(var label in QuickPlayGo.GetComponentsInChildren<UILabel>()) {
				label.color = Color.grey;
			}
		}

		// Friend-raid and Endless stages have no meaningful win rate, so a question mark is shown
		// in place of a category.
		this.WinRateLabel.text = this._arg.RegionType != RegionType.FriendRaid && this._arg.RegionType != RegionType.Endless ? this.GetWinRateCategoryName(winRate) : "?";

		// 예상 필요 스태미나
		if(this._showStamina) {
			// Friend raids cost a flat amount of raid stamina, shown with a different icon; other
			// stages ask the stage for its cost, taking the co-play quick bonus and any discount
			// into account.
			this.StaminaLabel.text = this._arg.RegionType == RegionType.FriendRaid ?
										GameRule.Data.FriendRaidStaminaCost.ToString() :
										this._arg.StageDesc.GetRequiredStamina(this._arg.CoplayQuickBonus, this._arg.StageDesc.IsDiscountable(G.Uc)).ToString();
			this.StaminaIcon.spriteName = this._arg.RegionType == RegionType.FriendRaid ? "Icon_Resource_07" : "Icon_Resource_04";
		}
	}

	// 예상 승률
	private string GetWinRateCategoryName(float winRate) {
		// Returns the first category whose bound is at least the floored rate. If the bounds were
		// {30, 50, 70, 90, 100}, 65.7 floors to 65 and matches index 2, giving the colored middle
		// label. A match at index 4 or above has no case, so the loop goes on and the method falls
		// back to a plain percentage such as "65%".
		for(int i = 0; i < GameRule.Data.QuickPlayWinRateCategory.Length; i++) {
			if(Mathf.FloorToInt(winRate) <= GameRule.Data.QuickPlayWinRateCategory[i]) {
				switch(i) {
					case 0:
						return "[FF3224]" + Core.Utility.Nls.Str("매우 어려움");
					case 1:
						return "[FF6405]" + Core.Utility.Nls.Str("어려움");
					case 2:
						return "[FFD200]" + Core.Utility.Nls.Str("보통");
					case 3:
						return "[96F427]" + Core.Utility.Nls.Str("쉬움");
				}
			}
		}

		return string.Format("{0}%", Mathf.FloorToInt(winRate));
	}

	/// <summary>
	/// Estimates quick-play damage from the same temporary items as the win rate, passing only the
	/// player's own leader skills together with the user level and the current tank and its level.
	/// </summary>
	private float CalcFriendRaidDamage(byte teamId) {
		LeaderSkillItem[] leaderSkillItems;
		LeaderSkillItem[] friendLeaderSkillItems;

		var members = GetTeamMembersInfo(teamId, out leaderSkillItems, out friendLeaderSkillItems);
		var items = (from s in members select new UserItem(Core.Utility.Clock.ServiceNow, s.CharacterId, 0, s.Level, 0, s.PowerLevel, 0, 0, s.AwakeningData)).ToArray();

		return GameRule.Data.CalcFriendRaidDamage(_arg.StageId, leaderSkillItems.ToArray(), items, G.Uc.User.Level, CurrentTankId, G.Uc.Tanks[CurrentTankId].Level);
	}

	/// <summary>
	/// Computes the win rate from both leader-skill sets, the temporary items, the user level and
	/// the current tank, and refreshes AttackPowerLabel on the way, so any call also updates that
	/// label.
	/// </summary>
	private float CalcWinRate(byte teamId) {
		LeaderSkillItem[] leaderSkillItems;
		LeaderSkillItem[] friendLeaderSkillItems;

		var members = GetTeamMembersInfo(teamId, out leaderSkillItems, out friendLeaderSkillItems);
		var items = (from s in members select new UserItem(Core.Utility.Clock.ServiceNow, s.CharacterId, 0, s.Level, 0, s.PowerLevel, 0, 0, s.AwakeningData)).ToArray();

		LeaderSkillItem[] allLeaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkillItems, friendLeaderSkillItems);
		// Copies the concatenated array when it is not null and keeps null as null.
		allLeaderSkillItems = allLeaderSkillItems == null ? null : allLeaderSkillItems.ToArray();

		this.AttackPowerLabel.text = GameRule.Data.GetTeamAttackPower(allLeaderSkillItems, items).ToString("#,###0");
		float winRate = GameRule.Data.CalcWinRate(_arg.StageId, allLeaderSkillItems, items, G.Uc.User.Level, CurrentTankId, G.Uc.Tanks[CurrentTankId].Level);
		return winRate;
	}

	/// <summary>
	/// Does nothing when quick play is hidden, so the label keeps its old text.
	/// </summary>
	private void RefreshQuickPlayCount() {
		if(this._showQuickPlay) {
			this.QuickPlayCountLabel.text = G.Uc.User.RemainingQuickPlayCount.ToString();
		}
	}

	private void OnQuickPlayToggleChanged(UIToggleButton sender) {
		PlayerPrefs.SetInt(String.Format("QuickPlayEnabled_{0}", G.Uid), sender.Value ? 1 : 0);
	}

	/// <summary>
	/// Clicks are ignored while a team or tank page is mid-swipe, so the start never uses a team
	/// that is halfway through changing.
	/// </summary>
	public void OnQuickPlayButtonClick() {
		// 팀 간 drag 하고 있는지 체크
		if(this.NormalView.gameObject.activeSelf) {
			if(this.NormalView.TeamPageControl.IsInTransition)
				return;

			if(this.NormalView.TankPageControl.IsInTransition)
				return;
		}

		if(this.DetailView.gameObject.activeSelf) {
			if(this.DetailView.TeamPageControl.IsInTransition)
				return;
		}

		if(this._arg.RegionType == RegionType.FriendRaid) {
			this.StartQuickPlayFriendRaidGame();
		}
		else {
			this.StartQuickPlayGame();
		}
	}

	// 비밀전투
	private void StartQuickPlayGame() {
		if(!this.CheckQuickPlayCondition())
			return;

		if(!this.CheckGameStartCondition())
			return;

		if(G.Uc.User.RemainingQuickPlayCount <= 0) {
			const int productId = 300205;
			PurchaseInductionDialog.AskAndShow(productId, result => {
				if(result) {
					this.RefreshQuickPlayCount();
					this.OnQuickPlayButtonClick();
				}
			});
			return;
		}

		var requiredStamina = this._arg.StageDesc.GetRequiredStamina(this._arg.CoplayQuickBonus, this._arg.StageDesc.IsDiscountable(G.Uc));
		var handle = G.UiManager.ShowModalRoot<QuickPlayDialog>(new QuickPlayDialog.Argument {
			StageId = this._arg.StageId,
			Stamina = requiredStamina,
			Message = Core.Utility.Nls.Str("빠른 전투로 바로 클리어하시겠습니까?"),
			Description = Core.Utility.Nls.Str("반드시 승리하며, 보상의 획득 확률은 동일합니다."),
		}, UiManager.ShowModalOption.BlackCurtain);
		if(handle == null)
			return;

		// The dialog reports its choice as a bool. Quick-play eligibility is checked again at
		// confirmation, and a failure at that point shows a low-win-rate warning instead of
		// starting.
		handle.Hidden = (dialog, param) => {
			bool start = (bool)param;
			if(!start)
				return;

			if(!CheckQuickPlayCondition()) {
				UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("예상승률이 낮아 빠른전투를 할 수 없습니다."), Core.Utility.Nls.Str("경고"), null);
				return;
			}

			StartCoroutine(ProcessStartQuickStart());
		};
	}

	// 절친격파 레이드 빠른전투
	private void StartQuickPlayFriendRaidGame() {
		if(G.Uc.User.RemainingQuickPlayCount <= 0) {
			const int productId = 300205;
			PurchaseInductionDialog.AskAndShow(productId, result => {
				if(result) {
					this.RefreshQuickPlayCount();
					this.OnQuickPlayButtonClick();
				}
			});
			return;
		}

		if(this._members[0].InventoryItemId == 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("리더가 있어야 합니다!"), Core.Utility.Nls.Str("시작"));
			return;
		}

		FriendRaidData raidInstance = this._arg.FriendRaidInstance;
		if(raidInstance == null)
			return;

		FriendRaidData instance;
		if(!G.FriendRaidInstances.TryGetValue(raidInstance.Id, out instance))
			return;

		if(instance.FinishTime < Core.Utility.Clock.ServiceNow) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("절친 레이드가 이미 종료 되었습니다."), Core.Utility.Nls.Str("알림"));
			return;
		}

		FriendRaid table = FriendRaid.Table[raidInstance.FriendRaidId];
		if(raidInstance.BossHp <= table.BossMaxHp * GameRule.Data.QuickPlayFriendRaidRequireHpPercent) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Format("보스의 체력이 {0}이하일 때는 빠른전투로 피해를 입힐 수 없습니다.", string.Format("{0:0%}", GameRule.Data.QuickPlayFriendRaidRequireHpPercent)), Core.Utility.Nls.Str("경고"));
			return;
		}

		string message = string.Empty;

		// Damage is capped twice, first by a fraction of max HP and then by the HP left above the
		// floor. Example: max HP 100000, floor 0.1, cap 0.05, current HP 12000, raw damage 7000.
		// The first cap gives 5000, then 12000 - 10000 = 2000 gives 2000, and the second note
		// replaces the first.
		float maxPercentDamage = Mathf.Ceil(table.BossMaxHp * GameRule.Data.QuickPlayFriendRaidAttackMaxPercent);
		float maxRemainDamage = Mathf.Ceil(raidInstance.BossHp - (table.BossMaxHp * GameRule.Data.QuickPlayFriendRaidRequireHpPercent));
		float damage = CalcFriendRaidDamage(G.MainContext.TeamId);
		damage = GameRule.Data.GetFriendRaidAttackDamage((float)damage, table.BossMaxHp);
		if(damage > maxPercentDamage) {
			damage = maxPercentDamage;
			message = "\n" + Core.Utility.Nls.Format("(빠른전투로는 최대{0}의 피해만 입힐 수 있습니다)", string.Format("{0:0%}", GameRule.Data.QuickPlayFriendRaidAttackMaxPercent));
		}

		if(damage > maxRemainDamage) {
			damage = maxRemainDamage;
			message = "\n" + Core.Utility.Nls.Format("({0}이하 체력은 빠른전투 피해를 입힐 수 없습니다)", string.Format("{0:0%}", GameRule.Data.QuickPlayFriendRaidRequireHpPercent));
		}

		// Friend raids cost a flat stamina value from the rule data and not a per-stage value.
		short requiredStamina = GameRule.Data.FriendRaidStaminaCost;
		UiDialogHandle handle = G.UiManager.ShowModalRoot<QuickPlayDialog>(new QuickPlayDialog.Argument {
			StageId = this._arg.StageId,
			Stamina = requiredStamina,
			Message = Core.Utility.Nls.Str("빠른 전투로 레이드를 공격하시겠습니까?"),
			Description = Core.Utility.Nls.Format("{0}만큼의 피해를 입힐 수 있습니다.", string.Format("{0:#,###0}({1:0.00%})", (int)damage, (float)(damage / table.BossMaxHp))) + message
		}, UiManager.ShowModalOption.BlackCurtain);

		if(handle == null)
			return;

		handle.Hidden = (dialog, param) => {
			var start = (bool)param;
			if(!start)
				return;

			StartCoroutine(ProcessStartFriendRaidQuickStart());
		};
	}

	/// <summary>
	/// Must run after _arg is set; it derives what the bottom bar shows from the region type and
	/// the stage.
	/// </summary>
	private void RefreshLayout() {
		// 스태미너 표시여부
		this._showStamina = this._arg.RegionType != RegionType.Endless && this._arg.RegionType != RegionType.Horde;
		this.StaminaRoot.SetActive(this._showStamina);

		// StartButton에 Center가 틀어져서 레이블 자체를 조정
		Utility.SetLocalPositionX(StartButtonLabel.transform, this._showStamina ? 32 : 0);

		// 버튼 레이블 교체
		this.StartButtonLabel.text = this._arg.RegionType != RegionType.Endless && this._arg.RegionType != RegionType.FriendRaid && this._arg.RegionType != RegionType.Horde ? Core.Utility.Nls.Str("모험시작") : Core.Utility.Nls.Str("도전시작");

		// 빠른전투 표시여부
		this._showQuickPlay = this._arg.StageDesc.CanQuickPlay;
		this.QuickPlayGo.SetActive(this._showQuickPlay);
	}

	/// <summary>
	/// Rebuilds slots 0 to 3 from the given team; slot 4, the co-player, is left as it is.
	/// </summary>
	public void SetTeamMembers(byte teamId) {
		var team = G.Uc.Teams[teamId];
		for(int i = 0; i < 4; ++i) {
			var item = G.Uc.GetItem(team.MembersGet(i));
			this._members[i] = item != null ? new GameContext.Member(team.MembersGet(i), item) : new GameContext.Member();
		}
	}

	/// <summary>
	/// Clears the co-player and the Argument's co-play fields first, so a co-player who cannot be
	/// resolved leaves the page with no co-play at all. A valid guild member, friend or adventurer
	/// with a cached digest fills slot 4 from the chosen main or secondary item and writes the
	/// fields back; afterwards the active team page and the bottom bar are refreshed.
	/// </summary>
	public void SetFriendMember(Coplayer coplayer) {
		this._members[4] = new GameContext.Member();
		this._arg.CoplayType = CoplayType.None;
		this._arg.CoplayFriendUid = 0;
		this._arg.CoplayFriendSecondaryItem = false;
		this._arg.CoplayQuickBonus = false;

		bool isGuildMember = coplayer.CoplayType == CoplayType.Guild;
		bool isFriendMember = coplayer.CoplayType == CoplayType.Friend;
		bool isAdventurer = coplayer.CoplayType == CoplayType.Adventure;
		if((isGuildMember && G.Guild.GetGuildMember(coplayer.Uid) != null) || (isFriendMember && G.Uc.GetFriend(coplayer.Uid) != null) || (isAdventurer && G.AdventurerList != null && G.AdventurerList.Contains(coplayer.Uid))) {
			var userDigest = G.UserDigestCache.Get(coplayer.Uid);
			if(userDigest != null) {
				var item = coplayer.UseSecondaryItem ? userDigest.SecondaryItem : userDigest.MainItem;
				// The quick bonus needs a non-NPC co-player who is not an adventurer, a Normal,
				// ChallengeMode, Event or Epic region, and a stage that equals the co-player's
				// main stage.
				bool quickBonus = Npc.IsNotNpcUid(coplayer.Uid) &&
								  coplayer.CoplayType != CoplayType.Adventure &&
								  (_arg.RegionType == RegionType.Normal ||
									 _arg.RegionType == RegionType.ChallengeMode ||
									 _arg.RegionType == RegionType.Event ||
									 _arg.RegionType == RegionType.Epic) &&
								  _arg.StageId == userDigest.MainStage;
				// 4는 지원액션으로 사용되는 친구의 캐릭터 정보
				this._members[4] = new GameContext.Member {
					InventoryItemId = 0,
					CharacterId = item.CharacterId,
					Level = item.Level,
					SkillId = item.CharacterId.GetActiveSkillId(),
					PowerLevel = item.PowerLevel,
					AwakeningData = item.AwakeningData,
				};
				this._arg.CoplayType = coplayer.CoplayType;
				this._arg.CoplayFriendUid = coplayer.Uid;
				this._arg.CoplayFriendSecondaryItem = coplayer.UseSecondaryItem;
				this._arg.CoplayQuickBonus = quickBonus;
			}
		}

		if(this.NormalView.gameObject.activeSelf) {
			this.NormalView.TeamPageControl.RefreshCurrentPage();
		}

		if(this.DetailView.gameObject.activeSelf) {
			this.DetailView.TeamPageControl.RefreshCurrentPage();
		}

		this.RefreshBottomBar(G.MainContext.TeamId);
	}

	/// <summary>
	/// Switches to the detail view and shows it with the same argument; the normal view is hidden
	/// first.
	/// </summary>
	public void OnDetailViewButtonClick() {
		NormalView.gameObject.SetActive(false);
		DetailView.gameObject.SetActive(true);

		DetailView.Show(this._arg);
	}

	/// <summary>
	/// Leaves this page for the character page.
	/// </summary>
	public void OnCharacterButtonClick() {
		this.GoTo("Character");
	}

	/// <summary>
	/// Restores the normal view and hides the detail view.
	/// </summary>
	public void OnNormalViewButtonClick() {
		NormalView.gameObject.SetActive(true);
		NormalView.Show(this._arg);
		DetailView.gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks the start path in this order: Horde, then friend raid (quick or normal by the toggle),
	/// then Endless, then ordinary stages. Only ordinary stages check stamina here, offering a
	/// refill and retrying the whole click after a purchase.
	/// </summary>
	public void OnStartButtonClick() {
		if(_arg != null && _arg.RegionType == RegionType.Horde) {
			StartCoroutine(ProcessStartHorde());
		}
		else if(this._arg != null && this._arg.FriendRaidInstance != null) {
			if(this.QuickPlayToggleButton.Value) {
				StartQuickPlayFriendRaidGame();
			}
			else {
				StartCoroutine(ProcessStartFriendRaid());
			}
		}
		else if(this._arg != null && this._arg.RegionType == RegionType.Endless) {
			StartCoroutine(ProcessStartEndless());
		}
		else {
			if(G.Uc.User.Stamina < this._arg.StageDesc.GetRequiredStamina(this._arg.CoplayQuickBonus, this._arg.StageDesc.IsDiscountable(G.Uc))) {
				PurchaseInductionDialog.Show(EidTable.ShopProduct.RefillStamina,  result => {
					if(result) {
						this.OnStartButtonClick();
					}
				});
				return;
			}

			if(QuickPlayToggleButton.Value) {
				StartQuickPlayGame();
			}
			else {
				StartCoroutine(ProcessStart());
			}
		}
	}

	/// <summary>
	/// The clicked slot index is bound to the sender object.
	/// </summary>
	public void OnTeamCharacterClick(GameObject sender) {
		int idx = sender.GetBoundParameter<int>();
		StartCoroutine(ShowCharacterDetailDialog(idx));
	}

	/// <summary>
	/// Indexes below 4 show the player's own item, provided the slot is filled; index 4 shows the
	/// co-player's main or secondary character. When the dialog closes, the team and bottom bar are
	/// rebuilt because the character may have changed.
	/// </summary>
	IEnumerator ShowCharacterDetailDialog(int idx) {
		var dlg = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		if(dlg == null)
			yield break;

		var dialog = (CharacterDetailDialog)dlg.Dialog;
		if(idx < 4) {
			var itemId = this._members[idx].InventoryItemId;
			if(itemId != 0) {
				dialog.SetItem(G.Uc.GetItem(itemId), itemId);
			}
		}
		else {
			if(this._arg.CoplayFriendUid != 0) {
				dialog.SetFriend(G.UserDigestCache.Get(this._arg.CoplayFriendUid), this._arg.CoplayFriendSecondaryItem);
			}
		}

		yield return StartCoroutine(dlg.WaitForHide());

		this.SetTeamMembers(G.MainContext.TeamId);
		RefreshBottomBar(G.MainContext.TeamId);
	}

	/// <summary>
	/// Checks each leader skill in turn against the characters of all five slots; only harmonic
	/// skills with unmet requirements open the failure dialog. A null return or false from the
	/// dialog sets _skillMatchConfirm and stops the loop, which tells the caller to abort.
	/// </summary>
	IEnumerator CheckHarmonicLeaderSkill(LeaderSkill[] leaderSkills) {
		this._skillMatchConfirm = false;

		if(leaderSkills != null) {
			for(var i = 0; i < leaderSkills.Length; i++) {
				var leaderSkill = leaderSkills[i];
				var characters = this._members.Select(c => c.CharacterDesc).ToArray();
				var requirements = leaderSkill.GetRequirements(characters);

				if(leaderSkill.IsHarmonicLeaderSkill() && requirements.Length > 0) {
					var dlg = G.UiManager.ShowModalRoot<HarmonicLeaderSkillMatchFailureDialog>(new HarmonicLeaderSkillMatchFailureDialog.Argument {
						LeaderSkillType = leaderSkill.SkillType,
						Requirements = requirements
					}, UiManager.ShowModalOption.BlackCurtain);

					yield return StartCoroutine(dlg.WaitForHide());
					this._skillMatchConfirm = dlg.ReturnValue == null || !(bool)dlg.ReturnValue;

					if(this._skillMatchConfirm) {
						break;
					}
				}
			}
		}
	}

	[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification =  "NotYet")]
	IEnumerator ProcessStart() {
		if(!CheckGameStartCondition()) {
			yield break;
		}

		if(this._arg.RegionType != RegionType.Horde && this._arg.RegionType != RegionType.FriendRaid && this._arg.RegionType != RegionType.Endless && this._arg.CoplayFriendUid == 0) {
			UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Str("친구가 선택되어 있지 않습니다.") +
															  "\n" +
															  Core.Utility.Nls.Str("모험을 시작하시겠습니까?"),
															  Core.Utility.Nls.Str("입장 경고"),
															  UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());

			if((int)dlg.ReturnValue != 4)
				yield break;
		}

		// The leader's skills are checked first; the co-player's are checked only if slot 4 holds
		// a character.
		yield return StartCoroutine(CheckHarmonicLeaderSkill(_members[0].CharacterDesc.LeaderSkills));
		if(this._skillMatchConfirm)
			yield break;

		if(_members[4].CharacterId != 0) {
			yield return StartCoroutine(CheckHarmonicLeaderSkill(_members[4].CharacterDesc.LeaderSkills));
			if(this._skillMatchConfirm)
				yield break;
		}

		if(G.Uc.User.Gold >= GameRule.Data.GoldMax) {
			UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Str("골드가 이미 최대치입니다.") +
															  "\n" +
															  Core.Utility.Nls.Str("정말 진행하시겠습니까?") +
															  "\n" +
															  Core.Utility.Nls.Str("최대치를 초과한 자원은 획득 할 수 없습니다."),
															  Core.Utility.Nls.Str("입장 경고"),
															  UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());

			if((int)dlg.ReturnValue != 4)
				yield break;
		}

		// The game context must exist before the start request, because the request reads the
		// stage, co-play data and tank from it.
		yield return StartCoroutine(PrepareGameContext());

		bool startFailed = true;

		if(G.Comm != null) {
			G.ClearNewlyAddedItemList();
			G.ClearNewlyCollectedCardList();

			var friendDigest = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid);
			// Up to three start attempts. A success breaks out. A digest-updated reply refreshes
			// the co-player and, if the character stayed the same, tries again with the new
			// digest. Any other code shows the error and ends.
			for(int i = 0; i < 3; ++i) {
				UserItem friendItem = null;
				if(friendDigest != null) {
					friendItem = G.GameContext.CoplayFriendSecondaryItem ? friendDigest.SecondaryItem : friendDigest.MainItem;
				}

				var call = new Communicator.Call(new PqStartGame {
					StageId = G.GameContext.StageId,
					TeamId = G.MainContext.TeamId,
					CoplayType = G.GameContext.CoplayType,
					CoplayUid = friendDigest != null ? friendDigest.Uid : 0,
					CoplayFriendItem = friendItem,
					CoplayFriendSecondaryItem = G.GameContext.CoplayFriendSecondaryItem,
					CoplayQuickBonus = G.GameContext.CoplayQuickBonus,
					AttackPower = GetTeamAttackPower(G.MainContext.TeamId)
				});
				yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
				if(call.Reply.Code >= 0) {
					var pr = (PrStartGame)call.Reply.Message;
					G.GameContext.RewardMaxCount = pr.RewardMaxCount;
					G.GameContext.DailyElementIndex = pr.DailyElementIndex;
					G.GameContext.DailyElementSubIndex = pr.DailyElementSubIndex;
					startFailed = false;

					if(G.GameContext.CoplayType == CoplayType.Adventure)
						if(friendDigest != null) {
							// The used adventurer is removed from the local list, so a second try
							// with the same adventurer is treated as failed until the server
							// clears it.
							G.AdventurerList.Remove(friendDigest.Uid);	// 서버에서 모두 지워지기 전까지는 해당캐릭터로 재시도하는 것을 실패로 처리합니다.
					}

					break;
				}
				else if(call.Reply.Code == (int)ResultCode.DigestUpdated) {
					// 친구를 바꿔야 하는 경우
					if(friendItem == null) {
						// 친구가 없는 경우는 다른 캐릭터로 시도할 필요가 없음
						yield break;
					}
					else {
						// An adventurer whose character changed is dropped as co-player instead of
						// being refreshed, the views are shown again, and the player must press
						// start once more.
						if(G.GameContext.CoplayType == CoplayType.Adventure) {
							this.SetFriendMember(new Coplayer());

							UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("모험가의 대표 캐릭터가 변경되었습니다."), Core.Utility.Nls.Str("알림"));
							yield return StartCoroutine(dlg.WaitForHide());

							if(this.NormalView.gameObject.activeSelf) {
								this.NormalView.Show(this._arg);
							}

							if(this.DetailView.gameObject.activeSelf) {
								this.DetailView.Show(this._arg);
							}

							// 변경후 친구의 publicItem표시를 위해 다시한번 캐슁
							var friend = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid);
							yield return StartCoroutine(G.UserDigestCache.Ensure(G.GameContext.CoplayFriendUid.Yield(), UserDigestCache.DataType.Others));

							this.RefreshBottomBar(G.MainContext.TeamId);
							yield break;
						}

						// Friends are refreshed from the server and checked again. A changed
						// character is shown to the player and the start stops; an unchanged one
						// falls through to the next attempt.
						int oldFriendCharacterId = friendItem.CharacterId;

						yield return StartCoroutine(G.UserDigestCache.Ensure(new[] { G.GameContext.CoplayFriendUid }, UserDigestCache.DataType.MyFriend));
						this.SetFriendMember(new Coplayer {
							Uid = friendDigest.Uid,
							CoplayType = G.GameContext.CoplayType, // 이후 유저 정보가 있는 경우에는 UserDigest에서 새로 읽은 값으로 업데이트한다.
							UseSecondaryItem = G.GameContext.CoplayFriendSecondaryItem
						});

						friendDigest = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid);
						int newFriendCharacterId = 0;
						if(friendDigest != null) {
							newFriendCharacterId = G.GameContext.CoplayFriendSecondaryItem ? friendDigest.SecondaryItemCharacterId : friendDigest.MainItemCharacterId;
						}

						if(oldFriendCharacterId != newFriendCharacterId) {
							UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("친구의 대표 캐릭터가 변경되었습니다."), Core.Utility.Nls.Str("알림"));
							yield return StartCoroutine(dlg.WaitForHide());

							if(this.NormalView.gameObject.activeSelf) {
								this.NormalView.TeamPageControl.RefreshCurrentPage();
							}

							if(this.DetailView.gameObject.activeSelf) {
								this.DetailView.TeamPageControl.RefreshCurrentPage();
							}

							this.RefreshBottomBar(G.MainContext.TeamId);
							yield break;
						}
					}
				}
				else {
					UiDialogHandle dlg = UiMessageBox.ShowMessageBox(((ResultCode)call.Reply.Code).ToLocaleString(), Core.Utility.Nls.Str("오류"));
					yield return StartCoroutine(dlg.WaitForHide());
					yield break;
				}
			}
		}

		// Online, a start that never succeeded within the attempts ends here; offline it always
		// goes on to load the game.
		if(G.Comm != null && startFailed)
			yield break;

		G.NudgeManager.Parameter.IncPlayGameCount();

		yield return StartCoroutine(ProcessStartGame());
	}

	/// <summary>
	/// In developer mode, holding left or right Shift skips play and jumps straight to a victory or
	/// defeat result. Otherwise the game scene loads asynchronously and the loading bar follows
	/// progress until the load is done or reaches 0.9.
	/// </summary>
	IEnumerator ProcessStartGame() {
		// Cheating
		if(G.DeveloperMode && Input.GetKey(KeyCode.LeftShift)) // 승리 결과 보기
		{
			yield return StartCoroutine(ProcessJumpToResult(GameResult.Victory));
		}
		else if(G.DeveloperMode && Input.GetKey(KeyCode.RightShift)) // 패배 결과 보기
		{
			yield return StartCoroutine(ProcessJumpToResult(GameResult.Defeat));
		}
		else {
			StartLoading.SetActive(true);
			G.ActivityLogger.StartLogTiming("Game", G.GameContext.StageId.ToString());
			Debug.Log("LoadLevelAsync(\"GameScene\")");
			AsyncOperation status = Application.LoadLevelAsync("GameScene");
			while(!status.isDone && status.progress < 0.9f) {
				LoadingBar.value = status.progress;
				yield return null;
			}
			Debug.Log("LoadLevelAsync(\"GameScene\") done");
		}
	}

	// 절친격파 레이드 빠른전투 시작
	IEnumerator ProcessStartFriendRaidQuickStart() {
		if(!this.CheckFriendRaidStartCondition())
			yield break;

		yield return StartCoroutine(PrepareGameContext());

		FriendRaidData raidInstance = this._arg.FriendRaidInstance;
		if(raidInstance == null)
			yield break;

		FriendRaidData instance;
		if(!G.FriendRaidInstances.TryGetValue(raidInstance.Id, out instance))
			yield break;

		FriendRaidParticipant participationData = raidInstance.GetParticipantData(G.Uid);
		// A player who has not attacked yet has no participant record and starts from 0 damage.
		G.GameContext.FriendRaidAttackDamageBeforePlay = participationData == null ? 0 : participationData.Damage;

		if(instance.FinishTime < Core.Utility.Clock.ServiceNow) {
			UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("절친 레이드가 이미 종료 되었습니다."), Core.Utility.Nls.Str("알림"));
			yield return StartCoroutine(dlg.WaitForHide());
			yield break;
		}

		if(G.Comm != null) {
			var call = new Communicator.Call(new PqQuickPlayFriendRaid {
				StageId = G.GameContext.StageId,
				InstanceId = this._arg.FriendRaidInstance.Id,
				TeamId = G.MainContext.TeamId,
				EnterableRaidCount = G.FriendRaidInstances.Count(f => f.Value.IsEnterable(G.Uc, G.Uid))
			});
			yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

			if(call.Reply.Code == (int)ResultCode.Success) {
				var pr = (PrQuickPlayFriendRaid)call.Reply.Message;
				if(pr != null) {
					// Quick-play raid results are recorded as Defeat, while the reward dialog gets
					// GameResult.None.
					G.GameContext.Result = GameResult.Defeat;
					G.GameContext.Rewards = pr.Rewards;
					G.GameContext.FriendRaidResultInstance = pr.RaidInstance;

					G.NudgeManager.Parameter.IncPlayGameCount();

					AudioController.Play("Success");
					{
						UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameSelectRewardDialog>(new GameSelectRewardDialog.Argument {
							Rewards = pr.Rewards,
							RewardMores = pr.RewardMores,
							Result = GameResult.None,
							DoneButtonText = Core.Utility.Nls.Str("도전결과 보기"),
							IsQuickPlay = true
						}, UiManager.ShowModalOption.None);
						yield return StartCoroutine(dlg.WaitForHide());
					}

					{
						UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameFriendRaidResultDialog>(new GameFriendRaidResultDialog.Argument {
							FriendRaidAttackDamageBeforePlay = G.GameContext.FriendRaidAttackDamageBeforePlay,
							FriendRaidResultInstance = G.GameContext.FriendRaidResultInstance,
							Reward = pr.Rewards.First(),
							IsQuickPlay = true
						}, UiManager.ShowModalOption.BlackCurtain);
						yield return StartCoroutine(dlg.WaitForHide());
					}

					var endCall = new Communicator.Call(new PqEndGame { FriendRewardIndex = -1 });
					yield return StartCoroutine(G.ChannelSend(endCall, SendOption.Normal));

					// Remembers quick play for this raid, so the toggle starts on the next time
					// this instance is opened.
					this.SetFriendRaidQuickplayEnable(raidInstance.Id, true);
					G.MainContext.ReturnMode = MainContext.ReturnModeType.FriendRaidEntrance;
					G.MainContext.ReturnModeFriendRaidInstance = G.GameContext.FriendRaidResultInstance;
					Application.LoadLevel("MainScene");
				}
			}
			else {
				UiDialogHandle dlg = UiMessageBox.ShowMessageBox(((ResultCode)call.Reply.Code).ToLocaleString(), Core.Utility.Nls.Str("오류"));
				yield return StartCoroutine(dlg.WaitForHide());
			}
		}
		else {
			// 오프라인 빠른전투 시작
			G.GameContext.ResultStat = new GameResultStat();
			Application.LoadLevel("MainScene");
		}
	}

	[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification =  "NotYet")]
	IEnumerator ProcessStartQuickStart() {
		if(G.Uc.User.Gold >= GameRule.Data.GoldMax) {
			UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Str("골드가 이미 최대치입니다.") +
															  "\n" +
															  Core.Utility.Nls.Str("정말 진행하시겠습니까?") +
															  "\n" +
															  Core.Utility.Nls.Str("최대치를 초과한 자원은 획득 할 수 없습니다."),
															  Core.Utility.Nls.Str("입장 경고"),
															  UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());

			if((int)dlg.ReturnValue != 4)
				yield break;
		}

		yield return StartCoroutine(PrepareGameContext());
		if(G.Comm != null) {
			var friendDigest = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid);
			for(int i = 0; i < 3; ++i) {
				UserItem friendItem = null;
				if(friendDigest != null) {
					friendItem = G.GameContext.CoplayFriendSecondaryItem ? friendDigest.SecondaryItem : friendDigest.MainItem;
				}

				var call = new Communicator.Call(new PqQuickPlayGame {
					StageId = G.GameContext.StageId,
					TeamId = G.MainContext.TeamId,
					CoplayType = G.GameContext.CoplayType,
					CoplayUid = friendDigest != null ? friendDigest.Uid : 0,
					CoplayFriendItem = friendItem,
					CoplayFriendSecondaryItem = G.GameContext.CoplayFriendSecondaryItem,
					CoplayQuickBonus = G.GameContext.CoplayQuickBonus
				});
				yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

				// A non-negative code whose message is not a quick-play reply ends the loop
				// without changing scenes.
				if(call.Reply.Code >= 0) {
					var pr = (PrQuickPlayGame)call.Reply.Message;
					if(pr != null) {
						G.GameContext.Result = GameResult.Victory;
						G.GameContext.ResultStat = pr.ResultStat;
						G.GameContext.Rewards = pr.Rewards;
						G.GameContext.FriendRewardIndices = pr.FriendRewardIndices;
						G.GameContext.EncounteredFriendRaidInstance = pr.FriendRaidInstance;

						AudioController.Play("Success");

						G.NudgeManager.Parameter.IncPlayGameCount();

						UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameSelectRewardDialog>(new GameSelectRewardDialog.Argument {
							Rewards = pr.Rewards,
							RewardMores = pr.RewardMores,
							BuyMoreProductId = EidTable.ShopProduct.RewardAdditional,
							Result = GameResult.Victory,
							IsQuickPlay = true
						}, UiManager.ShowModalOption.BlackCurtain);
						yield return StartCoroutine(dlg.WaitForHide());

						Application.LoadLevel("ResultScene");
					}
					break;
				}
				else if(call.Reply.Code == (int)ResultCode.DigestUpdated) {
					// 친구를 바꿔야 하는 경우
					if(friendItem == null) {
						// 친구가 없는 경우는 다른 캐릭터로 시도할 필요가 없음
						yield break;
					}
					else {
						int oldFriendCharacterId = friendItem.CharacterId;

						yield return StartCoroutine(G.UserDigestCache.Ensure(new[] { G.GameContext.CoplayFriendUid }, UserDigestCache.DataType.MyFriend));
						this.SetFriendMember(new Coplayer {
							Uid = friendDigest.Uid,
							CoplayType = G.GameContext.CoplayType, // 이후 유저 정보가 있는 경우에는 UserDigest에서 새로 읽은 값으로 업데이트한다.
							UseSecondaryItem = G.GameContext.CoplayFriendSecondaryItem
						});

						friendDigest = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid);
						int newFriendCharacterId = 0;
						if(friendDigest != null) {
							newFriendCharacterId = G.GameContext.CoplayFriendSecondaryItem ? friendDigest.SecondaryItemCharacterId : friendDigest.MainItemCharacterId;
						}

						if(oldFriendCharacterId != newFriendCharacterId) {
							UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("친구의 대표 캐릭터가 변경되었습니다."), Core.Utility.Nls.Str("알림"));
							yield return StartCoroutine(dlg.WaitForHide());

							if(this.NormalView.gameObject.activeSelf) {
								this.NormalView.TeamPageControl.RefreshCurrentPage();
							}

							if(this.DetailView.gameObject.activeSelf) {
								this.DetailView.TeamPageControl.RefreshCurrentPage();
							}

							this.RefreshBottomBar(G.MainContext.TeamId);
							yield break;
						}
					}
				}
				else {
					UiDialogHandle dlg = UiMessageBox.ShowMessageBox(((ResultCode)call.Reply.Code).ToLocaleString(), Core.Utility.Nls.Str("오류"));
					yield return StartCoroutine(dlg.WaitForHide());
					yield break;
				}
			}
		}
		else {
			// 오프라인 빠른전투 시작
			G.GameContext.ResultStat = new GameResultStat { UserOldLevel = G.Uc.User.Level, UserOldExp = G.Uc.User.Exp };
			Application.LoadLevel("ResultScene");
		}
	}

	/// <summary>
	/// Horde start: stage checks, a max-gold confirmation and the leader's leader-skill check, then
	/// a start request carrying attack power. A negative reply stops; success records the daily
	/// element indices before the game loads.
	/// </summary>
	IEnumerator ProcessStartHorde() {
		if(!CheckGameStartCondition()) {
			yield break;
		}

		if(G.Uc.User.Gold >= GameRule.Data.GoldMax) {
			UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Str("골드가 이미 최대치입니다.") +
															  "\n" +
															  Core.Utility.Nls.Str("정말 진행하시겠습니까?") +
															  "\n" +
															  Core.Utility.Nls.Str("최대치를 초과한 자원은 획득 할 수 없습니다."),
															  Core.Utility.Nls.Str("입장 경고"),
															  UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());

			if((int)dlg.ReturnValue != 4)
				yield break;
		}

		yield return StartCoroutine(CheckHarmonicLeaderSkill(_members[0].CharacterDesc.LeaderSkills));
		if(this._skillMatchConfirm)
			yield break;

		yield return StartCoroutine(PrepareGameContext());
		if(G.Comm != null) {
			var call = new Communicator.Call(new PqStartHordeGame {
				StageId = G.GameContext.StageId,
				TeamId = G.MainContext.TeamId,
				AttackPower = GetTeamAttackPower(G.MainContext.TeamId),
			});
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			if(call.Reply.Code >= 0) {
				var pr = (PrStartHordeGame)call.Reply.Message;
				G.GameContext.DailyElementIndex = pr.DailyElementIndex;
				G.GameContext.DailyElementSubIndex = pr.DailyElementSubIndex;
				G.NudgeManager.Parameter.IncPlayGameCount();
			}
			else {
				yield break;
			}
		}

		yield return StartCoroutine(ProcessStartGame());
	}

	/// <summary>
	/// Normal friend-raid start: checks leader and raid stamina, runs the leader-skill check,
	/// confirms the instance is known and still running, then snapshots the raid into
	/// FriendRaidPlayInstance for the game to play against.
	/// </summary>
	IEnumerator ProcessStartFriendRaid() {
		if(!this.CheckFriendRaidStartCondition())
			yield break;

		yield return StartCoroutine(CheckHarmonicLeaderSkill(this._members[0].CharacterDesc.LeaderSkills));
		if(this._skillMatchConfirm) {
			yield break;
		}

		FriendRaidData raidInstance = this._arg.FriendRaidInstance;
		if(null == raidInstance)
			yield break;

		FriendRaidData instance;
		if(!G.FriendRaidInstances.TryGetValue(raidInstance.Id, out instance))
			yield break;

		if(instance.FinishTime < Core.Utility.Clock.ServiceNow) {
			UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("절친 레이드가 이미 종료 되었습니다."), Core.Utility.Nls.Str("알림"));
			yield return StartCoroutine(dlg.WaitForHide());
			yield break;
		}

		yield return StartCoroutine(PrepareGameContext());

		FriendRaidParticipant participationData = raidInstance.GetParticipantData(G.Uid);
		G.GameContext.FriendRaidAttackDamageBeforePlay = participationData == null ? 0 : participationData.Damage;

		// The play instance is a separate object holding only id, raid id and boss HP, so later
		// changes to it do not touch the listed instance.
		G.GameContext.FriendRaidPlayInstance = new FriendRaidData { Id = raidInstance.Id, FriendRaidId = raidInstance.FriendRaidId, BossHp = raidInstance.BossHp };

		if(G.Comm != null) {
			var call = new Communicator.Call(new PqStartFriendRaidGame {
				StageId = G.GameContext.StageId,
				TeamId = G.MainContext.TeamId,
				InstanceId = G.GameContext.FriendRaidPlayInstance.Id,
				AttackPower = GetTeamAttackPower(G.MainContext.TeamId),
				EnterableRaidCount = G.FriendRaidInstances.Count(f => f.Value.IsEnterable(G.Uc, G.Uid))
			});
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			var pr = (PrStartFriendRaidGame)call.Reply.Message;
			if(null == pr)
				yield break;

			// The server's boss HP replaces the snapshot value, since it may differ from the
			// locally listed one.
			G.GameContext.FriendRaidPlayInstance.BossHp = pr.BossHp;
			G.NudgeManager.Parameter.IncPlayGameCount();
		}
		else {
			// 오프라인 게임 실행
			G.GameContext.FriendRaidPlayInstance.BossHp = raidInstance.BossHp;
		}

		// Playing the raid normally switches its remembered quick-play toggle off.
		this.SetFriendRaidQuickplayEnable(raidInstance.Id, false);
		yield return StartCoroutine(ProcessStartGame());
	}

	/// <summary>
	/// Endless start needs a leader. Outside a tutorial it warns when any endless team lacks a
	/// leader, listing team numbers such as "2, 3", because those teams cannot tag in. It then
	/// prepares the context and requests the start.
	/// </summary>
	IEnumerator ProcessStartEndless() {
		if(this._members[0].InventoryItemId == 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("리더가 있어야 합니다!"), Core.Utility.Nls.Str("시작"));
			yield break;
		}

		var teams = G.Uc.GetEndlessTeams().ToArray();
		if(teams.Any(p => p.Value.Member0 == 0) && G.MainContext.TutorialSequenceId == 0) {
			var teamsWithNoLeader = teams.Where(p => p.Value.Member0 == 0);
			var teamNumbers = teamsWithNoLeader.Select(p => GameRule.Data.GetTeamNumber(p.Key).ToString());
			var teamNumbersString = String.Join(", ", teamNumbers.ToArray());
			UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Format("{0}번 팀에 리더가 배치되어 있지 않아 태그 팀으로 활용할 수 없습니다.", teamNumbersString) +
															  "\n" +
															  Core.Utility.Nls.Str("정말 진행하시겠습니까?"),
															  Core.Utility.Nls.Str("경고"),
															  UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());

			if((int)dlg.ReturnValue != 4)
				yield break;
		}

		yield return StartCoroutine(PrepareGameContext());
		if(G.Comm != null) {
			var call = new Communicator.Call(new PqStartEndlessGame {
				StageId = G.GameContext.StageId,
			});

			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			if(call.Reply == null || call.Reply.Code != (int)ResultCode.Success)
				yield break;

			var pr = (PrStartEndlessGame)call.Reply.Message;

			if(pr != null && pr.GroupUsers != null) {
				// 기존 내 기록보다 크거나 같아야 하고, 최고기록 순이어야 한다.
				// 이 부분이 랭킹 순, 유저정보순, 최고 기록 순으로 해서 거리가 짧은 순으로 처리해야하기 때문에 애매함
				G.GameContext.EndlessUserRecords = pr.GroupUsers.Where(p => p.WeeklyMaxDistance >= G.Uc.User.EndlessMaxDistance).ToList();
				G.GameContext.EndlessUserRecords.Sort((x, y) => x.WeeklyMaxDistance.CompareTo(y.WeeklyMaxDistance)); // 짧은 순
			}

			G.NudgeManager.Parameter.IncPlayGameCount();
		}

		yield return StartCoroutine(ProcessStartGame());
	}

	/// <summary>
	/// Developer shortcut that reports a finished game with fixed progress 20 and full core health,
	/// then loads the result scene with the server's rewards, or with an empty stat offline.
	/// </summary>
	IEnumerator ProcessJumpToResult(GameResult result) {
		G.GameContext.Result = result;
		G.GameContext.WaveProgress = 20;
		G.GameContext.CoreHealth = 1.0f;

		if(G.Comm != null) {
			var call = new Communicator.Call(new PqFinishGame { Result = G.GameContext.Result, WaveProgress = G.GameContext.WaveProgress, CoreHealth = G.GameContext.CoreHealth });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			var pr = (PrFinishGame)call.Reply.Message;
			if(pr != null) {
				G.GameContext.ResultStat = pr.ResultStat;
				G.GameContext.Rewards = pr.Rewards;
				G.GameContext.FriendRewardIndices = pr.FriendRewardIndices;
				G.GameContext.StageRewards = pr.RewardExtras;
				G.GameContext.RegionMaxScoreRewards = pr.RegionMaxScoreRewards;
				G.GameContext.EncounteredFriendRaidInstance = pr.FriendRaidInstance;

				Application.LoadLevel("ResultScene");
			}
		}
		else {
			// 오프라인 결과씬 실행
			G.GameContext.ResultStat = new GameResultStat();
			Application.LoadLevel("ResultScene");
		}
	}

	/// <summary>
	/// Shared check for stage starts: a leader must be in slot 0, stamina must cover the cost
	/// unless in developer mode, and regions with a daily limit must have plays left. Each failure
	/// shows a message and returns false.
	/// </summary>
	private bool CheckGameStartCondition() {
		Stage stage = this._arg.StageDesc;
		Region region = stage.ParentRegion;

		if(this._members[0].InventoryItemId == 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("리더가 있어야 합니다!"), Core.Utility.Nls.Str("시작"));
			return false;
		}

		if(!G.DeveloperMode) {
			var requiredStamina = stage.GetRequiredStamina(this._arg.CoplayQuickBonus, stage.IsDiscountable(G.Uc));
			if(G.Uc.User.Stamina < requiredStamina) {
				UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("스태미너가 부족합니다"), Core.Utility.Nls.Str("시작"));
				return false;
			}
		}

		// A MaxDailyPlayCount of 0 or less means no daily limit, so the remaining count is not
		// checked.
		if(region.MaxDailyPlayCount > 0 && G.Uc.GetRemainingPlayCount(region.Id) == 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("오늘의 도전 횟수를 모두 소모했습니다."), Core.Utility.Nls.Str("시작"));
			return false;
		}

		return true;
	}

	/// <summary>
	/// Like the canPlay rule in RefreshBottomBar, but the grade limit only applies to stages with a
	/// grade time limit, and Horde, EventScenario, FriendRaid and Endless are rejected outright.
	/// </summary>
	private bool CheckQuickPlayCondition() {
		// 자유전투, 코어 디펜스, 이벤트 시나리오에서는 예상승률 설정 기능을 표시하지 않는다.
		if(this._arg.RegionType == RegionType.Horde || this._arg.RegionType == RegionType.EventScenario || this._arg.RegionType == RegionType.FriendRaid || this._arg.RegionType == RegionType.Endless || this._arg.StageDesc.ParentRegion.Id == EidTable.Region.Goddess)
			return false;

		if(!G.Uc.IsStageCleared(this._arg.StageDesc.Id))
			return false;

		if((int)G.Uc.GetStageGrade(this._arg.StageDesc.GradeId) < GameRule.Data.QuickPlayRequiredGrade && this._arg.StageDesc.GradeTimeLimit != null)
			return false;

		// 예상 승률
		float winRate = CalcWinRate(G.MainContext.TeamId) * 100.0f;
		return winRate > GameRule.Data.QuickPlayWinRateCategory[GameRule.Data.QuickPlayWinRateCategory.Length - 2];
	}

	/// <summary>
	/// Friend raids skip the stage checks and instead require a leader and enough raid stamina,
	/// which developer mode ignores.
	/// </summary>
	private bool CheckFriendRaidStartCondition() {
		if(this._members[0].InventoryItemId == 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("리더가 있어야 합니다!"), Core.Utility.Nls.Str("시작"));
			return false;
		}

		if(!G.DeveloperMode && G.Uc.User.RaidStamina < GameRule.Data.FriendRaidStaminaCost) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("레이드 행동력이 부족합니다."), Core.Utility.Nls.Str("입장 불가"));
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only EventScenario regions are checked; once the festival reports the region closed, a
	/// message is shown and the main scene reloads at the adventure world. An unknown region id
	/// does nothing.
	/// </summary>
	private void CheckStageEnterCondition() {
		int regionId = EidHelper.GetRegionId(this._arg.StageId);
		Region region = Region.Table.TryGet(regionId);
		if(region == null) {
			return;
		}

		// 이벤트 지역 체크
		if(region.Type == RegionType.EventScenario) {
			bool isRegionOpen = FestivalManager.Instance.EventRegionOpenContext.IsRegionOpen(G.Uc, region.Id);
			if(!isRegionOpen) {
				UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("해당 지역이 닫혀 월드맵으로 이동합니다."), Core.Utility.Nls.Str("알림"));

				G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureWorld;
				Application.LoadLevel("MainScene");
			}
		}
	}

	/// <summary>
	/// Replaces G.GameContext with one built from the current argument, members, tank and user
	/// state; Members holds the same array as _members. Horde and event scenario stages get a
	/// zeroed wave timing list with one slot per wave plus one.
	/// </summary>
	private IEnumerator PrepareGameContext() {
		G.GameContext = new GameContext {
			StageId = this._arg.StageId,
			StageCleared = G.Uc.GetStageGrade(this._arg.StageDesc.GradeId) != UserStageGrade.None,
			TankId = CurrentTankId,
			TankLevel = G.Uc.Tanks[CurrentTankId].Level,
			UserLevel = G.Uc.User.Level,
			CoplayType = this._arg.CoplayType,
			CoplayFriendUid = this._arg.CoplayFriendUid,
			CoplayFriendSecondaryItem = this._arg.CoplayFriendSecondaryItem,
			CoplayQuickBonus = this._arg.CoplayQuickBonus,
			IsStaminaDiscount = this._arg.StageDesc.IsDiscountable(G.Uc),
			Members = this._members,
		};

		if(this._arg.RegionType == RegionType.Horde) {
			G.GameContext.WavePlayTimes = new List<float>(new float[GameRule.Data.HordeMaxWave + 1]);
		}
		else if(this._arg.RegionType == RegionType.EventScenario) {
			G.GameContext.WavePlayTimes = new List<float>(new float[GameRule.Data.EventRegionMaxWave + 1]);
		}

		// A tank that differs from the user's main tank is saved on the server first; a failed
		// reply ends this coroutine before the endless teams are filled.
		if(G.Comm != null && CurrentTankId != G.Uc.User.MainTankId) {
			var call = new Communicator.Call(new PqSetTank {
				TankId = CurrentTankId
			});
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
			if(call.Reply.Code < 0)
				yield break;
		}

		// Endless mode carries every endless team, each built through GetTeamMembersInfo so all
		// share the current co-player in slot 4.
		if(this._arg.RegionType == RegionType.Endless) {
			var teams = G.Uc.GetEndlessTeams().ToArray();
			G.GameContext.EndlessMaxDistance = G.Uc.User.EndlessMaxDistance;
			G.GameContext.EndlessModeTeams = new List<GameContext.Team>();

			foreach(var userTeam in teams) {
				var team = new GameContext.Team();
				team.TeamId = userTeam.Key;

				LeaderSkillItem[] leaderSkillItems; // 쓰이지 않음
				LeaderSkillItem[] friendLeaderSkillItems; // 쓰이지 않음
				team.Members = this.GetTeamMembersInfo(userTeam.Key, out leaderSkillItems, out friendLeaderSkillItems);

				G.GameContext.EndlessModeTeams.Add(team);
			}
		}
	}
}
