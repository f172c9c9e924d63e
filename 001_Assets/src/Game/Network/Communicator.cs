// Communicator: the client's TCP link to the game server.
//
// Wire format (the server stand-in speaks it too):
//   frame = length:int32 | kind:byte | requestId:int32 | code:int32 | alias:int32 | body
//   Integers are little-endian; length counts the bytes after itself (13 + body length).
//   alias = the message type's TypeAlias (TypeAliasTable over the assembly of MessageBase); 0 = no message, empty body.
//   body  = the message serialized with GameCommonSerializer (protobuf).
//   kind 0 Request: client -> server, requestId > 0 and unique on the connection, code 0.
//        1 Reply:   server -> client, the request's requestId, code = result (ResultCode: >= 0 success, < 0 error).
//        2 Extra:   server -> client before its Reply: a message (e.g. PcUserContextChange) joined to that reply
//                   (Reply.AdditionalMessages, in order).
//        3 Simple:  one-way message (Pc*) either way, requestId 0, code 0; pushes go to SimplePacketHandlerMap.
//        4 Close:   server -> client, code = StopReasonType (Kicked, Expired, Mismatched, InvalidVersion),
//                   requestId = its reference value (StateRefValue, e.g. the KickedReason); the server then closes.
//        5 Ping:    client -> server (RequestCheckLiveness); the server answers with 6 Pong.
//   The server closes the connection after a PcLogout.
// Session: after login (SessionToken != 0) a dropped connection is connected again once and bound with
// PqBindSession; requests still unanswered are then sent again with their request ids.
// Threads: connecting and reading run on a background task; Update, called each frame by ApplicationComponent,
// hands what arrived to the main thread, so replies, pushes and state changes happen on the frame loop.
// A refused connect stops with ConnectClosed, a connect, reply or liveness timeout or a lost connection with
// ConnectTimeout; every waiting call then gets Reply(-100).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Core.Message;
using GameCommon.Message;
using ProtoBuf.Meta;
using TypeAlias;

[Flags]
public enum SendOption
{
    Normal = 0,
    NoErrorDialog = 1,
    NoInputBlocking = 2,
    NoPurchaseInductionDialog = 4,
}

/// <summary>
/// Outcome of one request: Code is the server's result, or -100 when no answer came. Message is the
/// reply body, or null when the reply frame carried alias 0. AdditionalMessages holds the Extra
/// frames that arrived for that request in arrival order, or null if there were none.
/// </summary>
public class Reply
{
    public Reply(int code)
        : this(code, null, null)
    {
    }

    public Reply(int code, MessageBase message, MessageBase[] additionalMessages)
    {
        Code = code;
        Message = message;
        AdditionalMessages = additionalMessages;
    }

    public int Code { get; private set; }

    public MessageBase Message { get; private set; }

    public MessageBase[] AdditionalMessages { get; private set; }
}

public class Communicator
{
    public enum StateType
    {
        Stopped,
        Connecting,
        Connected,
    }

    public enum StopReasonType
    {
        None,
        Explicit,
        ConnectClosed,
        ConnectTimeout,
        Expired,
        Mismatched,
        InvalidVersion,
        Kicked,
    }

    public enum ErrorCode
    {
        Success = Call.ReplyCode.Success,
    }

    /// <summary>
    /// A request and its reply slot. SendRequest's coroutine ends once Reply is set, either by a
    /// matching Reply frame or by Stop. The internal fields are connection bookkeeping and are
    /// reset each time the call is written.
    /// </summary>
    public class Call
    {
        public static class ReplyCode
        {
            public const int Success = 1;
        }

        public Call(MessageBase message)
        {
            Message = message;
        }

        public MessageBase Message { get; private set; }

        public Reply Reply { get; set; }

        public bool PurchaseInduced { get; set; }

        /// <summary>
        /// Assigned once in SendRequest and kept across a rebind, so a re-sent request reuses the
        /// same id.
        /// </summary>
        internal int RequestId;
        internal List<MessageBase> Extras;
        /// <summary>
        /// The link the request was last written on, or null while it waits for a connection. A
        /// call whose SentOn is not the current link has not been written on it yet.
        /// FlushPendingCalls and the reply timeout use this to tell old sends from new ones.
        /// </summary>
        internal Link SentOn;
        /// <summary>
        /// Stopwatch time of the last write, compared with kReplyTimeout in Update.
        /// </summary>
        internal TimeSpan SentAt;
    }

