/*
 * Runs the client's connect and login sequence as Unity coroutines and then keeps login-time
 * client state current from server push messages. ProcessLogin first calls ProcessConnect. That
 * opens a Communicator, asks the server for a connect point, and reconnects to a redirected
 * address if the server gives one. It then sends the login request and copies the reply into the
 * global G state. After that it loads friends, guild, friend raid and dynamic data, and registers
 * the packet handlers. All steps share one LoginTaskResult: each public entry sets IsSucceeded to
 * true, any failing step sets it to false, and the caller stops at the first false. The handlers
 * change G.Guild and G.FriendRaidInstances in place, which login has already filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Core.Utility;

using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using Newtonsoft.Json.Linq;

using UnityEngine;

using TemplateTable;

public static class LoginTaskProcessor
{
    /// <summary>
    /// Shared result object for one connect or login run. The coroutines write into it while they
    /// run, and the caller reads it after yielding on them.
    /// </summary>
    public class LoginTaskResult
    {
        /// <summary>
        /// Set only on some failures: an invalid version during connect, or a login reply code that
        /// is not handled more specifically. Other failures leave it unchanged.
        /// </summary>
        public ResultCode Code;

        /// <summary>
        /// Redirect address from the connect-point query. When it is non-empty, ProcessConnect
        /// reconnects to this address.
        /// </summary>
        public string ConnectAddr;

        /// <summary>
        /// Reset to true at the start of each public entry point and cleared by whichever step
        /// fails first.
        /// </summary>
        public bool IsSucceeded;
    }

    /// <summary>
    /// Skips the whole connect sequence while a communicator exists and is not stopped. In that
    /// case it reports success without checking the server.
    /// </summary>
    public static IEnumerator ProcessConnectIfNot(MonoBehaviour caller, LoginTaskResult arg)
    {
        arg.IsSucceeded = true;

        if (G.Comm == null || G.Comm.State == Communicator.StateType.Stopped)
        {
            yield return caller.StartCoroutine(ProcessConnect(caller, arg));
        }
    }

    /// <summary>
    /// Connects to the configured game service address and asks that server for a connect point. If
    /// the server redirects, it connects a second time to the returned address. The redirected
    /// server is not queried again.
    /// </summary>
    public static IEnumerator ProcessConnect(MonoBehaviour caller, LoginTaskResult arg)
    {
        arg.IsSucceeded = true;

        var connectEndPoint = ServerEndPointDataHelper.GetIPEndPoint(EndPointHelper.ParseEndPoint(G.ServerEndPoint.GetGameServiceAddr()));

        // An address that cannot be parsed or resolved ends the run before any Communicator is
        // created.
        if (connectEndPoint == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.INVALID_CONNECTION), Nls.Str("로그인"), null);
            arg.IsSucceeded = false;
            yield break;
        }

        // Each sub-step reports through the same arg, so IsSucceeded is checked after every yield
        // to stop at the first failure.
        yield return caller.StartCoroutine(ProcessConnectGameServer(caller, arg, connectEndPoint));
        if (!arg.IsSucceeded)
        {
            yield break;
        }

        yield return caller.StartCoroutine(ProcessQueryConnectPoint(caller, arg));
        if (!arg.IsSucceeded)
        {
            yield break;
        }

        // ProcessQueryConnectPoint has already stopped and cleared G.Comm when it returned a
        // non-empty address. This second ProcessConnectGameServer call therefore opens a fresh
        // connection rather than sharing the first one.
        if (!string.IsNullOrEmpty(arg.ConnectAddr))
        {
            connectEndPoint = ServerEndPointDataHelper.GetIPEndPoint(EndPointHelper.ParseEndPoint(arg.ConnectAddr));
            yield return caller.StartCoroutine(ProcessConnectGameServer(caller, arg, connectEndPoint));
            if (!arg.IsSucceeded)
            {
                yield break;
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    public static IEnumerator ProcessLogin(MonoBehaviour caller, LoginTaskResult arg, AuthType authType)
    {
        arg.IsSucceeded = true;

        // A full connect always runs first, so every login starts on a new Communicator even when
        // one was already connected.
        yield return caller.StartCoroutine(ProcessConnect(caller, arg));
        if (!arg.IsSucceeded)
        {
            yield break;
        }

        // The login request combines the stored auth token with device, market, country, locale,
        // phone and app version details collected on the client.
        var pq = new PqLogin
        {
            AuthToken = G.AuthToken,
            AuthType = authType,
            DeviceModel = SystemInfo.deviceModel,
            DeviceOs = CommonConst.OsType,
            Market = CommonConst.MarketType,
            Country = SystemUtility.GetCountry(),
            Locale = LocaleCodeHelper.ToLocaleCode(LocalizationManager.GetLangKey()),
            PhoneNumber = ClientDeviceReporter.GetPhoneNumber(),
            AdditionalAuthType = G.SocialPlatformManager.AdditionalAuthType,
            ClientAppVersion = Version.AppVersion,
            ClientBuildNumber = Version.BuildNumber,
        };

        var call = new Communicator.Call(pq);
        // NoErrorDialog suppresses the channel's own error dialog, because the branches below
        // choose the message to show.
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

        // A reply code of -100 takes the network-error branch before the reply message is cast.
        // The other branches then never see it.
        if (call.Reply.Code == -100)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("네트워크 오류로 로그인 할 수 없습니다."), Nls.Str("로그인"), null);
            arg.IsSucceeded = false;
            yield break;
        }

        var pr = (PrLogin)call.Reply.Message;
        // Success needs both a non-negative code and a login reply. A negative code with a reply
        // message falls to the ban or generic-error branches below.
        if (call.Reply.Code >= 0 && pr != null)
        {
            // Device data is reported only when the hash in the reply shows it changed, and any
            // saved errors and crashes are sent before session state is set up.
            yield return caller.StartCoroutine(ClientDeviceReporter.ReportIfChanged(pr.DeviceDataHash));

            ClientErrorReporter.ReportSaved();

            ClientErrorReporter.ReportCrash();

            var cookie = XignCodeUtility.GetXignCodeCookie2(pr.XignCodeSeed);
            // The cookie request is sent only when the utility returns a non-empty cookie derived
            // from the seed in the reply.
            if (!string.IsNullOrEmpty(cookie))
            {
                var pqXc = new PqReportXignCodeCookie()
                {
                    Cookie = cookie,
                };

                var callXc = new Communicator.Call(pqXc);
                // This runs on the application component rather than on the caller, and it uses
                // SendRequest directly instead of ChannelSend.
                yield return G.ApplicationComponent.StartCoroutine(G.Comm.SendRequest(callXc));

                // A missing reply or a negative code is fatal here. The user sees the reason, and
                // the application quits once the dialog is hidden.
                if (callXc.Reply == null || callXc.Reply.Code < 0)
                {
                    var dlg = UiMessageBox.ShowMessageBox(callXc.Reply == null ? Nls.Str("네트워크 오류로 로그인 할 수 없습니다.") : ((ResultCode)callXc.Reply.Code).ToLocaleString(), Nls.Str("로그인"), null);
                    yield return G.ApplicationComponent.StartCoroutine(dlg.WaitForHide());
                    Application.Quit();
                    yield break;
                }
            }

            // From here on the session token and identity from the reply become global state,
            // which later requests and handlers read.
            G.Comm.SessionToken = pr.SessionToken;
            G.AuthType = authType;
            G.AuthId = pr.AuthId;
            G.AuthLoginId = pr.AuthLoginId;
            G.AuthName = pr.AuthName;
            G.Uid = pr.Uid;
            G.UserRegisterTime = pr.RegisterTime;
            // A new MainContext replaces any previous one. The friend reward, sign-in bonus and
            // festival trigger flags below are written into this instance.
            G.MainContext = new MainContext()
            {
                IncomingFame = pr.IncomingFame,
            };

            G.ActivityLogger.SetUserId(G.AuthId);

            XignCodeUtility.SetXignCodeUserInfo(pr.Uid.ToString());

            // A null user context clears G.Uc. Every later step guarded by G.Uc != null is then
            // skipped, including chat channels, friends, achievements and festival flags.
            if (pr.UserContext == null) 
            {
                G.Uc = null;
            }
            else
            {
                G.ApplyUserContextSnapshot(pr.UserContext);
            }

            if (G.Uc != null)
            {
                // Only the Public and Beta build targets adopt the server-side locale. Other
                // targets keep the local language choice.
                if (BuildSetting.Target == "Public" || BuildSetting.Target == "Beta")
                {
                    var locale = LocaleCodeHelper.ToKeyString(G.Uc.User.Locale);

                    PlayerPrefs.SetString("Locale", locale);

                    // When the server locale differs from the current language, localization is
                    // reloaded and the user is logged out after the dialog. The login ends here
                    // without clearing IsSucceeded.
                    if (locale != LocalizationManager.GetLangKey())
                    {
                        LocalizationManager.Initialize();

                        yield return caller.StartCoroutine(LocalizationManager.ProcessLoadFont());

                        var dlg = UiMessageBox.ShowMessageBox(Nls.Str("언어 정보 재설정"), Nls.Str("로그인"), null);
                        yield return caller.StartCoroutine(dlg.WaitForHide());

                        yield return caller.StartCoroutine(LogoutTaskProcessor.ProcessLogout(false));
                        yield break;
                    }
                }
            }

            G.ChatManager.ResetStatus();
            if (G.Uc != null)
            {
                yield return caller.StartCoroutine(G.ChatManager.ProcessJoinChannels());
            }

            // Auth registration needs both a user context and a non-zero uid. Only a reply with
            // code exactly 1 and a message yields the first sign-in bonus list.
            if (G.Uc != null && G.Uid != 0)
            {
                var pqReg = new PqRegisterAuth()
                {
                    AuthType = authType,
                    AuthToken = G.AuthToken,
                    AuthMap = G.SocialPlatformManager.AuthMap,
                };

                var authCall = new Communicator.Call(pqReg);
                yield return caller.StartCoroutine(G.ChannelSend(authCall, SendOption.NoErrorDialog));
                if (authCall.Reply != null && authCall.Reply.Code == 1 && authCall.Reply.Message != null)
                {
                    var authReply = (PrRegisterAuth)(authCall.Reply.Message);
                    G.MainContext.FirstSignInBonusList = authReply.FirstSignInBonusList;
                }
            }

            if (G.Uc != null)
            {
                // Friend list, friend reward, friend requests, post data and friend digests run
                // strictly in sequence. The reward check needs G.AuthFriendMap from
                // DoGetAuthFriendList, and the final cache step is told to cover all friends.
                yield return caller.StartCoroutine(DoGetAuthFriendList(caller));
                yield return caller.StartCoroutine(ProcessTakeFacebookFriendsReward(caller));
                yield return caller.StartCoroutine(ProcessReloadFriendData());
                yield return caller.StartCoroutine(ProcessReloadPostData(caller));
                yield return caller.StartCoroutine(G.UserDigestCache.EnsureForAllFriends());
            }

            // Raid instances and guild data load for every successful login, even without a user
            // context. Both always leave G.FriendRaidInstances and G.Guild non-null.
            yield return caller.StartCoroutine(ProcessLoadFriendRaidInstances(caller));
            yield return caller.StartCoroutine(ProcessRefreshGuildData(caller));

            InitLeaderBoard();
            if (G.Uc != null)
            {
                InitAchievements();
            }

            // The photo step checks the raw reply's UserContext, not G.Uc.
            if (pr.UserContext != null)
            {
                yield return caller.StartCoroutine(ProfilePhotoTaskProcessor.ProcessUpdatePhotoUrlIfChanged(false));
                G.AuthPhotoUrl = G.SocialPlatformManager.GetPhotoUrl();
            }

            // Handlers are registered only after guild and raid state have been loaded above,
            // because several handlers change G.Guild and G.FriendRaidInstances directly.
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticePostReceived)] = OnNoticePostReceived;
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticeFriendRequestReceived)] = OnNoticeFriendRequestReceived;
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticeGuildContextChanged)] = OnNoticeGuildContextChanged;
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticeGuildJoinRequest)] = OnNoticeGuildJoinRequest;
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticeGuildUserJoinRequest)] = OnNoticeGuildUserJoinRequest;
            G.Comm.SimplePacketHandlerMap[typeof(PcUserContextChange)] = OnUserContextChange;

            // The dynamic data manager is started, and its update handler registered, before Sync
            // so that the data digests from the login reply can be reconciled.
            DynDataManager.Instance.Start(DynDataLoader.Instance.OnDataReady);
            G.Comm.SimplePacketHandlerMap[typeof(PcNoticeDynDataUpdate)] = DynDataManager.Instance.OnNoticeDynDataUpdate;
            G.Comm.SimplePacketHandlerMap[typeof(PcFriendRaidDataFound)] = OnFriendRaidDataFound;
            G.Comm.SimplePacketHandlerMap[typeof(PcFriendRaidDataCleared)] = OnFriendRaidDataCleared;
            G.Comm.SimplePacketHandlerMap[typeof(PcFriendRaidDataUpdated)] = OnFriendRaidDataUpdated;
            G.Comm.SimplePacketHandlerMap[typeof(PcAddFriendRaidInstances)] = OnAddFriendRaidInstances;

            yield return caller.StartCoroutine(DynDataManager.Instance.Sync(pr.DynDataDigests));
            // Invalid dynamic data after Sync fails the login, even though the session state above
            // has already been set.
            if (!DynDataManager.Instance.Valid)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("DynData를 받아오는데 실패했습니다."), Nls.Str("로그인"), null);
                arg.IsSucceeded = false;
                yield break;
            }

            // All three festival flags depend on IsDayChanged, so they fire at most on the first
            // login of a new day. Example: a visit festival exists, but IsDayChanged is false, so
            // FestivalVisitTriggered stays unset.
            if (G.Uc != null)
            {
                // 방문자라면 FestivalVisitTriggered를 true로 한다.
                if (FestivalManager.Instance.VisitContext.GetFestival(G.Uc) != null)
                {
                    if (pr.IsDayChanged)
                    {
                        G.MainContext.FestivalVisitTriggered = true;
                    }
                }

                // 지원 재보급이 있다면 FestivalNewUserSupportTriggered를 true로 한다.
                if (FestivalManager.Instance.UserSupport.GetFestivals(G.Uc).Any())
                {
                    if (pr.IsDayChanged)
                    {
                        G.MainContext.FestivalNewUserSupportTriggered = true;
                    }
                }

                if (pr.IsDayChanged)
                {
                    G.CheckFestivalCustomVisit();
                }
            }

            G.UpdateDeveloperMode();

            G.NudgeManager.SetUserId(G.Uid);
            if (G.Uc != null)
            {
                G.NudgeManager.Parameter.NotifyUserContext(G.Uc);
            }

            G.MobileAppTracker.SendEventLogin();

            // The connection can drop during the many awaits above. A communicator that is no
            // longer connected therefore turns an otherwise complete login into a failure.
            if (G.Comm.State != Communicator.StateType.Connected)
            {
                arg.IsSucceeded = false;
            }
        }
        else if (call.Reply.Code == (int)ResultCode.ERROR_BANNED_USER && pr != null)
        {
            // 계정이 조에처분을 받은 경우
            var banInfo = JsonHelper.DeserializeObject<UserBanInfo>(pr.BanInfo);
            // The ban branch needs a reply message whose BanInfo JSON holds the reason, subject
            // and time range. The subject is used as the dialog title.
            UiMessageBox.ShowMessageBox(
                banInfo.Reason + "\n" +
                Nls.Format("{0} 부터 {1} 까지\n접속하실 수 없습니다.", 
                    banInfo.StartTime,
                    banInfo.EndTime), banInfo.Subject, null);
            arg.IsSucceeded = false;
        }
        else 
        {
            // Any other code is shown as its localized result code and stored in arg.Code so the
            // caller can react to it.
            UiMessageBox.ShowMessageBox(((ResultCode)call.Reply.Code).ToLocaleString(), Nls.Str("로그인"), null);
            arg.IsSucceeded = false;
            arg.Code = (ResultCode)call.Reply.Code;
        }
    }

    /// <summary>
    /// Replaces the global communicator with a new one for the given endpoint and waits frame by
    /// frame until it is connected or stopped.
    /// </summary>
    private static IEnumerator ProcessConnectGameServer(MonoBehaviour caller, LoginTaskResult arg, IPEndPoint connectEndPoint)
    {
        // create and start Communicator
        var comm = new Communicator(Common.Logging.LogManager.GetLogger(typeof(Communicator).Name))
        {
            ServerEndPoint = connectEndPoint,
        };

        if (G.Comm != null)
        {
            // The previous communicator is stopped before G.Comm is swapped, so only one
            // connection is kept open at a time.
            G.Comm.Stop(Communicator.StopReasonType.Explicit);
        }

        G.Comm = comm;

        comm.Start();

        // Yielding null waits one frame each time. Any state other than Stopped or Connected
        // counts as still connecting.
        while (comm.State != Communicator.StateType.Stopped && comm.State != Communicator.StateType.Connected) 
        {
            yield return null;
        }

        // connect failed?
        if (comm.State == Communicator.StateType.Stopped)
        {
            // Stop reasons not listed here leave arg untouched.
            switch (comm.StopReason)
            {
                case Communicator.StopReasonType.ConnectClosed:
                    UiMessageBox.ShowMessageBox(Nls.Str("네트워크 문제로 서버에 접속할 수 없습니다."), Nls.Str("접속오류"), null);
                    arg.IsSucceeded = false;
                    yield break;

                case Communicator.StopReasonType.ConnectTimeout:
                    UiMessageBox.ShowMessageBox(Nls.Str("네트워크 문제로 서버의 응답을 받을 수 없습니다."), Nls.Str("접속오류"), null);
                    arg.IsSucceeded = false;
                    yield break;

                case Communicator.StopReasonType.Expired:
                    UiMessageBox.ShowMessageBox("Expired!", Nls.Str("접속오류"), null);
                    arg.IsSucceeded = false;
                    yield break;

                case Communicator.StopReasonType.Mismatched:
                    UiMessageBox.ShowMessageBox("Mismatched!", Nls.Str("접속오류"), null);
                    arg.IsSucceeded = false;
                    yield break;

                // Only the version mismatch sets arg.Code and makes the caller wait until the
                // dialog is hidden. The other cases return right after showing their message.
                case Communicator.StopReasonType.InvalidVersion:
                    arg.Code = ResultCode.ERROR_INVALID_VERSION;
                    arg.IsSucceeded = false;
                    var dlg = UiMessageBox.ShowMessageBox(Nls.Str("버전이 맞지 않아 접속할 수 없습니다."), Nls.Str("접속오류"), null);
                    yield return caller.StartCoroutine(dlg.WaitForHide());
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Asks the connected server whether this client may stay, refreshes the stored server list
    /// when its hash differs, and returns any redirect address in arg.ConnectAddr.
    /// </summary>
    private static IEnumerator ProcessQueryConnectPoint(MonoBehaviour caller, LoginTaskResult arg)
    {
        var pq = new PqQueryConnectPoint();

        var call = new Communicator.Call(pq);
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        var pr = (PrQueryConnectPoint)call.Reply.Message;
        // On every failure path G.Comm is stopped and set to null, so a later ProcessConnectIfNot
        // will start over.
        if (call.Reply.Code < 0 || pr == null)
        {
            // 에러
            G.Comm.Stop(Communicator.StopReasonType.Explicit);
            G.Comm = null;

            UiMessageBox.ShowMessageBox(Nls.Str("서비스 응답이 올바르지 않아 접속할 수 없습니다.") + "Reply=" + call.Reply.Code, Nls.Str("접속오류"), null);
            arg.IsSucceeded = false;
            yield break;
        }
        if (!pr.IsConnectable)
        {
            // 접속 불가 (예를 들어 최대 공개 서버수 초과 등)
            G.Comm.Stop(Communicator.StopReasonType.Explicit);
            G.Comm = null;

            UiMessageBox.ShowMessageBox(Nls.Str("서비스 이용량이 많아 접속할 수 없습니다."), Nls.Str("접속오류"), null);
            arg.IsSucceeded = false;
            yield break;
        }
        // The list is refreshed only when the server's data hash differs from the stored one.
        // Example: stored hash A and reply hash B leads to a second request whose address list
        // replaces the stored one.
        if (pr.ConnectPointDataHash != G.ServerEndPoint.GameServiceAddrsHash)
        {
            // 서버 디렉터리가 갱신된 경우, 갱신된 서버 목록 리스트를 얻어와서 저장한다.
            var pq2 = new PqQueryConnectPointData();

            var call2 = new Communicator.Call(pq2);
            yield return caller.StartCoroutine(G.ChannelSend(call2, SendOption.Normal));

            var pr2 = (PrQueryConnectPointData)call2.Reply.Message;
            if (pr2 == null)
            {
                // 에러
                G.Comm.Stop(Communicator.StopReasonType.Explicit);
                G.Comm = null;

                UiMessageBox.ShowMessageBox(Nls.Str("서버 응답이 올바르지 않아 접속할 수 없습니다."), Nls.Str("접속오류"), null);
                arg.IsSucceeded = false;
                yield break;
            }

            G.ServerEndPoint.ReplaceGameServiceAddrs(pr2.ConnectAddrs);
        }
        // A non-empty address means this server hands the client off. The connection is dropped
        // here, and ProcessConnect connects to the new address.
        if (!string.IsNullOrEmpty(pr.ConnectAddr))
        {
            // 부하분산에 의한 상대방서버로 리다이렉트
            G.Comm.Stop(Communicator.StopReasonType.Explicit);
            G.Comm = null;
        }

        arg.ConnectAddr = pr.ConnectAddr;
    }

    /// <summary>
    /// Rebuilds G.Guild from the server and always assigns a context: a full one for a member, a
    /// join-request-only one otherwise, or an empty one on failure.
    /// </summary>
    private static IEnumerator ProcessRefreshGuildData(MonoBehaviour caller)
    {
        var pq = new PqGetGuildData();

        var call = new Communicator.Call(pq);
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        var pr = (PrGetGuildData)call.Reply.Message;
        if (call.Reply.Code >= 0 && pr != null)
        {
            // A guild id of 0 is treated the same as no guild.
            if (pr.Guild != null && pr.Guild.GuildId != 0)
            {
                // Null lists from the server become empty lists, so later code can use Count and
                // handlers can Add or RemoveAll without null checks.
                var members = pr.GuildMembers ?? new List<GuildMemberDigest>();
                var joinRequests = pr.JoinRequests ?? new List<GuildJoinRequest>();

                G.Guild = new GuildContext
                    {
                        GuildId = pr.Guild.GuildId,
                        GuildDigestData = pr.Guild,
                        GuildMembers = members,
                        JoinRequests = joinRequests,
                        UserJoinRequests = new List<GuildUserJoinRequest>(),
                    };

                if (members.Count > 0)
                {
                    var uids = members.Select(gm => gm.Uid);
                    // Member digests are cached as the user's own guild members, while join
                    // requesters below use the Others category.
                    yield return caller.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));
                }

                if (joinRequests.Count > 0)
                {
                    var uids = joinRequests.Select(p => p.MemberUid);
                    yield return caller.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));
                }
            }
            else
            {
                // A user without a guild keeps only the guilds they applied to, and the digests of
                // those guilds are loaded.
                var userJoinRequests = pr.UserJoinRequests ?? new List<GuildUserJoinRequest>();

                G.Guild = new GuildContext
                {
                    GuildId = 0,
                    GuildDigestData = new GuildDigestData(),
                    GuildMembers = new List<GuildMemberDigest>(),
                    JoinRequests = new List<GuildJoinRequest>(),
                    UserJoinRequests = userJoinRequests,
                };

                if (userJoinRequests.Count > 0)
                {
                    var guildIds = userJoinRequests.Select(gm => gm.GuildId);
                    yield return caller.StartCoroutine(G.GuildDigestCache.Ensure(guildIds));
                }
            }
        }
        else
        {
            G.Guild = new GuildContext
            {
                GuildId = 0,
                GuildDigestData = new GuildDigestData(),
                GuildMembers = new List<GuildMemberDigest>(),
                JoinRequests = new List<GuildJoinRequest>(),
                UserJoinRequests = new List<GuildUserJoinRequest>(),
            };
        }
    }

    /// <summary>
    /// Rebuilds the raid instance map. It is replaced with an empty map even when the reply fails,
    /// so the map is never null after login.
    /// </summary>
    private static IEnumerator ProcessLoadFriendRaidInstances(MonoBehaviour caller)
    {
        var pq = new PqGetFriendRaidInstanceList();

        var call = new Communicator.Call(pq);
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();

        var pr = (PrGetFriendRaidInstanceList)call.Reply.Message;
        if (pr != null && pr.Instances != null)
        {
            foreach (var instance in pr.Instances)
            {
                // 쥬르츠의 비밀 서적 숨기기
                if (instance.FriendRaidId == EidTable.FriendRaid.Tutorial && instance.FinderUid != G.Uid)
                {
                    continue;
                }

                // Instances are keyed by Id, so a repeated Id keeps the last one.
                G.FriendRaidInstances[instance.Id] = instance;
            }
        }
    }

    /// <summary>
    /// Replaces G.AuthFriendMap with whatever the platform manager returns, without merging it with
    /// the old map.
    /// </summary>
    public static IEnumerator DoGetAuthFriendList(MonoBehaviour caller)
    {
        var arg = new SocialPlatformManager.FriendResult();
        yield return caller.StartCoroutine(G.SocialPlatformManager.ProcessGetFriendList(arg));

        G.AuthFriendMap = arg.FriendsMap;
    }

    /// <summary>
    /// Claims the next friends reward when the authenticated friend count meets the condition at
    /// the user's current reward index.
    /// </summary>
    public static IEnumerator ProcessTakeFacebookFriendsReward(MonoBehaviour caller)
    {
        if (G.SocialPlatformManager.IsAuthFriendAvailable == false)
        {
            G.Logger.WarnFormat("AuthFriend Not Available");
            yield break;
        }

        var festival = FestivalManager.Instance.InviteFriendsContext.GetFestival(G.Uc);
        if (festival == null)
        {
            G.Logger.Info("Festival is NOT Exist!");
            yield break;
        }

        var friendsCount = G.AuthFriendMap != null ? G.AuthFriendMap.Count : 0;
        // Example: at reward index 1 with a condition of 10, a user with 7 friends stops here and
        // no request is sent.
        if (friendsCount < festival.InviteFriendsRewardInfos[(int)G.Uc.User.FacebookFriendCountRewardIndex].CountCondition)
        {
            G.Logger.Info("Not Takable Rewards!");
            yield break;
        }

        var pq = new PqTakeFacebookFriendsRewards() 
        {
            FriendsCount = friendsCount,
        };

        var call = new Communicator.Call(pq);
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        // The reward list is stored only on a non-negative code with a reply, and it overwrites
        // any earlier rewards in MainContext.
        if (call.Reply.Code >= 0)
        {
            var pr = (PrTakeFacebookFriendsRewards)call.Reply.Message;
            if (pr != null)
            {
                G.MainContext.FacebookFriendRewards = pr.Rewards;
            }
        }
    }

    /// <summary>
    /// Version used during login. It sends through the caller and the normal channel, unlike the
    /// parameterless overload used by packet handlers.
    /// </summary>
    private static IEnumerator ProcessReloadPostData(MonoBehaviour caller)
    {
        if (G.Comm == null)
        {
            yield return null;
        }

        var pq = new PqReloadPostData();
        var call = new Communicator.Call(pq);
        yield return caller.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        var pr = (PrReloadPostData)call.Reply.Message;
        if (pr != null)
        {
            G.ExpiredPostCountByCapacity = pr.ExpiredPostCountByCapacity;
        }
    }

    /// <summary>
    /// Each platform is checked on its own, so leaderboards load for every platform the user is
    /// authenticated on.
    /// </summary>
    public static void InitLeaderBoard()
    {
        if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlayService))
        {
            GooglePlayManager.instance.LoadLeaderBoards();
        }

        if (G.SocialPlatformManager.IsAuthenticated(AuthType.AppleGameCenter))
        {
            GameCenterManager.LoadLeaderboardSetInfo();
        }
    }
    
    /// <summary>
    /// Pushes mission progress to platform achievements. Google Play is preferred when both
    /// platforms are authenticated, because the branches below are exclusive.
    /// </summary>
    public static void InitAchievements()
    {
        if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlayService) == false && 
            G.SocialPlatformManager.IsAuthenticated(AuthType.AppleGameCenter) == false)
        {
            return;
        }

        if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlayService))
        {
            GooglePlayManager.instance.LoadAchievements();
        }

        foreach (var item in G.Uc.Missions)
        {
            // Only opened or complete missions are pushed, and opened missions with zero progress
            // are skipped.
            if (item.Value.State != MissionState.Opened && item.Value.State != MissionState.Complete)
                continue;

            if (item.Value.State == MissionState.Opened && item.Value.Progress == 0)
                continue;

            // Missions missing from the template table are skipped instead of raising a lookup
            // error.
            if (!Mission.Table.ContainsKey(item.Key))
                continue;

            var mission = Mission.Table[item.Key];
            if (G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlayService))
            {
                if (string.IsNullOrEmpty(mission.GoogleAchievementId))
                    continue;

                var achievement = GooglePlayManager.instance.GetAchievement(mission.GoogleAchievementId);
                if (achievement != null)
                {
                    if (item.Value.State == MissionState.Cleared || item.Value.State == MissionState.Reward)
                    {
                        if (achievement.state != GPAchievementState.STATE_UNLOCKED)
                        {
                            GooglePlayManager.instance.RevealAchievementById(mission.GoogleAchievementId);
                            GooglePlayManager.instance.UnlockAchievementById(mission.GoogleAchievementId);
                        }
                    }

                    // Progress is sent as the difference from the platform's step count. Example:
                    // progress 5 and 3 current steps give an increment of 2. A hidden achievement
                    // is revealed first.
                    if (item.Value.Progress > achievement.currentSteps)
                    {
                        if (achievement.state == GPAchievementState.STATE_HIDDEN)
                        {
                            GooglePlayManager.instance.RevealAchievementById(mission.GoogleAchievementId);
                        }

                        int gap = item.Value.Progress - achievement.currentSteps;
                        GooglePlayManager.instance.IncrementAchievementById(mission.GoogleAchievementId, gap);
                    }
                }
            }
            else if (G.SocialPlatformManager.IsAuthenticated(AuthType.AppleGameCenter))
            {
                if (string.IsNullOrEmpty(mission.AppleAchievementId))
                    continue;

                var achivement = GameCenterManager.GetAchievementProgress(mission.AppleAchievementId);
                // Progress becomes a percentage of the goal. Example: goal 20 gives 5 per step, so
                // progress 7 submits 35.
                var percent = 100f / mission.Goal;
                
                GameCenterManager.RegisterAchievement(mission.AppleAchievementId);
                // Both values are truncated to int before comparing, so fractional differences
                // below one percent send nothing.
                if ((int)achivement != (int)(item.Value.Progress * percent))
                {
                    // Progress at or above the goal is capped at 100 percent.
                    if (item.Value.Progress >= mission.Goal)
                    {
                        GameCenterManager.SubmitAchievement(100f, mission.AppleAchievementId);
                    }
                    else
                    {
                        GameCenterManager.SubmitAchievement(item.Value.Progress * percent, mission.AppleAchievementId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Push handler for a received post: queues a notice, starts a post reload without waiting for
    /// it, and shows notices.
    /// </summary>
    private static void OnNoticePostReceived(object message)
    {
        var pc = (PcNoticePostReceived)message;

        if (G.UiNoticeManager != null)
        {
            G.UiNoticeManager.AddNoticePost(Nls.Format("{0}님이 선물을 보냈습니다.", pc.SenderUserName));
        }

        // 우편함 정보 갱신
        G.ApplicationComponent.StartCoroutine(ProcessReloadPostData());

        if (G.UiNoticeManager != null)
        {
            G.UiNoticeManager.ShowNotice();
        }
    }

    /// <summary>
    /// Handler-side reload. It has no caller to run on, so it sends raw with NoInputBlocking to
    /// avoid blocking the UI.
    /// </summary>
    private static IEnumerator ProcessReloadPostData()
    {
        var pq = new PqReloadPostData();
        var call = new Communicator.Call(pq);
        yield return G.ChannelSendRaw(call, SendOption.NoInputBlocking);

        var pr = (PrReloadPostData)call.Reply.Message;
        if (pr != null)
        {
            G.ExpiredPostCountByCapacity = pr.ExpiredPostCountByCapacity;
        }
    }

    /// <summary>
    /// Only the four best-friend request types produce notice text. Other types still show pending
    /// notices and trigger a friend data reload.
    /// </summary>
    private static void OnNoticeFriendRequestReceived(object message)
    {
        var pc = (PcNoticeFriendRequestReceived)message;

        if (G.UiNoticeManager != null)
        {
            string desc = null;
            switch (pc.Request.Type)
            {
                case FriendRequestType.BestFriend:
                    desc = Nls.Format("{0}님이 절친 신청을 했습니다.", pc.RequesterUserName);
                    break;
                case FriendRequestType.BestFriendAccepted:
                    desc = Nls.Format("{0}님이 절친 수락을 했습니다.", pc.RequesterUserName);
                    break;
                case FriendRequestType.BestFriendRejected:
                    desc = Nls.Format("{0}님이 절친 거절을 했습니다.", pc.RequesterUserName);
                    break;
                case FriendRequestType.BestFriendCancel:
                    desc = Nls.Format("{0}님이 절친 삭제를 했습니다.", pc.RequesterUserName);
                    break;
            }

            if (desc != null)
            {
                G.UiNoticeManager.AddNoticeFriend(desc);
            }

            G.UiNoticeManager.ShowNotice();
        }

        // Friend data is reloaded even when no notice manager exists.
        G.ApplicationComponent.StartCoroutine(ProcessReloadFriendData());
    }

    /// <summary>
    /// Applies a guild change pushed by the server. If the guild id is unchanged, the existing
    /// context and its join request lists are kept. Otherwise the context is replaced.
    /// </summary>
    private static void OnNoticeGuildContextChanged(object message)
    {
        var pc = (PcNoticeGuildContextChanged)message;

        var changedOpenGuild = true;

        // When the pushed digest is null, changedOpenGuild stays true and the context is rebuilt.
        // Leaving a guild therefore also clears the old join request lists.
        if (G.Guild != null && pc.GuildDigestData != null)
        {
            if (G.Guild.GuildDigestData.GuildId == pc.GuildDigestData.GuildId)
            {
                changedOpenGuild = false;
            }
        }

        if (G.Guild == null || changedOpenGuild)
        {
            G.Guild = new GuildContext
            {
                JoinRequests = new List<GuildJoinRequest>(),
                UserJoinRequests = new List<GuildUserJoinRequest>(),
            };
        }

        if (pc.GuildDigestData != null)
        {
            var members = pc.GuildMembers ?? new List<GuildMemberDigest>();

            G.Guild.GuildId = pc.GuildDigestData.GuildId;
            G.Guild.GuildDigestData = pc.GuildDigestData;
            G.Guild.GuildMembers = members;
        }
        else
        {
            // Same no-guild values that ProcessRefreshGuildData uses, with a guild id of 0 and
            // empty lists.
            G.Guild.GuildId = 0;
            G.Guild.GuildDigestData = new GuildDigestData();
            G.Guild.GuildMembers = new List<GuildMemberDigest>();
        }

        G.ApplicationComponent.StartCoroutine(ProcessGuildContextChanged());
    }

    /// <summary>
    /// Loads member digests before raising the event, so listeners see cached members.
    /// </summary>
    private static IEnumerator ProcessGuildContextChanged()
    {
        if (G.Guild.GuildMembers != null && G.Guild.GuildMembers.Any())
        {
            yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(G.Guild.GuildMembers.Select(gm => gm.Uid), UserDigestCache.DataType.MyGuildMember));
        }

        G.EventSystem.Trigger<GuildContextChanged>(new GuildContextChanged());
    }

    /// <summary>
    /// A removal drops every request from that member uid. An addition appends without checking for
    /// duplicates.
    /// </summary>
    private static void OnNoticeGuildJoinRequest(object message)
    {
        var pc = (PcNoticeGuildJoinRequest)message;

        if (pc.Remove)
        {
            G.Guild.JoinRequests.RemoveAll(p => p.MemberUid == pc.Request.MemberUid);
        }
        else
        {
            G.Guild.JoinRequests.Add(pc.Request);
        }

        G.ApplicationComponent.StartCoroutine(ProcessGuildJoinRequest(pc.Remove));
    }

    private static void OnNoticeGuildUserJoinRequest(object message)
    {
        var pc = (PcNoticeGuildUserJoinRequest)message;

        if (pc.Remove)
        {
            G.Guild.UserJoinRequests.RemoveAll(p => p.GuildId == pc.Request.GuildId);
        }
        else
        {
            G.Guild.UserJoinRequests.Add(pc.Request);
        }

        G.ApplicationComponent.StartCoroutine(ProcessGuildUserJoinRequest(pc.Remove));
    }

    /// <summary>
    /// Digests are loaded only on additions. The event is raised in both cases.
    /// </summary>
    private static IEnumerator ProcessGuildJoinRequest(bool remove)
    {
        if (!remove && G.Guild.JoinRequests != null && G.Guild.JoinRequests.Any())
        {
            yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(G.Guild.JoinRequests.Select(gm => gm.MemberUid), UserDigestCache.DataType.MyGuildMember));
        }

        G.EventSystem.Trigger<GuildJoinRequestReceived>(new GuildJoinRequestReceived());
    }

    /// <summary>
    /// Same pattern for the guilds this user applied to, loading guild digests instead of user
    /// digests.
    /// </summary>
    private static IEnumerator ProcessGuildUserJoinRequest(bool remove)
    {
        if (!remove && G.Guild.UserJoinRequests != null && G.Guild.UserJoinRequests.Any())
        {
            yield return G.ApplicationComponent.StartCoroutine(G.GuildDigestCache.Ensure(G.Guild.UserJoinRequests.Select(gm => gm.GuildId)));
        }

        G.EventSystem.Trigger<GuildUserJoinRequestReceived>(new GuildUserJoinRequestReceived());
    }

    /// <summary>
    /// Passes the friend request data to G only on a non-negative reply that has a message.
    /// </summary>
    private static IEnumerator ProcessReloadFriendData()
    {
        var pq = new PqReloadFriendData();
        var call = new Communicator.Call(pq);
        yield return G.ChannelSendRaw(call, SendOption.NoInputBlocking);

        var pr = (PrReloadFriendData)call.Reply.Message;
        if (call.Reply.Code >= 0 && pr != null)
        {
            G.NotifyFriendRequestDataChange(pr.FriendRequestData);
        }
    }

    /// <summary>
    /// Applies the pushed user context change in a coroutine on the application component.
    /// </summary>
    private static void OnUserContextChange(object message)
    {
        var pc = (PcUserContextChange)message;

        G.ApplicationComponent.StartCoroutine(G.ApplyUserContextChange(pc.UserContextChange));
    }

    /// <summary>
    /// Stores a newly found raid. A notice follows only when the finder is a friend with a cached
    /// digest and the user may play friend raids.
    /// </summary>
    private static void OnFriendRaidDataFound(object message)
    {
        var pc = (PcFriendRaidDataFound)message;

        if (G.FriendRaidInstances == null)
        {
            G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();
        }

        // 쥬르츠의 비밀 서적 숨기기
        if (pc.Instance.FriendRaidId == EidTable.FriendRaid.Tutorial && pc.Instance.FinderUid != G.Uid)
        {
            return;
        }

        // The instance is stored before the friend check, so raids found by non-friends are still
        // tracked, but silently.
        G.FriendRaidInstances[pc.Instance.Id] = pc.Instance;

        if (G.Uc.Friends.Any(f => f.Key == pc.Instance.FinderUid) == false)
        {
            return;
        }

        var ud = G.UserDigestCache.Get(pc.Instance.FinderUid);
        if (ud == null)
        {
            return;
        }

        if (GameRule.Data.CanUserPlayFriendRaid(G.Uc.User) == false)
        {
            return;
        }

        // The message depends on whether the raid's table type is Elite.
        var msg = FriendRaid.Table[pc.Instance.FriendRaidId].Type == FriendRaidType.Elite ?
            Nls.Format("{0}님이 엘리트레이드를 발견했습니다.", ud.Name) :
            Nls.Format("{0}님이 레이드를 발견했습니다.", ud.Name);

        G.UiNoticeManager.AddNoticeFriend(msg);
        G.UiNoticeManager.ShowNotice();
    }

    /// <summary>
    /// Marks a tracked raid as finished and counts the finisher's play. Unknown instance ids are
    /// ignored.
    /// </summary>
    private static void OnFriendRaidDataCleared(object message)
    {
        var pc = (PcFriendRaidDataCleared)message;

        FriendRaidData instance;
        if (G.FriendRaidInstances == null ||
            G.FriendRaidInstances.TryGetValue(pc.InstanceId, out instance) == false)
        {
            return;
        }

        instance.FinisherUid = pc.FinisherUid;
        instance.FinishTime = pc.FinishTime;
        
        // A finisher who is not yet a participant is added with a count of 0 and then incremented
        // to 1.
        var participant = instance.GetParticipantData(pc.FinisherUid);
        if (participant == null)
        {
            if (instance.Participants == null)
            {
                instance.Participants = new List<FriendRaidParticipant>();
            }

            participant = new FriendRaidParticipant
            {
                Uid = pc.FinisherUid,
            };
            instance.Participants.Add(participant);
        }
        participant.PlayCount++;

        // While the cleared raid is the one being played in GameScene, the scene is flagged to
        // clear the stage. A missing scene or context returns before any notice is shown.
        if (Application.loadedLevelName == "GameScene")
        {
            var gameScene = G.ActiveSceneObject.GetComponent<GameScene>();
            if (gameScene == null || G.GameContext == null || G.GameContext.FriendRaidPlayInstance == null)
            {
                return;
            }

            if (G.GameContext.FriendRaidPlayInstance.Id == pc.InstanceId)
            {
                gameScene.StageClearTriggered = true;
            }
        }

        var ud = G.UserDigestCache.Get(instance.FinderUid);
        if (ud == null)
        {
            return;
        }

        var msg = FriendRaid.Table[instance.FriendRaidId].Type == FriendRaidType.Elite ?
            Nls.Format("{0}님의 엘리트레이드가 토벌되었습니다.", ud.Name) :
            Nls.Format("{0}님의 레이드가 토벌되었습니다.", ud.Name);

        // Post data is reloaded only when this user has a non-empty reward from the instance.
        if (instance.GetReward(G.Uid) != Goods.Empty)
        {
            G.ApplicationComponent.StartCoroutine(ProcessReloadPostData());
        }

        G.UiNoticeManager.AddNoticeFriend(msg);
        G.UiNoticeManager.ShowNotice();
    }

    /// <summary>
    /// Counts one more play for the reporting player, adding them as a participant when needed, and
    /// takes the pushed boss HP.
    /// </summary>
    private static void OnFriendRaidDataUpdated(object message)
    {
        var pc = (PcFriendRaidDataUpdated)message;

        FriendRaidData instance;
        if (G.FriendRaidInstances == null ||
            G.FriendRaidInstances.TryGetValue(pc.InstanceId, out instance) == false)
        {
            return;
        }
        
        var participant = instance.GetParticipantData(pc.PlayerUid);
        if (participant == null)
        {
            if (instance.Participants == null)
            {
                instance.Participants = new List<FriendRaidParticipant>();
            }

            participant = new FriendRaidParticipant
            {
                Uid = pc.PlayerUid,
            };
            instance.Participants.Add(participant);
        }
        participant.PlayCount++;

        instance.BossHp = pc.BossHp;
    }

    /// <summary>
    /// Merges pushed instances into the map without clearing it. The same tutorial filter and
    /// last-wins keying apply as in ProcessLoadFriendRaidInstances.
    /// </summary>
    private static void OnAddFriendRaidInstances(object message)
    {
        var pc = (PcAddFriendRaidInstances)message;

        if (G.FriendRaidInstances == null)
        {
            G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();
        }

        foreach (var instance in pc.Instances)
        {
            // 쥬르츠의 비밀 서적 숨기기
            if (instance.FriendRaidId == EidTable.FriendRaid.Tutorial && 
                instance.FinderUid != G.Uid)
            {
                continue;
            }

            G.FriendRaidInstances[instance.Id] = instance;
        }
    }
}
