// [network] TKNetwork against a plain TCP server on 127.0.0.1 that the test drives: connect, messages one a
// frame, send, reconnect through the next address, and the no-network and time-out paths.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CalvaLor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NetworkTests : IDisposable
    {
        /// <summary>A game server on a free local port: accepts one client, sends frames, reads bytes.</summary>
        sealed class LocalServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system pick a free port; Address reads the real port back
            /// from LocalEndpoint once Start has run, so several servers in one test never collide.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Holds the single accepted connection; it stays null until Accepted sees a pending
            /// connect, and Send, Receive and ClientClosed all need it set first.
            /// </summary>
            Socket _client;
            /// <summary>backlog 0: once one connect waits unaccepted, further connects get no answer.</summary>
            public LocalServer(int backlog = 16) { _listener.Start(backlog); }
            public string Address => "127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
            public bool Accepted()
            {
                // Pending is checked first so AcceptSocket never blocks the test thread. Only the
                // first pending connect is accepted, and later calls just report true. The 2000 ms
                // receive timeout makes a stalled Receive throw instead of hanging the test.
                if (_client == null && _listener.Pending()) { _client = _listener.AcceptSocket(); _client.ReceiveTimeout = 2000; }
                return _client != null;
            }
            /// <summary>
            /// All frames are joined into one buffer and written with a single Send, so the client
            /// may read several messages in one chunk; Deliver relies on this.
            /// </summary>
            public void Send(params byte[][] frames) => _client.Send(frames.SelectMany(f => f).ToArray());
            public byte[] Receive(int count)
            {
                var buffer = new byte[count];
                int got = 0, n;
                while (got < count && (n = _client.Receive(buffer, got, count - got, SocketFlags.None)) > 0) got += n;
                return buffer.Take(got).ToArray();
            }
            /// <summary>True when the client has closed its end.</summary>
            public bool ClientClosed() => _client.Poll(0, SelectMode.SelectRead) && _client.Available == 0;
            /// <summary>The connection drops and the address stops answering.</summary>
            public void Dispose() { _client?.Close(); _listener.Stop(); }
        }

        /// <summary>The game's side: a TKNetwork whose ExcuteMsg records each message with its frame.</summary>
        public class TestNetwork : TKNetwork
        {
            /// <summary>
            /// Each entry keeps Time.frameCount next to the text, so a test can see which frame ran
            /// a message.
            /// </summary>
            public readonly List<(int frame, string text)> Executed = new List<(int, string)>();
            /// <summary>
            /// The pack is cast straight to byte[] and decoded as UTF-8; any other pack type would
            /// throw InvalidCastException here.
            /// </summary>
            public override void ExcuteMsg(object pack) => Executed.Add((Time.frameCount, Encoding.UTF8.GetString((byte[])pack)));
        }

        /// <summary>Records the states the network notifies, on the main thread.</summary>
        class StateLog : NetStateNotifyer
        {
            public readonly List<EConnectState> States = new List<EConnectState>();
            public void NotifyState(EConnectState state, object netObj) => States.Add(state);
            /// <summary>
            /// (EConnectState)(-1) stands for "nothing notified yet", so a wait on a real state
            /// fails until a first notification arrives.
            /// </summary>
            public EConnectState Last => States.Count == 0 ? (EConnectState)(-1) : States[States.Count - 1];
        }

        /// <summary>Records a socket's callbacks, from whatever thread.</summary>
        class SocketLog : ISocketStateListener
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// The lock is needed because socket callbacks come from the connection's sender and
            /// receiver threads while the test thread reads through Has.
            /// </summary>
            void Add(string call, string des) { lock (Calls) Calls.Add(call + ": " + des); }
            /// <summary>
            /// This is a prefix match, so "error" matches "error: connect time out". "connected"
            /// does not match "connecting".
            /// </summary>
            public bool Has(string prefix) { lock (Calls) return Calls.Any(c => c.StartsWith(prefix)); }
            public void onCreate(object obj, string des, int socketID) => Add("create", des);
            public void onConnecting(object obj, string des, int socketID) => Add("connecting", des);
            public void onConnected(object obj, string des, int socketID) => Add("connected", des);
            public void onClose(object obj, string des, int socketID) => Add("close", des);
            public void onError(object obj, string des, int socketID) => Add("error", des);
            public void onReady(object obj, string des, int socketID) => Add("ready", des);
            public void onSend(byte[] buffer, int offset, int size, int socketID) => Add("send", size.ToString());
            public void onReceive(byte[] buffer, int offset, int size, int socketID) => Add("receive", size.ToString());
            public void onStartSenderThread(object obj, string des, int socketID) => Add("start sender", des);
            public void onStartReceiveThread(object obj, string des, int socketID) => Add("start receiver", des);
            public void onCloseSenderThread(object obj, string des, int socketID) => Add("end sender", des);
            public void onCloseReceiveThread(object obj, string des, int socketID) => Add("end receiver", des);
        }

        /// <summary>
        /// Every server made through Server lands here, and Dispose closes each of them after the
        /// test.
        /// </summary>
        readonly List<LocalServer> _servers = new List<LocalServer>();
        readonly StateLog _log = new StateLog();
        TestNetwork _net;

        public NetworkTests()
        {
            // xUnit creates a new instance for each test, so every test starts from freshly reset
            // data.
            TestBoot.FreshData();
        }

        public void Dispose()
        {
            // The network is closed before the servers stop, so its own close runs while the
            // sockets still exist.
            _net?.Close();
            foreach (var s in _servers) s.Dispose();
        }

        LocalServer Server(int backlog = 16) { var s = new LocalServer(backlog); _servers.Add(s); return s; }

        /// <summary>GAME_SERVER names the servers (host first), then the network is added as a component and service.</summary>
        TestNetwork Network(params LocalServer[] servers)
        {
            Environment.SetEnvironmentVariable("GAME_SERVER", servers.Length == 0 ? null : string.Join(",", servers.Select(s => s.Address)));
            StartFramework();
            _net = new GameObject("TKNetwork").AddComponent<TestNetwork>();
            Services.AddService<TKNetwork>(_net);
            _net.netStateNotifyer = _log;
            return _net;
        }

        /// <summary>Boots the game and runs frames until the app has set up the system manager and the asset service.</summary>
        static void StartFramework()
        {
            TestBoot.Boot();
            // This allows at most 600 frames and stops early once both the system manager and the
            // asset service exist. The assertion below reports the case where they never do.
            for (int i = 0; i < 600 && (SystemManager.getInstance() == null || Services.GetService<IAssetService>() == null); i++)
                UnityEngine.Engine.Step();
            Assert.True(Services.GetService<IAssetService>() != null, "the app did not start");
        }

        /// <summary>Frames with short real sleeps between them (sockets need real time), until cond or the budget runs out.</summary>
        static bool StepUntil(Func<bool> cond, int budgetMs = 3000)
        {
            // The condition is checked after each frame, and a 5 ms real sleep gives the socket
            // threads time to run. If the budget in wall-clock milliseconds runs out, false is
            // returned instead of throwing, so the caller picks the message.
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < budgetMs)
            {
                UnityEngine.Engine.Step();
                if (cond()) return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>A frame: 4-byte big-endian length of what follows, 4-byte big-endian message id, the payload.</summary>
        static byte[] Frame(int msgID, string text)
        {
            var body = Encoding.UTF8.GetBytes(text);
            // Two 4-byte headers come before the payload. The length field counts the id plus the
            // payload, but not itself.
            var frame = new byte[8 + body.Length];
            int length = 4 + body.Length;
            // Shifts of 24, 16, 8 and 0 write the most significant byte first, and the byte cast
            // keeps the low 8 bits. For example, id 7 with text "ab" gives 00 00 00 06 00 00 00 07
            // 61 62.
            for (int i = 0; i < 4; i++) { frame[i] = (byte)(length >> (24 - 8 * i)); frame[4 + i] = (byte)(msgID >> (24 - 8 * i)); }
            body.CopyTo(frame, 8);
            return frame;
        }

        void Connect(TestNetwork net, LocalServer server)
        {
            net.RequestConnect();
            // Both sides must agree: the client has reported EConnected and the server has
            // accepted a socket.
            Assert.True(StepUntil(() => _log.Last == EConnectState.EConnected && server.Accepted()), "not connected");
        }

        /// <summary>A network connected to one local server.</summary>
        TestNetwork Connected(out LocalServer server)
        {
            server = Server();
            var net = Network(server);
            Connect(net, server);
            return net;
        }

        /// <summary>The server sends the frames in one write; waits, without running a frame, until the decoder has queued them.</summary>
        static void Deliver(TKNetwork net, LocalServer server, params byte[][] frames)
        {
            // The time is taken before sending, so any message decoded afterwards has LastMsgTime
            // at or above it. If 2000 ms pass, the wait just ends and the test's own asserts
            // report the failure.
            long sent = DateTime.Now.Ticks;
            server.Send(frames);
            var clock = Stopwatch.StartNew();
            while (net.decoder.LastMsgTime < sent && clock.ElapsedMilliseconds < 2000) Thread.Sleep(5);
        }

        [Fact]
        public void ConnectsToTheLocalServerAndReachesTheConnectedState()
        {
            var net = Connected(out var server);
            // The exact sequence is checked, so a skipped or repeated state fails the test.
            Assert.Equal(new[] { EConnectState.ENotConnected, EConnectState.EToConnect, EConnectState.EConnecting, EConnectState.EConnected }, _log.States);
            Assert.True(net.IsConnected());
            var view = TestBoot.Find("net_state_machine").GetComponentInChildren<Animator>();
            Assert.Equal("EConnected", view.CurrentState);
        }

        [Fact]
        public void ReceivedMessagesRunOneAFrameInOrder()
        {
            var net = Connected(out var server);
            Deliver(net, server, Frame(1, "first"), Frame(2, "second"), Frame(3, "third"));
            // All three messages are already queued, so each single frame must run exactly one
            // more message, in arrival order.
            for (int i = 1; i <= 3; i++)
            {
                UnityEngine.Engine.Step();
                Assert.Equal(i, net.Executed.Count);
            }
            Assert.Equal(new[] { "first", "second", "third" }, net.Executed.Select(e => e.text));
        }

        [Fact]
        public void WhileLockedOnlyAllowedMessagesRunUntilUnlockedOrTheLockTimesOut()
        {
            var net = Connected(out var server);
            // With 0 and only id 7 allowed, the message with id 5 is still held after a full
            // second of frames and runs only on the first frame after UnlockMsgProcess.
            net.LockMsgProcess(0);
            net.AddToUnlockList(7);
            Deliver(net, server, Frame(5, "held"), Frame(7, "allowed"));
            UnityEngine.Engine.Run(1f);
            Assert.Equal(new[] { "allowed" }, net.Executed.Select(e => e.text));
            net.UnlockMsgProcess();
            UnityEngine.Engine.Step();
            Assert.Equal(new[] { "allowed", "held" }, net.Executed.Select(e => e.text));

            // A 1-second lock still holds the message at 0.9 s and has released it by 1.1 s.
            net.LockMsgProcess(1f);
            Deliver(net, server, Frame(5, "late"));
            UnityEngine.Engine.Run(0.9f);
            Assert.Equal(2, net.Executed.Count);
            UnityEngine.Engine.Run(0.2f);
            Assert.Equal("late", net.Executed.Last().text);
        }

        [Fact]
        public void SentBytesReachTheServer()
        {
            var net = Connected(out var server);
            var data = Frame(9, "hello server");
            net.SendData(data);
            // Compares bytes exactly, so the network must pass the frame through unchanged.
            Assert.Equal(data, server.Receive(data.Length));
            // The send counter must reach exactly the frame's length, which the frames update
            // within the budget.
            Assert.True(StepUntil(() => net.NetworkSendFlowCount == data.Length));
        }

        [Fact]
        public void ALostConnectionReconnectsThroughTheNextAddress()
        {
            var host = Server();
            var next = Server();
            var net = Network(host, next);
            Connect(net, host);
            host.Send(Frame(1, "welcome"));
            Assert.True(StepUntil(() => net.Executed.Count == 1));

            // Disposing closes the host's accepted socket and stops its listener, so it drops the
            // connection and refuses new ones.
            host.Dispose();
            Assert.True(StepUntil(() => !net.IsConnected() && _log.Last == EConnectState.ENotConnected), "loss not seen");

            // The game asks again after the loss and after every failed attempt.
            int attempts = 1;
            net.RequestConnect();
            Assert.True(StepUntil(() =>
            {
                // Each reported error triggers another request, up to five requests in all, while
                // the network moves on from the refusing host to the next address.
                if (net.Error && attempts < 5) { attempts++; net.RequestConnect(); }
                return next.Accepted() && _log.Last == EConnectState.EConnected;
            }, 5000), "not reconnected");
            // At least one attempt must have failed, the one against the stopped host, before the
            // next address succeeds.
            Assert.Contains(EConnectState.ERROR, _log.States);
            next.Send(Frame(2, "from next"));
            Assert.True(StepUntil(() => net.Executed.Count == 2));
            Assert.Equal("from next", net.Executed[1].text);
        }

        [Fact]
        public void WithoutNetworkTheConnectionIsDroppedAfterSixQuietSeconds()
        {
            var net = Connected(out var server);
            // No error may appear in the first 4 s, and one must appear within the next 4 s. This
            // places the drop between about 4 and 8 s after the setting.
            Environment.SetEnvironmentVariable("GAME_NETWORK", "NotReachable");
            Assert.False(StepUntil(() => _log.States.Contains(EConnectState.ERROR), 4000));
            Assert.True(StepUntil(() => _log.States.Contains(EConnectState.ERROR) && !net.IsConnected(), 4000), "not dropped");
            Assert.True(server.ClientClosed());
        }

        [Fact]
        public void AServerSilentForFifteenSecondsCountsAsLost()
        {
            var net = Connected(out var server);
            UnityEngine.Engine.Run(1f);
            Assert.True(net.IsConnected());
            // Backdating the decoder's clock sets the last message beyond the 15-second silence
            // limit without a real wait.
            net.decoder.LastMsgTime = DateTime.Now.AddSeconds(-16).Ticks; // the last message came 16 s ago
            Assert.True(StepUntil(() => _log.States.Contains(EConnectState.ERROR) && !net.IsConnected()), "not dropped");
            Assert.True(server.ClientClosed());
        }

        [Fact]
        public void AConnectThatGetsNoAnswerTimesOut()
        {
            // With backlog 0 and the waiting client below filling the queue, the connection's own
            // connect gets no answer.
            var server = Server(backlog: 0);
            var port = int.Parse(server.Address.Split(':')[1]);
            using var waiting = new TcpClient("127.0.0.1", port);
            var log = new SocketLog();
            var connection = new SocketConnection();
            connection.Init();
            var clock = Stopwatch.StartNew();
            // The third argument of 1 matches the asserted 900–2500 ms window for a one-second
            // connect time-out.
            connection.ConnectServer("127.0.0.1", port, 1, log);
            while (!log.Has("error") && clock.ElapsedMilliseconds < 3000) Thread.Sleep(10);
            Assert.True(log.Has("error: connect time out"), string.Join(" | ", log.Calls));
            Assert.InRange(clock.ElapsedMilliseconds, 900, 2500);
            Assert.False(connection.IsConnected());
            Assert.False(log.Has("connected"));
        }

        [Fact]
        public void WithoutAServerSettingConnectingFails()
        {
            // With no servers, GAME_SERVER is removed, so requesting a connection must end in
            // ERROR and set the Error flag.
            var net = Network();
            net.RequestConnect();
            Assert.True(StepUntil(() => _log.Last == EConnectState.ERROR));
            Assert.True(net.Error);
            Assert.False(net.IsConnected());
        }
    }
}