    internal class Link
    {
        public TcpClient Client;
        public NetworkStream Stream;
        /// <summary>
        /// Keeps each frame's bytes together on the stream when writes overlap.
        /// </summary>
        public readonly object WriteLock = new object();
    }

    /// <summary>
    /// Reply code given to every call that ends without a server answer.
    /// </summary>
    private const int kNetworkFail = -100;
    private const int kHeaderLength = 13;
    /// <summary>
    /// Upper bound on the length field: 64 &lt;&lt; 20 = 67,108,864 bytes. A larger value is
    /// treated as a corrupt stream.
    /// </summary>
    private const int kMaxFrameLength = 64 << 20;
    private const byte kRequest = 0, kReply = 1, kExtra = 2, kSimple = 3, kClose = 4, kPing = 5, kPong = 6;
    private static readonly TimeSpan kConnectTimeout = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan kReplyTimeout = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan kLivenessTimeout = TimeSpan.FromSeconds(10);

    private static readonly TypeAliasTable _aliasTable = new TypeAliasTable(new[] { typeof(MessageBase).Assembly });
    private static readonly TypeModel _serializer = new GameCommonSerializer();

    private readonly ILog _logger;
    /// <summary>
    /// Work handed from the background task to the main thread; only Update runs it.
    /// </summary>
    private readonly ConcurrentQueue<Action> _inbox = new ConcurrentQueue<Action>();
    /// <summary>
    /// Requests waiting for a reply, keyed by request id. Sorting makes a flush write them in the
    /// order they were made.
    /// </summary>
    private readonly SortedDictionary<int, Call> _pendingCalls = new SortedDictionary<int, Call>();
    /// <summary>
    /// Monotonic time source for all timeouts, independent of frame rate.
    /// </summary>
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    /// <summary>
    /// The current connection; Post drops anything that comes from an older one.
    /// </summary>
    private Link _link;
    private int _lastRequestId;
    /// <summary>
    /// True between the drop of a logged-in session and the answer to PqBindSession. A second drop
    /// in that window stops instead of reconnecting.
    /// </summary>
    private bool _rebinding;
    /// <summary>
    /// The PqBindSession request, kept outside _pendingCalls so it is never re-sent and its reply
    /// goes to OnBound.
    /// </summary>
    private Call _bindCall;
    /// <summary>
    /// Time of the oldest ping not yet followed by any incoming frame; null when no check is
    /// outstanding.
    /// </summary>
    private TimeSpan? _livenessCheckTime;

    public Communicator(ILog logger)
    {
        _logger = logger;
        SimplePacketHandlerMap = new Dictionary<Type, Action<object>>();
    }

    public IPEndPoint ServerEndPoint { get; set; }

    public StateType State { get; private set; }

    public StopReasonType StopReason { get; private set; }

    public int StateRefValue { get; private set; }

    public long SessionToken { get; set; }

    public Dictionary<Type, Action<object>> SimplePacketHandlerMap { get; private set; }

    // A connect or a call is under way and nothing has arrived for the frame loop yet (the Player gives it real time).
    public bool IsWaiting
    {
        get { return _inbox.IsEmpty && (State == StateType.Connecting || (State == StateType.Connected && (_pendingCalls.Count > 0 || _bindCall != null))); }
    }

    /// <summary>
    /// Does nothing unless stopped, and clears the previous stop reason so a restart begins fresh.
    /// ServerEndPoint must be set first, since Connect reads its address family.
    /// </summary>
    public void Start()
    {
        if (State != StateType.Stopped)
            return;

        StopReason = StopReasonType.None;
        StateRefValue = 0;
        State = StateType.Connecting;
        Connect();
    }

    /// <summary>
    /// Ends the connection with no reconnect. Every pending call gets Reply(-100), which lets its
    /// SendRequest coroutine finish.
    /// </summary>
    public void Stop(StopReasonType reason)
    {
        if (State == StateType.Stopped)
            return;

        _logger.InfoFormat("Stop: Reason={0} RefValue={1}", reason, StateRefValue);
        State = StateType.Stopped;
        StopReason = reason;
        CloseLink();
        _rebinding = false;
        _bindCall = null;
        _livenessCheckTime = null;

        // The calls are copied so the dictionary can be cleared before their replies are set.
        var calls = _pendingCalls.Values.ToList();
        _pendingCalls.Clear();
        foreach (var call in calls)
            call.Reply = new Reply(kNetworkFail);
    }

