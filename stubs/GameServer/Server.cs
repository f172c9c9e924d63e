// Stand-in for the game server (not rebuilt): listens on 127.0.0.1 and speaks the Communicator's wire format
// (see the top of 001_Assets/src/Game/Network/Communicator.cs): frame = length | kind | requestId | code | alias | body,
// messages named by their TypeAlias and serialized with GameCommonSerializer. Each request gets its reply (Logic.cs);
// a ping gets a pong; a PcLogout closes the connection. Beside the game port it serves the small HTTP auth
// services that the client derives from the game address (AuthHttp.cs): simple auth on port - 1, guest auth on
// port + 1, client error reports on port + 2, the patch service on port + 3 (PatchHttp.cs).
using System;
using System.Collections.Generic;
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

namespace GameServer
{
    public sealed class Server
    {
        private const byte kRequest = 0, kReply = 1, kExtra = 2, kSimple = 3, kClose = 4, kPing = 5, kPong = 6;
        private const int kHeaderLength = 13;
        private const int kMaxFrameLength = 64 << 20;

        internal static ILog Logger { get { return LogManager.GetLogger("GameServer"); } }
        private static readonly TypeAliasTable AliasTable = new TypeAliasTable(new[] { typeof(MessageBase).Assembly });

        private readonly TypeModel _serializer = new GameCommonSerializer();
        private readonly object _gate = new object();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly CancellationTokenSource _stopping = new CancellationTokenSource();
        private TcpListener _gameListener;

        private Server(string resourcesPath)
        {
            Logic = new Logic(this, resourcesPath);
        }

        // port 0: any free port (with port - 1, port + 1, port + 2 and port + 3 free too for the HTTP services).
        public static Server Start(int port, string resourcesPath = null)
        {
            var server = new Server(resourcesPath);
            server.Listen(port);
            return server;
        }

        public int Port { get; private set; }

        // The address the client connects to ("127.0.0.1:port"): what ServerEndPointData's list holds for this server.
        public string Address { get { return "127.0.0.1:" + Port; } }

        // The patch service's address, at which the client looks up the patch hosts its code names.
        public string PatchAddress { get { return "127.0.0.1:" + (Port + 3); } }

        internal Logic Logic { get; private set; }

        // A new user starts with no tutorial step done, as the game server gives it, unless this is cleared (every step done).
        public bool NewUserTutorialPending
        {
            get { return Logic.NewUserTutorialPending; }
            set { Logic.NewUserTutorialPending = value; }
        }

        // A change that each new user gets before it is sent (a test's user with less stamina or ruby).
        public Action<GameCommon.Model.TrackableUserContext> NewUserSetup
        {
            get { return Logic.NewUserSetup; }
            set { Logic.NewUserSetup = value; }
        }

        public void Stop()
        {
            if (_stopping.IsCancellationRequested)
                return;
            _stopping.Cancel();
            lock (_listeners)
            {
                foreach (var listener in _listeners)
                    listener.Stop();
                _listeners.Clear();
            }
            lock (_clients)
            {
                foreach (var client in _clients)
                    client.Close();
                _clients.Clear();
            }
            Logger.InfoFormat("Stopped {0}", Address);
        }

        private void Listen(int port)
        {
            for (int attempt = 0; ; ++attempt)
            {
                _gameListener = new TcpListener(IPAddress.Loopback, port);
                _gameListener.Start();
                Port = ((IPEndPoint)_gameListener.LocalEndpoint).Port;
                var http = new List<TcpListener>();
                foreach (var httpPort in new[] { Port - 1, Port + 1, Port + 2, Port + 3 })
                {
                    try
                    {
                        var listener = new TcpListener(IPAddress.Loopback, httpPort);
                        listener.Start();
                        http.Add(listener);
                    }
                    catch (SocketException e)
                    {
                        if (port == 0 && attempt < 20)
                            break;
                        Logger.WarnFormat("HTTP port {0} not served: {1}", httpPort, e.Message);
                    }
                }
                if (port == 0 && attempt < 20 && http.Count < 4)
                {
                    _gameListener.Stop();
                    foreach (var listener in http)
                        listener.Stop();
                    continue;
                }

                _listeners.Add(_gameListener);
                _listeners.AddRange(http);
                break;
            }

            Logger.InfoFormat("Listening on {0}", Address);
            foreach (var listener in _listeners.ToList())
            {
                Task.Run(() => AcceptLoop(listener));
            }
        }

