/*
 * Runs one login flow per AuthType as a coroutine on G.ApplicationComponent and writes the outcome
 * into an AuthenticationResult the caller supplies. The caller yields on the returned Coroutine
 * and reads the result afterwards. Simple and Guest logins call HTTP endpoints derived from
 * G.ServerEndPoint. Google Play, Facebook and Game Center logins start an SDK call, then poll once
 * per frame the static fields that the SDK callbacks set. Because those fields are static,
 * overlapping runs of the same flow overwrite each other's state.
 */
using Common.Logging;
using Core.Utility;
using Facebook.Unity;
using GameCommon.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class SocialAuthManager
{
	private static string _googlePlusAuthToken;
	/// <summary>
	/// The nullable flags are null while a callback is pending and true or false once it has
	/// arrived; the wait loops below poll them until they are non-null.
	/// </summary>
	private static bool? _isGoogleAuthSucceeded;
	private enum GooglePlayConnectingState { None, Waiting, Failed, Succedeed };
	private static GooglePlayConnectingState _googlePlayConnectingState;
	private static bool? _isFacebookAuthSucceeded;
	private static string _facebookAuthToken;

	private static bool? _isGameCenterAuthSucceeded;
	private static bool? _isGameCenterSignatureSucceeded;
	private static string _gameCenterAuthToken;

	private static readonly ILog _logger = LogManager.GetLogger("SocialAuthManager");
	/// <summary>
	/// Starts as a failure with type Unknown and an empty token. Error stays null unless the Simple
	/// or Guest flow records a server or HTTP problem, so several failed flows leave no Error text.
	/// </summary>
	public class AuthenticationResult
	{
		public bool IsSucceeded;
		public AuthType AuthType;
		public string AuthToken;
		public string Error;

		public AuthenticationResult()
		{
			IsSucceeded = false;
			AuthType = AuthType.Unknown;
			AuthToken = string.Empty;
		}
	}

	/// <summary>
	/// Impersonate and Simple read param[0], so calling either without a parameter throws before
	/// any coroutine starts; an unsupported type throws NotImplementedException at once.
	/// </summary>
	public static Coroutine Authenticate(AuthType authType, AuthenticationResult authResult, params string[] param)
	{
		switch (authType)
		{
		case AuthType.Impersonate:
			{
				string authToken = param[0];
				return G.ApplicationComponent.StartCoroutine(AuthenticateImpersonate(authResult, authToken));
			}
		case AuthType.Simple:
			{
				string authToken = param[0];
				return G.ApplicationComponent.StartCoroutine(AuthenticateSimple(authResult, authToken));
			}
		case AuthType.Guest:
			return G.ApplicationComponent.StartCoroutine(AuthenticateGuest(authResult));
		case AuthType.GooglePlus:
			{
				return G.ApplicationComponent.StartCoroutine(AuthenticateGooglePlus(authResult));
			}
		case AuthType.FaceBook:
			{
				return G.ApplicationComponent.StartCoroutine(AuthenticateFacebook(authResult));
			}
		case AuthType.GameCenter:
			return G.ApplicationComponent.StartCoroutine(AuthenticateGameCenter(authResult));
		default:
			throw new NotImplementedException("AuthType not supported");
		}
	}

	/// <summary>
	/// Needs no network: the given token is accepted as is, and the coroutine finishes on its first
	/// step.
	/// </summary>
	private static IEnumerator AuthenticateImpersonate(AuthenticationResult authResult, string authToken)
	{
		authResult.AuthType = AuthType.Impersonate;
		authResult.AuthToken = authToken;
		authResult.IsSucceeded = true;

		yield break;
	}

	/// <summary>
	/// GETs the simple auth URL plus /user/ and the login id, appended unescaped, and expects JSON
	/// with token and name fields. An HTTP error sets Error to 'Error: ' plus the message and
	/// leaves IsSucceeded false.
	/// </summary>
	private static IEnumerator AuthenticateSimple(AuthenticationResult result, string loginId)
	{
		// get auth server url
		string authUrl = G.ServerEndPoint.GetSimpleAuthServerUrl();
		if (authUrl == null)
		{
			_logger.Warn("Could not find any simple auth server to connect");
			result.Error = "No Server";
			yield break;
		}

		// do www request
		string url = authUrl + "/user/" + loginId;
		WWW www = new WWW(url);
		yield return www;

		// handle www result
		if (!String.IsNullOrEmpty(www.error))
		{
			result.Error = "Error: " + www.error;
			yield break;
		}

		// parse response 
		var responseString = Encoding.UTF8.GetString(www.bytes);
		JObject response = JObject.Parse(responseString);
		string authToken = (string)response["token"];
		string userName = (string)response["name"];
		_logger.InfoFormat("SimpleAuth: {0}", userName);

		// store auth result
		result.IsSucceeded = true;
		result.AuthType = AuthType.Simple;
		result.AuthToken = authToken;
	}

	/// <summary>
	/// Reuses a guest token saved per endpoint name, under a key such as
	/// 'GuestAuthToken:Localhost', and signs up only when none is stored. The sign-up POST sends
	/// the version as AppVersion.BuildNumber and expects JSON with token and name fields.
	/// </summary>
	private static IEnumerator AuthenticateGuest(AuthenticationResult result)
	{
		// get auth server url
		string authUrl = G.ServerEndPoint.GetGuestAuthServerUrl();
		if (authUrl == null)
		{
			_logger.Warn("Could not find any guest auth server to connect");
			result.Error = "No Server";
			yield break;
		}

		// determine endpoint name & key
		string endPointName = G.ServerEndPoint.Name;
		string authTokenKey = "GuestAuthToken:" + endPointName;

		// load guest auth token
		string authToken = PlayerPrefs.GetString(authTokenKey);
		if (String.IsNullOrEmpty(authToken))
		{
			// do www request
			string url = authUrl + "/signup";
			WWWForm form = new WWWForm();
			form.AddField("Version", Version.AppVersion + "." + Version.BuildNumber);

			WWW www = new WWW(url, form);
			yield return www;

			// handle www result
			if (!String.IsNullOrEmpty(www.error))
			{
				result.Error = "Error: " + www.error;
				yield break;
			}

			// parse response 
			var responseString = Encoding.UTF8.GetString(www.bytes);
			JObject response = JObject.Parse(responseString);
			authToken = (string)response["token"];
			string userName = (string)response["name"];
			_logger.InfoFormat("GuestAuth: {0}", userName);
		}
		PlayerPrefs.SetString(authTokenKey, authToken);

		// store auth result
		result.IsSucceeded = true;
		result.AuthType = AuthType.Guest;
		result.AuthToken = authToken;
	}

	/// <summary>
	/// Null until the permission callback reports, then the number of permissions granted.
	/// </summary>
	private static int? _permissionGranted = null;
	
	/// <summary>
	/// Subscribes before requesting, so a callback that fires during GrantPermission is still
	/// caught. If no answer has arrived by then, it yields one frame and ends.
	/// </summary>
	private static IEnumerator ProcessGrantPermission(string permission)
	{
		_permissionGranted = null;

		PermissionGranter.Instance.PermissionRequestCallback += PermissionRequestCallback;
		PermissionGranter.GrantPermission(permission);
		if (_permissionGranted == null)
		{
			G.Logger.Info("SocialAuthManager::ProcessGrantPermission");
			yield return null;
		}
	}
	
	/// <summary>
	/// Removes itself after the first answer, so each subscription handles a single response.
	/// </summary>
	private static void PermissionRequestCallback(int grantedCount)
	{
		G.Logger.InfoFormat("SocialAuthManager::PermissionRequestCallback: {0}", grantedCount);
		_permissionGranted = grantedCount;
		PermissionGranter.Instance.PermissionRequestCallback -= PermissionRequestCallback;
	}

	public static IEnumerator AuthenticateGooglePlus(AuthenticationResult result)
	{
		if (!PermissionGranter.IsGranted(PermissionGranter.GET_ACCOUNTS))
		{
			_permissionGranted = null;
			
			yield return G.ApplicationComponent.StartCoroutine(SocialAuthManager.ProcessGrantPermission(PermissionGranter.GET_ACCOUNTS));
			if (_permissionGranted == null)
			{
				G.Logger.Info("SocialAuthManager::AuthenticateGooglePlus");
				yield return null;
			}
		}
		
		// Grant status is read again here, not taken from the callback count. A denial shows a
		// localized message about the contacts permission and ends the flow with the result
		// untouched.
		if (!PermissionGranter.IsGranted(PermissionGranter.GET_ACCOUNTS))
		{
			UiMessageBox.ShowMessageBox(
				Nls.Str("Google 계정 연동을 하려면 주소록 권한을 허용해야 합니다.") +
				"\n\n" +
				Nls.Str("다시 보지 않기를 선택했을 경우, 휴대폰 설정에서 몬스터스위퍼즈의 주소록 권한을 허용해주세요."),
				Nls.Str("권한 오류"));
			yield break;
		}
		
		// Handlers are installed only while GooglePlayManager has no instance yet, and plain
		// assignment replaces any other handler. Each instance access that finds a non-null
		// instance is followed by a one-frame wait.
		if (!SA_Singleton<GooglePlayManager>.HasInstance)
		{
			if (SA_Singleton<GooglePlayConnection>.instance != null)
			{
				yield return null;
			}
			GooglePlayConnection.ActionConnectionResultReceived = OnGooglePlayConnectionResultReceived;

			if (SA_Singleton<GooglePlayManager>.instance != null)
			{
				yield return null;
			}
			GooglePlayManager.ActionOAuthTokenLoaded = OnGooglePlayAuthTokenLoaded;
		}

		// Waits in three stages: until the first callback moves the state off None, then while a
		// first CANCELED holds it at Waiting, then up to 50 more frames for success. A CANCELED
		// followed by a success passes. An outright failure sets Failed, runs out the 50 frames
		// and reports failure.
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
		{
			_googlePlayConnectingState = GooglePlayConnectingState.None;
			SA_Singleton<GooglePlayConnection>.instance.connect();

			while (_googlePlayConnectingState == GooglePlayConnectingState.None)
				yield return null;

			while (_googlePlayConnectingState == GooglePlayConnectingState.Waiting)
				yield return null;

			for (int i = 0; i < 50; ++i)
			{
				if (_googlePlayConnectingState == GooglePlayConnectingState.Succedeed)
					break;
				yield return null;
			}

			if (_googlePlayConnectingState != GooglePlayConnectingState.Succedeed)
			{
				UiMessageBox.ShowMessageBox(
					Nls.Str("Google 계정 로그인에 실패하였습니다."),
					Nls.Str("오류"));

				result.AuthType = AuthType.GooglePlus;
				result.AuthToken = null;
				result.IsSucceeded = false;

				yield break;
			}
		}
		else
		{
			_googlePlayConnectingState = GooglePlayConnectingState.Succedeed;
		}

		// Cleared first so the loop waits for this request's callback. A callback with an empty
		// string ends the wait as a failure, while a null token keeps it waiting.
		_googlePlusAuthToken = null;
		SA_Singleton<GooglePlayManager>.instance.LoadToken();
		while (_googlePlusAuthToken == null)
		{
			yield return null;
		}

		result.AuthType = AuthType.GooglePlus;
		result.AuthToken = _googlePlusAuthToken;
		result.IsSucceeded = _isGoogleAuthSucceeded.Value;
	}

	/// <summary>
	/// Success sets Succedeed. A failure without a resolution becomes Waiting only if it is
	/// CANCELED and arrives while the state is still None; any other such failure sets Failed. A
	/// failure that has a resolution leaves the state unchanged, so the waiting coroutine keeps
	/// polling.
	/// </summary>
	private static void OnGooglePlayConnectionResultReceived(GooglePlayConnectionResult result)
	{
		G.Logger.InfoFormat("OnGooglePlayConnectionResultReceived: Code={0} HasResolution={1}", result.code, result.HasResolution);

		if (result.IsSuccess)
		{
			_googlePlayConnectingState = GooglePlayConnectingState.Succedeed;
		}
		else
		{
			if (!result.HasResolution)
			{
				if (result.code == GP_ConnectionResultCode.CANCELED && _googlePlayConnectingState == GooglePlayConnectingState.None)
				{
					_googlePlayConnectingState = GooglePlayConnectingState.Waiting;
				}
				else
				{
					_googlePlayConnectingState = GooglePlayConnectingState.Failed;
				}
			}
		}

		G.Logger.InfoFormat("OnGooglePlayConnectionResultReceived: State={0}", _googlePlayConnectingState);
	}

	private static void OnGooglePlayAuthTokenLoaded(string token)
	{
		G.Logger.InfoFormat("OnGooglePlayAuthTokenLoaded: {0}", !string.IsNullOrEmpty(token));
		_googlePlusAuthToken = token;
		_isGoogleAuthSucceeded = !string.IsNullOrEmpty(token);
	}

	public static string FacebookUserId { get; set; }

	/// <summary>
	/// Requests public_profile and user_friends, then polls until OnFacebookLogin sets the flag.
	/// Only a true flag fills the result; a failed login leaves it at its defaults.
	/// </summary>
	public static IEnumerator AuthenticateFacebook(AuthenticationResult result)
	{
		bool isOk = true;

		_isFacebookAuthSucceeded = null;
		var perms = new List<string>();
		perms.Add("public_profile");
		perms.Add("user_friends");
		FB.LogInWithReadPermissions(perms, OnFacebookLogin);
		while (_isFacebookAuthSucceeded == null)
		{
			yield return null;
		}

		if (_isFacebookAuthSucceeded == isOk)
		{
			result.IsSucceeded = true;
			result.AuthType = AuthType.FaceBook;
			result.AuthToken = _facebookAuthToken;
		}
	}

	/// <summary>
	/// An error, a missing access token or an empty token string counts as failure. On success the
	/// user id goes into FacebookUserId and PlayerPrefs before the flag is set, so it is in place
	/// when the waiting coroutine resumes.
	/// </summary>
	static void OnFacebookLogin(ILoginResult result)
	{
		if (result.Error != null || result.AccessToken == null || String.IsNullOrEmpty(result.AccessToken.TokenString))
		{
			_isFacebookAuthSucceeded = false;
		}
		else
		{
			FacebookUserId = result.AccessToken.UserId;
			PlayerPrefs.SetString("FacebookUserId", FacebookUserId);
			_isFacebookAuthSucceeded = true;
			_facebookAuthToken = result.AccessToken.TokenString;
		}
	}

	public static bool? IsGameCenterAuthSucceeded { get { return _isGameCenterAuthSucceeded; } }

	/// <summary>
	/// Initializes Game Center and subscribes both handlers only while it is not yet initialized; a
	/// failed login there ends the flow with the result untouched. Every call then requests a new
	/// player signature and waits for it, so the token is rebuilt each time.
	/// </summary>
	public static IEnumerator AuthenticateGameCenter(AuthenticationResult result)
	{
		if (!GameCenterManager.IsInitialized)
		{
			GameCenterManager.OnAuthFinished += OnGameCenterAuthFinished;
			GameCenterManager.OnPlayerSignatureRetrieveResult += OnGameCenterPlayerSignatureRetrieveResult;
			_isGameCenterAuthSucceeded = null;
			GameCenterManager.init();
			G.Logger.Info("GameCenterManager Init");

			while (_isGameCenterAuthSucceeded == null)
				yield return null;

			G.Logger.InfoFormat("_isGameCenterAuthSucceeded: {0}", _isGameCenterAuthSucceeded);

			if (!_isGameCenterAuthSucceeded.Value) yield break;
		}
		
		_isGameCenterSignatureSucceeded = null;
		GameCenterManager.RetrievePlayerSignature();
		G.Logger.Info("Waiting For _isGameCenterSignatureSucceeded");
		
		while (_isGameCenterSignatureSucceeded == null)
			yield return null;
		
		G.Logger.InfoFormat("_isGameCenterSignatureSucceeded: {0}", _isGameCenterSignatureSucceeded);

		result.AuthType = AuthType.GameCenter;
		result.AuthToken = _gameCenterAuthToken;
		result.IsSucceeded = _isGameCenterSignatureSucceeded.Value;
	}

	private static void OnGameCenterAuthFinished(ISN_Result result)
	{
		if (result.IsSucceeded)
		{
			G.Logger.InfoFormat("OnGameCenterAuthFinished successs. ID={0} DisplayName={1}", GameCenterManager.Player.Id, GameCenterManager.Player.DisplayName);
			_isGameCenterAuthSucceeded = true;
		}
		else
		{
			if (result.error != null)
			{
				G.Logger.InfoFormat("OnGameCenterAuthFinished failed. Code={0} Desc={1}", result.error.code, result.error.description);
			}
			else
			{
				G.Logger.Info("OnGameCenterAuthFinished failed. result.error is null.");
			}
			
			_isGameCenterAuthSucceeded = false;
		}
	}

	private static void OnGameCenterPlayerSignatureRetrieveResult(GK_PlayerSignatureResult result)
	{
		if (result.IsSucceeded)
		{
			G.Logger.Info("OnGameCenterPlayerSignatureRetrieveResult successs");
			_isGameCenterSignatureSucceeded = true;
			// The token has seven tab-separated fields: public key URL, player id, alias, bundle
			// id, timestamp, then the salt and the signature in Base64.
			_gameCenterAuthToken = result.PublicKeyUrl + "\t" +
				GameCenterManager.Player.Id + "\t" +
				GameCenterManager.Player.Alias + "\t" +
				BuildSetting.BundleId + "\t" + 
				result.Timestamp + "\t" +
				Convert.ToBase64String(result.Salt) + "\t" +
				Convert.ToBase64String(result.Signature);
		}
		else
		{
			if (result.error != null)
			{
				G.Logger.Info("OnGameCenterPlayerSignatureRetrieveResult failed:" + result.error.code + " " + result.error.description);
			}
			else
			{
				G.Logger.Info("OnGameCenterAuthFinished failed. result.error is null.");
			}
			
			_isGameCenterSignatureSucceeded = false;
		}
	}

	/// <summary>
	/// Does nothing before Game Center is initialized. After a successful login it refreshes the
	/// signature and fills the result. Otherwise it opens the Game Center URL and only waits for
	/// the login callback, leaving the result unfilled, so callers must read
	/// IsGameCenterAuthSucceeded or run it again.
	/// </summary>
	public static IEnumerator ProcessCheckGameCenter(AuthenticationResult result)
	{
		if (!GameCenterManager.IsInitialized) yield break;

		if (_isGameCenterAuthSucceeded != null && _isGameCenterAuthSucceeded.Value)
		{
			_isGameCenterSignatureSucceeded = null;
			GameCenterManager.RetrievePlayerSignature();
			while (_isGameCenterSignatureSucceeded == null)
				yield return null;

			result.AuthType = AuthType.GameCenter;
			result.AuthToken = _gameCenterAuthToken;
			result.IsSucceeded = _isGameCenterSignatureSucceeded.Value;
		}
		else
		{
			_isGameCenterAuthSucceeded = null;
			Application.OpenURL("gamecenter:");
			while (_isGameCenterAuthSucceeded == null)
				yield return null;
		}
	}
}
