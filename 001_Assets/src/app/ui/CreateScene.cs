/*
 * Runs the character-creation screen. Awake hooks the page control's show and change events, and
 * Start launches ProcessStart: it plays the intro movie, fades the black overlay, starts the music
 * and builds three character icons on a three-page PageControl. Arrow clicks and icon clicks all
 * move the PageControl, and OnPageChanged keeps _selectedCharacter, the icon highlight and the
 * arrows in step. The create button opens a name dialog. A non-null name starts ProcessCharacter,
 * which creates the user on the server, registers auth, sets up global state and then loads
 * MainScene. _createDone stops the dialog from reopening once that creation step has passed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class CreateScene : SceneObject
{
    public SpineMoviePlayer MoviePlayer;
    public PageControl PageControl;
    public GameObject Pages;
    public GameObject PageTemplate;
    public GameObject Characters;
    public GameObject ChacracterTemplate;
    public GameObject LeftArrow;
    public GameObject RightArrow;
    /// <summary>
    /// Covers the screen during the intro and is faded out once the movie ends.
    /// </summary>
    public UITexture BlackSprite;

    /// <summary>
    /// One accessor per icon, in the same order as the pages. ShowCharacters fills it, and
    /// OnPageChanged indexes entries 0 to 2, so it must hold three entries before any page change
    /// is handled.
    /// </summary>
    private List<CreateCharacterAccessor> _characters = new List<CreateCharacterAccessor>();
    /// <summary>
    /// Current page index, 0 to 2. It drives the highlight and arrow guards and is sent as the
    /// chosen initial character (idx + 1).
    /// </summary>
    private int _selectedCharacter;
    /// <summary>
    /// Set once ProcessCharacter passes the create-user step. ShowCreateDialog then refuses to open
    /// again, so a second create request cannot be sent.
    /// </summary>
    private bool _createDone;

    /// <summary>
    /// The handlers are subscribed here, before Start, so they are already in place when
    /// ShowCharacters calls SetPage(0).
    /// </summary>
    protected void Awake()
    {
        OnActive();
        OfflineHelper.Init();

        PageControl.OnPageShow += OnPageShow;
        PageControl.OnPageChanged += OnPageChanged;
    }

    protected void Start()
    {
        OnStart();

        G.ActivityLogger.LogScreen("Create");

        StartCoroutine(ProcessStart());
    }

    /// <summary>
    /// The movie must finish first. Only then does the overlay fade, the music start and the icon
    /// strip get built.
    /// </summary>
    private IEnumerator ProcessStart()
    {
        yield return StartCoroutine(PlayIntroMovie());

        TweenUtility.TweenTo(BlackSprite, "alpha", 0f, 1f);

        // Music starts only in the load callback. The Music config toggle sets the category volume
        // to 1 or 0 rather than skipping playback.
        G.ResourceManager.LoadAudioControllerAsync("BGM_MainScene", false,
            () =>
            {
                // Music volume
                AudioController.SetCategoryVolume("Music", G.Config.Music ? 1f : 0f);

                AudioController.PlayMusic("Create");
            });

        // Switches the letterbox vertical fill to texture mode if a UIRootFit sits above the
        // character strip; otherwise nothing changes.
        var uiRootFit = NGUITools.FindInParents<UIRootFit>(Characters.gameObject);
        if(uiRootFit!=null)
            uiRootFit.LetterBoxVerticalFillMode = UIRootFit.LetterBoxFillType.Texture;

        ShowCharacters();
    }

    protected void Update()
    {
        OnUpdate();

        // Escape is also the back key on Android devices.
        if (Input.GetKeyUp(KeyCode.Escape))
            OnEscapeButtonClick();
    }

    /// <summary>
    /// Back is ignored while a channel request is in flight or a cutscene plays. Otherwise it goes
    /// to the topmost modal dialog, and with no modal open nothing happens.
    /// </summary>
    private void OnEscapeButtonClick()
    {
        if (G.IsChannelBusy)
            return;

        var cutsceneManager = G.CutSceneManager;
        if (cutsceneManager != null && cutsceneManager.IsPlayingCutScene)
            return;

        var handle = G.UiManager.GetLastModalHandle();
        if (handle != null)
        {
            handle.Dialog.OnBackButtonClick();
            return;
        }
    }

    /// <summary>
    /// The player object is active only while the two clips play. The tutorial-end tracking event
    /// is sent after playback completes.
    /// </summary>
    private IEnumerator PlayIntroMovie()
    {
        MoviePlayer.gameObject.SetActive(true);

        yield return StartCoroutine(MoviePlayer.Play(
            SpineMovieSubtitle.SpineMovieType.TutorialClear, 
            new[] { 
                "MovieSpine/TutorialClear/01/ModelOpening3",
                "MovieSpine/TutorialClear/02/ModelOpening4" },
            "CutSceneTutorialClear"));

        G.MobileAppTracker.SendEventTutorialEnd();
        MoviePlayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills a page when the PageControl shows it. pageIndex selects a row of CharacterInitials,
    /// and its first entry is the Character.Table key, while the portrait uses that key + 1000.
    /// Example: pageIndex 1 gives background "ClassBackColorBG02" and attack icon
    /// "CharacterAttackIcon2".
    /// </summary>
    private void OnPageShow(int pageIndex, GameObject page)
    {
        var initial = GameRule.Data.CharacterInitials[pageIndex][0];
        var id = initial + 1000;

        var characterData = Character.Table[initial];

        var accessor = page.GetComponent<CharacterCreateFrameAccessor>();

        // Forwards drags on the portrait to the PageControl, so swiping over the character still
        // turns pages.
        accessor.Portrait_CharacterPortrait.GetComponent<UIDragForwarder>().Target = PageControl;
        accessor.Portrait_CharacterPortrait.SetCharacterAsync(id, portrait => portrait.PlayAnimation("Idle2", true, false));
        accessor.Portrait_Background.spriteName = string.Format("ClassBackColorBG0{0}", pageIndex + 1);
        // At most one of the three aura effects is on, chosen by element; any other element shows
        // none.
        accessor.Portrait_AuraFxs_Element2.SetActive(characterData.Element == CharacterElement.Fire);
        accessor.Portrait_AuraFxs_Element3.SetActive(characterData.Element == CharacterElement.Nature);
        accessor.Portrait_AuraFxs_Element4.SetActive(characterData.Element == CharacterElement.Earth);

        accessor.Character_Name.text = characterData.Name;
        UiUtility.SetStarGradeInfoLeft(
            accessor.Character_Stars,
            accessor.Character_StarTemplate.gameObject,
            characterData.Grade, 30f);
        accessor.Character_Message.text = GetCharacterMessage(pageIndex);

        accessor.ClassElementIcon.SetIcon(characterData.Class, characterData.SubClass, characterData.Element);
        accessor.ElementClassLabel.text = characterData.Element.ToColoredLocaleString() + characterData.GetClassString();
        accessor.AttackTypeLabel.text = GetAttackTypeMessage(pageIndex);
        accessor.AttackTypeSprite.spriteName = string.Format("CharacterAttackIcon{0}", pageIndex + 1);

        accessor.Skill_Icon.spriteName = string.Format("SkillIconSmall_{0}", characterData.ActiveSkillId);
        accessor.Skill_Name.text = characterData.ActiveSkill.Name;
    }

    /// <summary>
    /// Keeps the highlight and arrows in step with the page. Page 0 hides the left arrow and page 2
    /// hides the right one.
    /// </summary>
    private void OnPageChanged(int pageIndex, GameObject page)
    {
        _selectedCharacter = pageIndex;

        for (var i = 0; i < 3; ++i)
            _characters[i].Select.gameObject.SetActive(i == _selectedCharacter);

        LeftArrow.gameObject.SetActive(pageIndex > 0);
        RightArrow.gameObject.SetActive(pageIndex < 2);
    }

    /// <summary>
    /// Creates three icons 135 units apart on x (0, 135, 270). Each one stores its index as a bound
    /// parameter, which OnIconButtonClick reads back as the target page.
    /// </summary>
    private void ShowCharacters()
    {
        for (var i = 0; i < 3; ++i)
        {
            var instance = NGUITools.AddChild(Characters, ChacracterTemplate.gameObject);
            instance.SetActive(true);
            instance.transform.localPosition = new Vector3((135 * i), 0f, 0f);

            var characterAccessor = instance.GetComponent<CreateCharacterAccessor>();

            var initial = GameRule.Data.CharacterInitials[i][0];
            var characterData = Character.Table[initial];

            characterAccessor.Name.text = characterData.GetClassString();
            characterAccessor.Icon.spriteName = string.Format("CharacterIcon{0}", i + 1);

            characterAccessor.Select.SetActive(false);

            Utility.SetBoundParameter(characterAccessor.gameObject, i);
            Utility.BindOnClick(characterAccessor.gameObject, OnIconButtonClick);

            _characters.Add(characterAccessor);
        }

        // The page count must match the three icons and the three cases in the message switches.
        PageControl.SetPageSize(3);
        PageControl.SetPage(0);
    }

    /// <summary>
    /// Colour-wraps the text in NGUI [rrggbb]...[-] markup per page. An index outside 0 to 2 yields
    /// an empty string.
    /// </summary>
    private string GetCharacterMessage(int index)
    {
        switch (index)
        {
            case 0:
                return "[e5a948]" + Nls.Str("슬슬 출발해 볼까? 사냥할 시간이야.") + "[-]";
            case 1:
                return "[d3ef50]" + Nls.Str("조심해요. 화살에는 눈이 없으니까!") + "[-]";
            case 2:
                return "[8bdbec]" + Nls.Str("혹시 아세요? 물로 맞아도 아프다는 거.") + "[-]";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same per-page colours as GetCharacterMessage; an index outside 0 to 2 yields an
    /// empty string.
    /// </summary>
    private string GetAttackTypeMessage(int index)
    {
        switch (index)
        {
            case 0:
                return "[e5a948]" + Nls.Str("정면으로 총알을 연사합니다.\n정확도 높은 공격이 가능합니다.") + "[-]";
            case 1:
                return "[d3ef50]" + Nls.Str("방사형으로 화살을 발사합니다.\n공격이 닿는 범위가 넓습니다.") + "[-]";
            case 2:
                return "[8bdbec]" + Nls.Str("폭발하는 마법구를 발사합니다.\n한번에 여러 적을 타격합니다.") + "[-]";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// MoveToPage takes a relative offset; the guard stops stepping below page 0.
    /// </summary>
    public void OnLeftButtonClick()
    {
        if (_selectedCharacter <= 0)
            return;

        PageControl.MoveToPage(-1);
    }

    public void OnRightButtonClick()
    {
        if (_selectedCharacter >= 2)
            return;

        PageControl.MoveToPage(1);
    }

    /// <summary>
    /// Converts the absolute icon index into a relative move. From page 2, clicking icon 0 calls
    /// MoveToPage(-2).
    /// </summary>
    public void OnIconButtonClick(GameObject sender)
    {
        var characterIndex = (int)UIEventListener.Get(sender).parameter;
        PageControl.MoveToPage(characterIndex - _selectedCharacter);
    }

    public void OnCreateButtonClick()
    {
        ShowCreateDialog();
    }

    /// <summary>
    /// Returns silently while a request is in flight or after creation. A null result from the
    /// dialog means it was dismissed without a name, and nothing is sent.
    /// </summary>
    private void ShowCreateDialog()
    {
        if (G.IsChannelBusy || _createDone)
            return;

        var handle = UiManager.ShowModalRoot<CreateNameDialog>(
            null, global::UiManager.ShowModalOption.BlackCurtain);

        handle.Hidden = (dialog, param) =>
        {
            var name = (string)param;
            if (name == null)
                return;

            StartCoroutine(ProcessCharacter(name, _selectedCharacter));
        };
    }

    /// <summary>
    /// Runs three online phases in order: create the user, register auth, then set up chat, photo,
    /// friends, festivals, achievements and leaderboard. After that it loads MainScene. When G.Comm
    /// is null, every network phase is skipped and only the scene load runs.
    /// </summary>
    private IEnumerator ProcessCharacter(string userName, int idx)
    {
        if (G.Comm != null)
        {
            // 아이디 생성
            var call = new Communicator.Call(new PqCreateUser
            {
                Name = userName,
                CharacterInitialId = idx + 1,
                UserConfigFlag = GetInitialConfigFlag(),
            });
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

            // A missing reply or user context reopens the name dialog so the player can retry.
            // _createDone stays false, which lets the dialog open.
            var reply = (PrCreateUser)call.Reply.Message;
            if (reply == null || reply.UserContext == null)
            {
                ShowCreateDialog();
                yield break;
            }

            // Applied before any later step reads G.Uc or G.MainContext.
            G.ApplyUserContextSnapshot(reply.UserContext);

            G.ChatManager.JoinChannel();

            // A sequence id other than None is reset to Start; None is left as is.
            if (G.MainContext.TutorialSequenceId != TutorialSequenceId.None)
            {
                G.MainContext.TutorialSequenceId = TutorialSequenceId.Start;
            }

            G.UpdateDeveloperMode();

            G.MobileAppTracker.SendEventCreateUser();

            // Apply push cyclus data.
            G.NudgeManager.Parameter.NotifyUserContext(G.Uc);
        }

        // Also set when offline, so the dialog cannot be reopened while the scene loads.
        _createDone = true;

        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqRegisterAuth
            {
                AuthType = AuthType.TencentWeiyun,
                AuthToken = G.SocialPlatformManager.GetAuthToken(AuthType.TencentWeiyun),
                AuthMap = G.SocialPlatformManager.AuthMap,
            });
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

            // The sign-in bonus list is stored only for reply code 1 with a message. Any other
            // result leaves it unchanged, and the flow continues either way.
            if (call.Reply != null && call.Reply.Code == 1 && call.Reply.Message != null)
            {
                var reply = (PrRegisterAuth)call.Reply.Message;
                G.MainContext.FirstSignInBonusList = reply.FirstSignInBonusList;
            }
        }

        if (G.Comm != null)
        {
            // 게임 시작시 속한 길드의 채팅 채널에 참가합니다.
            yield return StartCoroutine(G.ChatManager.ProcessJoinChannels());

            yield return StartCoroutine(ProfilePhotoTaskProcessor.ProcessUpdatePhotoUrlIfChanged(false));

            // 다음에 다시 체크하지 않도록 한다.
            G.AuthPhotoUrl = G.SocialPlatformManager.GetPhotoUrl();

            // 개발자 권한과 튜토리얼 시퀀스가 끊겼다고 판정되면 튜토리얼 완료를 보냄
            if (G.Uc.User.Permission == UserPermission.Developer &&
                G.Uc.User.Tutorial == GameCommon.Model.UserTutorial.None &&
                G.MainContext.TutorialSequenceId == TutorialSequenceId.None)
            {
                var call = new Communicator.Call(new PqDevSetTutorialComplete());
                yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
            }

            // facebook 친구 리스트를 얻어온다.
            if (G.SocialPlatformManager.IsAuthenticated(AuthType.Facebook))
            {
                yield return StartCoroutine(LoginTaskProcessor.DoGetAuthFriendList(this));
                yield return StartCoroutine(LoginTaskProcessor.ProcessTakeFacebookFriendsReward(this));
            }

            // A newly created user starts with empty friend-request lists, empty post-count and
            // raid dictionaries, and festival trigger flags from the festival manager.
            G.FriendRequest = new FriendRequestData()
            {
                SentRequests = new List<FriendRequestData.FriendRequest>(),
                ReceivedRequests = new List<FriendRequestData.FriendRequest>()
            };
            G.ExpiredPostCountByCapacity = new Dictionary<int, int>();

            if (FestivalManager.Instance.VisitContext.GetFestival(G.Uc) != null)
            {
                G.MainContext.FestivalVisitTriggered = true;
            }

            if (FestivalManager.Instance.UserSupport.GetFestivals(G.Uc).Any())
            {
                G.MainContext.FestivalNewUserSupportTriggered = true;
            }

            G.CheckFestivalCustomVisit();

            // 업적업무 초기화
            LoginTaskProcessor.InitAchievements();

            // 리더보드에 Submit
            LeaderBoardTaskProcessor.SubmitAttackPowerScore();

            G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();
        }

        Debug.Log("LoadLevelAsync(\"MainScene\")");
        // Loading starts at once, but the coroutine waits at least 0.5 s before awaiting
        // completion.
        var ret = Application.LoadLevelAsync("MainScene");

        yield return new WaitForSeconds(0.5f);
        yield return ret;
        Debug.Log("LoadLevelAsync(\"MainScene\") done");
    }

    /// <summary>
    /// Music, sound and screen-always-on come from G.Config. Both push flags default to on when
    /// their PlayerPrefs keys are absent (default 1). Vibration, block and asking flags are always
    /// set.
    /// </summary>
    private UserConfigFlag GetInitialConfigFlag()
    {
        var sigendPush = PlayerPrefs.GetInt("PushSigned_Receive", 1) == 1;
        var sigendPushNight = PlayerPrefs.GetInt("PushSigned_ReceiveNight", 1) == 1;

        return
            (G.Config.Music ? UserConfigFlag.MusicOn : UserConfigFlag.None) |
            (G.Config.Sound ? UserConfigFlag.SoundOn : UserConfigFlag.None) |
            (G.Config.ScreenAlways ? UserConfigFlag.SleepOff : UserConfigFlag.None) |
            UserConfigFlag.VibrationOn |

            (sigendPush ? UserConfigFlag.PushOn : UserConfigFlag.None) |
            (sigendPushNight ? UserConfigFlag.PushNightOn : UserConfigFlag.None) |

            UserConfigFlag.BlockRequest |
            UserConfigFlag.BlockWhisper |
            UserConfigFlag.RequestAsking |
            UserConfigFlag.WhisperAsking;
    }
}
