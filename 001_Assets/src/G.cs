/*
 * Holds the game's global state and services as static members, which the static constructor
 * builds once on first access to G. The constructor puts each persistent manager on its own
 * GameObject that survives scene loads, registers the day-change and mission-change listeners, and
 * reads developer mode from player prefs. SetActiveScene must run before the scene-bound accessors
 * are used, and it lazily creates the ApplicationComponent that runs the coroutines started here.
 * Server data arrives as a full snapshot or as a change map applied to Uc. The change path records
 * new items and cards, stamps their times and raises one event per changed collection, while the
 * refresh coroutines fill UserDigestCache for friends, adventurers and guild members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Holoville.HOTween;
using ProtoBuf.Meta;
using TrackableData;
using UnityEngine;

using Logger = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

public static class G
{
	#region Key Components


	private static AssetBundleLoader _assetBundleLoader;
	public static AssetBundleLoader AssetBundleLoader { get { return _assetBundleLoader; } }

	private static NotificationManager _notificationManager;
	public static NotificationManager NotificationManager { get { return _notificationManager; } }

	private static InAppPurchaseManager _iapManager;
	public static InAppPurchaseManager InAppPurchaseManager { get { return _iapManager; } }

	private static SocialPlatformManager _socialPlatformManager;
	public static SocialPlatformManager SocialPlatformManager { get { return _socialPlatformManager; } }

	private static NudgeManager _nudgeManager;
	public static NudgeManager NudgeManager { get { return _nudgeManager; } }

	private static ChatManager _chatManager;
	public static ChatManager ChatManager { get { return _chatManager; } }

	private static Logger _logger;
	public static Logger Logger { get { return _logger; } }

	private static ApplicationConfig _config;
	public static ApplicationConfig Config { get { return _config; } }

	public static MainContext MainContext { get; set; }

	private static ResourceManager _resourceManager;
	public static ResourceManager ResourceManager { get { return _resourceManager; } }

	private static LoadingScreenManager _loadingScreenManager;
	public static LoadingScreenManager LoadingScreenManager { get { return _loadingScreenManager; } }


	/// <summary>
	/// Runs once, before any static member of G is first used. Each manager gets its own GameObject
	/// marked DontDestroyOnLoad, so it persists across scene loads and keeps the component
	/// reference stored here valid. The event listeners are registered before any change data can
	/// be applied, so the first DayChangeEvent or UserMissionChangeEvent already reaches
	/// OnDayChange and OnMissionChange.
	/// </summary>
	static G()
	{
		_logger = LogManager.GetLogger("G");
		_config = new ApplicationConfig();
		_activityLogger = new ActivityLogger();


		LocalizationManager.Initialize();

		_eventSystem = new EventSystem();
		_eventSystem.RegisterListener<DayChangeEvent>(OnDayChange);
		_eventSystem.RegisterListener<UserMissionChangeEvent>(OnMissionChange);


		GameObject assetBundleLoaderNode = new GameObject("_AssetBundleLoader");
		_assetBundleLoader = assetBundleLoaderNode.AddComponent<AssetBundleLoader>();
		UnityEngine.Object.DontDestroyOnLoad(assetBundleLoaderNode);

		GameObject resourceMgrNode = new GameObject("_ResourceManager");
		_resourceManager = resourceMgrNode.AddComponent<ResourceManager>();
		UnityEngine.Object.DontDestroyOnLoad(resourceMgrNode);

		AudioController ac = Resources.Load<AudioController>("AudioController");
		UnityEngine.Object.Instantiate(ac);

		GameObject loadingScreenManagerNode = new GameObject("_LoadingScreenManager");
		_loadingScreenManager = loadingScreenManagerNode.AddComponent<LoadingScreenManager>();
		UnityEngine.Object.DontDestroyOnLoad(loadingScreenManagerNode);

		GameObject notificationMgrNode =  new GameObject("_Notification");
		_notificationManager = notificationMgrNode.AddComponent<NotificationManager>();
		UnityEngine.Object.DontDestroyOnLoad(notificationMgrNode);


		GameObject iapMgrNode = new GameObject("_IAPManager");
		_iapManager = iapMgrNode.AddComponent<InAppPurchaseManager>();
		UnityEngine.Object.DontDestroyOnLoad(iapMgrNode);

		GameObject socialMgrNode = new GameObject("_SocialPlatformManager");
		_socialPlatformManager = socialMgrNode.AddComponent<SocialPlatformManager>();
		UnityEngine.Object.DontDestroyOnLoad(socialMgrNode);

		GameObject nudgeMgrNode = new GameObject("_NudgeManager");
		_nudgeManager = nudgeMgrNode.AddComponent<NudgeManager>();
		UnityEngine.Object.DontDestroyOnLoad(nudgeMgrNode);

		GameObject chatMgrNode = new GameObject("_ChatManager");
		_chatManager = chatMgrNode.AddComponent<ChatManager>();
		UnityEngine.Object.DontDestroyOnLoad(chatMgrNode);

		HOTween.Init(true, true, false);

		// PlayerPrefs.GetInt returns 0 for a missing key, so developer mode is off unless a
		// nonzero value was stored; UpdateDeveloperMode writes 0 back when the user lacks
		// permission.
		DeveloperMode = (PlayerPrefs.GetInt("DeveloperMode") == 0) ? false : true;
		Logger.Info("DeveloperMode:" + DeveloperMode);

		CbtMode = false;
		Logger.Info("CbtMode:" + CbtMode);


	}

	#endregion


	#region GameSettings

	public static Data.GameSettings GameSettings { get; private set; }

	/// <summary>
	/// Returns false when the resource manager yields null for the settings JSON, so callers can
	/// stop startup; devPostfix is passed through to pick an alternate data file.
	/// </summary>
	public static bool LoadGameSettings(string devPostfix = null)
	{
		// Never true at runtime; keeps generic types referenced for AOT compilation.
		if (DateTime.Now.Year < 2000)
		{
			new Data.GameSettings();
			LevelDescriptorAotWorkaround.TryAotWorkaround();
			MonsterAotWorkaround.TryAotWorkaround();
			TankSkillAotWorkaround.TryAotWorkaround();
		}

		GameSettings = ResourceManager.LoadGameDataJson<Data.GameSettings>("GameSettings", devPostfix);
		return GameSettings != null;
	}

	#endregion

	public static GameContext GameContext { get; set; }

	public static ServerEndPointData ServerEndPoint;

	private static Communicator _comm;
	public static Communicator Comm
	{ 
		get { return _comm; }
		// Assigning null also tells the application component to reset its channel, so
		// SetActiveScene must have run before Comm is cleared.
		set { _comm = value; if (value == null) { _applicationComponent.OnCommReset(); } }
	}

	public static string CommErrorMessage;

	private static ActivityLogger _activityLogger;
	public static ActivityLogger ActivityLogger { get { return _activityLogger; } }

	private static EventSystem _eventSystem;
	public static EventSystem EventSystem { get { return _eventSystem; } }

	public static SceneObject ActiveSceneObject { get; private set; }
	/// <summary>
	/// These three accessors read through ActiveSceneObject, so using them before SetActiveScene
	/// throws a NullReferenceException.
	/// </summary>
	public static UiManager UiManager { get { return ActiveSceneObject.UiManager; } }

	public static CutSceneManager CutSceneManager { get { return ActiveSceneObject.CutSceneManager; } }

	public static UiNoticeManager UiNoticeManager { get { return ActiveSceneObject.UiNoticeManager; } }

	/// <summary>
	/// Only the first call creates the application component and tracker, because both init methods
	/// return early once their field is set. Later calls just swap the scene and notify the loading
	/// screen.
	/// </summary>
	public static void SetActiveScene(SceneObject so)
	{
		ActiveSceneObject = so;
		InitApplicationComponent();
		InitMobileAppTracker();

		_loadingScreenManager.OnSceneChange();
	}

	public static void SendMessageToActiveScene(string methodName, object passingValue = null)
	{
		if (ActiveSceneObject != null)
		{
			// A null passingValue picks the parameterless SendMessage overload, so null itself
			// can't be sent as an argument. DontRequireReceiver means a missing handler is
			// silently ignored.
			if (passingValue == null)
				ActiveSceneObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else
				ActiveSceneObject.SendMessage(methodName, passingValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static ApplicationComponent _applicationComponent;
	public static ApplicationComponent ApplicationComponent { get { return _applicationComponent; } }

	private static TypeModel _typeModel = new GameCommonSerializer();
	/// <summary>
	/// Items added by change data, keyed by item id, kept until ClearNewlyAddedItemList;
	/// ShowAcquiredItemsInfo reads it through GetNewlyAddedItemGoodsList.
	/// </summary>
	private static readonly List<KeyValuePair<int, UserItem>> _newlyAddedItemList = new List<KeyValuePair<int, UserItem>>();
	/// <summary>
	/// Card ids first seen by ApplyUserContextChange; ShowAcquiredItemsInfo removes each id after
	/// playing its cutscene.
	/// </summary>
	private static readonly List<int> _newlyCollectedCardList = new List<int>();
	public static UserDigestCache UserDigestCache = new UserDigestCache();
	public static GuildDigestCache GuildDigestCache = new GuildDigestCache();
	public static Dictionary<int, int> ExpiredPostCountByCapacity;
	/// <summary>
	/// Item and card id to the Clock.ServiceNow time it was added. Both maps are created on first
	/// use and read by IsUserItemNew and IsUserCardNew.
	/// </summary>
	private static Dictionary<int, DateTime> _itemUpdateTimeMap;
	private static Dictionary<int, DateTime> _cardUpdateTimeMap;
	/// <summary>
	/// Starts at MinValue, so the first ProcessRefreshFriendInfo call always passes the 60-second
	/// throttle.
	/// </summary>
	private static DateTime _lastRefreshFriendInfoTime = DateTime.MinValue;

	private static void InitApplicationComponent()
	{
		if (_applicationComponent != null)
			return;

		GameObject go = new GameObject("_Application");
		_applicationComponent = go.AddComponent<ApplicationComponent>();

		UnityEngine.Object.DontDestroyOnLoad(go);
		OnApplicationComponentInit();
	}

	private static void OnApplicationComponentInit()
	{
	}


	private static MobileAppTracker _mobileAppTracker;
	public static MobileAppTracker MobileAppTracker { get { return _mobileAppTracker; } }

	private static void InitMobileAppTracker()
	{
		if (_mobileAppTracker != null)
			return;

		GameObject go = new GameObject("MobileAppTracker");
		_mobileAppTracker = go.AddComponent<MobileAppTracker>();
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	public static PageNavigator ActivePageNavigator { get; set; }

	public static bool IsChannelBusy { get { return _applicationComponent.IsChannelBusy; } }

	/// <summary>
	/// Wraps the channel coroutine in an IEnumerator, so callers can hand it to StartCoroutine.
	/// ChannelSendRaw returns the Coroutine for a direct yield return.
	/// </summary>
	public static IEnumerator ChannelSend(Communicator.Call call, SendOption sendOption = SendOption.Normal) { yield return _applicationComponent.StartChannelSend(call, sendOption); }
	public static Coroutine ChannelSendRaw(Communicator.Call call, SendOption sendOption = SendOption.Normal) { return _applicationComponent.StartChannelSend(call, sendOption); }

	/// <summary>
	/// Replaces Uc wholesale with a freshly deserialized context. Unlike ApplyUserContextChange,
	/// this records no new items or cards and triggers no events.
	/// </summary>
	public static void ApplyUserContextSnapshot(byte[] snapshot)
	{
		using (MemoryStream memStream = new MemoryStream(snapshot))
		{
			TrackableUserContext updatedSnapshot = new TrackableUserContext();
			_typeModel.Deserialize(memStream, updatedSnapshot, updatedSnapshot.GetType());
			Uc = updatedSnapshot;
		}
	}

	/// <summary>
	/// A null changeData does nothing. Otherwise the tracker is deserialized, card ids are
	/// snapshotted if cards changed, and the tracker is applied to Uc. The new items and cards are
	/// then recorded, and one event is raised per changed collection. Listeners therefore always
	/// see Uc already updated.
	/// </summary>
	public static IEnumerator ApplyUserContextChange(byte[] changeData)
	{
		if (changeData == null)
			yield break;

		// changeData 는 TrackableUserContextTracker 의 ChangeMap 이다.
		TrackableUserContextTracker tracker = new TrackableUserContextTracker();
		using (MemoryStream memStream = new MemoryStream(changeData))
		{
			_typeModel.Deserialize(memStream, tracker, tracker.GetType());
 		}

		// 이전 카드 상태 쓰기
		HashSet<int> oldCardIds = null;
		if (tracker.CardsTracker != null)
		{
			// The snapshot must be taken before ApplyTo, since the later diff against it is the
			// only way new cards are found.
			oldCardIds = new HashSet<int>(Uc.GetCollectedCardIds());
		}

		// 수집한 모든 데이터를 UserContext 에 쓰기
		tracker.ApplyTo(Uc);


		// 아이템 추가됨
		if (tracker.ItemsTracker.ChangeMap.Count > 0)
		{
			foreach (KeyValuePair<int, TrackableDictionaryTracker<int, UserItem>.Change> pair  in tracker.ItemsTracker.ChangeMap)
			{
				// Removal only clears the item's time stamp. _newlyAddedItemList keeps the entry
				// until it is cleared explicitly.
				if (pair.Value.Operation == TrackableDictionaryOperation.Add)
				{
					if (_itemUpdateTimeMap == null)
						_itemUpdateTimeMap = new Dictionary<int, DateTime>();

					_itemUpdateTimeMap[pair.Key] = Clock.ServiceNow;
					_newlyAddedItemList.Add(new KeyValuePair<int, UserItem>(pair.Key, pair.Value.NewValue));
				}

				if (pair.Value.Operation == TrackableDictionaryOperation.Remove)
				{
					if (_itemUpdateTimeMap != null)
						_itemUpdateTimeMap.Remove(pair.Key);
				}
			}
		}

		if (tracker.ItemsTracker.ChangeMap.Count > 0)
		{
			// Submits the attack power score only when a changed item id is a member of the main
			// team. For example, a change to item 12 submits it if team Uc.User.MainTeamId
			// contains 12.
			if (tracker.ItemsTracker.ChangeMap.Keys.Any((p) => Uc.Teams[Uc.User.MainTeamId].MembersContains(p)))
				LeaderBoardTaskProcessor.SubmitAttackPowerScore();
		}


		// 서버 전달 받은 Tracker.ChangeMap 에서 추가된 카드만을 보고 쓸 수는 없다. 
		// '월드맵 오픈 시 보너스로 일반 던전 맵 해금' 케이스나,
		// '보유하고 있던 아이템이 조건이 되어서 통해서 첫 도감이 채워지는' 케이스를 지원하려면,
		// 스냅샷을 뜨고 Apply 한 다음 그 차이를 보아 추가된 카드를 찾아야 한다. 
		if (oldCardIds != null)
		{
			// For example, with old ids {1, 2} and ids {1, 2, 5} after the apply, only card 5 is
			// stamped and queued.
			foreach (int cardId in Uc.GetCollectedCardIds().Where(cardId => !oldCardIds.Contains(cardId)))
			{
				if (_cardUpdateTimeMap == null)
					_cardUpdateTimeMap = new Dictionary<int, DateTime>();

				_cardUpdateTimeMap[cardId] = Clock.ServiceNow;

				_newlyCollectedCardList.Add(cardId);
			}
		}



		// 유저 데이터 수정됨, 경험치, 진행도, 레벨업
		if (tracker.UserTracker.ChangeMap.Count > 0)
		{
			// OnDayChange 를 미리 처리해준다.
			// OnUserUpdated 처리중 DayChangeTime 을 보고 어제, 지난주 같은 함수를 계산하는데,
			// DayChangeEvent 보다 UserUpdate 이벤트가 먼저 오면, 계산이 엉킨다.
			bool dayChanged = tracker.UserTracker.ChangeMap.Any((c) => c.Key.Name == "DayChangeTime");
			if (dayChanged)
			{
				EventSystem.Trigger(new DayChangeEvent() { DayChangeTime = G.Uc.User.DayChangeTime });
			}

			EventSystem.Trigger(new UserDataChangeEvent() { UserTracker = tracker.UserTracker });
		}



		if (tracker.ItemsTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserItemChangeEvent() { ItemsTracker = tracker.ItemsTracker });

		if (tracker.SoulStonesTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserSoulStoneChangeEvent() { SoulStonesTracker = tracker.SoulStonesTracker });

		if (tracker.TeamsTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserTeamChangeEvent() { TeamsTracker = tracker.TeamsTracker });

		if (tracker.CardsTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserCardChangeEvent() { CardsTracker = tracker.CardsTracker });

		if (tracker.FriendsTracker.ChangeMap.Count > 0)
		{
			// The friend event waits for digests of every friend when any friend was added, so its
			// listeners can find the new friend in UserDigestCache.
			if (tracker.FriendsTracker.ChangeMap.Any(i => i.Value.Operation == TrackableDictionaryOperation.Add))
				yield return ApplicationComponent.StartCoroutine(UserDigestCache.EnsureForAllFriends());

			EventSystem.Trigger(new UserFriendChangeEvent() { FriendsTracker = tracker.FriendsTracker });
		}

		if (tracker.MissionsTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserMissionChangeEvent() { MissionsTracker = tracker.MissionsTracker });

		if (tracker.PostsTracker.ChangeMap.Count > 0)
			EventSystem.Trigger(new UserPostChangeEvent() { PostsTracker = tracker.PostsTracker });

		// Runs last, after every event above has been triggered.
		G.NudgeManager.Parameter.NotifyUserContextChange(G.Uc, tracker);
	}

	public static List<KeyValuePair<int, UserItem>> GetNewlyAddedItemList()
	{
		// Returns the live list, not a copy, so callers see later additions and must call
		// ClearNewlyAddedItemList themselves.
		return _newlyAddedItemList;	
	}

	public static List<Goods> GetNewlyAddedItemGoodsList()
	{
		List<Goods> goodsList = new List<Goods>();
		foreach (var pair in _newlyAddedItemList)
		{
			// Each item becomes a character goods value built from its CharacterId and PowerLevel.
			// ShowAcquiredItemsInfo later reads these back as Value and ValueExtra.
			goodsList.Add(Goods.Character(pair.Value.CharacterId, pair.Value.PowerLevel));
		}

		return goodsList;
	}

	public static void ClearNewlyAddedItemList()
	{
		_newlyAddedItemList.Clear();
	}

	public static List<int> GetNewlyCollectedCardList()
	{
		// Returns the live list; ShowAcquiredItemsInfo removes ids from it directly.
		return _newlyCollectedCardList;
	}

	public static void ClearNewlyCollectedCardList()
	{
		_newlyCollectedCardList.Clear();
	}

	/// <summary>
	/// New cards get the CharacterAcquired cutscene behind an input blocker, and the other known
	/// characters get one reward dialog each unless showCutSceneOnly is set. Goods whose id is not
	/// in Character.Table get neither a cutscene nor a dialog.
	/// </summary>
	public static IEnumerator ShowAcquiredItemsInfo(bool showCutSceneOnly = false, IList<Goods> itemList = null)
	{
		// 이미 보상 보여주는 중일 경우 스크립트로 보여주지 않는다.
		var alreadyDlg = UiManager.GetModalHandle<CharacterRewardDialog>(); 
		if (alreadyDlg != null)
			yield break;

		if (itemList == null)
			itemList = G.GetNewlyAddedItemGoodsList();

		UiManager.ShowInputBlocker();

		List<Goods> alreadyCollectedItems = new List<Goods>();
		List<int> newCards = G.GetNewlyCollectedCardList();
		foreach (var goods in itemList)
		{
			if (!Character.Table.ContainsKey(goods.Value))
				continue;
			
			Character cd = Character.Table[goods.Value];
			if (newCards.Contains(cd.CardId))
			{
				// Removing the card id means a second goods with the same card goes to the dialog
				// list. For example, two copies of card 7 give one cutscene and one dialog.
				newCards.Remove(cd.CardId);

				yield return _applicationComponent.StartCoroutine(CutSceneManager.ProcessPlayCutScene(new CutSceneArgument()
				{
					Id = "CharacterAcquired",
					Data = new CutSceneCharacterAcquired.Argument()
					{
						CharacterId = goods.Value,
						PowerLevel = goods.ValueExtra,
						New = true,
					}

				}));
			}
			else
				alreadyCollectedItems.Add(goods);
		}

		UiManager.HideInputBlocker();

		if (!showCutSceneOnly)
		{
			foreach (var goods in alreadyCollectedItems)
			{
				// 컷신을 보여줄 수 없는 상황 (예로 이미 컷신이 item 에대해 한번씩 본 경우)
				var dlg = UiManager.ShowModalRoot<CharacterRewardDialog>(new CharacterRewardDialog.Argument()
				{
					Goods = goods,
				}, global::UiManager.ShowModalOption.BlackCurtain);

				// Dialogs are shown one after another, with each waiting until the previous one
				// hides.
				yield return _applicationComponent.StartCoroutine(dlg.WaitForHide());
			}
		}
	}

	public static AuthType AuthType { get; set; }
	public static string AuthToken { get; set; }
	public static string AuthId { get; set; }
	public static string AuthLoginId { get; set; }
	public static string AuthName { get; set; }
	public static string AuthPhotoUrl { get; set; }
	public static Dictionary<string, AuthFriendInfo> AuthFriendMap { get; set; }

	public static int AuthFriendDataHash { get; set; }

	public static int Uid { get; set; }
	public static TrackableUserContext Uc {get; set; }
	public static DateTime UserRegisterTime { get; set; }
	public static FriendRequestData FriendRequest { get; set; }
	public static Dictionary<int, FriendRaidData> FriendRaidInstances { get; set; }
	public static List<int> AdventurerList { get; set; }

	public static void NotifyFriendRequestDataChange(FriendRequestData friendRequestData)
	{
		// Null request lists are replaced with empty ones, so event listeners can iterate without
		// null checks.
		if (friendRequestData.SentRequests == null)
			friendRequestData.SentRequests = new List<FriendRequestData.FriendRequest>();

		if (friendRequestData.ReceivedRequests == null)
			friendRequestData.ReceivedRequests = new List<FriendRequestData.FriendRequest>();

		G.FriendRequest = friendRequestData;
		EventSystem.Trigger(new FriendRequestChangeEvent());
	}

	public static bool IsUserItemNew(int itemId)
	{
		if (_itemUpdateTimeMap == null)
			return false;

		DateTime updateTime;
		if (_itemUpdateTimeMap.TryGetValue(itemId, out updateTime))
		{
			// An item counts as new for 300 seconds after its stamp. For example, an item stamped
			// 299 seconds ago is new, and one stamped 300 seconds ago is not. The entry is kept
			// either way, so only the time comparison decides.
			return ((Clock.ServiceNow - updateTime).TotalSeconds < 300);
		}

		return false;
	}

	public static void RemoveUserItemNew(int itemId)
	{
		if (_itemUpdateTimeMap != null)
			_itemUpdateTimeMap.Remove(itemId);
	}

	public static bool IsUserCardNew(int cardId)
	{
		if (_cardUpdateTimeMap == null)
			return false;

		DateTime updateTime;
		if (_cardUpdateTimeMap.TryGetValue(cardId, out updateTime))
		{
			// Uses the same 300-second window as IsUserItemNew. No method here removes card
			// stamps, so a card stays in the map after the window passes.
			return ((Clock.ServiceNow - updateTime).TotalSeconds < 300);
		}

		return false;
	}

	/// <summary>
	/// Ensures digests for all current friends on every call. Only the online-time request is
	/// throttled to one per 60 seconds of UtcNow.
	/// </summary>
	public static IEnumerator ProcessRefreshFriendInfo()
	{
		if (Comm == null)
			yield break;

		List<int> uids = G.Uc.Friends.Keys.ToList();
		yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyFriend));

		TimeSpan timeSinceLastRefresh = (DateTime.UtcNow - _lastRefreshFriendInfoTime);
		if (timeSinceLastRefresh.TotalSeconds < 60)
			yield break;

		_lastRefreshFriendInfoTime = DateTime.UtcNow;

		// 친구 온라인 시간 반영
		Communicator.Call call = new Communicator.Call(new PqRefreshFriendOnlineTimes());
		yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call));

		var pr = call.Reply.Message as PrGetUserLastOnlineTimes;
		if (pr != null && pr.Uids != null)
		{
			List<int> dirtyUids = new List<int>();
			// Uids and LastOnlineTimes are read by the same index. A uid is refetched only if it
			// is still a friend, already cached, and its cached online time is older than the
			// server's.
			for (int i = 0; i < pr.Uids.Length; ++i)
			{
				int uid = pr.Uids[i];

				var f = G.Uc.GetFriend(uid);
				var fi = G.UserDigestCache.Get(uid);
				if (f == null || fi == null)
					continue;

				if (fi.LastOnlineTime < pr.LastOnlineTimes[i])
				{
					dirtyUids.Add(uid);
				}
			}

			if (dirtyUids.Count > 0)
			{
				Communicator.Call call2 = new Communicator.Call(new PqGetUserDigests() { Uids = dirtyUids });
				// Only the stale uids are requested again, and each returned digest overwrites its
				// cache entry as MyFriend.
				yield return G.ApplicationComponent.StartCoroutine(G.Comm.SendRequest(call2));

				var pr2 = call2.Reply.Message as PrGetUserDigests;
				if (pr2 != null && pr2.UserDigestList != null)
				{
					foreach (var data in pr2.UserDigestList)
					{
						G.UserDigestCache.Set(data, UserDigestCache.DataType.MyFriend);
					}
				}
			}	
		}
	}

	private static DateTime _lastRefreshAdventurerTime = DateTime.MinValue;
	/// <summary>
	/// Returns early below the required rank or without a channel. Otherwise it trims the current
	/// list, and then asks the server for a new one.
	/// </summary>
	public static IEnumerator ProcessRefreshAdventurerInfo()
	{
		// 유저 등급이 요구 등급보다 낮으면 아무것도 안한다. 
		if (G.Uc.User.Rank < GameCommon.Data.GameRule.Data.AdventurerRequiredRank)
			yield break;

		if (G.Comm == null)
			yield break;
		

		// 모험가 리스트만으로도 갱신 종료 여부가 판단이 되는 부분이므로
		// 리스트에서 불필요한 유저 이미지캐시와 리스트를 제거해준다.
		if (G.AdventurerList != null)
		{
			// 리스트에서 이미 친구인 항목 삭제해줘.
			G.AdventurerList.RemoveAll((uid) => G.Uc.Friends.ContainsKey(uid));

			// 모험가 데이터 갱신 시작
			// DB 에서 최신 유저 데이터를 가져옴
			yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(G.AdventurerList, UserDigestCache.DataType.Others));

			// 내 아이템 레어리티와 친구들의 아이템 레어리티가 맞지 않은 항목 삭제해줘
			var myRecommendIndex = G.Uc.Items[G.Uc.User.MainItemId].Character.RecommendIndex;
			// Drops uids with no cached digest, no main item or character, or a RecommendIndex
			// that differs from the user's main item. Only matching adventurers remain.
			G.AdventurerList.RemoveAll((uid) => G.UserDigestCache.Get(uid) == null || G.UserDigestCache.Get(uid).MainItem == null || G.UserDigestCache.Get(uid).MainItem.Character == null || G.UserDigestCache.Get(uid).MainItem.Character.RecommendIndex != myRecommendIndex);
		}

		// 갱신 시간 초과 확인
		if (G.AdventurerList != null && G.AdventurerList.Any())
		{
			TimeSpan timeSinceLastRefresh = (DateTime.UtcNow - _lastRefreshAdventurerTime);
			if (timeSinceLastRefresh.TotalSeconds < 60)
				yield break;
		}

		// 갱신 시간 초과일 경우 리프레시 시간 초기화!
		_lastRefreshAdventurerTime = DateTime.UtcNow;

		// 서버에 모험가 리스트를 가져옴
		Communicator.Call call = new Communicator.Call(new PqSearchRecommendedAdventurer());
		yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call));

		var pr = call.Reply.Message as PrSearchRecommendedAdventurer;
		if (pr != null && pr.AdventurerList != null)
		{
			// The server list replaces the old one completely, and each digest is cached as
			// Others, so the next call's Ensure finds them.
			G.AdventurerList = pr.AdventurerList.Select((user) =>
				{
					return user.Uid;
				}).ToList();
			
			foreach (var userDigestData in pr.AdventurerList)
			{
				G.UserDigestCache.Set(userDigestData, UserDigestCache.DataType.Others);
			}
		}
	}

	public static GuildContext Guild;
	/// <summary>
	/// Guild must already be assigned, because its fields are written directly.
	/// </summary>
	public static IEnumerator ProcessRefreshGuildMemberInfo()
	{
		// 길드가 없는 유저라면 처리를 하지 않는다.
		if (G.Uc == null || G.Uc.User.GuildId == 0 || G.Comm == null)
			yield break;

		// 길드 멤버리스트와 데이터를 서버로부터 얻어옴
		Communicator.Call call = new Communicator.Call(new PqGetGuildData());
		yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call));

		var pr = call.Reply.Message as PrGetGuildData;
		// On success, a reply with no guild or GuildId 0 resets to empty data. On failure, the
		// previous data stays, and the null guards below still leave both fields non-null for the
		// UI.
		if (call.Reply.Code == Communicator.Call.ReplyCode.Success)
		{
			if (pr != null && pr.Guild != null && pr.Guild.GuildId != 0)
			{
				G.Guild.GuildId = pr.Guild.GuildId;
				G.Guild.GuildDigestData = pr.Guild;
				G.Guild.GuildMembers = pr.GuildMembers;
			}
			else
			{
				G.Guild.GuildDigestData = new GuildDigestData();
				G.Guild.GuildMembers = new List<GuildMemberDigest>();
			}
		}

		if (G.Guild.GuildDigestData == null)
			G.Guild.GuildDigestData = new GuildDigestData();

		if (G.Guild.GuildMembers == null)
			G.Guild.GuildMembers = new List<GuildMemberDigest>();
		
		// 길드 멤버리스트 UI 디스플레이를 위해 UserImageCache 를 보강해줌
		if (G.Guild.GuildMembers.Count > 0)
		{
			IEnumerable<int> uids = G.Guild.GuildMembers.Select(gm => gm.Uid);
			yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));
		}
	}

	/// <summary>
	/// Sets trigger flags on MainContext for visit, new-user support and custom-visit festivals
	/// that apply to Uc. LeadToAuthTriggered is set on every day change.
	/// </summary>
	private static void OnDayChange(DayChangeEvent e)
	{
		if (FestivalManager.Instance.VisitContext.GetFestival(G.Uc) != null)
		{
			G.MainContext.FestivalVisitTriggered = true;
		}
		if (FestivalManager.Instance.UserSupport.GetFestivals(G.Uc).Any())
		{
			G.MainContext.FestivalNewUserSupportTriggered = true;
		}
		CheckFestivalCustomVisit();
		G.MainContext.LeadToAuthTriggered = true;
	}

	public static void CheckFestivalCustomVisit()
	{
		FestivalCustomVisit cv = FestivalManager.Instance.CustomVisitContext.GetFestival(G.Uc);
		if (cv == null)
			return;

		G.MainContext.FestivalCustomVisitTriggered = true;
	}

	/// <summary>
	/// Each changed mission adds or updates a notice, but removed missions (NewValue null),
	/// missions whose reward is taken and missions at zero progress are skipped. ShowNotice runs
	/// once at the end if any listed mission type changed.
	/// </summary>
	private static void OnMissionChange(UserMissionChangeEvent e)
	{
		bool isMissionComplete = false;
		foreach (KeyValuePair<int, TrackableDictionaryTracker<int, UserMission>.Change> pair in e.MissionsTracker.ChangeMap)
		{
			UserMission userMission = pair.Value.NewValue;
			if (userMission == null)
				continue;

			Mission missionData = Mission.Table[pair.Key];

			if (userMission.State == MissionState.RewardTaken)
				continue;

			// 진행도가 0이라는 의미는 미션의 조건이 없어서 클리어되지 않을 수 있거나
			// 미션을 처음 얻었을 때 서버에서 준 초기상태인 경우에 이런다.
			if (userMission.Progress == 0)
				continue;

			if (missionData.Type == MissionType.DailySpecial 
			    || missionData.Type == MissionType.WeeklySpecial
			    || missionData.Type == MissionType.DailyNormal
			    || missionData.Type == MissionType.WeeklyNormal
			    || missionData.Type == MissionType.WeeklySpecial
			    || missionData.Type == MissionType.MonthlyNormal)
			{
				isMissionComplete = true;
			}

			// Google Play is tried first; Game Center is used only when Google Play is not
			// authenticated or the mission has no Google achievement id.
			if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlay) && !string.IsNullOrEmpty(missionData.GoogleAchievementId))
			{
				GPAchievement gpAchievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(missionData.GoogleAchievementId);
				if (gpAchievement != null)
				{
					if (gpAchievement.state == GPAchievementState.STATE_HIDDEN)
						SA_Singleton<GooglePlayManager>.instance.RevealAchievementById(missionData.GoogleAchievementId);

					if (gpAchievement.type == GPAchievementType.TYPE_INCREMENTAL)
					{
						// Google Play takes an increment, not a total. For example, progress 7
						// with 4 steps already reported sends 3.
						int delta = userMission.Progress - gpAchievement.currentSteps;
						SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(missionData.GoogleAchievementId, delta);
					}
					else
					{
						SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(missionData.GoogleAchievementId);
					}
				}
				else
				{
					Debug.Log("[GooglePlay achievement not found] MissionId: " 
					          + missionData.Id + " ,GoogleAchievementId: " 
					          + missionData.GoogleAchievementId);
				}
			}
			else if(G.SocialPlatformManager.IsAuthenticated(AuthType.GameCenter) && !string.IsNullOrEmpty(missionData.AppleAchievementId))
			{
				if(userMission.Progress == missionData.Goal)
				{
					GameCenterManager.SubmitAchievement(100f,missionData.AppleAchievementId);
				}
				else
				{
					// Converts progress to a percentage of the goal. For example, goal 4 and
					// progress 3 give 25 per step and submit 75.
					float step = 100f/missionData.Goal;
					GameCenterManager.SubmitAchievement(userMission.Progress * step,missionData.AppleAchievementId);
				}
			}

			{
				//미션 달성 O<게임진행<볼일보기<쌓인 알림보기 : 알림 내용에 최신 내용으로 반영되도록 수정
				G.UiNoticeManager.AddNoticeMission(pair.Key, userMission.Progress);
			}
		}

		if (isMissionComplete)
		{
			G.UiNoticeManager.ShowNotice();
		}
	}

	public static bool ReleaseMode { get; set; }
	public static bool DeveloperMode { get; set; }
	public static bool CbtMode { get; set; }

	/// <summary>
	/// Only turns developer mode off, and only once Uc is loaded and the user lacks Developer
	/// permission. It never turns the mode on.
	/// </summary>
	public static void UpdateDeveloperMode()
	{
		if (DeveloperMode == true)
		{
			if (G.Uc != null && G.Uc.User.Permission != UserPermission.Developer)
			{
				DeveloperMode = false;
				PlayerPrefs.SetInt("DeveloperMode", 0);
				Logger.Info("Turn off DeveloperMode according to user permission.");
			}
		}
	}

	public static CharacterElement GetHordeDailyElement()
	{
		return GetHordeDailyElement(Clock.ServiceNow);
	}

	/// <summary>
	/// Counts whole days from a fixed reference day and cycles the result through element values 2,
	/// 3 and 4, one per day.
	/// </summary>
	public static CharacterElement GetHordeDailyElement(DateTime time)
	{
		var Meteorite = new DateTime(2000, 1, 1);

		//몇일째인지 측정
		var elapsed = time.Date - Meteorite;
		//3일 주기 인덱스
		var dayIndex = (elapsed.Days % 3 + 3) % 3;
		// Adding 3 before the second modulo keeps the index non-negative for dates before the
		// reference day. For example, Days = -1 gives -1 % 3 = -1, then (-1 + 3) % 3 = 2; Days = 5
		// gives 2 as well.
		return (CharacterElement)(2 + dayIndex);
	}
}