    /// <summary>
    /// Must run on the main thread each frame. It first runs everything the background task posted,
    /// so replies and pushes land here, and then checks the timeouts.
    /// </summary>
    public void Update()
    {
        Action action;
        while (_inbox.TryDequeue(out action))
            action();

        if (State == StateType.Stopped)
            return;

        var now = _clock.Elapsed;
        // Example: a ping at 5.0 s with no frame by 15.1 s stops here. Any incoming frame clears
        // the timer in OnFrame.
        if (_livenessCheckTime.HasValue && now - _livenessCheckTime.Value > kLivenessTimeout)
        {
            _logger.Warn("No answer to the liveness check");
            Stop(StopReasonType.ConnectTimeout);
        }
        else if ((_bindCall != null && now - _bindCall.SentAt > kReplyTimeout) ||
                 _pendingCalls.Values.Any(c => c.SentOn != null && c.SentOn == _link && now - c.SentAt > kReplyTimeout))
        {
            // Only calls written on the current link are timed, so requests waiting for a
            // reconnect or rebind are not counted; the bind call is timed on its own.
            _logger.Warn("No reply in time");
            Stop(StopReasonType.ConnectTimeout);
        }
    }

    /// <summary>
    /// This is an iterator, so nothing happens until the caller runs it as a coroutine. A call made
    /// while connecting or rebinding gets its id now and is written once the connection is ready.
    /// The coroutine yields each frame until Reply is set.
    /// </summary>
    public IEnumerator SendRequest(Call call)
    {
        call.Reply = null;
        if (State == StateType.Stopped || !HasAlias(call.Message))
        {
            call.Reply = new Reply(kNetworkFail);
            yield break;
        }

        // Pre-increment makes the first id 1, which keeps ids above 0 as the wire format needs.
        call.RequestId = ++_lastRequestId;
        call.Extras = null;
        call.SentOn = null;
        _pendingCalls.Add(call.RequestId, call);
        // Writes immediately only when connected. Otherwise SentOn stays null and
        // FlushPendingCalls writes the call later.
        if (State == StateType.Connected)
            WriteCall(call);

        while (call.Reply == null)
            yield return null;
    }

    public IEnumerator SendSimple(Call call)
    {
        // One-way: no request id, no reply and no queueing, so a message sent while connecting or
        // rebinding is lost.
        if (State == StateType.Connected && HasAlias(call.Message))
            Write(_link, kSimple, 0, call.Message);
        else
            _logger.WarnFormat("SendSimple({0}) dropped: State={1}", call.Message.GetType().Name, State);
        yield break;
    }

    public void RequestCheckLiveness()
    {
        if (State != StateType.Connected)
            return;

        // Keeps the time of the first unanswered ping, so repeated checks do not push the
        // 10-second deadline back.
        if (!_livenessCheckTime.HasValue)
            _livenessCheckTime = _clock.Elapsed;
        Write(_link, kPing, 0, null);
    }

    /// <summary>
    /// A message type without an alias cannot be framed, because alias 0 means no message.
    /// </summary>
    private bool HasAlias(MessageBase message)
    {
        if (message != null && _aliasTable.GetAlias(message.GetType()) != 0)
            return true;

        _logger.ErrorFormat("No TypeAlias for message {0}", message == null ? "null" : message.GetType().FullName);
        return false;
    }

    /// <summary>
    /// Creates a fresh Link and makes it current before the task starts, so everything the task
    /// posts is checked against this link.
    /// </summary>
    private void Connect()
    {
        var endPoint = ServerEndPoint;
        var link = new Link { Client = new TcpClient(endPoint.AddressFamily) { NoDelay = true } };
        _link = link;
        _logger.InfoFormat("Connect to {0}", endPoint);
        Task.Run(() => RunLink(link, endPoint));
    }

