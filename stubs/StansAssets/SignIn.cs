// Stand-in for Stan's Assets' sign-in services (IOS Native's GameCenterManager, Android Native's GooglePlayManager
// and GooglePlayConnection, with their results, and the SA_Singleton / UnionAssets.FLE.EventDispatcher base):
// never signed in, no player or token; nothing is sent or recorded, and a request that waits for an answer
// gets a failed result through its event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();

    public class EventDispatcher : MonoBehaviour
    {
        readonly Dictionary<string, List<EventHandlerFunction>> _listeners = new Dictionary<string, List<EventHandlerFunction>>();

        public void addEventListener(string eventName, EventHandlerFunction handler)
        {
            List<EventHandlerFunction> list;
            if (!_listeners.TryGetValue(eventName, out list))
            {
                _listeners[eventName] = list = new List<EventHandlerFunction>();
            }
            list.Add(handler);
        }

        protected void dispatch(string eventName)
        {
            List<EventHandlerFunction> list;
            if (_listeners.TryGetValue(eventName, out list))
            {
                foreach (var handler in list.ToArray())
                {
                    handler();
                }
            }
        }
    }
}

public abstract class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : MonoBehaviour
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    public static bool HasInstance
    {
        get { return _instance != null; }
    }
}

public class ISN_Error
{
    public int code;
    public string description;
}

public class ISN_Result
{
    public ISN_Result(bool isSucceeded, string errorDescription = null)
    {
        IsSucceeded = isSucceeded;
        if (!isSucceeded)
        {
            error = new ISN_Error { code = -1, description = errorDescription ?? "Game Center is not available" };
        }
    }

    public bool IsSucceeded { get; private set; }
    public ISN_Error error { get; private set; }
}

public class GK_PlayerSignatureResult : ISN_Result
{
    public GK_PlayerSignatureResult()
        : base(false)
    {
    }

    public string PublicKeyUrl { get; private set; }
    public byte[] Signature { get; private set; }
    public byte[] Salt { get; private set; }
    public long Timestamp { get; private set; }
}

public class GK_Player
{
    public string Id { get; private set; }
    public string Alias { get; private set; }
    public string DisplayName { get; private set; }
}

public class GameCenterManager : MonoBehaviour
{
    public static event Action<ISN_Result> OnAuthFinished;
    public static event Action<ISN_Result> OnFriendsListLoaded;
    public static event Action<GK_PlayerSignatureResult> OnPlayerSignatureRetrieveResult;

    public static readonly List<string> FriendsList = new List<string>();

    public static bool IsInitialized
    {
        get { return false; }
    }

    public static GK_Player Player
    {
        get { return null; }
    }

    /// <summary>
    /// OnAuthFinished runs at once, inside init, with a failed result of code -1, so a handler runs
    /// before init returns; the plugin answers later, once Game Center replies.
    /// </summary>
    public static void init()
    {
        if (OnAuthFinished != null)
        {
            OnAuthFinished(new ISN_Result(false));
        }
    }

    public static void RetrievePlayerSignature()
    {
        if (OnPlayerSignatureRetrieveResult != null)
        {
            OnPlayerSignatureRetrieveResult(new GK_PlayerSignatureResult());
        }
    }

    public static void RetrieveFriends()
    {
        if (OnFriendsListLoaded != null)
        {
            OnFriendsListLoaded(new ISN_Result(false));
        }
    }

    public static GK_Player GetPlayerById(string playerId)
    {
        return null;
    }

    public static void LoadLeaderboardSetInfo()
    {
    }

    public static void ShowAchievements()
    {
    }

    public static void ReportScore(long score, string leaderboardId)
    {
    }

    public static void RegisterAchievement(string achievementId)
    {
    }

    public static float GetAchievementProgress(string achievementId)
    {
        return 0f;
    }

    public static void SubmitAchievement(float percent, string achievementId)
    {
    }

    public static void ResetAchievements()
    {
    }
}

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTED
}

public enum GP_ConnectionResultCode
{
    CANCELED,
    SIGN_IN_FAILED
}

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code = GP_ConnectionResultCode.SIGN_IN_FAILED;

    public bool IsSuccess
    {
        get { return false; }
    }

    public bool HasResolution
    {
        get { return false; }
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public static GPConnectionState state
    {
        get { return GPConnectionState.STATE_DISCONNECTED; }
    }

    public void connect()
    {
        if (ActionConnectionResultReceived != null)
        {
            ActionConnectionResultReceived(new GooglePlayConnectionResult());
        }
    }

    public void disconnect()
    {
    }
}

public enum GPAchievementState
{
    STATE_UNLOCKED,
    STATE_HIDDEN
}

public enum GPAchievementType
{
    TYPE_INCREMENTAL
}

public class GPAchievement
{
    public GPAchievementState state { get; private set; }
    public GPAchievementType type { get; private set; }
    public int currentSteps { get; private set; }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static Action<string> ActionOAuthTokenLoaded;

    /// <summary>
    /// The handler gets an empty string at once, inside LoadToken, where the plugin delivers a
    /// token later.
    /// </summary>
    public void LoadToken()
    {
        if (ActionOAuthTokenLoaded != null)
        {
            ActionOAuthTokenLoaded(string.Empty);
        }
    }

    public void LoadLeaderBoards()
    {
    }

    public void LoadAchievements()
    {
    }

    public GPAchievement GetAchievement(string achievementId)
    {
        return null;
    }

    public void RevealAchievementById(string achievementId)
    {
    }

    public void UnlockAchievementById(string achievementId)
    {
    }

    public void IncrementAchievementById(string achievementId, int numsteps)
    {
    }

    public void ResetAllAchievements()
    {
    }

    public void ShowAchievementsUI()
    {
    }

    public void SubmitScoreById(string leaderboardId, long score)
    {
    }
}
