using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Logging;
using Core.Utility;
using Facebook.Unity;
using GameCommon.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class SocialPlatformManager : MonoBehaviour
{
    private static readonly ILog _logger = LogManager.GetLogger("SocialPlatformManager");

    private AuthType _authType;
    public AuthType AuthType
    {
        get { return _authType; }
        private set
        {
            _authType = value;
        }
    }

    public AuthType AdditionalAuthType
    {
        get
        {
            AuthType additionalAuthType = AuthType.GuestUser;
            if (AuthMap != null)
            {
                KeyValuePair<AuthType, string> additionalAuth = AuthMap.FirstOrDefault(i => i.Key != AuthType.GuestUser);
                if (additionalAuth.Key != AuthType.None)
                {
                    additionalAuthType = additionalAuth.Key;
                }
            }

            return additionalAuthType;
        }
    }

    public Dictionary<AuthType, string> AuthMap;        // AuthType to AuthToken
    SocialAuthManager.AuthenticationResult _ongoingAuthentication;

    private bool _isGetFriendBusy;
    private bool _isInviteBusy;
    private bool _isLogoutBusy;
    private bool _isUnregisterBusy;

    private bool? _isGetFriendsSucceeded;
    private bool? _isLogoutSucceeded;
    private bool? _isUnregiserSucceeded;
    private bool? _isGetFriendListFromFacebookSuccessful;
    private string _friendListFromFacebook;
    private bool? _isGetFriendListFromGameCenterSuccessful;
 
    #region AuthToken

    private void InitAuthToken()
    {
        if (PlayerPrefs.HasKey("AuthToken"))
        {
            var saved = PlayerPrefs.GetString("AuthToken");
            if (string.IsNullOrEmpty(saved))
            {
                AuthMap = new Dictionary<AuthType, string>();
            }
            else
            {
                var decoded = Convert.FromBase64String(saved);
                var json = Encoding.Unicode.GetString(decoded);
                AuthMap = JsonHelper.DeserializeObject<Dictionary<AuthType, string>>(json);
            }
        }
        else
        {
            AuthMap = new Dictionary<AuthType, string>();
        }
    }

    public string GetAuthToken(AuthType authType)
    {
        if (AuthMap == null)
        {
            InitAuthToken();
        }

        return IsAuthenticated(authType) ? AuthMap[authType] : string.Empty;
    }

    public void SetAuthToken(AuthType authType, string authToken)
    {
        if (AuthMap == null)
        {
            InitAuthToken();
        }

        if (string.IsNullOrEmpty(authToken))
        {
            AuthMap.Remove(authType);
            if (!AuthMap.Any())
            {
                PlayerPrefs.DeleteKey("AuthToken");
            }
        }
        else
        {
            if (IsAuthenticated(authType) && AuthMap[authType] != authToken)
            {
                _logger.WarnFormat("AuthType({0}) is already in Auth Map. But it has different value. Before: {1} Current: {2}", authType, AuthMap[authType], authToken);
            }

            AuthMap[authType] = authToken;
        }

        var json = JsonHelper.SerializeObject(AuthMap);
        var encoded = Encoding.Unicode.GetBytes(json);
        PlayerPrefs.SetString("AuthToken", Convert.ToBase64String(encoded));
        PlayerPrefs.Save();
    }

    #endregion

    public bool IsAuthFriendAvailable { get; private set; }

    public class LoginResult
    {
        public bool IsSucceeded;
    }
    
    public class FriendResult
    {
        public Dictionary<string, AuthFriendInfo> FriendsMap;
    }

    public class InviteResult
    {
        public InviteStatus Status;
    }

    public class MigrationResult
    {
        public ResultCode Code;
    }

    protected void Start()
    {
        if(FB.IsLoggedIn)
            ApplyAuth(AuthType.AuthType_Facebook, AccessToken.CurrentAccessToken.TokenString);
    }

    /// <summary>
    /// 게스트 자동 로그인
    /// 우선순위 1. 파라미터 타입 2. PlayerPrefs 타입 3. 없으면 게스트 
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="type"></param>
    public void AutoLogin(AuthType type, Action<SocialAuthManager.AuthenticationResult> callback)
    {
        AutoLogin(callback, type);
    }
    public void AutoLogin(Action<SocialAuthManager.AuthenticationResult> callback, AuthType type = AuthType.None)
    {
        if (type == AuthType.None)
        {
            var saved = PlayerPrefs.GetInt("AuthType", 0);
            type = (AuthType)(byte)saved;
        }

        if (type == AuthType.None)
        {
            AuthType = AuthType.None;
            if (callback != null)
                callback(new SocialAuthManager.AuthenticationResult() { Error = "No Token" });
        }
        else if (type == AuthType.AuthType_GooglePlus || type == AuthType.AuthType_GameCenter)
        {
            Login(type, callback);
        }
        else if (type == AuthType.AuthType_Facebook)
        {
            if (!FB.IsInitialized)
            {
                AuthType = AuthType.None;
                if (callback != null)
                    callback(new SocialAuthManager.AuthenticationResult() {Error = "No Token"});

                return;
            }

            if (FB.IsLoggedIn)
            {
                AuthType = type;
                if (callback != null)
                {
                    ApplyAuth(AuthType, GetAuthToken(type));
                    callback(new SocialAuthManager.AuthenticationResult()
                    {
                        IsSucceeded = true
                    });
                }
            }
            else
            {
                Login(type, callback);
            }
        }
        else
        {
            AuthType = type;
            if (callback != null)
            {
                ApplyAuth(AuthType, GetAuthToken(type));
                callback(new SocialAuthManager.AuthenticationResult()
                {
                    IsSucceeded = true
                });
            }
        }
    }

    public void Login(AuthType type, Action<SocialAuthManager.AuthenticationResult> callback, params string[] param)
    {
        StartCoroutine(ProcessLogin(type, callback, param));
    }

    private IEnumerator ProcessLogin(AuthType authType, Action<SocialAuthManager.AuthenticationResult> callback, params string[] param)
    {
        _logger.Info("Process Login");
        
        if (_ongoingAuthentication != null)
        {
            yield break;
        }

        _logger.Info("Process Login : Authenticate");
        var authResult = new SocialAuthManager.AuthenticationResult();
        _ongoingAuthentication = authResult;

        yield return SocialAuthManager.Authenticate(authType, authResult, param);

        if (!authResult.IsSucceeded)
        {
            _logger.Info("Process Login : Authenticate Failed");
            _ongoingAuthentication = null;

            if (callback != null)
            {
                callback(authResult);
            }
            yield break;
        }

        if (!string.IsNullOrEmpty(authResult.Error))
        {
            _logger.Info("Process Login : Error occured");
            _ongoingAuthentication = null;

            if (callback != null)
            {
                authResult.IsSucceeded = false;
                callback(authResult);
            }
            yield break;
        }

        _logger.Info("Process Login : Apply Auth");
        ApplyAuth(authResult.AuthType, authResult.AuthToken);
        
        _ongoingAuthentication = null;

        if (callback != null)
        {
            callback(authResult);
        }
    }

    public void ApplyAuth(AuthType authType, string authToken)
    {
        _logger.Info("Apply Auth: " + authType);

        if (authType == AuthType.GuestUser)
        {
            AuthType = authType;
            PlayerPrefs.SetInt("AuthType", (int)AuthType);
        }

        SetAuthToken(authType, authToken);
        PlayerPrefs.Save();
    }

    public string GetPhotoUrl()
    {
        if (IsAuthenticated(AuthType.AuthType_Facebook))
        {
            var faceboolkUserId = PlayerPrefs.GetString("FacebookUserId", string.Empty);
            if (string.IsNullOrEmpty(faceboolkUserId))
            {
                return string.Empty;
            }
            return "https://graph.facebook.com/" + PlayerPrefs.GetString("FacebookUserId", string.Empty) + "/picture";
        }
        else
        {
            return string.Empty;
        }
    }

    #region Get Friend List

    public IEnumerator ProcessGetFriendList(FriendResult arg)
    {
        while (_isGetFriendBusy)
        {
            yield return null;
        }

        _isGetFriendBusy = true;
        G.UiManager.ShowCallingIcon();

        arg.FriendsMap = new Dictionary<string, AuthFriendInfo>();
        IsAuthFriendAvailable = false;

        if (IsAuthenticated(AuthType.AuthType_Facebook))
        {
            yield return StartCoroutine(ProcessGetFriendListFromFacebook(arg));
        }

        G.UiManager.HideCallingIcon();
        _isGetFriendBusy = false;
    }

    private IEnumerator ProcessGetFriendListFromSimpleAuth(FriendResult arg)
    {
        var baseUrl = G.ServerEndPoint.GetSimpleAuthServerUrl();
        var url = string.Format("{0}/friend/{1}", baseUrl, G.AuthToken);
        var www = new WWW(url);
        while (!www.isDone)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(www.error))
        {
            _logger.InfoFormat("WWW got error: {0}", www.error);
            UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.WebErrorClientNetworkError), Nls.Str("로그인"));
            yield break;
        }

        var jsonString = Encoding.UTF8.GetString(www.bytes);
        var root = Newtonsoft.Json.Linq.JObject.Parse(jsonString);
        var friendsMap = new Dictionary<string, AuthFriendInfo>();

        foreach (Newtonsoft.Json.Linq.JObject friend in root["friendList"])
        {
            var friendAuthId = friend["authId"].ToString();

            friendsMap[friendAuthId] = new AuthFriendInfo
            {
                Name = friend["name"].ToString(), PhotoUrl = GetSimpleAuthPhotoUrl(friendAuthId),
                HashedFriendKey = XxHash.GetPositiveHash(friendAuthId)
            };
        }

        arg.FriendsMap = friendsMap;
        IsAuthFriendAvailable = true;
    }

    static string GetSimpleAuthPhotoUrl(string authId)
    {
        var baseUrl = G.ServerEndPoint.GetSimpleAuthServerUrl();
        return string.Format("{0}/photo/{1}", baseUrl, authId);
    }

    IEnumerator ProcessGetFriendListFromFacebook(FriendResult arg)
    {
        const bool successValue = true;
        _isGetFriendListFromFacebookSuccessful = null;

        var formData = new Dictionary<string, string>();
        formData["access_token"] = AuthMap[AuthType.AuthType_Facebook];
        FB.API("/me/friends", HttpMethod.GET, OnFacebookGetFriend, formData);

        while (!_isGetFriendListFromFacebookSuccessful.HasValue)
        {
            yield return null;
        }

        if (_isGetFriendListFromFacebookSuccessful.HasValue && _isGetFriendListFromFacebookSuccessful.Value == successValue)
        {
            try
            {
                var root = Newtonsoft.Json.Linq.JObject.Parse(_friendListFromFacebook);
                var data = (Newtonsoft.Json.Linq.JArray)root["data"];
                foreach (var item in data)
                {
                    var friendId = item["id"].Value<string>();
                    var friendName = item["name"].Value<string>();
                    arg.FriendsMap[friendId] = new AuthFriendInfo
                    {
                        Name = friendName,
                        Status = AuthFriendStatus.Registered,
                    };
                }

                IsAuthFriendAvailable = true;
            }
            catch (Exception)
            {
            }
        }
    }

    private void OnFacebookGetFriend(IGraphResult result)
    {
        if (result.Error != null || string.IsNullOrEmpty(result.RawResult))
        {
            _isGetFriendListFromFacebookSuccessful = false;
        }
        else
        {
            _isGetFriendListFromFacebookSuccessful = true;
            _friendListFromFacebook = result.RawResult;
        }
    }

    IEnumerator ProcessGetFriendListFromGameCenter(FriendResult arg)
    {
        const bool successValue = true;
        GameCenterManager.FriendsList.Clear();
        GameCenterManager.OnFriendsListLoaded += OnGameCenterFriendListLoaded;
        _isGetFriendListFromGameCenterSuccessful = null;
        GameCenterManager.RetrieveFriends();

        while (!_isGetFriendListFromGameCenterSuccessful.HasValue)
        {
            yield return null;
        }

        if (_isGetFriendListFromGameCenterSuccessful.HasValue && _isGetFriendListFromGameCenterSuccessful.Value == successValue)
        {
            foreach (var friend in GameCenterManager.FriendsList)
            {
                var player = GameCenterManager.GetPlayerById(friend);
                if (player != null)
                {
                    arg.FriendsMap[friend] = new AuthFriendInfo
                    {
                        Name = player.DisplayName,
                    };
                }
            }

            IsAuthFriendAvailable = true;
        }
    }

    void OnGameCenterFriendListLoaded(ISN_Result result)
    {
        GameCenterManager.OnFriendsListLoaded -= OnGameCenterFriendListLoaded;
        _isGetFriendListFromGameCenterSuccessful = result.IsSucceeded;
    }

    #endregion

    #region Invite Friend

    public IEnumerator ProcessInviteFriend(InviteResult result, string authId, string authName)
    {
        while (_isInviteBusy)
        {
            yield return null;
        }
        _isInviteBusy = true;

        var authType = AuthType;
        
        result.Status = InviteStatus.Succeeded;

        _isInviteBusy = false;
    }

    #endregion

    #region Logout

    public IEnumerator ProcessLogout()
    {
        if (_isLogoutBusy)
        {
            yield break;
        }

        _isLogoutBusy = true;
        G.UiManager.ShowCallingIcon();
        
        yield return StartCoroutine(ResetSavedAuth(AuthType));
        
        Reset();
        G.UiManager.HideCallingIcon();
    }

    public IEnumerator ResetSavedAuth(AuthType authType)
    {
        _logger.InfoFormat("Reset Saved Auth: {0}", (int)authType);

        SetAuthToken(authType, string.Empty);

        switch (authType)
        {
            case AuthType.AuthType_GooglePlus:
                LogoutFromGooglePlus();
                break;

            case AuthType.AuthType_Facebook:
                FB.LogOut();
                IsAuthFriendAvailable = false;
                SocialAuthManager.FacebookUserId = string.Empty;
                G.AuthPhotoUrl = string.Empty;
                PlayerPrefs.DeleteKey("FacebookUserId");
                yield return StartCoroutine(ProfilePhotoTaskProcessor.ProcessUpdatePhotoUrlIfChanged(false));
                break;
        }
    }

    void LogoutFromGooglePlus()
    {
#if !UNITY_EDITOR && UNITY_ANDROID
        if (SA_Singleton<GooglePlayManager>.HasInstance)
        {
            AN_GMSGeneralProxy.clearDefaultAccount();
            SA_Singleton<GooglePlayConnection>.instance.disconnect();
        }
#endif
    }

    #endregion

    #region Unregiser

    public IEnumerator ProcessUnregister()
    {
        if (_isUnregisterBusy)
        {
            yield break;
        }
        _isUnregisterBusy = true;
        G.UiManager.ShowCallingIcon();

        var authType = AuthType;

        switch (authType)
        {
            case AuthType.GuestUser:
                var guestAuthTokenKey = string.Format("GuestAuthToken:{0}", G.ServerEndPoint.Name);
                PlayerPrefs.DeleteKey(guestAuthTokenKey);
                break;
        }

        Reset();
        G.UiManager.HideCallingIcon();
    }
    #endregion

    private void Reset()
    {
        if (_ongoingAuthentication != null)
        {
            _ongoingAuthentication.Error = "Canceled";
            _ongoingAuthentication = null;
        }

        _isGetFriendBusy = false;
        _isInviteBusy = false;
        _isLogoutBusy = false;
        _isUnregisterBusy = false;
        AuthType = AuthType.None;
        AuthMap = null;

        G.Uid = 0;
        G.Uc = null;
        G.AuthFriendMap = null;

        PlayerPrefs.DeleteKey("AgreementSigned");
        PlayerPrefs.DeleteKey("PushSignedExt");
        PlayerPrefs.DeleteKey("PushSigned_Receive");
        PlayerPrefs.DeleteKey("PushSigned_ReceiveNight");
        PlayerPrefs.DeleteKey("AuthType");
        PlayerPrefs.DeleteKey("AuthToken");
        PlayerPrefs.Save();
    }

    public bool IsAuthenticated(AuthType authType)
    {
        var authenticated = AuthMap != null && AuthMap.ContainsKey(authType) && !string.IsNullOrEmpty(AuthMap[authType]);

#if !UNITY_EDITOR && UNITY_ANDROID
        if (authType == AuthType.AuthType_GooglePlus)
        {
            var isConnectedGooglePlus = SA_Singleton<GooglePlayManager>.HasInstance && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
            return isConnectedGooglePlus && authenticated;
        }
#endif

        return authenticated;
    }
}
