/*
 * Keeps the client's chat state. It joins a normal chat channel, and the guild channel when the
 * reply names one. It then restores and joins the private channels saved in PlayerPrefs and routes
 * each incoming chat packet into one of three bounded histories: normal, guild, or one per private
 * channel. Every stored message gets an id that wraps modulo ChatHistoryMaxCount and is announced
 * through MessageReceived, after which the UI reads it back with the Get…Message methods. Server
 * requests run as coroutines through G.ChannelSend and stop early when G.Comm is null. Update
 * drives three timers that retry a failed join with a doubling delay, release buffered
 * character-acquired messages one at a time, and insert weighted random tips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Core.Utility;
using GameCommon.Model;
using GameCommon.Data;
using GameCommon.Message;

/// <summary>
/// Derives from MonoBehaviour so it can host its own coroutines with StartCoroutine and receive
/// OnEnable, OnDisable and Update calls.
/// </summary>
public class ChatManager : MonoBehaviour
{
    /// <summary>
    /// Raised once per stored message with the channel name, the message's wrapped id and the
    /// message; the id is unique only within the history it was added to, so normal, guild and each
    /// private channel can reuse the same number.
    /// </summary>
    public delegate void ChatMessageHandler(string channel, int id, ChatMessageInfo info);
    public ChatMessageHandler MessageReceived;

    /// <summary>
    /// Per-private-channel state: its own wrapped id counter and bounded history, parallel to the
    /// normal and guild fields, plus whether the server join succeeded, so selecting the channel
    /// knows when to retry.
    /// </summary>
    public class PrivateChatChannel
    {
        public int MessageIndex = 0;
        public int LastRequestedUid;
        public readonly Queue<KeyValuePair<int, ChatMessageInfo>> Messages = new Queue<KeyValuePair<int, ChatMessageInfo>>();
        public bool IsJoinedChannel;
    }

    /// <summary>
    /// Mutable holder passed into ProcessUpdatePrivateChatRequests so the caller can read the
    /// fetched request list after the coroutine ends, since an iterator method cannot return a
    /// value or take out parameters.
    /// </summary>
    public class PrivateChatRequestListData
    {
        public List<PrivateChatRequest> Requests;
    }

    /// <summary>
    /// Keyed by private channel number; it must hold the same ids as _privateChannels, which is why
    /// AddPrivateChannel and RemovePrivateChannel change both together.
    /// </summary>
    private readonly Dictionary<long, PrivateChatChannel> _privateChatChannels = new Dictionary<long, PrivateChatChannel>();

    /// <summary>
    /// Character-acquired messages waiting for the delayed-message timer, each kept with its
    /// channel name so Update can route it to the right history later.
    /// </summary>
    private readonly Queue<KeyValuePair<string, ChatMessageInfo>> _characterAcquiredMessages = new Queue<KeyValuePair<string, ChatMessageInfo>>();
    private readonly Queue<KeyValuePair<int, ChatMessageInfo>> _messages = new Queue<KeyValuePair<int, ChatMessageInfo>>();
    private readonly Queue<KeyValuePair<int, ChatMessageInfo>> _guildMessages = new Queue<KeyValuePair<int, ChatMessageInfo>>();
    private int _messageIndex;
    private int _guildMessageIndex;

    private long? _normalChannel;
    /// <summary>
    /// Saved private channel ids in join order; the list position drives the number shown when a
    /// channel is created and the lookup in GetPrivateChannelByIndex.
    /// </summary>
    private List<long> _privateChannels = new List<long>();
    private bool _isJoiningChannel;
    private bool _isChangingChannel;
    /// <summary>
    /// Seconds before the next join retry; ResetStatus sets it to 15 and Update doubles it after
    /// each retry.
    /// </summary>
    private float _joinChannelDelay;
    private ActiveTimer _joinChannelTimer;
    private ActiveTimer _delayedMessageTimer;
    private ActiveTimer _tipShowTimer;
    private ActiveTimer _privateChatRequestUpdateTimer;
    public int PrivateChatRequestCount { get; private set; }

    private List<ChatTipDescriptor> _tipList;

    public string CurrentChannel { get; private set; }
    public IEnumerable<int> MessageIdList { get { return _messages.Select(p => p.Key); } }
    public IEnumerable<int> GuildMessageIdList { get { return _guildMessages.Select(p => p.Key); } }
    public long? NormalChannel { get { return _normalChannel; } }
    public List<long> PrivateChannels { get { return _privateChannels; } }

    private void OnEnable()
    {
        G.EventSystem.RegisterListener<GuildContextChanged>(this.OnGuildContextChanged);
    }

    private void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnGuildContextChanged()
    {
        // Only a user who no longer belongs to a guild while a guild channel is selected is moved;
        // CurrentChannel is cleared first so it stays null, rather than naming the old guild, if
        // no normal channel has been joined.
        if (G.Uc.User.GuildId == 0 && this.CurrentChannel != null && this.CurrentChannel.IsGuildChannel())
        {
            this.CurrentChannel = null;
            this.SelectNormalChannel();
        }
    }

    /// <summary>
    /// Scoped by G.Uid so different accounts on one device keep separate private channel lists.
    /// </summary>
    private string PrivateChannelPrefsKey { get { return string.Format("PrivateChatChannels_{0}", G.Uid); } }

    public long GetPrivateChannelByIndex(int index)
    {
        return _privateChannels[index];
    }

    /// <summary>
    /// Clears every history and channel, resets the id counters and join flags, and creates fresh
    /// tip and request timers. The tip timer starts at once, so the first tip comes one
    /// ChatTipShowPeriods after the reset. ProcessUpdatePrivateChatRequests needs the request timer
    /// made here.
    /// </summary>
    public void ResetStatus()
    {
        this._normalChannel = null;
        this.CurrentChannel = null;
        this._privateChannels.Clear();
        this._privateChatChannels.Clear();
        this._characterAcquiredMessages.Clear();
        this._messages.Clear();
        this._messageIndex = 0;
        this._guildMessages.Clear();
        this._guildMessageIndex = 0;
        this._isJoiningChannel = false;
        this._isChangingChannel = false;
        this._joinChannelDelay = 15f;
        this._joinChannelTimer = null;
        this._delayedMessageTimer = null;
        this._tipShowTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
        this._tipShowTimer.Start((float)G.GameSettings.ChatTipShowPeriods.TotalSeconds);
        this._privateChatRequestUpdateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
    }

    public bool IsListeningChannel(string channel)
    {
        if (string.IsNullOrEmpty(channel) || this.CurrentChannel == null)
        {
            return false;
        }

        // All normal channels count as one group and all guild channels as another, so a message
        // from any normal channel matches while a normal channel is selected; private channels
        // need an exact name match.
        if (this.CurrentChannel.IsNormalChannel() && channel.IsNormalChannel())
        {
            return true;
        }

        if (this.CurrentChannel.IsGuildChannel() && channel.IsGuildChannel())
        {
            return true;
        }

        return this.CurrentChannel == channel;
    }

    public ChatMessageInfo GetNormalMessage(int id)
    {
        // First throws InvalidOperationException when the id is no longer held, for example after
        // newer messages pushed it out of the history.
        return _messages.First(m => m.Key == id).Value;
    }

    public ChatMessageInfo GetGuildMessage(int id)
    {
        return _guildMessages.First(m => m.Key == id).Value;
    }

    public ChatMessageInfo GetPrivateMessages(long channel, int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown channel, so callers
        // must pass a channel that was already added.
        return _privateChatChannels[channel].Messages.First(m => m.Key == id).Value;
    }

    public IEnumerable<int> GetPrivateMessageIdList(long channel)
    {
        return _privateChatChannels[channel].Messages.Select(p => p.Key);
    }

    public IEnumerator ProcessJoinChannels()
    {
        // The normal join runs first and the private channels are restored after it; the packet
        // handler is registered only once both are done, so chat packets are not routed here
        // before the channels exist.
        yield return StartCoroutine(this.ProcessJoinChannel());
        yield return StartCoroutine(this.ProcessInitPrivateChannel());
        if (G.Comm != null)
        {
            G.Comm.SimplePacketHandlerMap[typeof(PcRecvChatMessage)] = this.OnMessageReceived;
        }
    }

    private IEnumerator ProcessInitPrivateChannel()
    {
        // The saved value is a JSON array of channel ids; an empty string means no channels were
        // saved, which is what RemovePrivateChannel writes when the last one goes.
        string jsonString = PlayerPrefs.GetString(PrivateChannelPrefsKey, string.Empty);
        if (string.IsNullOrEmpty(jsonString))
        {
            _privateChannels.Clear();
        }
        else
        {
            _privateChannels = JsonConvert.DeserializeObject<List<long>>(jsonString);
        }
        foreach (long privateChannel in _privateChannels)
        {
             // Dictionary.Add throws if the id is already present, so this expects the dictionary
             // to be empty, as ResetStatus leaves it.
             _privateChatChannels.Add(privateChannel, new PrivateChatChannel());
            // Channels are joined one after another, each waiting for the previous reply.
            yield return StartCoroutine(this.ProcessJoinPrivateChannel(privateChannel));
        }
    }

    private void AddPrivateChannel(long channel)
    {
        _privateChannels.Add(channel);
        _privateChatChannels.Add(channel, new PrivateChatChannel());
        // The list is saved right after the change so a restart restores the same channels.
        PlayerPrefs.SetString(PrivateChannelPrefsKey, JsonConvert.SerializeObject(_privateChannels));

        int chennalIndex = 0;
        // Picks the lowest label number from 1 to 4 not yet used by any saved channel name; for
        // example, with names using 1 and 3 it picks 2. If all four are in use, chennalIndex stays
        // 0.
        for (int i = 1; i <= 4; i++)
        {
            var hasChannelName = false;
            foreach (var privateChannelID in _privateChannels)
            {
                var privateChannelKey = string.Format("PrivateChannelName_{0}_{1}", privateChannelID, G.Uid);
                // Stored names are Base64 of UTF-8 text, as written by SetPrivateChannelName.
                var str = Convert.FromBase64String(PlayerPrefs.GetString(privateChannelKey));
                var privateName = Encoding.UTF8.GetString(str);
                if (privateName == Nls.Format("비공개채널{0}", i))
                {
                    hasChannelName = true;
                    break;
                }
            }

            if(!hasChannelName)
            {
                chennalIndex = i;
                break;
            }
        }

        SetPrivateChannelName(channel, Nls.Format("비공개채널{0}", chennalIndex));
    }
    
    private void RemovePrivateChannel(long channel)
    {
        _privateChannels.Remove(channel);
        _privateChatChannels.Remove(channel);
        // An empty list is saved as an empty string rather than a JSON array, and
        // ProcessInitPrivateChannel treats that as no channels.
        if (_privateChannels.Count > 0)
        {
            PlayerPrefs.SetString(PrivateChannelPrefsKey, JsonConvert.SerializeObject(_privateChannels));
        }
        else
        {
            PlayerPrefs.SetString(PrivateChannelPrefsKey, string.Empty);
        }
    }

    public void SetPrivateChannelName(long channel, string channelName)
    {
        // The name is Base64-encoded before storage, and GetPrivateChannelName decodes it the same
        // way.
        string base64ChannelName = Convert.ToBase64String(Encoding.UTF8.GetBytes(channelName));
        PlayerPrefs.SetString(string.Format("PrivateChannelName_{0}_{1}", channel, G.Uid), base64ChannelName);
    }

    public string GetPrivateChannelName(long channel)
    {
        string key = string.Format("PrivateChannelName_{0}_{1}", channel, G.Uid);
        if (string.IsNullOrEmpty(key)) return key;
        return Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(key)));
    }

    public void LoadTip()
    {
        // Item1 holds the tip data and Item2 an optional translation table; without the file the
        // tip list is set empty so Update can still filter it.
        var binary = ResourceManager.LoadGameDataFile("ChattingTip");
        if (binary != null)
        {
            var array = JsonHelper.DeserializeObjectFromData<ChatTipDescriptor[]>(binary.Item1, JsonUnityHelper.DeserializerSettings);
            // Tips with no text are dropped before any translation.
            _tipList = array.Where(t => t != null && String.IsNullOrEmpty(t.Value) == false).ToList();

            if (binary.Item2 != null)
            {
                var table = JsonHelper.DeserializeObjectFromData<TranslationTable>(binary.Item2, JsonUnityHelper.DeserializerSettings);
                foreach (var item in _tipList.Where(t => !String.IsNullOrEmpty(t.Value)))
                    item.Value = table.Str(item.Value);
            }

            // Every remaining tip goes through GameStringTranslator after the table step, whether
            // or not a table was present.
            foreach (var item in _tipList)
                item.Value = GameStringTranslator.Translate(item.Value);
        }
        else
        {
            _tipList = new List<ChatTipDescriptor>();
        }
    }    

    public void Update()
    {
        // The retry timer exists only after a failed join. Each expiry calls JoinChannel, restarts
        // the timer with the current delay, then doubles it, so the waits run 15, 15, 30, 60
        // seconds. After a successful join the timer keeps firing, but ProcessJoinChannel returns
        // early because CurrentChannel is set.
        if (_joinChannelTimer != null && _joinChannelTimer.Active == false)
        {
            JoinChannel();
            _joinChannelTimer.Start(_joinChannelDelay);
            _joinChannelDelay *= 2f;
        }
        // Releases at most one buffered message per expiry and then restarts, so a burst of
        // character-acquired messages appears one per ChatAcquiredCharacterShowDelays rather than
        // all at once; this timer is created only after a successful join.
        if (_delayedMessageTimer != null && _delayedMessageTimer.Active == false)
        {
            if (_characterAcquiredMessages.Any())
            {
                var info = _characterAcquiredMessages.Dequeue();
                // The channel name decides the history: normal, guild, or otherwise private.
                if (info.Key.IsNormalChannel())
                {
                    AddMessage(info.Key, info.Value);
                }
                else if (info.Key.IsGuildChannel())
                {
                    AddGuildMessage(info.Key, info.Value);
                }
                else
                {
                    AddPrivateMessage(info.Key, info.Value);
                }
            }
            _delayedMessageTimer.Start((float)G.GameSettings.ChatAcquiredCharacterShowDelays.TotalSeconds);
        }
        // Tips appear only once a channel is selected, and only tips allowed for the user's rank
        // are considered; the tip goes into whichever history the current channel belongs to. This
        // reads _tipList, so LoadTip must have run before the tip timer first expires.
        if (_tipShowTimer != null && _tipShowTimer.Active == false && G.Uc != null && !String.IsNullOrEmpty(CurrentChannel))
        {
            List<ChatTipDescriptor> availableTips = _tipList.Where(t => t.CanShow(G.Uc.User.Rank)).ToList();
            if (availableTips.Any())
            {
                var index = PickIndex(availableTips);
                // -1 means no tip was drawn this time; the timer restarts anyway.
                if (index >= 0)
                {
                    var info = new ChatMessageInfo
                    {
                        Type = ChatMessageType.Tip,
                        Message = availableTips[index].Value
                    };
                    if (CurrentChannel.IsNormalChannel())
                    {
                        AddMessage(CurrentChannel, info);
                    }
                    else if (CurrentChannel.IsGuildChannel())
                    {
                        AddGuildMessage(CurrentChannel, info);
                    }
                    else
                    {
                        AddPrivateMessage(CurrentChannel, info);
                    }
                }
            }
            _tipShowTimer.Start((float)G.GameSettings.ChatTipShowPeriods.TotalSeconds);
        }
    }

    /// <summary>
    /// Weighted pick: a random value in 0..sum is walked down the list by subtracting each
    /// Probability. With probabilities 1, 2 and 1 the sum is 4; a draw of 2.5 becomes 1.5 after the
    /// first tip and -0.5 after the second, so index 1 is returned.
    /// </summary>
    private static int PickIndex(List<ChatTipDescriptor> list)
    {
        float sum = 0f;
        foreach (var item in list)
            sum += item.Probability;

        return PickIndex(list, UnityEngine.Random.Range(0f, sum));
    }

    /// <summary>
    /// Returns the first index where the running value drops below zero; a draw equal to the full
    /// sum, or a list whose probabilities are all zero, leaves it at zero and returns -1.
    /// </summary>
    private static int PickIndex(IEnumerable<ChatTipDescriptor> list, float d)
    {
        int index = 0;
        foreach (var item in list)
        {
            d = d - item.Probability;
            if (d < 0)
                return index;

            ++index;
        }

        return -1;
    }

    public void JoinChannel()
    {
        if (G.Comm == null)
        {
            return;
        }
        // The join runs as a coroutine, so this returns before the join completes.
        StartCoroutine(ProcessJoinChannel());
    }

    public bool SelectNormalChannel()
    {
        // Fails while no normal channel has been joined; the selected name depends on the user's
        // locale.
        if (this._normalChannel == null)
        {
            return false;
        }

        this.CurrentChannel = this._normalChannel.Value.GetNormalChannelName(G.Uc.User.Locale);

        return true;
    }

    public bool SelectPrivateChannel(long channel)
    {
        if (!this._privateChannels.Contains(channel))
        {
            return false;
        }
        
        // Only a switch to a different channel triggers a join attempt, and only when the earlier
        // server join did not succeed.
        var privateChannel = channel.GetPrivateChannelName();
        if (this.CurrentChannel != privateChannel)
        {
            this.CurrentChannel = GameCommon.Model.ChatExtensions.GetPrivateChannelName(channel);

            if (!this._privateChatChannels[channel].IsJoinedChannel)
            {
                StartCoroutine(ProcessJoinPrivateChannel(channel));
            }
        }
        return true;
    }

    public bool SelectGuildChannel()
    {
        // A user with no guild has no guild channel to select.
        if (G.Uc.User.GuildId <= 0)
        {
            return false;
        }

        this.CurrentChannel = ((long)G.Uc.User.GuildId).GetGuildChannelName();
        return true;
    }

    public IEnumerator ProcessCreatePrivateChannel(Action completeAction = null)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        // The local limit is checked before asking the server; a ChatChannelFull reply from the
        // server shows the same message.
        if (this._privateChannels.Count >= GameRule.Data.PrivateChatChannelMax)
        {
            UiMessageBox.ShowMessageBox(Nls.Format("최대 {0}개의 비공개채널만\n개설 및 입장이 가능합니다.", GameRule.Data.PrivateChatChannelMax), Nls.Str("개설 실패"));
            yield break;
        }

        var call = new Communicator.Call(new PqCreatePrivateChatChannel());
        // NoErrorDialog suppresses the generic error box so the specific messages below are shown
        // instead.
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
        if (call.Reply.Code < 0)
        {
            if (call.Reply.Code == (int)ResultCode.ChatChannelFull)
            {
                UiMessageBox.ShowMessageBox(Nls.Format("최대 {0}개의 비공개채널만\n개설 및 입장이 가능합니다.", GameRule.Data.PrivateChatChannelMax), Nls.Str("개설 실패"));
            }
            else
            {
                UiMessageBox.ShowMessageBox(Nls.Str("비공개채널 개설에 실패하였습니다."), Nls.Str("개설 실패"));
            }
            yield break;
        }

        var msg = (PrCreatePrivateChatChannel)call.Reply.Message;
        // The new channel becomes current before it is added locally.
        this.CurrentChannel = GameCommon.Model.ChatExtensions.GetPrivateChannelName(msg.Channel);
        if (!this._privateChannels.Contains(msg.Channel))
        {
            AddPrivateChannel(msg.Channel);
        }

        // The displayed number is the channel's position in _privateChannels plus one.
        UiMessageBox.ShowMessageBox(Nls.Format("비공개채널{0}이 생성되었습니다", this._privateChannels.IndexOf(msg.Channel) + 1), Nls.Str("채널 만들기"));
        // The creator is the only member at this point, so the count shown is 1 out of the
        // per-channel maximum.
        AddPrivateMessage(GameCommon.Model.ChatExtensions.GetPrivateChannelName(msg.Channel), new ChatMessageInfo
        {
            Type = ChatMessageType.System,
            Message = Nls.Format("{0}에 입장하였습니다.", "[+ck]" + this.GetPrivateChannelName(msg.Channel) + "[-]") + " "
            + Nls.Format("(현재 접속인원 {0}/{1})", 1, GameRule.Data.PrivateChatMaxUserCountPerChannel)
        });
        this._privateChatChannels[msg.Channel].IsJoinedChannel = true;
        if (completeAction != null)
        {
            completeAction();
        }
    }

    public IEnumerator ProcessLeavePrivateChannel(long channel, Action completeAction = null)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        if (!this._privateChannels.Contains(channel))
        {
            yield break;
        }

        // A leave request is sent only for a channel whose server join succeeded; if that request
        // fails the channel is kept locally, otherwise it is removed and the saved list updated.
        if (this._privateChatChannels[channel].IsJoinedChannel)
        {
            var call = new Communicator.Call(new PqLeavePrivateChatChannel{ Channel = channel });
            yield return StartCoroutine(G.ChannelSend(call));
            if (call.Reply.Code < 0)
            {
                yield break;
            }
        }
        
        RemovePrivateChannel(channel);
        if (completeAction != null)
        {
            completeAction();
        }
    }

    public IEnumerator ProcessAddPrivateChatRequest(long channel, int uid)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        // Inviting the same uid as LastRequestedUid is refused before any request is sent; the
        // indexer throws if the channel is unknown.
        if (_privateChatChannels[channel].LastRequestedUid == uid)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("같은 유저를 중복 초대 할 수 없습니다."), Nls.Str("초대 실패"));
            yield break;
        }

        var call = new Communicator.Call(new PqAddPrivateChatRequest { Channel = channel, Uid = uid });
        yield return StartCoroutine(G.ChannelSend(call));
        if (call.Reply.Code < 0)
        {
            yield break;
        }

        // The invitee's name is read from G.UserDigestCache.
        UiMessageBox.ShowMessageBox(Nls.Format("{0}님을\n채널에 초대하였습니다.", G.UserDigestCache.Get(uid).Name), Nls.Str("초대 성공"));
    }

    public IEnumerator ProcessUpdatePrivateChatRequests(PrivateChatRequestListData arg = null, bool forced = false)
    {
        // Without forced, refreshes are limited to one per 60 seconds by the request timer, which
        // ResetStatus must have created.
        if (!forced && _privateChatRequestUpdateTimer.Active)
        {
            yield break;
        }

        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqGetPrivateChatRequests());
        yield return StartCoroutine(G.ChannelSend(call));
        if (call.Reply.Code < 0)
        {
            yield break;
        }

        var msg = (PrGetPrivateChatRequests)call.Reply.Message;
        // A null request list counts as zero; the event lets listeners refresh the count they
        // show.
        PrivateChatRequestCount = msg.Requests != null ? msg.Requests.Count : 0;
        G.EventSystem.Trigger(new UserChatChangeEvent());
        if (arg != null)
        {
            // arg receives the list only after a successful reply, so a throttled or failed call
            // leaves it unchanged.
            arg.Requests = msg.Requests;
        }
        _privateChatRequestUpdateTimer.Start(60f);
    }

    public IEnumerator ProcessConfirmPrivateChatRequest(long requestId, long channel, bool ok, Action<bool> completeAction = null)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        // Accepting is refused locally if the channel is already joined or the private channel
        // limit is reached; declining skips both checks.
        if (ok)
        {
            if (_privateChannels.Contains(channel))
            {
                UiMessageBox.ShowMessageBox(Nls.Str("이미 입장한 채널입니다."), Nls.Str("수락 실패"));
                yield break;
            }
            if (_privateChannels.Count >= GameRule.Data.PrivateChatChannelMax)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("4개를 초과한 비공개\n채널에 입장 할 수 없습니다."), Nls.Str("수락 실패"));
                yield break;
            }
        }

        var call = new Communicator.Call(new PqConfirmPrivateChatRequest { RequestId = requestId, Ok = ok });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
        // The pending count drops by one whatever the reply, clamped at zero.
        PrivateChatRequestCount = Math.Max(0, PrivateChatRequestCount - 1);
        G.EventSystem.Trigger(new UserChatChangeEvent());

        // A failed reply adds the channel locally, posts the full-channel system message into it,
        // then reports false.
        if (call.Reply.Code < 0)
        {
            if (!_privateChannels.Contains(channel))
            {
                AddPrivateChannel(channel);
            }

            AddPrivateMessage(GameCommon.Model.ChatExtensions.GetPrivateChannelName(channel), new ChatMessageInfo
            {
                Type = ChatMessageType.System,
                Message = Nls.Str("입장인원이 많아 채널에 입장 할 수 없습니다.")
            });
            if (completeAction != null)
            {
                completeAction(false);
            }
            yield break;
        }

        if (ok)
        {
            // On an accepted invite the channel is joined; the join adds it locally if needed, so
            // the confirmation box shows when the channel is present afterwards.
            yield return StartCoroutine(ProcessJoinPrivateChannel(channel));
            if (_privateChannels.Contains(channel))
            {
                UiMessageBox.ShowMessageBox(Nls.Str("채널 초대를 수락하였습니다.") + "\n" + Nls.Str("이제 해당 채널에 입장 가능합니다."), Nls.Str("초대 목록"));
            }
        }
        if (completeAction != null)
        {
            completeAction(true);
        }
    }

    public IEnumerator ProcessJoinPrivateChannel(long channel)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqJoinPrivateChatChannel { Channel = channel});
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

        // The channel is added locally whether or not the join succeeds, so the failure message
        // below has a history to go into and the channel stays in the saved list.
        if (!this._privateChannels.Contains(channel))
        {
            AddPrivateChannel(channel);
        }

        if (call.Reply.Code < 0)
        {
            if (call.Reply.Code == (int)ResultCode.ChatChannelFull)
            {
                AddPrivateMessage(GameCommon.Model.ChatExtensions.GetPrivateChannelName(channel), new ChatMessageInfo
                {
                    Type = ChatMessageType.System,
                    Message = Nls.Str("입장인원이 많아 채널에 입장 할 수 없습니다."),
                });
            }
            else
            {
                AddPrivateMessage(GameCommon.Model.ChatExtensions.GetPrivateChannelName(channel), new ChatMessageInfo
                {
                    Type = ChatMessageType.System,
                    Message = Nls.Str("알수없는 오류로 입장할 수 없습니다."),
                });
            }
            // Leaving IsJoinedChannel false makes SelectPrivateChannel try the join again the next
            // time this channel is selected.
            this._privateChatChannels[channel].IsJoinedChannel = false;
        }
        else
        {
            var msg = (PrJoinPrivateChatChannel)call.Reply.Message;
            AddPrivateMessage(GameCommon.Model.ChatExtensions.GetPrivateChannelName(channel), new ChatMessageInfo
            {
                Type = ChatMessageType.System,
                Message = Nls.Format("{0}에 입장하였습니다.", "[+tk]" + this.GetPrivateChannelName(channel) + "[-]") + " "
                + Nls.Format("(현재 접속인원 {0}/{1})", msg.UserCount, GameRule.Data.PrivateChatMaxUserCountPerChannel)
            });
            this._privateChatChannels[channel].IsJoinedChannel = true;
        }
    }

    private IEnumerator ProcessJoinChannel()
    {
        if (G.Uc == null)
        {
            yield break;
        }
        // _isJoiningChannel stops overlapping joins, and a set CurrentChannel means a channel is
        // already joined, which also turns later retries from Update into no-ops.
        if (_isJoiningChannel || CurrentChannel != null)
        {
            yield break;
        }

        _isJoiningChannel = true;
        yield return StartCoroutine(this.ProcessJoinChannelInternal());
        if (CurrentChannel == null)
        {
            // 채널 조인이 실패하였다면 다시 조인 타이머를 설정한다.
            if (_joinChannelTimer == null)
            {
                // The retry timer is created only once; later failures leave the existing timer
                // for Update to restart with the doubled delay.
                _joinChannelTimer = new ActiveTimer(TimerUpdateType.Update);
                _joinChannelTimer.Start(_joinChannelDelay);
            }
        }
        else
        {
            // Created only after a successful join; Update uses it to release buffered
            // character-acquired messages.
            _delayedMessageTimer = new ActiveTimer(TimerUpdateType.Update);
        }
        _isJoiningChannel = false;
    }

    private IEnumerator ProcessJoinChannelInternal()
    {
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqJoinChatChannel());
        yield return StartCoroutine(G.ChannelSend(call));
        if (call.Reply.Code < 0)
        {
            yield break;
        }
        var msg = call.Reply.Message as PrJoinChatChannel;
        if (msg != null)
        {
            // The normal channel is always recorded and announced, even when the guild channel
            // becomes current, so both histories get a join message.
            _normalChannel = msg.Channel;
            AddChannelJoinMessage(msg.Channel);
            // A positive GuildChannel in the reply makes the guild channel current; otherwise the
            // locale-specific normal channel name is used.
            if (msg.GuildChannel > 0)
            {
                this.CurrentChannel = msg.GuildChannel.GetGuildChannelName();
                AddGuildMessage(msg.GuildChannel.GetGuildChannelName(), new ChatMessageInfo
                {
                    Type = ChatMessageType.System,
                    Message = Nls.Str("[+ck]길드[-] 채널에 입장하였습니다.")
                });
            }
            else
            {
                this.CurrentChannel = this._normalChannel.Value.GetNormalChannelName(G.Uc.User.Locale);
            }
        }
    }

    public void OnMessageReceived(object message)
    {
        var recvMsg = message as PcRecvChatMessage;
        // Packets of another type, or with an empty payload, are ignored.
        if (recvMsg == null || string.IsNullOrEmpty(recvMsg.ChatMessageInfo))
        {
            return;
        }
        // Any exception while parsing or routing is logged, so one bad packet does not break the
        // handler.
        try
        {
            var info = JsonHelper.DeserializeObject<ChatMessageInfo>(recvMsg.ChatMessageInfo);
            // System messages starting with "$" are server notices in tab-separated form, which
            // are turned into localized text.
            if (info.Type == ChatMessageType.System
                && info.Message != null && info.Message.StartsWith("$"))
            {
                info.Message = TranslateNoticeMessage(info);
            }

            // Character-acquired messages are buffered for paced release only while the buffer is
            // below ChatAcquiredCharacterShowBufferSize; once it is full they are shown at once
            // like other messages.
            if (info.IsCharacterAcquiredMessage() && _characterAcquiredMessages.Count < G.GameSettings.ChatAcquiredCharacterShowBufferSize)
            {
                _characterAcquiredMessages.Enqueue(new KeyValuePair<string, ChatMessageInfo>(recvMsg.Channel, info));
            }
            else
            {
                if (recvMsg.Channel.IsNormalChannel())
                {
                    AddMessage(recvMsg.Channel, info);
                    // Announcements on a normal channel are also copied into every private
                    // channel's history and, for guild members, into the guild history.
                    if (info.Type == ChatMessageType.Announce)
                    {
                        foreach (var channel in _privateChatChannels)
                        {
                            var privateChannel = channel.Key.GetPrivateChannelName();
                            AddPrivateMessage(privateChannel, info);
                        }
                        if (G.Uc.User.GuildId > 0)
                        {
                            AddGuildMessage(recvMsg.Channel, info);
                        }
                    }
                }
                else if (recvMsg.Channel.IsGuildChannel())
                {
                    AddGuildMessage(recvMsg.Channel, info);
                }
                else
                {
                    AddPrivateMessage(recvMsg.Channel, info);
                }
            }
        }
        catch (Exception ex)
        {
            G.Logger.Error("ChatManager.OnMessageReceived got exception.", ex);
        }
    }

    private string TranslateNoticeMessage(ChatMessageInfo info)
    {
        // Expected forms are "$JOIN", name, current count and maximum, or "$LEAVE" and name,
        // separated by tabs; any other or shorter message is returned unchanged.
        var tokens = info.Message.Split('\t');
        switch (tokens[0])
        {
            case "$JOIN":
                if (tokens.Length > 3)
                {
                    return Nls.Format("{0}님이 입장하였습니다. (현재 접속인원: {1}/{2})", tokens[1], tokens[2], tokens[3]);
                }
                break;
            case "$LEAVE":
                if (tokens.Length > 1)
                {
                    return Nls.Format("{0}님이 퇴장하였습니다.", tokens[1]);
                }
                break;
        }
        return info.Message;
    }

    /// <summary>
    /// Ids wrap modulo ChatHistoryMaxCount while the queue is capped at the same size, so ids in
    /// the queue stay unique: with a cap of 100, the 101st message drops id 0 and is stored as id
    /// 0.
    /// </summary>
    public void AddMessage(string channel, ChatMessageInfo info)
    {
        if (_messages.Count >= G.GameSettings.ChatHistoryMaxCount)
        {
            _messages.Dequeue();
        }
        _messages.Enqueue(new KeyValuePair<int, ChatMessageInfo>(_messageIndex, info));
        // Subscribers are told after the message is queued, so they can look it up by id at once.
        if (this.MessageReceived != null)
        {
            this.MessageReceived(channel, _messageIndex, info);
        }
        _messageIndex = (_messageIndex + 1) % G.GameSettings.ChatHistoryMaxCount;
    }

    public void AddGuildMessage(string channel, ChatMessageInfo info)
    {
        if (_guildMessages.Count >= G.GameSettings.ChatHistoryMaxCount)
        {
            _guildMessages.Dequeue();
        }
        _guildMessages.Enqueue(new KeyValuePair<int, ChatMessageInfo>(_guildMessageIndex, info));
        if (this.MessageReceived != null)
        {
            this.MessageReceived(channel, _guildMessageIndex, info);
        }
        _guildMessageIndex = (_guildMessageIndex + 1) % G.GameSettings.ChatHistoryMaxCount;
    }

    public void AddPrivateMessage(string channel, ChatMessageInfo info)
    {
        // A message for a private channel not yet known creates it locally, which saves it and
        // picks a name.
        var channelNumber = channel.GetChannelNumber();
        if (!this._privateChatChannels.ContainsKey(channelNumber))
        {
            this.AddPrivateChannel(channelNumber);
        }

        var privateChatChannel = this._privateChatChannels[channelNumber];
        var queue = privateChatChannel.Messages;
        var messageIndex = privateChatChannel.MessageIndex;
        if (queue.Count >= G.GameSettings.ChatHistoryMaxCount)
        {
            queue.Dequeue();
        }
        queue.Enqueue(new KeyValuePair<int, ChatMessageInfo>(messageIndex, info));
        if (this.MessageReceived != null)
        {
            this.MessageReceived(channel, messageIndex, info);
        }
        // The counter lives on the channel object, so each private channel numbers its messages on
        // its own.
        privateChatChannel.MessageIndex = (messageIndex + 1) % G.GameSettings.ChatHistoryMaxCount;
    }

    public IEnumerator ProcessChangeChannel(long channel)
    {
        // _isChangingChannel makes a second request a no-op while one is in flight; the calling
        // icon stays up for the whole request.
        if (_isChangingChannel)
        {
            yield break;
        }

        _isChangingChannel = true;
        G.UiManager.ShowCallingIcon();
        yield return StartCoroutine(ProcessChangeChannelInternal(channel));
        G.UiManager.HideCallingIcon();
        _isChangingChannel = false;
    }

    private IEnumerator ProcessChangeChannelInternal(long channel)
    {
        // Channel changes apply only while a normal channel is current.
        if (CurrentChannel == null || !CurrentChannel.IsNormalChannel())
        {
            yield break;
        }
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqChangeChatChannel { JoiningChannel = channel });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));
        if (call.Reply.Code < 0)
        {
            var code = (ResultCode)call.Reply.Code;
            switch (code)
            {
                // Already being in the requested channel is not reported.
                case ResultCode.AlreadyJoinedChatChannel:
                    break;
                case ResultCode.ChatChannelFull:
                    AddMessage(CurrentChannel, new ChatMessageInfo
                    {
                        Type = ChatMessageType.System,
                        Message = Nls.Format("{0}번 채널에 인원 초과로 입장 하실 수 없습니다.", string.Format("[+ck]{0}[-]", channel))
                    });
                    break;
                default:
                    UiMessageBox.ShowMessageBox(Nls.Str(code), Nls.Str("오류"));
                    break;
            }
            yield break;
        }

        // On success the new channel becomes current and gets its join message.
        var msg = call.Reply.Message as PrChangeChatChannel;
        if (msg != null)
        {
            _normalChannel = msg.Channel;
            this.CurrentChannel = this._normalChannel.Value.GetNormalChannelName(G.Uc.User.Locale);
            AddChannelJoinMessage(msg.Channel);
        }
    }

    private void AddChannelJoinMessage(long channel)
    {
        // The join message goes into the normal history under the locale-specific name of the
        // channel.
        AddMessage(channel.GetNormalChannelName(G.Uc.User.Locale), new ChatMessageInfo
        {
            Type = ChatMessageType.System,
            Message = Nls.Format("{0}번 채널에 입장하였습니다.", string.Format("[+ck]{0}[-]", channel))
        });
    }

    public IEnumerator ProcessSendMessage(string message)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        if (CurrentChannel == null)
        {
            yield break;
        }

        // Sends to whatever channel is current; nothing is added to local history here.
        var call = new Communicator.Call(new PqSendChatMessage { Channel = CurrentChannel, Message = message });
        yield return StartCoroutine(G.ChannelSend(call));
    }    
}