    /// <summary>
    /// Runs on a thread-pool task. It touches no communicator state directly and hands every result
    /// to the main thread through Post.
    /// </summary>
    private async Task RunLink(Link link, IPEndPoint endPoint)
    {
        try
        {
            using (var cts = new CancellationTokenSource(kConnectTimeout))
                await link.Client.ConnectAsync(endPoint, cts.Token);
            link.Stream = link.Client.GetStream();
        }
        catch (Exception e)
        {
            // A cancelled connect (past kConnectTimeout) or a socket timeout counts as
            // ConnectTimeout. Any other failure, such as a refused connection, counts as
            // ConnectClosed.
            bool timeout = e is OperationCanceledException || (e is SocketException && ((SocketException)e).SocketErrorCode == SocketError.TimedOut);
            Post(link, () => OnConnectFailed(timeout ? StopReasonType.ConnectTimeout : StopReasonType.ConnectClosed, e));
            return;
        }

        Post(link, OnConnected);

        try
        {
            var reader = new BinaryReader(link.Stream);
            Action extras = null;
            while (true)
            {
                int length = reader.ReadInt32();
                // Rejects lengths below the 13-byte header or above 64 MiB before reading, so a
                // corrupt length never drives a huge allocation.
                if (length < kHeaderLength || length > kMaxFrameLength)
                    throw new InvalidDataException("Bad frame length " + length);

                byte kind = reader.ReadByte();
                int requestId = reader.ReadInt32();
                int code = reader.ReadInt32();
                int alias = reader.ReadInt32();
                // ReadBytes returns fewer bytes only when the stream ends, so a short body means
                // the connection closed mid-frame.
                byte[] body = reader.ReadBytes(length - kHeaderLength);
                if (body.Length != length - kHeaderLength)
                    throw new EndOfStreamException();

                // A request's extras and pushes reach the frame loop together with its reply, so a call stays waited for until then.
                Action frame = () => OnFrame(kind, requestId, code, alias, body);
                // Example: Extra, Extra, Reply arrive. The first two are held, and all three are
                // posted as one action, so OnFrame sees them in order within a single Update. Any
                // other frame, Pong included, is posted at once along with whatever is held.
                if (kind == kExtra || (kind == kSimple && requestId != 0))
                {
                    extras += frame;
                    continue;
                }
                Post(link, extras + frame);
                extras = null;
            }
        }
        catch (Exception e)
        {
            // Every read failure ends up here, including the one caused when CloseLink closes this
            // client. Post discards it once the link is no longer current.
            Post(link, () => OnDropped(e));
        }
    }

    /// <summary>
    /// The link check runs on the main thread when the action is dequeued, so work from a replaced
    /// or closed link is dropped.
    /// </summary>
    private void Post(Link link, Action action)
    {
        _inbox.Enqueue(() =>
        {
            if (link == _link)
                action();
        });
    }

    private void CloseLink()
    {
        if (_link == null)
            return;

        // Close errors are ignored; clearing _link is what cuts off the old link's posted work.
        try
        {
            _link.Client.Close();
        }
        catch (Exception)
        {
        }
        _link = null;
    }

    private void OnConnectFailed(StopReasonType reason, Exception e)
    {
        _logger.WarnFormat("Connect to {0} failed: {1}", ServerEndPoint, e.Message);
        // While rebinding, a failed reconnect is reported as ConnectTimeout whatever the cause.
        Stop(_rebinding ? StopReasonType.ConnectTimeout : reason);
    }

    private void OnConnected()
    {
        _logger.InfoFormat("Connected to {0}", ServerEndPoint);
        // During a rebind the state stays Connecting until the server accepts PqBindSession. As a
        // result, SendRequest queues new calls instead of writing them before the session is
        // bound.
        if (_rebinding)
        {
            _bindCall = new Call(new PqBindSession { SessionToken = SessionToken }) { RequestId = ++_lastRequestId };
            _bindCall.SentAt = _clock.Elapsed;
            Write(_link, kRequest, _bindCall.RequestId, _bindCall.Message);
            return;
        }

        State = StateType.Connected;
        FlushPendingCalls();
    }

    private void OnDropped(Exception e)
    {
        _logger.WarnFormat("Connection to {0} lost: {1}", ServerEndPoint, e.Message);
        // Reconnects only from an established, logged-in connection, and only once. A drop before
        // login, while connecting, or during a rebind stops with ConnectTimeout.
        if (State == StateType.Connected && SessionToken != 0 && !_rebinding)
        {
            _rebinding = true;
            _livenessCheckTime = null;
            State = StateType.Connecting;
            CloseLink();
            Connect();
            return;
        }

        Stop(StopReasonType.ConnectTimeout);
    }