        private async Task AcceptLoop(TcpListener listener)
        {
            while (!_stopping.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(_stopping.Token);
                }
                catch (Exception)
                {
                    return;
                }

                lock (_clients)
                    _clients.Add(client);
                // Each connection on a thread of its own: blocking reads must not starve the pool that the client's link also uses.
                var offset = ((IPEndPoint)listener.LocalEndpoint).Port - Port;
                var thread = new Thread(() =>
                {
                    try
                    {
                        if (listener == _gameListener)
                            Serve(client);
                        else
                            AuthHttp.Serve(client, offset, Logic);
                    }
                    catch (Exception e)
                    {
                        if (!_stopping.IsCancellationRequested && !(e is IOException) && !(e is ObjectDisposedException))
                            Logger.Warn("Connection failed", e);
                    }
                    finally
                    {
                        lock (_clients)
                            _clients.Remove(client);
                        client.Close();
                    }
                });
                thread.IsBackground = true;
                thread.Name = "GameServer " + client.Client.RemoteEndPoint;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            client.NoDelay = true;
            var stream = client.GetStream();
            var reader = new BinaryReader(stream);
            var connection = new Connection();
            while (true)
            {
                int length = reader.ReadInt32();
                if (length < kHeaderLength || length > kMaxFrameLength)
                    throw new InvalidDataException("Bad frame length " + length);
                byte kind = reader.ReadByte();
                int requestId = reader.ReadInt32();
                reader.ReadInt32();
                int alias = reader.ReadInt32();
                byte[] body = reader.ReadBytes(length - kHeaderLength);
                if (body.Length != length - kHeaderLength)
                    throw new EndOfStreamException();

                switch (kind)
                {
                    case kPing:
                        Write(stream, kPong, 0, 0, null);
                        break;

                    case kRequest:
                        lock (_gate)
                        {
                            var request = Read(alias, body);
                            var reply = request == null ? new Answer((int)GameCommon.Data.ResultCode.RequestFail) : Logic.Handle(connection, request);
                            Logger.DebugFormat("{0} -> {1} {2}", request == null ? "alias " + alias : request.GetType().Name, reply.Code, reply.Message == null ? "" : reply.Message.GetType().Name);
                            foreach (var extra in reply.Extras)
                                Write(stream, kExtra, requestId, 0, extra);
                            // The reply's pushes go before it under its request's id: the client takes them in with the reply.
                            foreach (var push in reply.Pushes)
                                Write(stream, kSimple, requestId, 0, push);
                            Write(stream, kReply, requestId, reply.Code, reply.Message);
                        }
                        break;

                    case kSimple:
                        if (Read(alias, body) is PcLogout)
                        {
                            lock (_gate)
                                Logic.Logout(connection);
                            return;
                        }
                        break;
                }
            }
        }

        private MessageBase Read(int alias, byte[] body)
        {
            var type = AliasTable.GetType(alias);
            if (type == null)
                return null;
            using (var stream = new MemoryStream(body))
                return (MessageBase)_serializer.Deserialize(stream, null, type);
        }

        internal byte[] Serialize(object value)
        {
            using (var stream = new MemoryStream())
            {
                _serializer.Serialize(stream, value);
                return stream.ToArray();
            }
        }

        internal static bool HasAlias(Type type)
        {
            return AliasTable.GetAlias(type) != 0;
        }

        private void Write(NetworkStream stream, byte kind, int requestId, int code, MessageBase message)
        {
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            writer.Write(0);
            writer.Write(kind);
            writer.Write(requestId);
            writer.Write(code);
            writer.Write(message == null ? 0 : AliasTable.GetAlias(message.GetType()));
            if (message != null)
                _serializer.Serialize(frame, message);
            frame.Position = 0;
            writer.Write((int)frame.Length - 4);
            lock (stream)
                stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
        }
    }

    // What one connection knows: the account that logged in on it.
    internal sealed class Connection
    {
        public Account Account;
    }

    internal sealed class Answer
    {
        public Answer(int code, MessageBase message = null)
        {
            Code = code;
            Message = message;
            Extras = new List<MessageBase>();
            Pushes = new List<MessageBase>();
        }

        public int Code { get; private set; }

        public MessageBase Message { get; private set; }

        public List<MessageBase> Extras { get; private set; }

        // One-way messages (Pc*) sent with the reply, as the server pushes them.
        public List<MessageBase> Pushes { get; private set; }
    }
}
