/*
 * Drives the information tab of the my-page dialog: account number and version labels, links to
 * official pages, terms dialogs, account deletion and social sign-in. OnPageLoad fills the labels
 * and picks the Facebook or Twitter link by registration country, while OnPageShow re-syncs the
 * social login and logout buttons every time the tab appears. Login and logout clicks start
 * coroutines that share the _isLoginBusy flag, so only one sign-in change runs at once. After a
 * sign-in change succeeds, RefreshSocialButtons runs again so the buttons match the new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;

public class MyPageDialog_Information : TabPage {
	public UILabel AccountLabel;
	public UILabel VersionLabel;
	public GameObject GooglePlusLoginButton;
	public GameObject GooglePlusLogoutButton;
	public GameObject GameCenterLoginButton;
	public GameObject GameCenterLogoutButton;
	public GameObject FacebookLoginButton;
	public GameObject FacebookLogoutButton;
	public GameObject FacebookButton;
	public GameObject TwitterButton;
	/// <summary>
	/// Set while ProcessAuthenticate or ProcessUnauthenticate is running. Any further click in that
	/// time is dropped, not queued.
	/// </summary>
	bool _isLoginBusy = false;

	public override void OnPageLoad() {
		// The displayed account number is the uid scaled by a game-rule factor and grouped by
		// thousands, e.g. uid 1234 with factor 1000 gives 1234000, shown as "1,234,000".
		AccountLabel.text = string.Format("{0:#,###0}", G.Uid * (long)GameRule.Data.AccountNumberFactor);
		VersionLabel.text = string.Format("{0} R:{1}", CommonConst.VersionString, Version.RevisionNumber);
		// Exactly one of these two link buttons is visible, since the country is either "JP" or
		// not.
		FacebookButton.SetActive(G.Uc.User.RegisterCountry != "JP");
		TwitterButton.SetActive(G.Uc.User.RegisterCountry == "JP");
	}

	/// <summary>
	/// The buttons are refreshed on every show rather than once on load, because the sign-in state
	/// can change while the tab is hidden.
	/// </summary>
	public override void OnPageShow(object parameter) {
		RefreshSocialButtons();
	}

	public void OnAccountCopyButtonClick() {
	}

	public void OnSupportButtonClick() {
		G.UiManager.ShowModalRoot<CustomerServiceDialog>(null, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnFacebookButtonClick() {
		string pageId = G.GameSettings.FacebookPageId;
		if (string.IsNullOrEmpty(pageId)) {
			// An empty or missing page id shows a notice instead of opening a page.
			UiMessageBox.ShowMessageBox("준비중입니다".Localize(), "공식카페".Localize());
			return;
		}
		
		AndroidNative.OpenFacebookPage(pageId);
	}

	public void OnTwitterButtonClick() {
		string url = G.GameSettings.Twitter;
		if (string.IsNullOrEmpty(url)) {
			UiMessageBox.ShowMessageBox("준비중입니다".Localize(), "공식카페".Localize());
			return;
		}
		
		// Every "||" in the configured value becomes "//" before the URL is opened.
		Application.OpenURL(url.Replace("||", "//"));
	}

	public void OnReviewButtonClick() {
		StartCoroutine(TutorialTutor_Main.ProcessAppReview());
	}

	public void OnCreditButtonClick() {
		UiMessageBox.ShowMessageBox("준비중입니다".Localize(), "만든 사람들".Localize());
	}

	public void OnUnregisterButtonClick() {
		// Deletion needs two confirmations. Any answer to this first box other than No goes on to
		// the second box.
		UiMessageBox.ShowQuestionBox("탈퇴하면 모든 게임데이터 및 결제상품이 삭제되며 {0}일간 재가입이 불가능합니다.".FormatEx(GameRule.Data.DaysRequiredToReregister) + "\n" + ("정말 탈퇴하시겠습니까?").Localize() + "\n(" + "삭제된 데이터는 복구되지 않습니다.".Localize() + ")", "탈퇴하기".Localize(), UiMessageBox.QuestionType.YesNo, delegate (UiMessageBox.QuestionResult result) {
			if (result == UiMessageBox.QuestionResult.No) {
				return;
			}

			UiMessageBox.ShowQuestionBox("확인을 누르면 탈퇴가 완료됩니다.".Localize() + "\n" + "탈퇴된 후에 삭제된 데이터는 복구되지 않습니다.".Localize(), "탈퇴하기".Localize(), UiMessageBox.QuestionType.YesNo, delegate(UiMessageBox.QuestionResult result2) {
				// Only an explicit Yes on the second box starts the unregister coroutine.
				if (result2 == UiMessageBox.QuestionResult.Yes) {
					StartCoroutine(LogoutTaskProcessor.ProcessUnregister());
				}
			});
		});
	}

	private void RefreshSocialButtons()
	{
		// Each login and logout pair is mutually exclusive. The Google buttons show only on
		// Android and the Game Center buttons only on iOS, while the Facebook pair shows on every
		// OS.
		GooglePlusLoginButton.SetActive(CommonConst.OsType == OsType.Android && !G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlus));
		GooglePlusLogoutButton.SetActive(CommonConst.OsType == OsType.Android && G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlus));
		GameCenterLoginButton.SetActive(CommonConst.OsType == OsType.Ios && !G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter));
		GameCenterLogoutButton.SetActive(CommonConst.OsType == OsType.Ios && G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter));
		FacebookLoginButton.SetActive(!G.SocialPlatformManager.IsAuthenticated(AuthType.Facebook));
		FacebookLogoutButton.SetActive(G.SocialPlatformManager.IsAuthenticated(AuthType.Facebook));
	}

	public void OnGooglePlusLoginButtonClick() {
		StartCoroutine(ProcessAuthenticate(AuthType.GooglePlus));
	}

	public void OnGooglePlusLogoutButtonClick() {
		StartCoroutine(ProcessUnauthenticate(AuthType.GooglePlus));
	}

	public void OnGameCenterLoginButtonClick() {
		StartCoroutine(ProcessAuthenticate(AuthType.GameCenter));
	}

	public void OnFacebookLoginButtonClick() {
		StartCoroutine(ProcessAuthenticate(AuthType.Facebook));
	}

	public void OnFacebookLogoutButtonClick() {
		StartCoroutine(ProcessUnauthenticate(AuthType.Facebook));
	}

	/// <summary>
	/// Returns at once if the service is already authenticated or another sign-in change is in
	/// progress. Otherwise it waits for the auth check, then sets up achievements and leaderboards
	/// and refreshes the buttons.
	/// </summary>
	private IEnumerator ProcessAuthenticate(AuthType authType) {
		if (G.SocialPlatformManager.IsAuthenticated(authType)) {
			yield break;
		}
		
		if (_isLoginBusy) {
			yield break;
		}

		_isLoginBusy = true;

		yield return StartCoroutine(MultiAuthProcessor.ProcessCheckAuth(this, authType.Yield()));
		LoginTaskProcessor.InitAchievements();
		LoginTaskProcessor.InitLeaderBoard();
		RefreshSocialButtons();

		_isLoginBusy = false;
	}

	/// <summary>
	/// Sends an unauthentication request carrying the current token. Only a reply with code 1
	/// clears the saved auth and refreshes the buttons. A missing reply or any other code leaves
	/// both untouched, but the busy flag is still cleared.
	/// </summary>
	private IEnumerator ProcessUnauthenticate(AuthType authType) {
		if (!G.SocialPlatformManager.IsAuthenticated(authType)) {
			yield break;
		}
		
		if (_isLoginBusy) {
			yield break;
		}

		_isLoginBusy = true;

		var call = new Communicator.Call(new PqUnauthentication { AuthType = authType, AuthToken = G.SocialPlatformManager.GetAuthToken(authType) });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		if (call.Reply != null && call.Reply.Code == 1) {
			yield return StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(authType));
			RefreshSocialButtons();
		}

		_isLoginBusy = false;
	}

	public void OnGamePlayAgreementClick() {
		// This call and the privacy click below open the same dialog and differ only in the title
		// and the info key ("Terms" or "Privacy").
		G.UiManager.ShowModalRoot<AgreementDialog>(
			new AgreementDialog.Argument { Titles = new[] { "게임 이용 약관".Localize() }, Infos = new[] { "Terms" } }, 
			UiManager.ShowModalOption.BlackCurtain
			);
	}

	public void OnPrivacyAgreementClick() {
		G.UiManager.ShowModalRoot<AgreementDialog>(
			new AgreementDialog.Argument { Titles = new[] { "개인정보 취급 방침".Localize() }, Infos = new[] { "Privacy" } }, 
			UiManager.ShowModalOption.BlackCurtain
			);
	}
}