    private void OnFrame(byte kind, int requestId, int code, int alias, byte[] body)
    {
        // Any incoming frame counts as proof of liveness, not just a Pong.
        _livenessCheckTime = null;

        if (kind == kClose)
        {
            // For Close frames the request id field carries the reference value, and the code is
            // cast straight to StopReasonType.
            StateRefValue = requestId;
            Stop((StopReasonType)code);
            return;
        }
        if (kind == kPong)
            return;

        MessageBase message = null;
        // An unknown alias or an unreadable body stops with Mismatched, with the alias kept as
        // StateRefValue; the frame is not dispatched.
        if (alias != 0)
        {
            var type = _aliasTable.GetType(alias);
            try
            {
                if (type == null)
                    throw new InvalidDataException("Unknown message alias " + alias);
                using (var stream = new MemoryStream(body))
                    message = (MessageBase)_serializer.Deserialize(stream, null, type);
            }
            catch (Exception e)
            {
                _logger.ErrorFormat("Cannot read message (alias {0}): {1}", alias, e.Message);
                StateRefValue = alias;
                Stop(StopReasonType.Mismatched);
                return;
            }
        }

        Call call;
        switch (kind)
        {
            case kReply:
                // The bind reply is checked first because the bind call is not in _pendingCalls.
                if (_bindCall != null && requestId == _bindCall.RequestId)
                {
                    OnBound(code);
                }
                else if (_pendingCalls.TryGetValue(requestId, out call))
                {
                    _pendingCalls.Remove(requestId);
                    call.Reply = new Reply(code, message, call.Extras == null ? null : call.Extras.ToArray());
                }
                else
                {
                    _logger.WarnFormat("Reply to an unknown request {0}", requestId);
                }
                break;

            case kExtra:
                // Extras for an unknown request, or with no message, are dropped. WriteCall resets
                // them, so a re-sent request collects only the extras that belong to its new
                // write.
                if (message != null && _pendingCalls.TryGetValue(requestId, out call))
                {
                    if (call.Extras == null)
                        call.Extras = new List<MessageBase>();
                    call.Extras.Add(message);
                }
                break;

            case kSimple:
                Action<object> handler;
                if (message != null && SimplePacketHandlerMap.TryGetValue(message.GetType(), out handler))
                {
                    // Handler failures are logged and swallowed, so the rest of Update's inbox
                    // still runs.
                    try
                    {
                        handler(message);
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Handler of " + message.GetType().Name + " failed", e);
                    }
                }
                else
                {
                    _logger.DebugFormat("No handler for {0}", message == null ? "null" : message.GetType().Name);
                }
                break;

            default:
                _logger.WarnFormat("Unexpected frame kind {0}", kind);
                break;
        }
    }

    private void OnBound(int code)
    {
        _bindCall = null;
        // A negative code means the server refused the session. The communicator stops with
        // Expired and keeps the code as StateRefValue.
        if (code < 0)
        {
            StateRefValue = code;
            Stop(StopReasonType.Expired);
            return;
        }

        _rebinding = false;
        State = StateType.Connected;
        FlushPendingCalls();
    }

    /// <summary>
    /// Writes, in ascending request id, every pending call not yet sent on the current link. After
    /// a rebind this re-sends all unanswered requests with their old ids.
    /// </summary>
    private void FlushPendingCalls()
    {
        foreach (var call in _pendingCalls.Values.ToList())
        {
            if (State != StateType.Connected)
                break;
            if (call.SentOn != _link)
                WriteCall(call);
        }
    }

    private void WriteCall(Call call)
    {
        call.SentOn = _link;
        call.SentAt = _clock.Elapsed;
        // Clears extras from an earlier send so they are not attached to this reply.
        call.Extras = null;
        Write(_link, kRequest, call.RequestId, call.Message);
    }

    /// <summary>
    /// Builds the whole frame in memory and sends it in one locked write. A failed write is posted
    /// as a drop instead of thrown, so callers carry on and OnDropped runs in the next Update.
    /// </summary>
    private void Write(Link link, byte kind, int requestId, MessageBase message)
    {
        var frame = new MemoryStream();
        var writer = new BinaryWriter(frame);
        // Placeholder for the length, overwritten once the body size is known.
        writer.Write(0);
        writer.Write(kind);
        writer.Write(requestId);
        // The code field is always 0 on client frames.
        writer.Write(0);
        writer.Write(message == null ? 0 : _aliasTable.GetAlias(message.GetType()));
        if (message != null)
            _serializer.Serialize(frame, message);
        frame.Position = 0;
        // The length excludes its own 4 bytes: a frame with no message is 17 bytes long and
        // carries 13.
        writer.Write((int)frame.Length - 4);

        try
        {
            // GetBuffer may be longer than the written data, hence the explicit length.
            lock (link.WriteLock)
                link.Stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
        }
        catch (Exception e)
        {
            Post(link, () => OnDropped(e));
        }
    }
}
