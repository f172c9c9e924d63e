/*
 * Authenticates the player against each requested auth type in turn and then reconciles the
 * resulting credentials with the server's account records, all as Unity coroutines run on the
 * caller's MonoBehaviour. ProcessCheckAuth applies each successful login to SocialPlatformManager
 * and clears saved credentials for each failed one. If a guest login is present, it connects,
 * sends the collected auth map in a check request, syncs dynamic data, and compares the account
 * ids the server maps to each auth type. Conflicting ids open a confirmation dialog loop; a single
 * id registers or binds the auth. Register and bind share one reply handling: code -30300 enters
 * the ProcessNewGame dialog loop, and other negative codes show a localized error box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;
using GameCommon.Message;
using GameCommon.Data;
using GameCommon;

public static class MultiAuthProcessor {
	/// <summary>
	/// Because this is a constant true, the -30300 branches in ProcessRegisterAuth and
	/// ProcessBindAuth depend only on the reply code.
	/// </summary>
	const bool NewAccountOnError = true;

	/// <summary>
	/// Runs the whole check flow, and every nested step is started through caller.StartCoroutine,
	/// so the caller must stay active until it finishes. The server phase runs only when AuthMap is
	/// non-empty and Guest is authenticated.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
	public static IEnumerator ProcessCheckAuth(MonoBehaviour caller, IEnumerable<AuthType> authTypeList, UILabel statusLabel = null) {
		foreach (var authType in authTypeList) {
			// A fresh result per auth type keeps one type's outcome from carrying into the next.
			var authResult = new SocialAuthManager.AuthenticationResult();
				
			if (statusLabel != null) {
				statusLabel.text = "Connecting to " + authType + "...";
			}

			G.Logger.InfoFormat("MultiAuthProcessor.CheckAuth: {0}", authType);
			if (authType == AuthType.GameCenter) {
				yield return caller.StartCoroutine(SocialAuthManager.ProcessCheckGameCenter(authResult));
				// The nullable flag is negated and then defaulted, so only an explicit false skips
				// this type, with no Authenticate call and no saved-auth reset. A null flag falls
				// through to the normal path.
				if (!SocialAuthManager.IsGameCenterAuthSucceeded ?? false) {
					continue;
				}
			}

			// A GameCenter check that already marked authResult as succeeded skips Authenticate.
			if (!authResult.IsSucceeded) {
				switch (authType) {
				case AuthType.UserId:
				{
					// With no saved id, an empty string is passed as the credential.
					var id = PlayerPrefs.GetString("LastUserId", string.Empty);
					yield return SocialAuthManager.Authenticate(authType, authResult, new[] { id });
					break;
				}
				case AuthType.Impersonate:
				{
					var token = PlayerPrefs.GetString("LastImpersonateToken", string.Empty);
					yield return SocialAuthManager.Authenticate(authType, authResult, new[] { token });
					break;
				}
				default:
					yield return SocialAuthManager.Authenticate(authType, authResult);
					break;
				}
			}

			G.Logger.InfoFormat("MultiAuthProcessor.CheckAuth: {0} {1}, Error: {2}", authType, authResult.IsSucceeded, authResult.Error);
			if (authResult.IsSucceeded) {
				G.SocialPlatformManager.ApplyAuth(authResult.AuthType, authResult.AuthToken);
			} else {
				// A failed type has its saved credentials cleared, so the next run does not retry
				// them.
				yield return caller.StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(authType));
			}
		}

		if (G.SocialPlatformManager.AuthMap == null || !G.SocialPlatformManager.AuthMap.Any()) {
			yield break;
		}

		if (!G.SocialPlatformManager.IsAuthenticated(AuthType.Guest)) {
			yield break;
		}

		// 서버에 접속을 해서 CheckAuth를 해줌. 서버에 접속되어 있는 상태라도 GuestAuth를 서버에 보내기 위해 CheckAuth 패킷을 다시 보냄.
		var connectResult = new LoginTaskProcessor.LoginTaskResult();
		yield return caller.StartCoroutine(LoginTaskProcessor.ProcessConnectIfNot(caller, connectResult));
		if (!connectResult.IsSucceeded) {
			yield break;
		}
		
		// The full AuthMap, guest included, is sent even on an existing connection, so the server
		// can report the account id for every auth type.
		var call = new Communicator.Call(new PqCheckAuth { AuthMap = G.SocialPlatformManager.AuthMap });
		yield return caller.StartCoroutine(G.ChannelSend(call));
		// Only reply code 1 with a PrCheckAuth message moves on to data sync and id
		// reconciliation. Any other reply ends the flow silently.
		if (call.Reply != null && call.Reply.Code == 1) {
			var pr = (PrCheckAuth)call.Reply.Message;
			if (pr != null) {
				// Dynamic data is synced before any account decision. If the data is invalid, the
				// flow stops after the message box.
				yield return caller.StartCoroutine(DynDataManager.Instance.Sync(pr.DynDataDigests));
				if (!DynDataManager.Instance.Valid) {
					UiMessageBox.ShowMessageBox("DynData를 받아오는데 실패했습니다.".Localize(), "로그인".Localize());
					yield break;
				}

				// Zero ids count as unlinked and are ignored. For {Guest:5, Facebook:5,
				// GooglePlus:0} one group remains, giving true. For {Guest:5, Facebook:9} two
				// groups give false.
				var allHaveSameUid = pr.UidMap.Where(uid => uid.Value != 0).GroupBy(uid => uid.Value).Count() <= 1;
				if (!allHaveSameUid) {
					// Picks the first linked id that differs from the current G.Uid.
					var authInfo = pr.UidMap.FirstOrDefault(auth => auth.Value != 0 && auth.Value != G.Uid);
					// Without a user context the comparison uses the guest's id instead. For
					// {Guest:5, Facebook:9} that picks Facebook:9.
					if (G.Uc == null && pr.UidMap.ContainsKey(AuthType.Guest)) {
						authInfo = pr.UidMap.FirstOrDefault(auth => auth.Value != 0 && auth.Value != pr.UidMap[AuthType.Guest]);
					}

					var authToken = G.SocialPlatformManager.GetAuthToken(authInfo.Key);
					// CreateNewGuest binds the conflicting auth to the guest token, resets every
					// other saved auth except that one and Guest, logs out, and shows the dialog
					// again. Any other answer resets the conflicting auth and leaves the loop,
					// except for GameCenter, which shows the dialog again.
					while (true) {
						var dlg = G.UiManager.ShowModalRoot<AuthConfirmDialog>(new AuthConfirmDialog.Argument() { AuthType = authInfo.Key, BeforeUid = G.Uc == null && pr.UidMap.ContainsKey(AuthType.Guest) ? pr.UidMap[AuthType.Guest] : G.Uid, ChangeUid = authInfo.Value }, UiManager.ShowModalOption.BlackCurtain);
						yield return caller.StartCoroutine(dlg.WaitForHide());
						if (dlg.ReturnValue != null && (AuthConfirmDialog.Result)dlg.ReturnValue == AuthConfirmDialog.Result.CreateNewGuest) {
							var guestAuth = new Dictionary<AuthType, string> { { AuthType.Guest, G.SocialPlatformManager.AuthMap[AuthType.Guest] } };
							yield return caller.StartCoroutine(ProcessBindAuth(caller, authInfo.Key, authToken, guestAuth));

							var resetList = G.SocialPlatformManager.AuthMap.Keys.Where(authType => authType != authInfo.Key && authType != AuthType.Guest).ToList();
							foreach (var auth in resetList) {
								yield return caller.StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(auth));
							}
							// 로그아웃
							yield return caller.StartCoroutine(LogoutTaskProcessor.ProcessLogout(false));
						} else if (authInfo.Key != AuthType.GameCenter) {
							yield return caller.StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(authInfo.Key));
							break;
						}
					}
				} else if (!pr.UidMap.All(uid => uid.Value == 0)) {
					// All linked ids are equal here, so the first positive entry stands for the
					// account. For {Guest:0, Facebook:7} this is Facebook:7.
					var authInfo = pr.UidMap.FirstOrDefault(auth => auth.Value > 0);
					var authToken = G.SocialPlatformManager.AuthMap[authInfo.Key];
					// A logged-in user registers the auth to the current account and then sees any
					// first-link bonuses. Otherwise the whole auth map is bound.
					if (G.Uc != null && G.Uid != 0) {
						yield return caller.StartCoroutine(ProcessRegisterAuth(caller, authInfo.Key, authToken));
						yield return caller.StartCoroutine(ProcessShowFirstSignInBonusDialog(caller));
					} else {
						yield return caller.StartCoroutine(ProcessBindAuth(caller, authInfo.Key, authToken, G.SocialPlatformManager.AuthMap));
					}

					// Runs after either branch and does its own check on whether Facebook is
					// already linked.
					yield return caller.StartCoroutine(ProcessCheckFacebook(caller, (Dictionary<AuthType, int>)pr.UidMap));
				}
			}
		}
	}

	/// <summary>
	/// A non-negative code stores the reply's first-sign-in bonus list for
	/// ProcessShowFirstSignInBonusDialog. -30300 hands the reply's current and change ids to
	/// ProcessNewGame. Any other code shows the localized result code and waits until the box
	/// closes.
	/// </summary>
	private static IEnumerator ProcessRegisterAuth(MonoBehaviour caller, AuthType authType, string authToken) {
		var authCall = new Communicator.Call(new PqRegisterAuth { AuthType = authType, AuthToken = authToken, AuthMap = G.SocialPlatformManager.AuthMap });
		// 게스트에서 다른 auth로 로그인하는 경우는 처음 연동을 하는 것으로 error를 보여주지 않음
		yield return caller.StartCoroutine(G.ChannelSend(authCall, SendOption.NoErrorDialog));
		if (authCall.Reply.Code >= 0) {
			if (authCall.Reply.Message != null) {
				var pr = (PrRegisterAuth)authCall.Reply.Message;
				G.MainContext.FirstSignInBonusList = pr.FirstSignInBonusList;
			}
		} else if (authCall.Reply.Code == -30300 && NewAccountOnError) {
			if (authCall.Reply.Message != null) {
				var pr = (PrRegisterAuth)authCall.Reply.Message;
				yield return caller.StartCoroutine(ProcessNewGame(caller, pr.AuthType, authToken, pr.CurrentUid, pr.ChangeUid));
			}
		} else {
			yield return caller.StartCoroutine(UiMessageBox.ShowMessageBox(((ResultCode)authCall.Reply.Code).ToLocaleString(), "오류".Localize()).WaitForHide());
		}
	}

	/// <summary>
	/// Offers only platforms that are not yet authenticated: Facebook on any OS, GooglePlus on
	/// Android and GameCenter on iOS. With none left, no dialog appears. The coroutine ends when
	/// the dialog hides.
	/// </summary>
	public static IEnumerator ProcessLeadToAuth(MonoBehaviour caller) {
		var authTypeList = new List<AuthType>();
		if (!G.SocialPlatformManager.IsAuthenticated(AuthType.Facebook)) {
			authTypeList.Add(AuthType.Facebook);
		}
		if (CommonConst.OsType == OsType.Android && !G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlus)) {
			authTypeList.Add(AuthType.GooglePlus);
		}
		if (CommonConst.OsType == OsType.Ios && !G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter)) {
			authTypeList.Add(AuthType.GameCenter);
		}

		if (!authTypeList.Any()) {
			yield break;
		}

		// 현재 노출되는 final로드 화면에서 팝업이 여러개 나오는 경우 망가지는 것을 방지하기 위해서 체크.
		var dialogGo = G.UiManager.FindFromDialogRoot(typeof(MultiAuthDialog).Name);
		if (dialogGo != null) {
			var dialog = dialogGo.GetComponent<MultiAuthDialog>();
			if (dialog != null && dialogGo.activeSelf) {
				yield break;
			}
		}
		
		var handler = G.UiManager.ShowModalRoot<MultiAuthDialog>(new MultiAuthDialog.Argument { AuthLists = authTypeList }, UiManager.ShowModalOption.BlackCurtain);
		yield return caller.StartCoroutine(handler.WaitForHide());
	}
	
	/// <summary>
	/// Shows one message box per bonus entry, waiting for each to close before the next. The list
	/// is then cleared so the same bonuses are not announced twice. A null list does nothing.
	/// </summary>
	public static IEnumerator ProcessShowFirstSignInBonusDialog(MonoBehaviour caller) {
		if (G.MainContext.FirstSignInBonusList != null) {
			foreach (var bonus in G.MainContext.FirstSignInBonusList) {
				var msg = "{0} 연동 보상이 우편으로 지급되었습니다.".FormatEx(bonus.Key.ToString());
				var dlg = UiMessageBox.ShowMessageBox(msg, "보상".Localize());
				yield return caller.StartCoroutine(dlg.WaitForHide());
			}
			G.MainContext.FirstSignInBonusList.Clear();
		}
	}

	/// <summary>
	/// Same pattern as the sign-in bonus boxes, with each key used as the friend count in the
	/// message. The list is cleared afterwards.
	/// </summary>
	public static IEnumerator ProcessShowFacebookFriendRewards(MonoBehaviour caller) {
		if (G.MainContext.FacebookFriendRewards != null) {
			foreach (var reward in G.MainContext.FacebookFriendRewards) {
				var msg = "페이스북 친구 보유 {0}명 보상이 우편으로 지급되었습니다.".FormatEx(reward.Key);
				var dlg = UiMessageBox.ShowMessageBox(msg, "보상".Localize());
				yield return caller.StartCoroutine(dlg.WaitForHide());
			}
			G.MainContext.FacebookFriendRewards.Clear();
		}
	}

	/// <summary>
	/// Along with the auth data, the request carries device model, OS, build number and country. A
	/// non-negative reply code ends the coroutine silently.
	/// </summary>
	private static IEnumerator ProcessBindAuth(MonoBehaviour caller, AuthType authType, string authToken, Dictionary<AuthType, string> authMap) {
		var authCall = new Communicator.Call(new PqBindAuth {
			AuthType = authType, AuthToken = authToken, AuthMap = authMap, DeviceModel = SystemInfo.deviceModel, DeviceOs = CommonConst.OsType, ClientBuildNumber = Version.BuildNumber, Country = SystemUtility.GetCountry() 
		});
		yield return caller.StartCoroutine(G.ChannelSend(authCall, SendOption.NoErrorDialog));
		if (authCall.Reply.Code >= 0) {
			yield break;
		}
		if (authCall.Reply.Code == -30300 && NewAccountOnError) {
			if (authCall.Reply.Message != null) {
				var pr = (PrBindAuth)authCall.Reply.Message;
				yield return caller.StartCoroutine(ProcessNewGame(caller, pr.AuthType, authToken, pr.CurrentUid, pr.ChangeUid));
			}
		} else {
			yield return caller.StartCoroutine(UiMessageBox.ShowMessageBox(((ResultCode)authCall.Reply.Code).ToLocaleString(), "오류".Localize()).WaitForHide());
		}
	}

	/// <summary>
	/// Repeats the account-choice dialog until the player keeps the existing account. For
	/// GameCenter, that choice does not end the loop.
	/// </summary>
	private static IEnumerator ProcessNewGame(MonoBehaviour caller, AuthType authType, string authToken, int currentUid, int changeUid) {
		while (true) {

			// 구글플러스, 페이스북 매칭시킨 id가 다른 경우
			var dlg = G.UiManager.ShowModalRoot<AuthConfirmDialog>(new AuthConfirmDialog.Argument { AuthType = authType, BeforeUid = currentUid, ChangeUid = changeUid }, UiManager.ShowModalOption.BlackCurtain);
			yield return caller.StartCoroutine(dlg.WaitForHide());
			
			// 다시 선택. 기기에 저장되어 있는 guest id를 지우고 게스트용 인증을 완료한 후 id 선택 다이얼로그를 표시함
			if (dlg.ReturnValue != null && (AuthConfirmDialog.Result)dlg.ReturnValue == AuthConfirmDialog.Result.CreateNewGuest) {
				// Unlike the reset in ProcessCheckAuth, this list keeps Guest in, so the saved
				// guest auth is cleared as well.
				var resetList = G.SocialPlatformManager.AuthMap.Keys.Where(authKey => authKey != authType).ToList();

				// 인앱결제 데이터 중복을 막기 위해 새로운 게스트 계정으로 시작.
				var guestAuthTokenKey = string.Format("GuestAuthToken:{0}", G.ServerEndPoint.Name);
				PlayerPrefs.DeleteKey(guestAuthTokenKey);

				foreach (var auth in resetList) {
					yield return caller.StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(auth));
				}
				// 로그아웃
				yield return caller.StartCoroutine(LogoutTaskProcessor.ProcessLogout(false));
				
				// 다시 ConfirmDialog 뛰움
			} else if (authType != AuthType.GameCenter) {
				yield return caller.StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(authType));
				break;
			}
		}
	}

	// 페이스북, 게스트계정 상태에서 로그인이 안되었을 때 FacebookFriendReward을 받는다.
	private static IEnumerator ProcessCheckFacebook(MonoBehaviour caller, Dictionary<AuthType, int> uidMap) {
		// Runs only for a logged-in user whose map has no Facebook id, or a zero one. The friend
		// list is fetched before the reward is claimed, and the reward boxes are shown after the
		// claim.
		if (G.Uc != null && G.Uid != 0 && uidMap.GetValueOrDefault(AuthType.Facebook, 0) == 0) {
			yield return caller.StartCoroutine(LoginTaskProcessor.DoGetAuthFriendList(caller));
			yield return caller.StartCoroutine(LoginTaskProcessor.ProcessTakeFacebookFriendsReward(caller));
			yield return caller.StartCoroutine(ProcessShowFacebookFriendRewards(caller));
			yield return caller.StartCoroutine(ProfilePhotoTaskProcessor.ProcessUpdatePhotoUrlIfChanged(false));
			// Cached after the photo update so G.AuthPhotoUrl matches the current platform photo.
			G.AuthPhotoUrl = G.SocialPlatformManager.GetPhotoUrl();
		}
	}
}
