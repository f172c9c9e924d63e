/*
 * Runs one battle scene from loading to result upload and hosts its in-game HUD. Awake scales the
 * dialog layer and sets up the developer widgets. Start shows the loading screen and launches
 * ProcessStart, which loads splash animations, sound, skill icons, tank icons, the background and
 * the GameController, then builds the UI and calls StartGame. Until ProcessStart sets
 * _isReadyToStart, Update only handles Escape and FixedUpdate does not count play time. The
 * controller reports back through a GameControlHandler. FinishGame sends the result for the
 * stage's region type and stores the reply in G.GameContext and the reward properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class GameScene : SceneObject
{
	public enum TankHpIconState
	{
		Normal,
		Hit,
		Death
	}

	public TutorialTutor_Game Tutorial;

	public Transform PartyRoot;

	public Transform CoreRoot;

	public Camera MidCamera;

	public Camera GameUiCamera;

	public Camera NguiCamera;

	public Transform GameUiRoot;

	public Transform UiRootPanel;

	public UILabel StageIdLabel;

	public UILabel TimeLabel;

	public UILabel TankNameLabel;

	public TextSpine WaveClear;

	public TextSpine WaveCount;

	public TextSpine BossCounterAttack;

	public TextSpine BuffCoreHeal;

	public TextSpine BuffPowerUp;

	public TextSpine WaveSkip;

	public TextSpine EndlessTag;

	public TextSpine BigDamageReduce;

	public SpineMoviePlayer SpineMovie;

	public EndlessDistanceNotice EndlessDistanceNotice;

	public GameWaveInfo WaveInfo;

	public EndlessWaveInfo EndlessWaveInfo;

	public GameCoreInfoAccessor CoreInfo;

	public GameSkillInfoAccessor SkillInfo;

	public GameObject TopLeftAnchor;

	public GameObject TopRightAnchor;

	public GameObject[] SkillButtonAnchors;

	public GameObject SkillButtonTemplate;

	public SkillUseCutScene SkillUseTemplate;

	public TankSkillLabel TankSkillLabel;

	public UISprite MainCover;

	public BossInfoAccessor BossInfo;

	public EndlessBossInfoAccessor EndlessBossInfo;

	public BossCutSceneAccessor BossCutScene;

	public UIButton SpeedUpButton;

	public UISprite SpeedUpButtonMark;

	public ParticleSystem[] FireworkEffects;

	public UIButton AutoPlayButton;

	public UISprite AutoPlayButtonMark;

	public UIWidget AutoPlayMark;

	public GameObject SkipButton;

	public GameObject TagButtons;

	public GameObject TagButtonTemplate;

	public List<EndlessTagButton> TagButtonList;

	public EndlessPowerUpBar EndlessPowerUpBar;

	public UIButton[] MenuButtons;

	public TagCommentUi TagCommentUi;

	public BossBalloonAccessor BossBalloon;

	public UISprite BossWarning;

	public GameObject HordeRewardSplash;

	public BackgroundController Background;

	public GameObject ChatNotice;

	public UIToggle DevInvincibleToggle;

	public UIButton DevWaveSkipButton;

	public UIButton DevExecuteTankSkillButton;

	public UILabel DevHealDropPointLabel;

	/// <summary>
	/// Buttons that EnableMenuButtons switches on and off as a group: the MenuButtons, plus the
	/// auto-play and speed-up buttons when they are allowed for this stage.
	/// </summary>
	private readonly List<UIButton> _controlableMenus = new List<UIButton>();

	/// <summary>
	/// One texture per TankHpIconState, filled by ProcessLoadTankStateIcon; SetTankHpIconState
	/// reads it by indexer, so it must not run before that load completes.
	/// </summary>
	private readonly Dictionary<TankHpIconState, Texture2D> _tankHpIconStates = new Dictionary<TankHpIconState, Texture2D>();

	/// <summary>
	/// Skill icon cache keyed by resource id ("SkillIcon/{id}" plus optional _D, _T, _TD suffixes);
	/// ProcessLoadSkill fills it and ProcessInitSkillUi reads it, and a skill shared by several
	/// teams is only loaded once.
	/// </summary>
	private readonly Dictionary<string, Texture2D> _activeSkillIcons = new Dictionary<string, Texture2D>();

	private GameControlHandler _handler;

	/// <summary>
	/// Polled every ready frame by Update, which calls Controller.OnStageClear on each frame while
	/// the flag is set and the controller is not yet in its result state.
	/// </summary>
	public bool StageClearTriggered;

	private Holoville.HOTween.IHOTweenComponent _autoPlayButtonMarkTweener;

	private Holoville.HOTween.IHOTweenComponent _autoPlayMarkStartTweener;

	private Holoville.HOTween.IHOTweenComponent _autoPlayMarkTweener;

	private Holoville.HOTween.IHOTweenComponent _speedUpButtonMarkTweener;

	/// <summary>
	/// Player's speed-up choice; it only changes Time.timeScale while auto-play is also on (see
	/// SetupGameSpeed).
	/// </summary>
	private bool _speedUpModeEnabled;

	private GameSceneTester _tester;

	private bool _isDefaultAudioControllerLoaded;

	/// <summary>
	/// False while loading; gates play-time counting, the stage-clear poll and the developer
	/// buttons, and is set only after the loading screen is hidden.
	/// </summary>
	private bool _isReadyToStart;

	/// <summary>
	/// Set by FinishGame so LogicPlayTimeUpdated stops adding play time once a result is being
	/// sent.
	/// </summary>
	private bool _isFinished;

	/// <summary>
	/// Five slots, one per skill button anchor; slot 4 holds the co-play friend's button.
	/// </summary>
	public SkillButton[] SkillButtonUi { get; private set; }

	/// <summary>
	/// Skill cut-scene widgets keyed by (team index + 1) * 10 + member index, e.g. team 0, member 2
	/// gives 12.
	/// </summary>
	public Dictionary<int, SkillUseCutScene> SkillUseUi { get; private set; }

	public GameController Controller { get; private set; }

	public CameraController CamController { get; private set; }

	public int GoldGain { get; private set; }

	public List<Goods> Rewards { get; private set; }

	public List<Goods> RewardMores { get; private set; }

	public List<Goods> RewardExtras { get; private set; }

	protected void Awake()
	{
		OnActive();
		GC.Collect();
		Resources.UnloadUnusedAssets();
		TutorialSequenceManager.InitTutorialGame(Tutorial);
		CamController = GetComponent<CameraController>();
		// Scales the dialog root and boss cut scene by 720 / AffectedHeight against a 1280x720
		// reference; e.g. an AffectedHeight of 800 gives a scale of 0.9.
		UiFitInfo uiFitInfo = UiUtility.GetUiFitInfo(1280, 720);
		Vector3 localScale = Vector3.one * (720f / uiFitInfo.AffectedHeight);
		G.UiManager.DialogRoot.transform.localScale = localScale;
		BossCutScene.transform.localScale = localScale;
		SkillButtonUi = new SkillButton[5];
		SkillUseUi = new Dictionary<int, SkillUseCutScene>();
		if (G.GameContext.TutorialSequenceId != TutorialSequenceId.None)
		{
			Tutorial.gameObject.SetActive(true);
		}
		// Without asset bundles, a stage with a data postfix reloads its spawn-group and
		// move-pattern tables from that variant before anything reads them.
		if (!BuildSetting.UseAssetBundle)
		{
			string dataPostfix = G.GameContext.StageDesc.DataPostfix;
			if (!string.IsNullOrEmpty(dataPostfix))
			{
				SpawnGroupDescriptor.Reload(dataPostfix);
				MonsterMovePatternDescriptor.Reload(dataPostfix);
			}
		}
		_isDefaultAudioControllerLoaded = false;
		// Stage id, play time and tank name labels, plus the developer controls below, are shown
		// only in developer mode.
		StageIdLabel.gameObject.SetActive(G.DeveloperMode);
		TimeLabel.gameObject.SetActive(G.DeveloperMode);
		TankNameLabel.gameObject.SetActive(G.DeveloperMode);
		if (G.DeveloperMode)
		{
			DevInvincibleToggle.gameObject.SetActive(true);
			EventDelegate.Add(DevInvincibleToggle.onChange, OnDevInvincibleToggleChanged);
			DevWaveSkipButton.gameObject.SetActive(true);
			Utility.BindOnClick(DevWaveSkipButton, OnDevWaveSkipClicked);
			DevExecuteTankSkillButton.gameObject.SetActive(true);
			Utility.BindOnClick(DevExecuteTankSkillButton, OnDevExecuteTankSkillClicked);
			DevHealDropPointLabel.gameObject.SetActive(true);
		}
	}

	protected void Start()
	{
		OnStart();
		// Slot 0 is treated as the leader and slot 4 as the co-play friend's character throughout
		// this scene.
		GameContext.Member[] members = G.GameContext.Members;
		Character[] characters = members.Select((GameContext.Member m) => m.CharacterDesc).ToArray();
		LeaderSkill[] leaderSkills = ((members[0].CharacterId == 0) ? null : Character.Table[members[0].CharacterId].LeaderSkills);
		int leaderSkillTargetCount = 0;
		if (leaderSkills != null)
		{
			// For each leader skill, AreTargets returns one flag per party character; the sum
			// counts every (skill, character) match, e.g. two skills matching three and one
			// characters give 4.
			leaderSkillTargetCount = leaderSkills.Sum((LeaderSkill p) => p.AreTargets(characters).Count((bool val) => val == true));
		}
		LeaderSkill[] friendLeaderSkills = null;
		if (G.GameContext.CoplayFriendUid != 0)
		{
			if (G.GameContext.CoplayType == CoplayType.Guild)
			{
				GuildMemberDigest guildMemberDigest = G.Guild.GetGuildMember(G.GameContext.CoplayFriendUid);
				if (members[4].CharacterId != 0 && guildMemberDigest != null)
				{
					friendLeaderSkills = Character.Table[members[4].CharacterId].LeaderSkills;
				}
			}
			else if (G.GameContext.CoplayType == CoplayType.Friend)
			{
				UserFriend friend = G.Uc.GetFriend(G.GameContext.CoplayFriendUid);
				if (members[4].CharacterId != 0 && friend != null)
				{
					friendLeaderSkills = Character.Table[members[4].CharacterId].LeaderSkills;
				}
			}
		}
		int friendLeaderSkillTargetCount = 0;
		if (friendLeaderSkills != null)
		{
			// Friend leader skills are only counted when the co-play friend is still found in the
			// guild member list or friend list for the current co-play type.
			friendLeaderSkillTargetCount = friendLeaderSkills.Sum((LeaderSkill p) => p.AreTargets(characters).Count((bool val) => val == true));
		}
		LodingTipImageType imageType = LodingTipImageType.None;
		// For regular, event, colosseum and encounter stages the loading tip points at the leader
		// skill when it matches fewer than 3 characters, otherwise at the friend leader skill when
		// that matches fewer than 3; with both at 3 or more no tip image is chosen.
		if (G.GameContext.StageDesc.Type == RegionType.Stage || G.GameContext.StageDesc.Type == RegionType.Event || G.GameContext.StageDesc.Type == RegionType.Colosseum || G.GameContext.StageDesc.Type == RegionType.Encounter)
		{
			if (leaderSkillTargetCount < 3)
			{
				imageType = LodingTipImageType.LeaderSkill;
			}
			else if (friendLeaderSkillTargetCount < 3)
			{
				imageType = LodingTipImageType.FriendLeaderSkill;
			}
		}
		LoadingScreenArgument loadingScreenArgument = new LoadingScreenArgument
		{
			Type = LoadingScreenType.Game,
			Rank = ((G.Uc != null) ? G.Uc.User.Rank : ((short)1)),
			StageId = G.GameContext.StageDesc.Id,
			ImageType = imageType
		};
		StartCoroutine(G.LoadingScreenManager.ProcessShowLoadingScreen(loadingScreenArgument));
		// The loading screen coroutine and ProcessStart run side by side; ProcessStart drives its
		// progress and hides it when done.
		_isReadyToStart = false;
		StartCoroutine(ProcessStart());
	}

	private IEnumerator ProcessPlayIntroMovie()
	{
		SpineMovie.gameObject.SetActive(true);
		G.MobileAppTracker.SendEventTutorialStart();
		yield return StartCoroutine(SpineMovie.Play(SpineMovieSubtitle.SpineMovieType.Intro, new string[2] { "MovieSpine/Intro/01/ModelOpening1", "MovieSpine/Intro/02/ModelOpening2" }, "CutSceneIntro"));
		SpineMovie.gameObject.SetActive(false);
	}

	protected void Update()
	{
		// While still loading, Escape is the only input handled, so a pause dialog may already be
		// open when ProcessStart finishes.
		if (!_isReadyToStart)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				OnEscapeButtonClick();
			}
			return;
		}
		if (StageClearTriggered && !Controller.ResultState)
		{
			Controller.OnStageClear();
		}
		OnUpdate();
		// FixedUpdate stops running while Time.timeScale is zero, so paused time is measured here
		// instead, adding one fixedDeltaTime per rendered frame rather than the real elapsed time.
		if (Math.Abs(Time.timeScale) < 0.001f)
		{
			G.GameContext.PauseTime += Time.fixedDeltaTime;
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnEscapeButtonClick();
		}
	}

	/// <summary>
	/// Escape first goes to the topmost modal dialog; the pause menu only opens when no dialog or
	/// talk box is showing, the game has not reached its result, and time is not already stopped.
	/// </summary>
	private void OnEscapeButtonClick()
	{
		if (G.IsChannelBusy)
		{
			return;
		}
		if (G.CutSceneManager != null && G.CutSceneManager.IsPlayingCutScene)
		{
			return;
		}
		UiDialogHandle lastModalHandle = G.UiManager.GetLastModalHandle();
		if (lastModalHandle != null)
		{
			lastModalHandle.Dialog.OnBackButtonClick();
		}
		else if (!G.UiManager.IsShowTalkBox() && (Controller != null && !Controller.ResultState) && Time.timeScale > 0f)
		{
			OnPauseMenuButtonClicked();
		}
	}

	/// <summary>
	/// Creates one tag button per endless team, laid out in columns of three: x = 50 + (i / 3) *
	/// 100, y = -50 - (i % 3) * 100, so index 4 sits at (150, -150).
	/// </summary>
	private void InitTagButtons()
	{
		if (G.GameContext.EndlessModeTeams == null)
		{
			return;
		}
		TagButtonList = new List<EndlessTagButton>();
		for (int i = 0; i < G.GameContext.EndlessModeTeams.Count; i++)
		{
			GameObject gameObject = NGUITools.AddChild(TagButtons, TagButtonTemplate);
			gameObject.transform.SetLocalPositionXY(50 + i / 3 * 100, -50 + i % 3 * -100);
			gameObject.SetActive(true);
			EndlessTagButton endlessTagButton = gameObject.GetComponent<EndlessTagButton>();
			// A slot is usable only if some team maps to team number i + 1, the team at i is not
			// the tutorial team, and its first member has a character; otherwise it is shown
			// empty.
			if (G.GameContext.EndlessModeTeams.Any((GameContext.Team p) => GameRule.Data.GetTeamNumber((byte)p.TeamId) == i + 1) && G.GameContext.EndlessModeTeams[i].TeamId != G.GameContext.TutorialEndlessTeamId && G.GameContext.EndlessModeTeams[i][0].CharacterId != 0)
			{
				gameObject.SetBoundParameter(i);
				endlessTagButton.Init(i, Controller.Party.OnTagStart);
				TagButtonList.Add(endlessTagButton);
			}
			else
			{
				endlessTagButton.SetEmpty();
				// A null placeholder keeps TagButtonList indices equal to team indices, which
				// UpdateTagButtons and EnableTagButtons rely on when they skip nulls.
				TagButtonList.Add(null);
			}
		}
	}

	/// <summary>
	/// Marks the button at the given team index as in use and every other non-empty button as not
	/// in use.
	/// </summary>
	public void UpdateTagButtons(int index)
	{
		for (int i = 0; i < TagButtonList.Count; i++)
		{
			EndlessTagButton endlessTagButton = TagButtonList[i];
			if (!(endlessTagButton == null))
			{
				endlessTagButton.SetUse(i == index);
			}
		}
	}

	/// <summary>
	/// EndlessPartyPowerUpCounts holds cumulative item thresholds per tier; the bar shows progress
	/// inside the current tier, capped at the size of the last tier.
	/// </summary>
	public void UpdatePartyPowerUpInfo()
	{
		int maxTier = GameRule.Data.EndlessPartyPowerUpCounts.Length - 1;
		int tier = Math.Min(Controller.Party.GetPartyPowerUpTier(), maxTier);
		// Example with thresholds [3, 8, 15] and 6 items at tier 1: the tier spans 8 - 3 = 5 items
		// and progress is 6 - 3 = 3, so the bar reads 3 of 5.
		int tierItemCount = ((tier > 0) ? (GameRule.Data.EndlessPartyPowerUpCounts[tier] - GameRule.Data.EndlessPartyPowerUpCounts[tier - 1]) : GameRule.Data.EndlessPartyPowerUpCounts[tier]);
		int count = ((tier > 0) ? (Controller.Party.PartyPowerUpItemCount - GameRule.Data.EndlessPartyPowerUpCounts[tier - 1]) : Controller.Party.PartyPowerUpItemCount);
		count = Math.Min(count, GameRule.Data.EndlessPartyPowerUpCounts[maxTier] - GameRule.Data.EndlessPartyPowerUpCounts[maxTier - 1]);
		EndlessPowerUpBar.Refresh(Controller.Party.GetPartyPowerUpTier(), Controller.Party.PartyAttackPower, count, tierItemCount);
	}

	protected void FixedUpdate()
	{
		LogicPlayTimeUpdated(Time.fixedDeltaTime);
	}

	private void LogicPlayTimeUpdated(float fixedDeltaTime)
	{
		if (_isReadyToStart && !_isFinished)
		{
			G.GameContext.PlayTime += fixedDeltaTime;
			// Per-wave time is only recorded when the context has a wave time array and the
			// current wave index is within range of it.
			if (G.GameContext.WavePlayTimes != null && Controller.WaveManager.CurrentWaveIndex < Controller.WaveManager.TotalWaveCount)
			{
				G.GameContext.WavePlayTimes[Controller.WaveManager.CurrentWaveIndex] += fixedDeltaTime;
			}
		}
		// Runs every fixed step, even before the game is ready, so the developer time label always
		// shows the current total formatted as 000.00.
		TimeLabel.text = $"{G.GameContext.PlayTime:000.00}";
	}

	/// <summary>
	/// Undoes scene-wide side effects: the pause dialog sets Time.timeScale to 0 and speed-up
	/// changes it, so it is reset to 1, and all HOTween tweens are killed along with every sound.
	/// </summary>
	protected void OnDestroy()
	{
		if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
		{
			AudioController.StopAll();
		}
		Time.timeScale = 1f;
		Holoville.HOTween.HOTween.Kill();
	}

	/// <summary>
	/// When the app goes to the background mid-game, the party stops moving and the pause dialog
	/// opens unless a tutorial runs, the result is already decided, or the dialog is already open.
	/// </summary>
	protected void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			return;
		}
		if (G.ActiveSceneObject == null)
		{
			return;
		}
		if (G.GameContext != null && G.GameContext.TutorialSequenceId != TutorialSequenceId.None)
		{
			return;
		}
		if (Controller != null)
		{
			if (Controller.ResultState)
			{
				return;
			}
			if (Controller.Party != null)
			{
				Controller.Party.StopMove();
			}
		}
		if (G.UiManager.GetModalHandle<GamePauseDialog>() == null)
		{
			OnPauseMenuButtonClicked();
		}
	}

	/// <summary>
	/// The loading order matters: splash animations, controller creation and InitUi come first,
	/// icons and background next, then controller resources; ProcessInitSkillUi needs both the
	/// buttons built by ProcessLoadSkill and the party loaded by Controller.ProcessLoad.
	/// </summary>
	private IEnumerator ProcessStart()
	{
		if (G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame)
		{
			yield return StartCoroutine(ProcessPlayIntroMovie());
		}
		G.Logger.Info($"GameScene Loading Start {Time.realtimeSinceStartup}");
		// Each ProcessUpdateProgress call moves the loading bar through a range while the
		// following step loads; the final call with 1 marks completion.
		yield return StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0f, 0.09f, 1.7f));
		yield return StartCoroutine(ProcessLoadSplash());
		GameObject gameObject = CommonUtil.AddChild(base.gameObject, "GameController");
		Controller = GameController.Create(gameObject, MidCamera, GameUiCamera);
		_handler = new GameControlHandler(this);
		Controller.AddListener(_handler);
		InitUi();
		yield return StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0.1f, 0.19f, 2f));
		G.Logger.Info($"GameScene Loading 10%, {Time.realtimeSinceStartup}");
		yield return StartCoroutine(ProcessLoadSound());
		yield return StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0.2f, 0.34f, 4f));
		G.Logger.Info($"GameScene Loading 20%, {Time.realtimeSinceStartup}");
		yield return StartCoroutine(ProcessLoadSkill());
		yield return StartCoroutine(ProcessLoadTankStateIcon());
		Stage stageDesc = G.GameContext.StageDesc;
		string bgImgName = stageDesc.BackgroundImages[0];
		string tankImageName = string.Format("TankSpine_{0}", G.GameContext.TankId);
		yield return StartCoroutine(Background.ProcessLoad(stageDesc.BackgroundImages, bgImgName, tankImageName));
		yield return StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0.35f, 0.39f, 1.5f));
		G.Logger.Info($"GameScene Loading 35%, {Time.realtimeSinceStartup}");
		// Controller.ProcessLoad runs between Begin/EndGameResourceLoading so the resource manager
		// treats the party and core assets as one game-loading batch.
		yield return StartCoroutine(G.ResourceManager.ProcessBeginGameResourceLoading());
		yield return StartCoroutine(Controller.ProcessLoad(PartyRoot, CoreRoot));
		G.ResourceManager.EndGameResourceLoading();
		// Endless stages need the loaded party before the power-up bar and tag buttons can show
		// its tier and current team.
		if (stageDesc.Type == RegionType.Endless)
		{
			EndlessPowerUpBar.gameObject.SetActive(true);
			UpdatePartyPowerUpInfo();
			InitTagButtons();
			UpdateTagButtons(Controller.Party.CurrentTeamIndex);
		}
		ProcessInitSkillUi();
		yield return StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(1f, 0f, 0f));
		G.Logger.Info($"GameScene Loading 100%, {Time.realtimeSinceStartup}");
		G.Logger.Info("Loading=1.0");
		G.Logger.Info("Tutorial Start");
		if (Tutorial.gameObject.activeSelf && G.GameContext.TutorialSequenceId != TutorialSequenceId.None)
		{
			Tutorial.SetGameController(Controller);
			Tutorial.TutorialStart(G.GameContext.TutorialSequenceId, null);
		}
		if (G.GameContext.DevTestMode != null)
		{
			StartCoroutine(this.ProcessProfiling());
			if (G.GameContext.DevTestMode.UseSkill)
			{
				StartCoroutine(this.ProcessSkillTest());
			}
		}
		G.Logger.Info("ProcessHideLoadingScreen");
		yield return StartCoroutine(G.LoadingScreenManager.ProcessHideLoadingScreen());
		// Play time and the ready-state input start counting here; if a pause dialog was opened
		// during loading, StartGame waits until it is closed.
		_isReadyToStart = true;
		UiDialogHandle pauseDialog = G.UiManager.GetModalHandle<GamePauseDialog>();
		if (pauseDialog != null)
		{
			yield return StartCoroutine(pauseDialog.WaitForHide());
		}
		StartGame();
		G.ActivityLogger.LogScreen("Game/" + G.GameContext.StageId);
		G.ActivityLogger.LogEvent("Game", "Start", null, G.GameContext.StageId);
		if (G.ActivityLogger.IsLogTimingStarted)
		{
			G.ActivityLogger.StopLogTiming("Game", G.GameContext.StageId.ToString());
		}
	}

	private IEnumerator ProcessLoadSplash()
	{
		yield return StartCoroutine(BossCounterAttack.ProcessLoad("GameSpine/Play/ModelBossCounterAttack"));
		yield return StartCoroutine(BuffCoreHeal.ProcessLoad("GameSpine/Play/ModelBuffCoreHeal"));
		yield return StartCoroutine(BuffPowerUp.ProcessLoad("GameSpine/Play/ModelBuffPowerUp"));
		yield return StartCoroutine(BigDamageReduce.ProcessLoad("GameSpine/Play/ModelBigDamageReduce"));
		yield return StartCoroutine(WaveClear.ProcessLoad("GameSpine/Play/ModelWaveClear"));
		yield return StartCoroutine(WaveCount.ProcessLoad("GameSpine/Play/ModelWaveCount"));
		yield return StartCoroutine(WaveSkip.ProcessLoad("GameSpine/Play/ModelRush"));
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			yield return StartCoroutine(EndlessTag.ProcessLoad("GameSpine/Play/ModelTag"));
		}
	}

	/// <summary>
	/// Configures HUD widgets that do not depend on loaded resources; the auto-play and speed-up
	/// indicators are built here as looping alpha tweens and later started or paused by
	/// SwitchAutoPlayMode and UpdateSpeedUpState.
	/// </summary>
	private void InitUi()
	{
		EndlessDistanceNotice.Init();
		TankNameLabel.text = G.GameContext.Tank.Name;
		StageIdLabel.text = $"{G.GameContext.StageId:D5}";
		SkipButton.SetActive(G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame);
		AutoPlayButton.gameObject.SetActive(G.GameContext.TutorialSequenceId != TutorialSequenceId.IntroGame);
		AutoPlayButton.isEnabled = CanActiveAutoPlay();
		_autoPlayButtonMarkTweener = TweenUtility.TweenTo(AutoPlayButtonMark, "alpha", 0f, 1f, false, 0f, -1, Holoville.HOTween.LoopType.Yoyo, false, Holoville.HOTween.EaseType.Linear, true, false, false, false, null, null);
		AutoPlayMark.alpha = 0.3f;
		// Endless loop that pulses the auto mark alpha 0.3 → 1 → 0.3, one second each way, with
		// AutoKill off so it can be paused and restarted repeatedly.
		Holoville.HOTween.Sequence sequence = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms().Loops(-1).AutoKill(false));
		sequence.Append(TweenUtility.TweenTo(AutoPlayMark, "alpha", 1f, 1f, false, 0f, 1, Holoville.HOTween.LoopType.Restart, true, Holoville.HOTween.EaseType.Linear, false, false, false, false, null, null));
		sequence.Append(TweenUtility.TweenTo(AutoPlayMark, "alpha", 0.3f, 1f, false, 0f, 1, Holoville.HOTween.LoopType.Restart, true, Holoville.HOTween.EaseType.Linear, false, false, false, false, null, null));
		_autoPlayMarkTweener = sequence;
		// Alpha is reset to 0 so the start tween below fades the mark in to 0.3 after the
		// PlayerGatherStopTime delay, then its completion callback starts the pulse loop.
		AutoPlayMark.alpha = 0f;
		GameScene gameScene = this;
		float playerGatherStopTime = G.GameSettings.PlayerGatherStopTime;
		Holoville.HOTween.Core.TweenDelegate.TweenCallback onComplete = delegate
		{
			_autoPlayMarkTweener.Restart();
		};
		gameScene._autoPlayMarkStartTweener = TweenUtility.TweenTo(AutoPlayMark, "alpha", 0.3f, 0.5f, false, playerGatherStopTime, 1, Holoville.HOTween.LoopType.Restart, false, Holoville.HOTween.EaseType.Linear, true, false, false, false, null, onComplete);
		_speedUpButtonMarkTweener = TweenUtility.TweenTo(SpeedUpButtonMark, "alpha", 0f, 1f, false, 0f, -1, Holoville.HOTween.LoopType.Yoyo, false, Holoville.HOTween.EaseType.Linear, true, false, false, false, null, null);
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			ChatNotice.transform.SetLocalPositionY(-188f);
			EndlessWaveInfo.gameObject.SetActive(true);
		}
		else
		{
			ChatNotice.transform.SetLocalPositionY(-112f);
			WaveInfo.gameObject.SetActive(true);
		}
		_controlableMenus.AddRange(MenuButtons);
		if (CanActiveAutoPlay())
		{
			_controlableMenus.Add(AutoPlayButton);
		}
		if (CanActiveSpeedUpPlay())
		{
			_controlableMenus.Add(SpeedUpButton);
		}
		// In endless stages every controllable menu button is raised by 10 units, matching the
		// lower chat notice position set above.
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			foreach (UIButton controlableMenu in _controlableMenus)
			{
				controlableMenu.transform.localPosition += new Vector3(0f, 10f, 0f);
			}
		}
	}

	private IEnumerator ProcessLoadSound()
	{
		// The two default audio controllers are loaded once per scene instance; volumes are
		// applied only for what was just loaded, with 0 for a category switched off in the config.
		bool isDefaultAcNotLoaded = !_isDefaultAudioControllerLoaded;
		if (isDefaultAcNotLoaded)
		{
			yield return StartCoroutine(G.ResourceManager.ProcessLoadAudioController("SFX_GameScene"));
			yield return StartCoroutine(G.ResourceManager.ProcessLoadAudioController("BGM_GameScene"));
			_isDefaultAudioControllerLoaded = true;
		}
		string bgm = G.GameContext.StageDesc.Bgm;
		bool hasBgm = !string.IsNullOrEmpty(bgm);
		if (hasBgm)
		{
			yield return StartCoroutine(G.ResourceManager.ProcessLoadAudioController("BGM_" + bgm));
		}
		if (isDefaultAcNotLoaded)
		{
			AudioController.SetCategoryVolume("Sound", (!G.Config.Sound) ? 0f : 1f);
		}
		if (isDefaultAcNotLoaded || hasBgm)
		{
			AudioController.SetCategoryVolume("Music", (!G.Config.Music) ? 0f : 1f);
		}
	}

	public IEnumerator ProcessLoadSkill()
	{
		// Regular stages have a single team; endless stages load skills for every endless team so
		// a tag switch needs no extra loading.
		GameContext.Member[][] teams = ((G.GameContext.StageDesc.Type != RegionType.Endless) ? new GameContext.Member[1][] { G.GameContext.Members } : G.GameContext.EndlessModeTeams.Select((GameContext.Team p) => p.Members).ToArray());
		for (int i = 0; i < teams.Length; i++)
		{
			GameContext.Member[] members = teams[i];
			int anchorIdx = 0;
			for (int k = 0; k < members.Length; k++)
			{
				if (members[k].CharacterId == 0)
				{
					continue;
				}
				if (members[k].SkillId != 0)
				{
					ActiveSkill skillDescriptor = ActiveSkill.Table[members[k].SkillId];
					if (!(skillDescriptor == null))
					{
						string normalIconId = $"SkillIcon/{skillDescriptor.Id}";
						if (!_activeSkillIcons.ContainsKey(normalIconId))
						{
							ResourceRequest<Texture2D> normalIconTexReq = new ResourceRequest<Texture2D>
							{
								Id = normalIconId
							};
							yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(normalIconTexReq));
							_activeSkillIcons[normalIconId] = normalIconTexReq.Result;
						}
						string disabledIconId = $"SkillIcon/{skillDescriptor.Id}_D";
						if (!_activeSkillIcons.ContainsKey(disabledIconId))
						{
							ResourceRequest<Texture2D> disabledIconTexReq = new ResourceRequest<Texture2D>
							{
								Id = disabledIconId
							};
							yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(disabledIconTexReq));
							_activeSkillIcons[disabledIconId] = disabledIconTexReq.Result;
						}
						if (skillDescriptor.UseToggleAction)
						{
							string toggleIconId = $"SkillIcon/{skillDescriptor.Id}_T";
							if (!_activeSkillIcons.ContainsKey(toggleIconId))
							{
								ResourceRequest<Texture2D> toggleIconTexReq = new ResourceRequest<Texture2D>
								{
									Id = toggleIconId
								};
								yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(toggleIconTexReq));
								_activeSkillIcons[toggleIconId] = toggleIconTexReq.Result;
							}
							string toggleDisabledIconId = $"SkillIcon/{skillDescriptor.Id}_TD";
							if (!_activeSkillIcons.ContainsKey(toggleDisabledIconId))
							{
								ResourceRequest<Texture2D> toggleDisabledIconTexReq = new ResourceRequest<Texture2D>
								{
									Id = toggleDisabledIconId
								};
								yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(toggleDisabledIconTexReq));
								_activeSkillIcons[toggleDisabledIconId] = toggleDisabledIconTexReq.Result;
							}
						}
						bool isFriend = k == 4;
						// Outside endless mode, the friend (member index 4) uses anchor 4 and
						// other members take anchors in order of having a loadable skill; in
						// endless mode every cut scene attaches next to anchor 1.
						GameObject buttonAnchor = ((G.GameContext.StageDesc.Type != RegionType.Endless) ? SkillButtonAnchors[isFriend ? 4 : anchorIdx] : SkillButtonAnchors[1]);
						int uniqueIdentifier = (i + 1) * 10 + k;
						if (!SkillUseUi.ContainsKey(uniqueIdentifier))
						{
							SkillUseCutScene skillUseUi = NGUITools.AddChild(buttonAnchor.transform.parent.gameObject, SkillUseTemplate.gameObject).GetComponent<SkillUseCutScene>();
							// The last argument tells the cut scene whether its anchor lies right
							// of centre.
							yield return StartCoroutine(skillUseUi.ProcessInit(members[k].CharacterId, skillDescriptor.Name, buttonAnchor.transform.localPosition.x > 0f));
							SkillUseUi[uniqueIdentifier] = skillUseUi;
						}
						anchorIdx++;
					}
				}
			}
		}
		// One hidden SkillButton is created per anchor; ProcessInitSkillUi later activates those
		// belonging to party characters.
		for (int j = 0; j < SkillButtonAnchors.Length; j++)
		{
			GameObject buttonAnchor2 = SkillButtonAnchors[j];
			GameObject gameObject = NGUITools.AddChild(buttonAnchor2, SkillButtonTemplate);
			SkillButton component = gameObject.GetComponent<SkillButton>();
			SkillButtonUi[j] = component;
			component.gameObject.SetActive(false);
		}
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			// Endless layout moves anchors 0 and 2 under the top-right anchor and stacks anchors
			// 0–3 at x = -63 and y = -564 + 110 * l (-564, -454, -344, -234), scaled to 0.8.
			SkillButtonAnchors[0].transform.parent = TopRightAnchor.transform;
			SkillButtonAnchors[2].transform.parent = TopRightAnchor.transform;
			for (int l = 0; l < 4; l++)
			{
				SkillButtonAnchors[l].transform.SetLocalPositionXY(-63f, -564 + 110 * l);
				SkillButtonAnchors[l].transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			}
			yield break;
		}
		// Regular layout puts anchors 0 and 2 under the top-left anchor and pairs them with
		// anchors 1 and 3 in two rows at full scale.
		SkillButtonAnchors[0].transform.parent = TopLeftAnchor.transform;
		SkillButtonAnchors[2].transform.parent = TopLeftAnchor.transform;
		SkillButtonAnchors[0].transform.SetLocalPositionXY(82f, -480f);
		SkillButtonAnchors[1].transform.SetLocalPositionXY(-82f, -460f);
		SkillButtonAnchors[2].transform.SetLocalPositionXY(82f, -340f);
		SkillButtonAnchors[3].transform.SetLocalPositionXY(-82f, -320f);
		for (int m = 0; m < 4; m++)
		{
			SkillButtonAnchors[m].transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Hides every skill button, then activates one per party character that has an active skill
	/// found in the table; the button is chosen by the character's Index, so it is safe to call
	/// again after the party changes.
	/// </summary>
	public void ProcessInitSkillUi()
	{
		foreach (SkillButton skillButton in SkillButtonUi)
		{
			skillButton.gameObject.SetActive(false);
		}
		GameCharacter[] partyCharacters = Controller.Party.GetCharacters().ToArray();
		foreach (GameCharacter gameCharacter in partyCharacters)
		{
			if (gameCharacter.Descriptor.Id != 0 && gameCharacter.ActiveSkillId != 0)
			{
				ActiveSkill activeSkill = ActiveSkill.Table[gameCharacter.ActiveSkillId];
				if (!(activeSkill == null))
				{
					bool isCoplayFriend = gameCharacter.Index == 4;
					SkillButton characterSkillButton = SkillButtonUi[gameCharacter.Index];
					// Textures are added in the order normal, disabled, toggle, toggle-disabled,
					// skipping any not present in the cache.
					List<Texture2D> list = new List<Texture2D>();
					if (_activeSkillIcons.TryGetValue($"SkillIcon/{activeSkill.Id}", out var value))
					{
						list.Add(value);
					}
					if (_activeSkillIcons.TryGetValue($"SkillIcon/{activeSkill.Id}_D", out value))
					{
						list.Add(value);
					}
					if (activeSkill.UseToggleAction)
					{
						if (_activeSkillIcons.TryGetValue($"SkillIcon/{activeSkill.Id}_T", out value))
						{
							list.Add(value);
						}
						if (_activeSkillIcons.TryGetValue($"SkillIcon/{activeSkill.Id}_TD", out value))
						{
							list.Add(value);
						}
					}
					// Only the co-play friend's button receives the friend's user id; others get
					// 0.
					int uid = (isCoplayFriend ? G.GameContext.CoplayFriendUid : 0);
					characterSkillButton.Init(uid, activeSkill.Name, list.ToArray());
					characterSkillButton.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Loads one texture per TankHpIconState for the current tank id, then shows the Normal icon.
	/// </summary>
	public IEnumerator ProcessLoadTankStateIcon()
	{
		TankHpIconState[] enumValues = (TankHpIconState[])Enum.GetValues(typeof(TankHpIconState));
		foreach (TankHpIconState state in enumValues)
		{
			ResourceRequest<Texture2D> arg = new ResourceRequest<Texture2D>
			{
				Id = $"TankHpIcon_{state}_{G.GameContext.TankId}"
			};
			yield return StartCoroutine(G.ResourceManager.ProcessLoadTankIcon(arg));
			_tankHpIconStates[state] = arg.Result;
		}
		SetTankHpIconState(TankHpIconState.Normal);
	}

	/// <summary>
	/// Starts play: music, menu and skill buttons enabled, speed-up restored from PlayerPrefs only
	/// if allowed here (or forced by the developer test mode), and auto-play switched on whenever
	/// it is allowed, which also applies the game speed.
	/// </summary>
	private void StartGame()
	{
		G.Logger.Info("StartGame");
		string bgm = G.GameContext.StageDesc.Bgm;
		if (AudioController.IsValidAudioID(bgm))
		{
			AudioController.PlayMusic(bgm);
		}
		EnableMenuButtons(enable: true);
		EnableSkillButtons(enable: true);
		bool lastSpeedUp = CanActiveSpeedUpPlay() && PlayerPrefs.GetInt("LastGameSpeedUpEnabled", 0) != 0;
		bool fasterGame = G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.FasterGame;
		_speedUpModeEnabled = lastSpeedUp || fasterGame;
		SwitchAutoPlayMode(CanActiveAutoPlay());
		Controller.StartLevel();
	}

	public void WinGame()
	{
		StartCoroutine(this.ProcessWin());
	}

	public void DefeatGame()
	{
		StartCoroutine(this.ProcessDefeat());
	}

	public void FinishHordeGame()
	{
		StartCoroutine(this.ProcessFinishHorde());
	}

	public void FinishFriendRaidGame(GameResult result)
	{
		StartCoroutine(this.ProcessFinishFriendRaid(result));
	}

	public void FinishEndlessGame()
	{
		StartCoroutine(this.ProcessFinishEndless());
	}

	/// <summary>
	/// Offline, developer test and character tool modes jump straight to their own scenes; a normal
	/// game is recorded as a defeat and the main scene is loaded with a return mode chosen by
	/// region type.
	/// </summary>
	private IEnumerator GiveUpGame()
	{
		if (G.GameContext.OfflineGameMode)
		{
			Debug.Log("LoadLevel(\"LoginScene\")");
			Application.LoadLevel("LoginScene");
			yield break;
		}
		if (G.GameContext.DevTestMode != null)
		{
			Debug.Log("LoadLevel(\"DevTestScene\")");
			Application.LoadLevel("DevTestScene");
			yield break;
		}
		if (G.GameContext.DevCharacterToolMode)
		{
			Debug.Log("LoadLevel(\"DevCharacterScene\")");
			Application.LoadLevel("DevCharacterScene");
			yield break;
		}
		// Does nothing once the result state is set, so a second give-up request cannot send the
		// result twice.
		if (!Controller.ResultState)
		{
			Controller.CheckAndSetResultState();
			yield return StartCoroutine(FinishGame(GameResult.Defeat));
			// For friend raids the current raid instance is fetched so the main scene can reopen
			// its entrance; other stages return to the adventure stage and carry the defeat
			// stamina reward.
			if (G.GameContext.StageDesc.Type == RegionType.FriendRaid)
			{
				if (G.Comm != null)
				{
					Communicator.Call call = new Communicator.Call(new PqGetFriendRaidInstance
					{
						InstanceId = G.GameContext.FriendRaidPlayInstance.Id
					});
					yield return StartCoroutine(G.ChannelSend(call));
					PrGetFriendRaidInstance prGetFriendRaidInstance = (PrGetFriendRaidInstance)call.Reply.Message;
					if (prGetFriendRaidInstance != null && prGetFriendRaidInstance.Instance != null)
					{
						G.MainContext.ReturnMode = MainContext.ReturnModeType.FriendRaidEntrance;
						G.MainContext.ReturnModeFriendRaidInstance = prGetFriendRaidInstance.Instance;
					}
				}
			}
			else
			{
				G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
				G.MainContext.LastGainDefeatRewardStamina = G.GameContext.StageDesc.DefeatRewardStamina;
			}
			Debug.Log("LoadLevel(\"MainScene\")");
			Application.LoadLevel("MainScene");
		}
	}

	/// <summary>
	/// Snapshots the outcome into G.GameContext, clears the reward lists, then sends the result
	/// through the handler for the stage's region type.
	/// </summary>
	public IEnumerator FinishGame(GameResult result)
	{
		if (G.GameContext.DevTestMode != null)
		{
			Debug.Log("LoadLevel(\"DevTestScene\")");
			Application.LoadLevel("DevTestScene");
			yield break;
		}
		_isFinished = true;
		G.GameContext.Result = result;
		G.GameContext.WaveProgress = (byte)Controller.WaveManager.CurrentWaveIndex;
		G.GameContext.CoreHealth = CoreInfo.HpBar.value;
		G.GameContext.ResultStat = new GameResultStat { UserOldLevel = (G.Uc != null) ? G.Uc.User.Level : 1, UserOldExp = (G.Uc != null) ? G.Uc.User.Exp : 0 };
		G.GameContext.Rewards = new List<Goods>();
		G.GameContext.FriendRewardIndices = new List<int>();
		G.GameContext.StageRewards = new List<Goods>();
		G.GameContext.RegionMaxScoreRewards = new List<Goods>();
		// The float distance is cast to int before rounding, so 12.7 becomes 12.
		G.GameContext.Distance = (int)Mathf.Round((int)Controller.WaveManager.Distance);
		switch (G.GameContext.StageDesc.Type)
		{
		case RegionType.Horde:
			yield return StartCoroutine(ProcessFinishHordeGame());
			break;
		case RegionType.FriendRaid:
			yield return StartCoroutine(ProcessFinishFriendRaidGame());
			break;
		case RegionType.Endless:
			yield return StartCoroutine(ProcessFinishEndlessGame());
			break;
		default:
			yield return StartCoroutine(ProcessFinishBasicGame());
			break;
		}
	}

	/// <summary>
	/// Without a communicator the result is not sent and reward properties keep their earlier
	/// values; with a reply, the server's extra rewards are stored as StageRewards while
	/// RewardExtras is cleared.
	/// </summary>
	private IEnumerator ProcessFinishBasicGame()
	{
		if (G.Comm == null)
		{
			yield break;
		}
		// Core and party figures are read from the live controller, so this must run before the
		// controller is torn down.
		ObscuredInt coreMaxHp = Controller.Core.MaxHp;
		int attackPower = Controller.Party.GetCharacters().Sum((GameCharacter c) => (int)c.AttackPower);
		ObscuredInt totalCoreHeal = Controller.Core.TotalCoreHeal;
		ObscuredInt totalCoreDamage = Controller.Core.TotalCoreDamage;
		Communicator.Call call = new Communicator.Call(new PqFinishGame
		{
			Result = G.GameContext.Result,
			PlayTime = G.GameContext.PlayTime,
			PauseTime = G.GameContext.PauseTime,
			WaveProgress = G.GameContext.WaveProgress,
			CoreHealth = G.GameContext.CoreHealth,
			TotalCoreHeal = totalCoreHeal,
			TotalCoreDamage = totalCoreDamage,
			CoreMaxHp = coreMaxHp,
			AttackPower = attackPower,
			SkillUseCount = G.GameContext.SkillUsageCount,
			ManualMoveCount = G.GameContext.ManualMoveCount,
			GameFpsAvg = G.GameContext.GameFpsAvg,
			GameFpsMin = G.GameContext.GameFpsMin,
			WavePlayTimes = G.GameContext.WavePlayTimes
		});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));
		PrFinishGame prFinishGame = (PrFinishGame)call.Reply.Message;
		if (prFinishGame != null)
		{
			G.GameContext.ResultStat = prFinishGame.ResultStat;
			Rewards = prFinishGame.Rewards;
			RewardMores = prFinishGame.RewardMores;
			RewardExtras = null;
			G.GameContext.FriendRewardIndices = prFinishGame.FriendRewardIndices;
			G.GameContext.StageRewards = prFinishGame.RewardExtras;
			G.GameContext.RegionMaxScoreRewards = prFinishGame.RegionMaxScoreRewards;
			G.GameContext.EncounteredFriendRaidInstance = prFinishGame.FriendRaidInstance;
		}
	}

	/// <summary>
	/// Same reporting as the basic game but from the horde endpoint, which returns RewardExtras
	/// instead of RewardMores.
	/// </summary>
	private IEnumerator ProcessFinishHordeGame()
	{
		if (G.Comm == null)
		{
			yield break;
		}
		ObscuredInt coreMaxHp = Controller.Core.MaxHp;
		int attackPower = Controller.Party.GetCharacters().Sum((GameCharacter c) => (int)c.AttackPower);
		ObscuredInt totalCoreHeal = Controller.Core.TotalCoreHeal;
		ObscuredInt totalCoreDamage = Controller.Core.TotalCoreDamage;
		Communicator.Call call = new Communicator.Call(new PqFinishHordeGame
		{
			Result = G.GameContext.Result,
			PlayTime = G.GameContext.PlayTime,
			PauseTime = G.GameContext.PauseTime,
			WavePlayTimes = G.GameContext.WavePlayTimes,
			WaveProgress = G.GameContext.WaveProgress,
			CoreHealth = G.GameContext.CoreHealth,
			TotalCoreHeal = totalCoreHeal,
			TotalCoreDamage = totalCoreDamage,
			CoreMaxHp = coreMaxHp,
			AttackPower = attackPower,
			SkillUseCount = G.GameContext.SkillUsageCount,
			ManualMoveCount = G.GameContext.ManualMoveCount,
			GameFpsAvg = G.GameContext.GameFpsAvg,
			GameFpsMin = G.GameContext.GameFpsMin
		});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));
		PrFinishHordeGame prFinishHordeGame = (PrFinishHordeGame)call.Reply.Message;
		if (prFinishHordeGame != null)
		{
			G.GameContext.ResultStat = prFinishHordeGame.ResultStat;
			Rewards = prFinishHordeGame.Rewards;
			RewardMores = null;
			RewardExtras = prFinishHordeGame.RewardExtras;
		}
	}

	/// <summary>
	/// Raid damage is worked out before the communicator check, so it is set even offline.
	/// </summary>
	private IEnumerator ProcessFinishFriendRaidGame()
	{
		if (G.GameContext.Result == GameResult.Clear)
		{
			int finisherUid = G.GameContext.FriendRaidPlayInstance.FinisherUid;
			// On a clear, damage counts as the whole stored boss HP unless another user already
			// finished the raid, in which case it is 0.
			if (finisherUid > 0 && finisherUid != G.Uid)
			{
				G.GameContext.RaidAttackDamage = 0;
			}
			else
			{
				G.GameContext.RaidAttackDamage = G.GameContext.FriendRaidPlayInstance.BossHp;
			}
		}
		else
		{
			GameMonster gameMonster = Controller.WaveManager.GetSpawnedMonsters().FirstOrDefault((GameMonster m) => m.IsBoss);
			if (gameMonster != null)
			{
				// On failure, damage is stored boss HP minus the boss's remaining HP, never below
				// 0; e.g. 1000 stored and 350 left gives 650, and no boss on the field gives 0.
				G.GameContext.RaidAttackDamage = Math.Max(G.GameContext.FriendRaidPlayInstance.BossHp - (int)gameMonster.Hp, 0);
			}
			else
			{
				G.GameContext.RaidAttackDamage = 0;
			}
		}
		if (G.Comm == null)
		{
			yield break;
		}
		ObscuredInt coreMaxHp = Controller.Core.MaxHp;
		int attackPower = Controller.Party.GetCharacters().Sum((GameCharacter c) => (int)c.AttackPower);
		ObscuredInt totalCoreHeal = Controller.Core.TotalCoreHeal;
		ObscuredInt totalCoreDamage = Controller.Core.TotalCoreDamage;
		Communicator.Call call = new Communicator.Call(new PqFinishFriendRaidGame
		{
			Result = G.GameContext.Result,
			InstanceId = G.GameContext.FriendRaidPlayInstance.Id,
			AttackDamage = G.GameContext.RaidAttackDamage,
			PlayTime = G.GameContext.PlayTime,
			PauseTime = G.GameContext.PauseTime,
			WaveProgress = G.GameContext.WaveProgress,
			CoreHealth = G.GameContext.CoreHealth,
			CoreMaxHp = coreMaxHp,
			TotalCoreHeal = totalCoreHeal,
			TotalCoreDamage = totalCoreDamage,
			AttackPower = attackPower,
			SkillUseCount = G.GameContext.SkillUsageCount,
			ManualMoveCount = G.GameContext.ManualMoveCount,
			GameFpsAvg = G.GameContext.GameFpsAvg,
			GameFpsMin = G.GameContext.GameFpsMin
		});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));
		PrFinishFriendRaidGame prFinishFriendRaidGame = (PrFinishFriendRaidGame)call.Reply.Message;
		if (prFinishFriendRaidGame != null)
		{
			// The stored raid instance is only replaced when the reply carries one.
			if (prFinishFriendRaidGame.RaidInstance != null)
			{
				G.GameContext.FriendRaidResultInstance = prFinishFriendRaidGame.RaidInstance;
			}
			Rewards = prFinishFriendRaidGame.Rewards;
			RewardMores = prFinishFriendRaidGame.RewardMores;
		}
	}

	/// <summary>
	/// Endless results send only result, times and distance; the reply supplies accumulated
	/// distance and distance rewards.
	/// </summary>
	private IEnumerator ProcessFinishEndlessGame()
	{
		if (G.Comm != null)
		{
			Communicator.Call call = new Communicator.Call(new PqFinishEndlessGame
			{
				Result = G.GameContext.Result,
				PlayTime = G.GameContext.PlayTime,
				PauseTime = G.GameContext.PauseTime,
				Distance = G.GameContext.Distance
			});
			yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));
			if (call.Reply != null)
			{
				PrFinishEndlessGame prFinishEndlessGame = (PrFinishEndlessGame)call.Reply.Message;
				if (prFinishEndlessGame != null)
				{
					G.GameContext.AccumDistance = prFinishEndlessGame.AccumDistance;
					G.GameContext.MaxDistanceRewards = prFinishEndlessGame.MaxDistanceRewards;
					G.GameContext.AccumDistanceRewards = prFinishEndlessGame.AccumDistanceRewards;
				}
			}
		}
	}

	/// <summary>
	/// Never in the intro tutorial, always in developer mode, otherwise only when the game rule
	/// allows the user and the stage is not a colosseum.
	/// </summary>
	public static bool CanActiveAutoPlay()
	{
		if (G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame)
		{
			return false;
		}
		if (G.DeveloperMode)
		{
			return true;
		}
		return GameRule.Data.CanAutoPlay(G.Uc.User) && G.GameContext.StageDesc.Type != RegionType.Colosseum;
	}

	/// <summary>
	/// Allowed in developer mode, in any endless stage, or on a stage the user has already cleared.
	/// </summary>
	public static bool CanActiveSpeedUpPlay()
	{
		if (G.DeveloperMode)
		{
			return true;
		}
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			return true;
		}
		return G.Uc.IsStageCleared(G.GameContext.StageId);
	}

	public void OnPauseMenuButtonClicked()
	{
		StartCoroutine(ProcessGamePauseDialog());
	}

	/// <summary>
	/// Shows the pause dialog and freezes time while it is open; give-up is hidden below rank 2 and
	/// in the intro tutorial.
	/// </summary>
	private IEnumerator ProcessGamePauseDialog()
	{
		GamePauseDialog.Argument arg = new GamePauseDialog.Argument
		{
			HideGiveUp = (G.Uc.User.Rank < 2 || G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame)
		};
		UiDialogHandle dlg = G.UiManager.ShowModalRoot<GamePauseDialog>(arg, UiManager.ShowModalOption.BlackCurtain);
		if (dlg == null)
		{
			yield break;
		}
		Time.timeScale = 0f;
		yield return StartCoroutine(dlg.WaitForHide());
		// A return value of 1 asks for a give-up; the confirmation text depends on region type,
		// and horde stages keep the plain question.
		if (dlg.ReturnValue != null && (int)dlg.ReturnValue == 1)
		{
			string text = Nls.Str("정말 게임을 포기하시겠습니까?");
			switch (G.GameContext.StageDesc.Type)
			{
			case RegionType.Endless:
				text = Nls.Str("이번 도전의 기록이 사라집니다.") + "\n\n" + Nls.Str("정말 도전을 종료하시겠습니까?");
				break;
			case RegionType.FriendRaid:
				text = Nls.Str("보스에게 입힌 피해가 무효화 됩니다.") + "\n" + Nls.Str("(레이드행동력과 참여횟수는 반환됩니다.)") + "\n\n" + text;
				break;
			default:
				text = Nls.Str("입장 행동력의 일부만 돌려받게 됩니다.") + "\n\n" + text;
				break;
			case RegionType.Horde:
				break;
			}
			UiDialogHandle dlgHandle = UiMessageBox.ShowQuestionBox(text, Nls.Str("게임포기"), UiMessageBox.QuestionType.OkCancel);
			yield return StartCoroutine(dlgHandle.WaitForHide());
			if (dlgHandle.ReturnValue != null && (int)dlgHandle.ReturnValue == 1)
			{
				// Giving up leaves the scene with time still frozen; OnDestroy resets
				// Time.timeScale.
				yield return StartCoroutine(GiveUpGame());
				yield break;
			}
		}
		// Any other outcome resumes with the speed chosen by SetupGameSpeed instead of simply
		// restoring 1.
		SetupGameSpeed();
	}

	public void SetTankHpIconState(TankHpIconState state)
	{
		CoreInfo.Icon.mainTexture = _tankHpIconStates[state];
	}

	public void SetTankSkillIcon(int id)
	{
		StartCoroutine(ProcessLoadTankSkillIcon(id));
	}

	private IEnumerator ProcessLoadTankSkillIcon(int id)
	{
		ResourceRequest<Texture2D> arg = new ResourceRequest<Texture2D>
		{
			Id = $"TankSkillIcon_{id}"
		};
		yield return StartCoroutine(G.ResourceManager.ProcessLoadTankIcon(arg));
		CoreInfo.SkillIcon.mainTexture = arg.Result;
	}

	/// <summary>
	/// Applies auto-play to the controller and its indicators; the speed-up state is refreshed only
	/// where speed-up is allowed, since it depends on auto-play being on.
	/// </summary>
	public void SwitchAutoPlayMode(bool enable)
	{
		Controller.SetAutoPlayModeEnabled(enable);
		AutoPlayButtonMark.gameObject.SetActive(enable);
		if (enable)
		{
			AutoPlayButton.normalSprite = "Btn_AutoPlay_On";
			_autoPlayButtonMarkTweener.Restart();
		}
		else
		{
			AutoPlayButton.normalSprite = "Btn_AutoPlay_Off";
			_autoPlayButtonMarkTweener.Pause();
		}
		SetActiveAutoMark(enable);
		if (CanActiveSpeedUpPlay())
		{
			UpdateSpeedUpState();
		}
	}

	public void OnAutoPlayButtonClicked()
	{
		SwitchAutoPlayMode(!Controller.AutoPlayModeEnabled);
	}

	/// <summary>
	/// Both auto mark tweens are paused first so a restart always begins with the delayed fade-in
	/// and never overlaps the pulse loop.
	/// </summary>
	public void SetActiveAutoMark(bool enable)
	{
		AutoPlayMark.gameObject.SetActive(enable);
		_autoPlayMarkStartTweener.Pause();
		_autoPlayMarkTweener.Pause();
		if (enable)
		{
			_autoPlayMarkStartTweener.Restart();
		}
	}

	/// <summary>
	/// Toggles colliders rather than hiding buttons, so they stay visible but ignore taps.
	/// </summary>
	public void EnableMenuButtons(bool enable)
	{
		foreach (UIButton controlableMenu in _controlableMenus)
		{
			controlableMenu.GetComponent<Collider>().enabled = enable;
		}
	}

	public void EnableSkillButtons(bool enable)
	{
		foreach (SkillButton item in SkillButtonUi.Where((SkillButton skillButton) => skillButton != null))
		{
			item.GetComponent<Collider>().enabled = enable;
		}
	}

	public void EnableTagButtons(bool enable)
	{
		foreach (EndlessTagButton item in TagButtonList.Where((EndlessTagButton skillButton) => skillButton != null))
		{
			item.GetComponent<Collider>().enabled = enable;
		}
	}

	/// <summary>
	/// The speed-up button is visible only in auto-play, and its on-state and pulsing mark need
	/// both auto-play and the player's speed-up choice.
	/// </summary>
	private void UpdateSpeedUpState()
	{
		SetupGameSpeed();
		SpeedUpButton.gameObject.SetActive(Controller.AutoPlayModeEnabled);
		bool speedUp = Controller.AutoPlayModeEnabled && _speedUpModeEnabled;
		SpeedUpButtonMark.gameObject.SetActive(speedUp);
		if (speedUp)
		{
			SpeedUpButton.normalSprite = "Btn_SpeedUp_On";
			_speedUpButtonMarkTweener.Restart();
		}
		else
		{
			SpeedUpButton.normalSprite = "Btn_SpeedUp_Off";
			_speedUpButtonMarkTweener.Pause();
		}
	}

	public void SetupGameSpeed()
	{
		// Speed-up applies only with auto-play on; e.g. a GamePlaySpeedUpRate of 2 runs the game
		// twice as fast, otherwise time runs at 1.
		float timeScale = ((Controller.AutoPlayModeEnabled && _speedUpModeEnabled) ? GameRule.Data.GamePlaySpeedUpRate : 1f);
		Time.timeScale = timeScale;
	}

	public void OnChatButtonClicked()
	{
		G.UiManager.ShowModalRoot<ChatDialog>(null, UiManager.ShowModalOption.BlackCurtain);
	}

	/// <summary>
	/// The choice is stored in PlayerPrefs so StartGame can restore it in the next game.
	/// </summary>
	public void OnSpeedUpButtonClicked()
	{
		_speedUpModeEnabled = !_speedUpModeEnabled;
		PlayerPrefs.SetInt("LastGameSpeedUpEnabled", (!_speedUpModeEnabled) ? 0 : 1);
		PlayerPrefs.Save();
		UpdateSpeedUpState();
	}

	/// <summary>
	/// Developer controls act only after loading finishes, when the controller and its parts exist.
	/// </summary>
	public void OnDevInvincibleToggleChanged()
	{
		if (_isReadyToStart && Controller != null && Controller.Core != null)
		{
			Controller.Core.InvincibleEnabled = DevInvincibleToggle.value;
		}
	}

	public void OnDevWaveSkipClicked(GameObject go)
	{
		if (_isReadyToStart && Controller != null && Controller.WaveManager != null)
		{
			SkipWave();
		}
	}

	public void OnDevExecuteTankSkillClicked(GameObject go)
	{
		if (_isReadyToStart && Controller != null && Controller.Core != null)
		{
			Controller.Core.ForceExecuteTankSkill();
		}
	}

	/// <summary>
	/// Clears pending spawns and removes every spawned monster, but only while monsters are present
	/// and no result has been decided.
	/// </summary>
	private void SkipWave()
	{
		if (!Controller.ResultState && Controller.WaveManager.GetSpawnedMonsters().Any())
		{
			Controller.WaveManager.ClearSpawn();
			Controller.WaveManager.DespawnAllMonsters();
		}
	}
}
