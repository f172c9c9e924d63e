/*
 * Drives the login scene as a chain of coroutines. On Start it clears per-session login data,
 * wires widget clicks according to build settings and starts the permission check. Control then
 * runs through the permission request, a one-time splash intro and the agreement dialogs, and then
 * starts a localization download and the patch side by side. A successful patch starts the session
 * timer, shows the game title and authenticates automatically or by button. A touch then loads
 * game data, logs in and loads the next scene behind a progress bar; _isPatchBusy and _isLoginBusy
 * stop overlapping runs, and most failures return to ProcessIntro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Common.Logging;

using Core;
using Core.Utility;

using GameCommon.Data;

using Newtonsoft.Json.Linq;

/// <summary>
/// LoginScene의 최상위 클래스.<br/>
/// 게임 시작과 관련된 일을 하며, 로그인 화면을 퍼블리셔 사이트처럼 보여준다.<br/>
/// 이곳에서는 Resources.Load 또는 Resource.LoadAsync가 허용된다.
/// </summary>
public class LoginScene : SceneObject
{
    #region Fields

    /// <summary>
    /// 뷰 인터페이스.
    /// </summary>
    public LoginSceneAccessor Accessor;

    /// <summary>
    /// Set while ProcessPatch runs, so a second pass through ProcessIntro cannot start an
    /// overlapping patch; cleared in Start and when the patch coroutine ends.
    /// </summary>
    private bool _isPatchBusy;
    /// <summary>
    /// Set while any authentication or login coroutine runs. Every login button handler and the
    /// touch handler return early while it is true, and the touch prompt stays hidden.
    /// </summary>
    private bool _isLoginBusy;
    /// <summary>
    /// Caches the outcome of ProcessLoadData; it is reset after each successful patch, so the next
    /// login reloads settings, tips and audio.
    /// </summary>
    private bool _isDataLoaded;
    /// <summary>
    /// Set by ProcessLoadLoginProgressImages once the four progress bar textures are in place; it
    /// gates both the touch prompt and the touch handler.
    /// </summary>
    private bool _isProgressBarImagesLoaded;

    /// <summary>
    /// Started after each successful patch. Once it is no longer active, showing the title or
    /// touching the screen shows the session-expired message and restarts the intro instead of
    /// logging in.
    /// </summary>
    private ActiveTimer _restartIntroTimer;

    #endregion

    #region Unity Event Functions

    protected void Awake()
    {
        this.OnActive();
    }

    protected void Start()
    {
        // GameFramework-> Awake, Start 해야함
        this.OnStart();

        _isPatchBusy = false;
        _isLoginBusy = false;

        // Clears the previous session's user and authentication data, so returning to this scene
        // after a logout or an error starts unauthenticated.
        G.Uid = 0;
        G.Uc = null;
        G.AuthFriendMap = null; 
        G.SocialPlatformManager.AuthMap = null;
        G.UiNoticeManager.Reset();
        G.UserDigestCache.Clear();

        _restartIntroTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);

        Utility.BindOnClick(this.Accessor.TouchHere_Accessor.gameObject, this.OnTouchHereWidgetClick);

        // Is433Target builds hide the developer, server, login and locale panels and take the
        // endpoint straight from the build's server name, ignoring any server saved in
        // PlayerPrefs.
        if (BuildSetting.Is433Target)
        {
            this.Accessor.DevPanelWidget.gameObject.SetActive(false);

            this.SetServerEndPoint(BuildSetting.ServerName);

            this.Accessor.ServerPanelWidget.gameObject.SetActive(false);
            this.Accessor.ServerPanelLabel.text = string.Empty;

            this.Accessor.LoginPanelWidget.gameObject.SetActive(false);
            this.Accessor.LocalePanelWidget.gameObject.SetActive(false);
        }
        else
        {
            Utility.BindOnClick(this.Accessor.DevPanelWidget.gameObject, this.OnDevPanelWidgetClick);

            // Passing null makes SetServerEndPoint restore the server last chosen in the server
            // dialog, falling back to the build's server name.
            this.SetServerEndPoint(null);

            Utility.BindOnClick(this.Accessor.ServerPanelWidget.gameObject, this.OnServerPanelWidgetClick);
            this.Accessor.ServerPanelLabel.text = G.ServerEndPoint.Name;

            Utility.BindOnClick(this.Accessor.LoginPanelWidget.gameObject, this.OnLoginPanelWidgetClick);
            Utility.BindOnClick(this.Accessor.LocalePanelWidget.gameObject, this.OnLocalePanelWidgetClick);

            Utility.BindOnClick(this.Accessor.SkipLoginWidget.gameObject, this.OnSkipLoginWidgetClick);

            // The dev and server panels stay visible only for an empty target, the Hot, Daily or
            // U5 targets, or a target starting with "Local."; any other target hides them after
            // their clicks are bound.
            var allowToShow = BuildSetting.Target == string.Empty ||
                              BuildSetting.Target == "Hot" ||
                              BuildSetting.Target == "Daily" ||
                              BuildSetting.Target == "U5" ||
                              BuildSetting.Target.StartsWith("Local.");
            if (!allowToShow)
            {
                this.Accessor.DevPanelWidget.gameObject.SetActive(false);
                this.Accessor.ServerPanelWidget.gameObject.SetActive(false);
            }
        }

        if (!BuildSetting.Is433Target)
        {
            // Each platform button shows only on its matching OS and for one specific bundle id;
            // the Facebook button needs only the bundle id.
            Utility.BindOnClick(this.Accessor.LoginButton_GooglePlus, this.OnGooglePlusLoginButtonClick);
            this.Accessor.LoginButton_GooglePlus.gameObject.SetActive(CommonConst.OsType == OsType.Android &&
                                                                      BuildSetting.BundleId == "com.example.dfs4kr");

            Utility.BindOnClick(this.Accessor.LoginButton_GameCenter, this.OnGameCenterLoginButtonClick);
            this.Accessor.LoginButton_GameCenter.gameObject.SetActive(CommonConst.OsType == OsType.IPhonePlayer &&
                                                                      BuildSetting.BundleId == "com.example.dfs4kr");

            Utility.BindOnClick(this.Accessor.LoginButton_Facebook, this.OnFacebookLoginButtonClick);
            this.Accessor.LoginButton_Facebook.gameObject.SetActive(BuildSetting.BundleId == "com.example.dfs4kr");

            Utility.BindOnClick(this.Accessor.LoginButton_Guest, this.OnGuestLoginButtonClick);
            // The guest button shows on iPhone for any target, and elsewhere only for an empty,
            // Hot or Daily target.
            this.Accessor.LoginButton_Guest.gameObject.SetActive(CommonConst.OsType == OsType.IPhonePlayer ||
                                                                 BuildSetting.Target == string.Empty ||
                                                                 BuildSetting.Target == "Hot" ||
                                                                 BuildSetting.Target == "Daily");
        }

        Utility.BindOnClick(this.Accessor.LogoutButton, this.OnLogoutButtonClick);

        // The activity logger is set up only while no auth token is held and it is not yet
        // initialised, so later returns to this scene do not log the Intro screen again.
        if (string.IsNullOrEmpty(G.AuthToken) && G.ActivityLogger.Initialized == false)
        {
            G.ActivityLogger.Init(G.ApplicationComponent);
            G.ActivityLogger.LogScreen("Intro");
        }

        // Everything after Start continues from this coroutine: permissions, then the intro, then
        // patching and login.
        StartCoroutine(this.ProcessGrantPermissions());
    }

    protected void Update()
    {
        this.OnUpdate();

        // The Escape key is also what Unity reports for the Android back button.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            this.OnEscapeButtonClick();
        }
    }

    #endregion

    #region Event Functions

    private void OnEscapeButtonClick()
    {
        // Back input is dropped while G reports a busy channel. Otherwise the topmost modal
        // receives it, and the quit question appears only when no modal is open.
        if (G.IsChannelBusy)
        {
            return;
        }

        var lastModalHandle = G.UiManager.GetLastModalHandle();
        if (lastModalHandle != null)
        {
            lastModalHandle.Dialog.OnBackButtonClick();
        }
        else
        {
            StartCoroutine(ProcessQuitDialog());
        }
    }

    IEnumerator ProcessQuitDialog()
    {
        var quitDialog = UiMessageBox.ShowQuestionBox(
            Nls.Str("게임을 종료하시겠습니까?"),
            Nls.Str("종료"),
            UiMessageBox.QuestionType.YesNo,
            null,
            null);
        // Raising the panel depth draws the quit question above the other NGUI panels on this
        // screen.
        quitDialog.Dialog.gameObject.GetComponent<UIPanel>().depth = 12000;
        yield return StartCoroutine(quitDialog.WaitForHide());

        // ReturnValue can be null when the box closes without an answer; only an explicit Yes
        // quits.
        if (quitDialog.ReturnValue != null && (UiMessageBox.QuestionResult)quitDialog.ReturnValue == UiMessageBox.QuestionResult.Yes)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// 배경 빼고 다 끄자.
    /// </summary>
    public void ResetLayout()
    {
        this.Accessor.Background.gameObject.SetActive(true);
        this.Accessor.Widgets.SetActive(false);
        this.Accessor.Intro.SetActive(false);
        this.Accessor.LoginButton.SetActive(false);
        this.Accessor.TouchHere.SetActive(false);
        this.Accessor.StartLoading.SetActive(false);
        this.Accessor.TouchBlocker.SetActive(false);
        // The version indicator also stays on here; ProcessIntroInternal hides it again for the
        // splash.
        this.Accessor.VersionIndicator.gameObject.SetActive(true);
    }

    private void OnDevPanelWidgetClick(GameObject sender)
    {
        G.UiManager.ShowModalRoot<StartDevPanel>(null, UiManager.ShowModalOption.BlackCurtain);
    }

    private void OnServerPanelWidgetClick(GameObject sender)
    {
        // The dialog receives the current endpoint name. A null or empty return leaves the
        // endpoint unchanged; a name is applied, shown on the panel and saved under
        // LastSelectedServer for the next Start.
        G.UiManager.ShowModalRoot<ServerDialog>(G.ServerEndPoint.Name, UiManager.ShowModalOption.BlackCurtain)
                  .Hidden += (dialog, returnValue) =>
                  {
                      var endPointName = (string)returnValue;
                      if (!string.IsNullOrEmpty(endPointName))
                      {
                          this.SetServerEndPoint(endPointName);
                          this.Accessor.ServerPanelLabel.text = endPointName;
                          PlayerPrefs.SetString("LastSelectedServer", endPointName);
                      }
                  };
    }

    private void SetServerEndPoint(string endPointName)
    {
        // Null or empty input falls back first to the saved server and then to
        // BuildSetting.ServerName; a non-empty name is used as given.
        if (string.IsNullOrEmpty(endPointName))
        {
            var lastSelectedServerName = PlayerPrefs.GetString("LastSelectedServer");
            endPointName = string.IsNullOrEmpty(lastSelectedServerName)
                               ? BuildSetting.ServerName
                               : lastSelectedServerName;
        }

        G.ServerEndPoint = new ServerEndPointData(endPointName);
    }

    private IEnumerator ProcessGrantPermissions()
    {
        // 인트로
        // 퍼미션 다이얼로그
        // 권한 있으면
        // 권한없으면
        var haveToShowPermissionDialog = PlayerPrefs.GetInt("PermissionDialog", 0) == 0;
        // The PermissionDialog flag is set once the request completes, whatever the user grants.
        // The dialog therefore appears at most once per saved preferences, even if permissions are
        // still missing later.
        if (haveToShowPermissionDialog)
        {
            // The dialog is shown only when at least one of the three permissions is missing. The
            // title background loads first so the modal has a backdrop.
            if (!PermissionGranter.IsGranted(PermissionGranter.GET_ACCOUNTS) ||
                !PermissionGranter.IsGranted(PermissionGranter.READ_PHONE_STATE) ||
                !PermissionGranter.IsGranted(PermissionGranter.WRITE_EXTERNAL_STORAGE))
            {
                this.ResetLayout();
                this.Accessor.GameTitle_Background.gameObject.SetActive(true);
                yield return StartCoroutine(
                    G.ResourceManager.ProcessLoadTexture2DAndSet(
                        this.Accessor.GameTitle_Background, "GameTitle/Texture/Background", false));

                var dlg = G.UiManager.ShowModalRoot<PermissionDialog>(null, UiManager.ShowModalOption.BlackCurtain);
                yield return StartCoroutine(dlg.WaitForHide());

                // All three permissions go into one request as a single pipe-separated string.
                yield return StartCoroutine(this.ProcessGrantPermission(PermissionGranter.GET_ACCOUNTS + "|" + PermissionGranter.READ_PHONE_STATE + "|" + PermissionGranter.WRITE_EXTERNAL_STORAGE));

                PlayerPrefs.SetInt("PermissionDialog", 1);
            }
        }

        yield return StartCoroutine(this.ProcessIntro());
    }
    
    /// <summary>
    /// Null while a permission request is pending. PermissionRequestCallback stores the granted
    /// count, which ends the wait loop in ProcessGrantPermission.
    /// </summary>
    private int? _permissionGranted = null;

    private IEnumerator ProcessGrantPermission(string permission)
    {
        // Reset before subscribing, so a count left from an earlier request cannot end this wait
        // at once.
        _permissionGranted = null;

        PermissionGranter.Instance.PermissionRequestCallback += PermissionRequestCallback;
        PermissionGranter.GrantPermission(permission);

        while (!_permissionGranted.HasValue)
        {
            yield return null;
        }
    }

    private void PermissionRequestCallback(int grantedCount)
    {
        _permissionGranted = grantedCount;

        // The handler removes itself, so a later request's callback does not reach it twice.
        PermissionGranter.Instance.PermissionRequestCallback -= PermissionRequestCallback;
    }

    /// <summary>
    /// Static, so it outlives this scene instance. The splash plays on the first pass through
    /// ProcessIntro in a run; later passes after a logout, an error or session expiry go straight
    /// to the title.
    /// </summary>
    private static bool _isIntroShown;

    private IEnumerator ProcessIntro()
    {
        if (_isIntroShown == false)
        {
            _isIntroShown = true;

            yield return this.StartCoroutine(ProcessIntroInternal());
        }

        // 게임 타이틀 처리 부분.
        var uiRootFit = NGUITools.FindInParents<UIRootFit>(this.Accessor.gameObject);
        if (uiRootFit != null)
        {
            uiRootFit.LetterBoxVerticalFillMode = UIRootFit.LetterBoxFillType.Texture;
        }

        this.Accessor.Intro.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        // Started before the one-time init to keep the screen up for at least 0.5 seconds. If init
        // takes 0.2 seconds, the remaining time is waited out below; if init takes longer, there
        // is no extra wait.
        var shortTimer = new ActiveTimer(TimerUpdateType.Update, 0.5f);

        yield return StartCoroutine(this.ProcessInitOnceInGame());

        if (shortTimer.Active)
        {
            yield return new WaitForSeconds(shortTimer.RemainTime);
        }

        // A communication error left by an earlier failure is shown once and then cleared, so it
        // does not reappear on the next intro pass.
        if (!string.IsNullOrEmpty(G.CommErrorMessage))
        {
            var dlg = UiMessageBox.ShowMessageBox(G.CommErrorMessage, Nls.Str("오류"), null);
            yield return this.StartCoroutine(dlg.WaitForHide());

            G.CommErrorMessage = null;
        }

        // Both agreement steps finish first. Localization download and patching then start side by
        // side and are not awaited.
        yield return this.StartCoroutine(this.ProcessShowAgreement());
        yield return this.StartCoroutine(this.ProcessShowPushAgreement());

        this.StartCoroutine(this.ProcessDownloadLocalization());
        this.StartCoroutine(this.ProcessPatch());
    }

    /// <summary>
    /// Shows the platform splash for 1 second, then alternates the two publisher textures at
    /// 0.5-second steps: steps 0, 2 and 4 show the first and steps 1 and 3 the second, about 3.5
    /// seconds in total.
    /// </summary>
    private IEnumerator ProcessIntroInternal()
    {
        this.ResetLayout();

        this.Accessor.GameTitle.SetActive(false);
        this.Accessor.Intro.SetActive(true);
        this.Accessor.VersionIndicator.gameObject.SetActive(false);

        this.Accessor.Intro_Platform.SetActive(true);
        this.Accessor.Intro_Publisher.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        this.Accessor.Intro_Platform.SetActive(false);
        this.Accessor.Intro_Publisher.SetActive(true);

        for (var i = 0; i < 5; i++)
        {
            // 플랫폼별 인트로 화면
            this.Accessor.Intro_Publisher_Texture1.alpha = ((i % 2 == 0) ? 1 : 0);
            this.Accessor.Intro_Publisher_Texture2.alpha = ((i % 2 == 0) ? 0 : 1);

            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator ProcessInitOnceInGame()
    {
        // A non-null GameSettings means settings and the loading screen manager were already
        // initialised in this run, so both are skipped.
        if (G.GameSettings != null)
        {
            yield break; // 이미 초기화 했음, 스킵~
        }

        G.LoadGameSettings();

        G.LoadingScreenManager.Init();
    }

    private IEnumerator ProcessDownloadLocalization()
    {
        // DFS 후속 프로젝트들.. 로컬라이징
        // DFS는 GameSetting에서 로딩
        if (BuildSetting.IsPublicTarget)
        {
            yield break;
        }

        if (!LocalizationManager.UseDownloadLocalization)
        {
            yield break;
        }

        yield return this.StartCoroutine(LocalizationManager.ProcessDownloadLocalizationData("http://localization.example:5398/L"));
        if (LocalizationManager.DownloadedAvailable)
        {
            LocalizationManager.LoadString();
        }
    }

    private IEnumerator ProcessPatch()
    {
        if (_isPatchBusy)
        {
            yield break;   
        }

        _isPatchBusy = true;

        yield return this.StartCoroutine(ProcessPatchInternal());

        _isPatchBusy = false;
    }

    private IEnumerator ProcessPatchInternal()
    {
        this.ResetLayout();

        // The opening music starts only if it is not already playing, so a retried intro does not
        // restart the track.
        var openingBgm = this.Accessor.Sound_Opening.GetComponent<AudioSource>();
        if (openingBgm.isPlaying == false)
        {
            this.StartCoroutine(ProcessPlayMusic(openingBgm, 0.7f));
        }

        // 패치 처리
        using (var patchManager = new PatchManager(this))
        {
            yield return StartCoroutine(patchManager.ProcessPatch());

            yield return new WaitForSeconds(0.5f);

            switch (patchManager.Status)
            {
                // Success marks asset bundles as current and reloads strings from the patched
                // data. AppUpdate quits the app, and any other status starts the intro again,
                // which retries the patch.
                case PatchStatusCode.Success:
                    AssetBundleLoader.IsAssetBundleUpToDated = true;
                    LocalizationManager.LoadString();
                    break;
                case PatchStatusCode.AppUpdate:
                    Application.Quit();
                    yield break;
                default:
                    this.StartCoroutine(this.ProcessIntro());
                    yield break;
            }
        }

        // Clearing both flags makes the next login reload its data and progress bar images after
        // every successful patch.
        _isDataLoaded = false;
        _isProgressBarImagesLoaded = false;

        _restartIntroTimer.Start(600);

        // 패치 여부를 확인해서 Login 화면에서 보여줄 것인가, 패치 화면을 보여줄 것인가 결정한다.
        this.StartCoroutine(this.ProcessSocialPlatformLogin());
    }

    private IEnumerator ProcessSocialPlatformLogin()
    {
        this.ResetLayout();

        // The title is shown before the timer check, so an expired session still shows the title
        // behind the expiry message.
        yield return StartCoroutine(ProcessShowGameTitle());

        if (!_restartIntroTimer.Active)
        {
            StartCoroutine(ProcessRestartIntro());
            yield break;
        }

        this.Accessor.Widgets.SetActive(true);

        // 로그인 시도
        var authTypeList = new List<AuthType> { AuthType.Guest };
        if ((!ServiceSetting.SuppressGooglePlayOnStart ||
             !string.IsNullOrEmpty(G.SocialPlatformManager.GetAuthToken(AuthType.Google_GooglePlus))) &&
            PermissionGranter.IsGranted(PermissionGranter.GET_ACCOUNTS))
        {
            authTypeList.Add(AuthType.Google_GooglePlus);
        }

        // Is433Target builds start authentication at once, with no login button. Other builds do
        // so only when AuthMap already has entries, adding each stored non-guest type; with no
        // entries they show the login button instead.
        if (BuildSetting.Is433Target)
        {
            _isLoginBusy = true;

            this.StartCoroutine(this.ProcessCheckAuth(authTypeList));
        }
        else
        {
            if (G.SocialPlatformManager.AuthMap == null || !G.SocialPlatformManager.AuthMap.Any())
            {
                // 이건 원래 타입과 관련없이 나오는 것으로
                // 인증 상태가 아니다
                this.Accessor.LoginButton.SetActive(true);
            }
            else
            {
                _isLoginBusy = true;

                // Guest is filtered out because it is already first in the list, so it is not
                // added twice.
                authTypeList.AddRange(G.SocialPlatformManager.AuthMap.Keys.Where(authType => authType != AuthType.Guest));

                this.StartCoroutine(this.ProcessCheckAuth(authTypeList));
            }
        }
    }

    private IEnumerator ProcessShowGameTitle()
    {
        this.Accessor.GameTitle.SetActive(false);
        this.Accessor.GameTitle_Others.SetActive(false);

        this.Accessor.GameTitle_Background.gameObject.SetActive(true);

        // 배경, Spine, 사운드 로드
        this.StartCoroutine(ProcessStopMusic(this.Accessor.Sound_Opening.GetComponent<AudioSource>(), 0.5f));
        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.GameTitle_Background, "GameTitle/Texture/Background", false));

        this.Accessor.GameTitle.SetActive(true);
        this.Accessor.GameTitle_LogoSpine.gameObject.SetActive(false);

        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadSpineModelAndSet(
                this.Accessor.GameTitle_LogoSpine, "GameTitle/Spine/Logo/ModelLogo", false));

        AudioSource gameTitleSound = null;
        if (G.Config.Sound)
        {
            gameTitleSound = this.Accessor.Sound_GameTitle.GetComponent<AudioSource>();
            gameTitleSound.Play();
        }

        this.Accessor.GameTitle_LogoSpine.gameObject.SetActive(true);
        // Clearing the tracks before queueing makes the logo play Appear once and then Loop on
        // track 0, even when the title is shown again.
        this.Accessor.GameTitle_LogoSpine.state.ClearTracks();
        this.Accessor.GameTitle_LogoSpine.state.AddAnimation(0, "Appear", false, 0);
        this.Accessor.GameTitle_LogoSpine.state.AddAnimation(0, "Loop", true, 0);

        // Both CI textures load in the background without being awaited, so they can appear after
        // the rest of the title.
        this.StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.GameTitle_CI_beldetix, "GameTitle/Texture/CI_beldetix", false));

        this.StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.GameTitle_CI_Belvivia, "GameTitle/Texture/CI_Belvivia", false));

        // Only Korean, Japanese, both Chinese and Thai locales show the global label. Thai uses
        // size 42. Japanese uses size 38, bold, a 1.2 vertical scale and spacing 1. The rest use
        // size 40, normal style, unit scale and spacing -1.
        var locale = LocaleCodeHelper.ToLocaleCode(LocalizationManager.GetLangKey());
        if (locale == LocaleCode.ko_KR ||
            locale == LocaleCode.ja_JP ||
            locale == LocaleCode.zh_CN ||
            locale == LocaleCode.zh_TW ||
            locale == LocaleCode.th_TH)
        {
            this.Accessor.GameTitle_Global.SetActive(true);
            this.Accessor.GameTitle_Global_Label.fontSize = locale == LocaleCode.th_TH ? 42 : 40;
            if (locale == LocaleCode.ja_JP)
            {
                this.Accessor.GameTitle_Global_Label.fontSize = 38;
                this.Accessor.GameTitle_Global_Label.fontStyle = FontStyle.Bold;
                this.Accessor.GameTitle_Global_Label.transform.localScale = Vector3.one + new Vector3(0, 0.2f);
                this.Accessor.GameTitle_Global_Label.spacingX = 1;
            }
            else
            {
                this.Accessor.GameTitle_Global_Label.fontStyle = FontStyle.Normal;
                this.Accessor.GameTitle_Global_Label.transform.localScale = Vector3.one;
                this.Accessor.GameTitle_Global_Label.spacingX = -1;
            }
        }
        else
        {
            this.Accessor.GameTitle_Global.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        this.Accessor.GameTitle_Others.SetActive(true);
        

        this.StartCoroutine(ProcessPlayMusic(this.Accessor.Sound_Opening.GetComponent<AudioSource>(), 0.7f));
    }

    /// <summary>
    /// Each step adds 1 / fadeInTime * 0.01 and waits 0.01 seconds. With fadeInTime 0.7 the step is
    /// about 0.0143, so about 70 steps reach full volume. Each wait lasts at least a frame, so at
    /// low frame rates the fade takes longer. Nothing happens while music is off in the config.
    /// </summary>
    private static IEnumerator ProcessPlayMusic(AudioSource audioSrc, float fadeInTime)
    {
        if (!G.Config.Music)
        {
            yield break;
        }

        audioSrc.volume = 0.0f;
        audioSrc.Play();

        // 사운드 음량 변경
        var unit = 1 / fadeInTime * 0.01f;
        while (audioSrc.volume < 1.0f)
        {
            audioSrc.volume += unit;
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// The step is the starting volume / fadeOutTime * 0.01. From volume 1 with fadeOutTime 0.5
    /// that is 0.02 per step, about 50 steps. AudioSource clamps volume at 0, which ends the loop,
    /// and a source already silent is stopped at once.
    /// </summary>
    private static IEnumerator ProcessStopMusic(AudioSource audioSrc, float fadeOutTime)
    {
        var unit = audioSrc.volume / fadeOutTime * 0.01f;
        while (audioSrc.volume > 0.0f)
        {
            audioSrc.volume -= unit;
            yield return new WaitForSeconds(0.01f);
        }

        audioSrc.Stop();
    }

    private IEnumerator ProcessShowAgreement()
    {
        // AgreementSigned is saved only when the dialog returns true, so a refusal or a close
        // without an answer shows the agreement again on the next intro pass.
        var agreementSigned = PlayerPrefs.GetInt("AgreementSigned", 0) != 0;
        if (agreementSigned)
        {
            yield break;
        }

        var handle = G.UiManager.ShowModalRoot<AgreementDialog>(
                         new AgreementDialog.Argument
                         {
                             Titles = new[] { Nls.Str("게임 이용 약관"), Nls.Str("개인정보 취급 방침") },
                             Infos = new[] { "Terms", "Privacy" }
                         },
                         UiManager.ShowModalOption.BlackCurtain);

        yield return StartCoroutine(handle.WaitForHide());

        if (handle.ReturnValue != null && (bool)handle.ReturnValue)
        {
            PlayerPrefs.SetInt("AgreementSigned", 1);
            PlayerPrefs.Save();
        }
    }

    private IEnumerator ProcessShowPushAgreement()
    {
        // Same pattern as the terms agreement, stored under PushSignedExt.
        var confirmPushAgreement = PlayerPrefs.GetInt("PushSignedExt", 0) != 0;
        if (confirmPushAgreement)
        {
            yield break;
        }

        var handle = G.UiManager.ShowModalRoot<PushAgreementDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        yield return StartCoroutine(handle.WaitForHide());

        if (handle.ReturnValue != null && (bool)handle.ReturnValue)
        {
            PlayerPrefs.SetInt("PushSignedExt", 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Widget 클릭에 의한 로그인 행위.
    /// </summary>
    private void OnSkipLoginWidgetClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        // Authenticates with Guest only.
        this.StartCoroutine(this.ProcessCheckAuth((new[] { AuthType.Guest }).AsEnumerable()));
    }

    /// <summary>
    /// 로그인 관련 Dialog 보여주기.
    /// </summary>
    private void OnLoginPanelWidgetClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        // LoginDialog_Hidden turns the dialog's return value into an auth type.
        G.UiManager.ShowModalRoot<LoginDialog>(null, UiManager.ShowModalOption.BlackCurtain).Hidden = this.LoginDialog_Hidden;
    }

    private void OnLocalePanelWidgetClick(GameObject sender)
    {
        G.UiManager.ShowModalRoot<LocaleDialog>(null, UiManager.ShowModalOption.BlackCurtain).Hidden += (dialog, retVal) =>
        {
            // True reinitialises localization, downloads strings when that mode is used and
            // reloads the font for the new locale; false changes nothing.
            var isLocaleSet = (bool)retVal;
            if (isLocaleSet)
            {
                LocalizationManager.Initialize();
                if (LocalizationManager.UseDownloadLocalization)
                {
                    this.StartCoroutine(this.ProcessDownloadLocalization());
                }
                this.StartCoroutine(LocalizationManager.ProcessLoadFont());
            }
        };
    }

    public void OnGooglePlusLoginButtonClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        // Guest is passed along with the platform type, because ProcessCheckAuth requires Guest to
        // be authenticated.
        this.StartCoroutine(this.ProcessCheckAuth((new[] { AuthType.Guest, AuthType.Google_GooglePlus }).AsEnumerable()));
    }

    public void OnGameCenterLoginButtonClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        this.StartCoroutine(
            this.ProcessCheckAuth((new[] { AuthType.Guest, AuthType.Apple_GameCenter }).AsEnumerable()));
    }

    public void OnFacebookLoginButtonClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        this.StartCoroutine(this.ProcessCheckAuth((new[] { AuthType.Guest, AuthType.Facebook }).AsEnumerable()));
    }

    public void OnGuestLoginButtonClick(GameObject sender)
    {
        if (_isLoginBusy)
        {
            return;
        }

        // Guest login runs only after the player answers Yes to the data-loss warning.
        var guestLoginAlert = Nls.Str("게스트 로그인 상태에서 게임 삭제, 디바이스 변경, 탈퇴 시 데이터가 삭제될 수 있습니다.") + "\n\n" + Nls.Str("게스트 로그인 할까요?");
        UiMessageBox.ShowQuestionBox(
            guestLoginAlert,
            Nls.Str("게스트 로그인"),
            UiMessageBox.QuestionType.YesNo,
            result =>
            {
                if (result == UiMessageBox.QuestionResult.Yes)
                {
                    this.StartCoroutine(this.ProcessCheckAuth((new[] { AuthType.Guest }).AsEnumerable()));
                }
            },
            null);
    }

    public void OnLogoutButtonClick(GameObject sender)
    {
        // Hiding TouchHere also ends ProcessWaitForTouchToLogin, whose loop exits once the object
        // is inactive.
        this.Accessor.TouchHere.gameObject.SetActive(false);
        this.Accessor.LogoutButton.gameObject.SetActive(false);

        this.StartCoroutine(this.ProcessLogout());
    }

    private IEnumerator ProcessLogout()
    {
        // A guest session is unregistered rather than logged out; in both cases the intro runs
        // again afterwards.
        if (G.SocialPlatformManager.AuthType == AuthType.Guest)
        {
            yield return StartCoroutine(G.SocialPlatformManager.ProcessUnregister());
        }
        else
        {
            yield return StartCoroutine(G.SocialPlatformManager.ProcessLogout());
        }

        StartCoroutine(ProcessIntro());
    }

    /// <summary>
    /// 로그인을 누르면 로그인해서 처리.
    /// </summary>
    private void LoginAndProceeed(AuthType type)
    {
        if (_restartIntroTimer.Active == false)
        {
            this.Accessor.Widgets.SetActive(false);
            this.StartCoroutine(this.ProcessRestartIntro());
            return;
        }

        _isLoginBusy = true;

        G.SocialPlatformManager.Login(
            type,
            result =>
            {
                if (result.IsSucceeded)
                {
                    this.StartCoroutine(this.ProcessWaitForTouchToLogin());                    
                }
                else if (type == AuthType.Device || type == AuthType.Guest)
                {
                    UiMessageBox.ShowMessageBox(Nls.Str("로그인 과정에서 오류가발생했습니다.") + "\n" + result.Error, Nls.Str("로그인"), null);
                }
                _isLoginBusy = false;
            });
    }

    private IEnumerator ProcessCheckAuth(IEnumerable<AuthType> authTypeList)
    {
        // Each exit path below clears the flag again; the three failure paths return to
        // ProcessIntro.
        _isLoginBusy = true;

        // 로그인 이전 데이터 로드
        var loadDone = ResourceManager.LoadGameData();
        if (loadDone == false)
        {
            G.Logger.WarnFormat("LoadGameData got error at ProcessCheckAuth");

            var message = Nls.Str("데이터 로딩에 실패하였습니다.") + "\n" + Nls.Str("앱을 다시 실행해주시기 바랍니다.");
            var dlg = UiMessageBox.ShowMessageBox(message, Nls.Str("알림"), _ => Application.Quit());
            yield return this.StartCoroutine(dlg.WaitForHide());

            this.Accessor.StartLoading.SetActive(false);

            _isLoginBusy = false;

            this.StartCoroutine(this.ProcessIntro());
            yield break;
        }

        // 로그인 진행
        var result = new LoginTaskProcessor.LoginTaskResult();
        yield return StartCoroutine(LoginTaskProcessor.ProcessConnect(this, result));
        if (result.IsSucceeded == false)
        {
            _isLoginBusy = false;

            this.StartCoroutine(this.ProcessIntro());
            yield break;
        }

        this.Accessor.StartLoading.SetActive(true);
        this.Accessor.StartLoading_LoadingBar.gameObject.SetActive(false);
        // The loading bar stays hidden while MultiAuthProcessor reports through the status label,
        // then is turned back on for the login step.
        yield return this.StartCoroutine(MultiAuthProcessor.ProcessCheckAuth(this, authTypeList, Accessor.StartLoading_StatusLabel));
        this.Accessor.StartLoading_LoadingBar.gameObject.SetActive(true);
        this.Accessor.StartLoading.SetActive(false);

        // Authentication counts as failed unless AuthMap has entries and Guest is authenticated.
        if (G.SocialPlatformManager.AuthMap == null || !G.SocialPlatformManager.AuthMap.Any() ||
            G.SocialPlatformManager.IsAuthenticated(AuthType.Guest) == false)
        {
            var dlg = UiMessageBox.ShowMessageBox(Nls.Str("로그인 과정에서 오류가발생했습니다."), Nls.Str("로그인"), null);
            yield return this.StartCoroutine(dlg.WaitForHide());

            _isLoginBusy = false; 
            this.StartCoroutine(this.ProcessIntro());
            yield break;
        }

        // When Guest is the only entry, the player is asked to link a platform account: Google on
        // Android, GameCenter on iPhone, Facebook elsewhere.
        if (G.SocialPlatformManager.AuthMap.All(auth => auth.Key == AuthType.Guest))
        {
            string platformName = CommonConst.OsType == OsType.Android ? "Google" :
                                  CommonConst.OsType == OsType.IPhonePlayer ? "GameCenter" : "Facebook";
            
            var warningDialog = UiMessageBox.ShowMessageBox(
                Nls.Format("{0} 계정에 로그인하여 게임 내에서 플레이했던 데이터를 안전하게 보존하세요.", platformName) +
                "\n\n" +
                Nls.Format("{0} 계정에 로그인을 하지 않으면 게임삭제, 디바이스 변경, 탈퇴 시에 데이터가 삭제될 수 있습니다.", platformName),
                Nls.Str("경고"),
                null);
            yield return StartCoroutine(warningDialog.WaitForHide());
        }

        // Busy is cleared before the prompt appears, so the touch handler accepts input.
        _isLoginBusy = false;

        yield return StartCoroutine(this.ProcessWaitForTouchToLogin());
    }

    private IEnumerator ProcessWaitForTouchToLogin()
    {
        this.ResetLayout();

        // The images load in a separate coroutine that is polled each frame; the prompt appears
        // only after they are done.
        this.StartCoroutine(ProcessLoadLoginProgressImages());

        while (!_isProgressBarImagesLoaded)
        {
            yield return null;
        }

        this.Accessor.TouchHere.SetActive(true);

        if (!BuildSetting.Is433Target)
        {
            this.Accessor.LogoutButton.gameObject.SetActive(true);
        }

        const int intervalSeconds = 1;
        var count = 0;

        while (count < 1000000)
        {
            // Blinks once per second: visible on even counts, hidden on odd ones and hidden
            // throughout while a login is busy. The loop ends when TouchHere is deactivated or
            // after 1000000 ticks.
            this.Accessor.TouchHere.GetComponent<UIWidget>().alpha = ((count % 2 == 1) || _isLoginBusy) ? 0 : 1;

            yield return new WaitForSeconds(intervalSeconds);

            if (!this.Accessor.TouchHere.gameObject.activeSelf)
            {
                yield break;
            }

            ++count;
        }
    }

    private IEnumerator ProcessLoadLoginProgressImages()
    {
        if (_isProgressBarImagesLoaded)
        {
            yield break;
        }

        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.StartLoading_LoadingBar_Foreground, "LoginProgressImage/ProgressBar_Foreground", false));

        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.StartLoading_LoadingBar_Tank, "LoginProgressImage/ProgressBar_Tank", false));

        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.StartLoading_LoadingBar_Background, "LoginProgressImage/ProgressBar_Background", false));

        yield return StartCoroutine(
            G.ResourceManager.ProcessLoadTexture2DAndSet(
                this.Accessor.StartLoading_StatusLabel_Background, "LoginProgressImage/ProgressBar_LabelBackground", false));

        _isProgressBarImagesLoaded = true;
    }

    private void OnTouchHereWidgetClick(GameObject sender)
    {
        G.Logger.Trace("OnTouchHereWidgetClick");

        if (_isLoginBusy || !_isProgressBarImagesLoaded)
        {
            return;
        }

        if (_restartIntroTimer.Active == false)
        {
            this.Accessor.TouchHere.SetActive(false);

            this.StartCoroutine(this.ProcessRestartIntro());
            return;
        }

        // Login uses the stored Guest token, which becomes G.AuthToken for ProcessLogin. Without a
        // token the touch is only logged, and the prompt stays.
        var authType = AuthType.Guest;
        var authToken = G.SocialPlatformManager.GetAuthToken(authType);

        if (authType == AuthType.None || string.IsNullOrEmpty(authToken))
        {
            G.Logger.ErrorFormat("No AuthType or AuthToken ({0}, {1})", authType, authToken);
            return;
        }
        
        G.AuthToken = authToken;
        this.StartCoroutine(this.ProcessLogin(authType));
    }

    IEnumerator ProcessRestartIntro()
    {
        var restartIntroAlert = Nls.Str("세션이 만료되었습니다.");
        var dlg = UiMessageBox.ShowMessageBox(restartIntroAlert, Nls.Str("알림"), null);
        yield return StartCoroutine(dlg.WaitForHide());

        StartCoroutine(ProcessIntro());
    }

    private IEnumerator ProcessLogin(AuthType type)
    {
        if (_isLoginBusy)
        {
            yield break;
        }

        _isLoginBusy = true;

        // Hides the prompt before the blink loop's next tick, and clears the loading bar and
        // label.
        this.Accessor.TouchHere.GetComponent<UIWidget>().alpha = 0;

        this.Accessor.StartLoading_LoadingBar.value = 0.0f;
        this.Accessor.StartLoading_StatusLabel.text = string.Empty;
        this.Accessor.StartLoading.SetActive(true);

        // 각 패치, 인증 처리를 모두 완료했는지 확인
        yield return this.StartCoroutine(this.ProcessLoadData());

        // _isDataLoaded stays false when GameSettings could not be loaded; the message box's
        // callback then quits the app.
        if (_isDataLoaded == false)
        {
            G.Logger.WarnFormat("ProcessLoadData got error at ProcessLogin");

            var message = Nls.Str("데이터 로딩에 실패하였습니다.") + "\n" + Nls.Str("앱을 다시 실행해주시기 바랍니다.");
            var dlg = UiMessageBox.ShowMessageBox(message, Nls.Str("알림"), _ => Application.Quit());
            yield return this.StartCoroutine(dlg.WaitForHide());

            this.Accessor.StartLoading.SetActive(false);
            _isLoginBusy = false;
            yield break;
        }

        // 스타트!!!!
        yield return this.StartCoroutine(
            this.ProcessUpdateLoadingStatus(0.0f, G.GameSettings.LoginLoadingMessages[1]));

        var result = new LoginTaskProcessor.LoginTaskResult();
        yield return StartCoroutine(LoginTaskProcessor.ProcessLogin(this, result, type));

        // 여기까지 오면 이미지 Sliding이 멈췄다가 100% 표시후 넘어감.
        yield return StartCoroutine(this.ProcessUpdateLoadingStatus(1.0f));
        // Of the failure codes, only PendingWithdrawal (after unregistering) and LackSecurityKey
        // return to the intro. Other codes clear busy and leave the touch prompt running for
        // another try.
        if (result.IsSucceeded == false)
        {
            this.Accessor.StartLoading.SetActive(false);
            
            if (result.Code == ServiceErrorCode.PendingWithdrawal)
            {
                yield return StartCoroutine(G.SocialPlatformManager.ProcessUnregister());

                this.StartCoroutine(ProcessIntro());
            }

            if (result.Code == ServiceErrorCode.LackSecurityKey)
            {
                this.StartCoroutine(ProcessIntro());
            }

            _isLoginBusy = false;
            yield break;
        }

        yield return StartCoroutine(LocalizationManager.ProcessLoadFont());

        TutorialSequenceManager.InitTutorial();
        // Scene choice: GameScene when the tutorial sequence is IntroGame, else CreateScene when
        // G.Uc is null, else MainScene, which also starts a Main timing log.
        var targetScene = "MainScene";
        if (G.MainContext.TutorialSequenceId == TutorialSequenceId.IntroGame)
        {
            targetScene = "GameScene";
        }
        else if (G.Uc == null)
        {
            targetScene = "CreateScene";
        }

        if (targetScene == "MainScene")
        {
            G.ActivityLogger.StartLogTiming("Main", "Start");
        }

        yield return StartCoroutine(ProcessShowNextSceneLoading(targetScene));
    }

    private IEnumerator ProcessLoadData()
    {
        if (_isDataLoaded)
        {
            yield break;
        }

        // The two audio controller loads are collected as enumerators and run one at a time in the
        // loop below.
        var coroutines = new List<IEnumerator>
                             {
                                 G.ResourceManager.ProcessLoadAudioController("UI", true),
                                 G.ResourceManager.ProcessLoadAudioController("SFX_CutScene", true)
                             };
        var numCoroutine = coroutines.Count;

        G.LoadGameSettings();
        // A null GameSettings ends here with _isDataLoaded still false, and ProcessLogin reports
        // that as a loading failure.
        if (G.GameSettings == null)
        {
            yield break;
        }

        yield return this.StartCoroutine(this.ProcessUpdateLoadingStatus(0.0f, G.GameSettings.LoginLoadingMessages[0]));

        // 실제 수는 +3 차지..
        var progressUnit = 1.0f / (numCoroutine + 3);

        yield return StartCoroutine(ProcessUpdateLoadingStatus(progressUnit)); // 프로그레스

        // 팁 등록
        yield return StartCoroutine(ProcessUpdateLoadingStatus(progressUnit * 2)); // 프로그레스
        G.ChatManager.LoadTip();

        yield return StartCoroutine(ProcessUpdateLoadingStatus(progressUnit * 3));

        // 로딩스크린 필요한 데이터 RefreshData 등록
        G.LoadingScreenManager.RefreshData();

        for (var idx = 0; idx < numCoroutine; ++idx)
        {
            yield return StartCoroutine(coroutines[idx]);
            yield return StartCoroutine(ProcessUpdateLoadingStatus(progressUnit * (idx + 3))); // 프로그레스
        }

        _isDataLoaded = true;
    }

    private IEnumerator ProcessShowNextSceneLoading(string targetScene)
    {
        // 3. 신 로딩 - 인트로 --> MainScene, GameScene, 캐릭터 생성 씬 등등
        yield return this.StartCoroutine(this.ProcessUpdateLoadingStatus(0.0f, G.GameSettings.LoginLoadingMessages[2]));
        Debug.LogFormat("LoadLevelAsync(\"{0}\")", targetScene);
        // While allowSceneActivation is false, Unity's async load holds its progress at 0.9. The
        // loop waits for that value and redraws the bar each frame.
        var status = Application.LoadLevelAsync(targetScene);
        status.allowSceneActivation = false;

        while (status.progress < 0.90f)
        {
            yield return StartCoroutine(this.ProcessUpdateLoadingStatus(status.progress));
        }

        // 로딩 상태 90%에서 멈춤.
        yield return StartCoroutine(this.ProcessUpdateLoadingStatus(0.9f)); // 0.9f 하드코딩함

        // 다시 시작하면 다음 씬 바로 넘어감.
        status.allowSceneActivation = true;

        // Yielding the operation waits until the scene has activated.
        yield return status;
        Debug.LogFormat("LoadLevelAsync(\"{0}\") done", targetScene);
    }

    /// <summary>
    /// A null or empty message keeps the current label. The one-frame yield lets the bar redraw
    /// before the caller continues.
    /// </summary>
    private IEnumerator ProcessUpdateLoadingStatus(float progress, string message = null)
    {
        this.Accessor.StartLoading_LoadingBar.value = progress;

        if (string.IsNullOrEmpty(message) == false)
        {
            this.Accessor.StartLoading_StatusLabel.text = message;
        }
        yield return null;
    }

    #region 인증

    private void LoginDialog_Hidden(UiDialog dlg, object returnValue)
    {
        // The dialog returns a boxed byte, which is unboxed and cast to AuthType; null means the
        // dialog was cancelled. A boxed value of any other type would throw InvalidCastException.
        if (returnValue != null)
        {
            this.StartCoroutine(
                this.ProcessCheckAuth(new[] { AuthType.Guest, (AuthType)(byte)returnValue }.AsEnumerable()));
        }
    }

    #endregion

    #endregion
}
