using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CalvaLor
{
    /// <summary>
    /// One TCP connection to a game server. ConnectServer returns at once; a connect thread then
    /// connects, waiting up to timeOutTimes one-second periods, and on success starts the sender
    /// thread (Sender_Thread, sends in order) and the receiver thread (hands every receive to the
    /// listener). Each connect gets a new SocketID, and every callback carries the id of the
    /// socket that raised it. Callbacks come from the calling thread or from those threads.
    /// </summary>
    public class SocketConnection
    {
        const int ReceiveBufferSize = 64 * 1024;
        const int JoinTimeOutMs = 2000;

        static int s_LastSocketID = 0;

        private readonly object _lock = new object();
        private ISocketStateListener _listener;
        private Socket _socket;
        private Thread _connectThread;
        private Thread _receiveThread;
        private byte[] _receiveBuffer;
        private volatile bool _connected;
        private volatile bool _closing;
        private int _receiveTimeOut = 0;
        private int _socketID;

        public int SocketID { get { return _socketID; } }
        public SenderThread Sender_Thread { get; private set; }

        /// <summary>
        /// Readies the receive buffer for the next ConnectServer.
        /// </summary>
        public void Init()
        {
            lock (_lock)
            {
                if (_receiveBuffer == null)
                    _receiveBuffer = new byte[ReceiveBufferSize];
            }
        }

        public bool IsConnected()
        {
            return _connected;
        }

        /// <summary>
        /// Milliseconds a receive may wait before the connection fails as timed out; 0 waits
        /// forever. Kept for later connections too.
        /// </summary>
        public void SetReceiveTimeOut(int ms)
        {
            _receiveTimeOut = ms;
            Socket socket = _socket;
            if (socket != null)
            {
                try
                {
                    socket.ReceiveTimeout = ms;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Closes any earlier connection, raises onCreate, then connects on a thread: onConnecting,
        /// then onConnected, the thread starts and onReady, or onError when the address is empty,
        /// the server refuses or timeOutTimes seconds pass.
        /// </summary>
        public void ConnectServer(string ipOrUrl, int port, int timeOutTimes, ISocketStateListener listener)
        {
            Close();
            Init();
            int id = Interlocked.Increment(ref s_LastSocketID);
            lock (_lock)
            {
                // A new id with the flag cleared: threads of earlier sockets stay silent.
                _listener = listener;
                _socketID = id;
                _closing = false;
            }
            Notify(listener, l => l.onCreate(this, "create socket for " + ipOrUrl + ":" + port, id));
            Thread thread = new Thread(() => ConnectThread(listener, id, ipOrUrl, port, timeOutTimes));
            thread.IsBackground = true;
            thread.Name = "SocketConnect" + id;
            lock (_lock)
            {
                _connectThread = thread;
            }
            thread.Start();
        }

        /// <summary>
        /// Ends the connection and waits for its threads; raises onClose when something was open
        /// or connecting. Closing a closed connection does nothing.
        /// </summary>
        public void Close()
        {
            Socket socket;
            SenderThread sender;
            Thread connectThread;
            Thread receiveThread;
            ISocketStateListener listener;
            bool wasOpen;
            int id;
            lock (_lock)
            {
                _closing = true;
                connectThread = _connectThread;
                receiveThread = _receiveThread;
                wasOpen = _connected || (connectThread != null && connectThread.IsAlive);
                _connected = false;
                socket = _socket;
                _socket = null;
                sender = Sender_Thread;
                Sender_Thread = null;
                _connectThread = null;
                _receiveThread = null;
                listener = _listener;
                id = _socketID;
            }
            CloseSocket(socket);
            if (sender != null)
                sender.Stop();
            Join(connectThread);
            Join(receiveThread);
            if (wasOpen)
                Notify(listener, l => l.onClose(this, "close", id));
        }

        bool IsCurrent(int id)
        {
            return id == _socketID && !_closing;
        }

        void ConnectThread(ISocketStateListener listener, int id, string ipOrUrl, int port, int timeOutTimes)
        {
            Notify(listener, l => l.onConnecting(this, "connecting to " + ipOrUrl + ":" + port, id));
            Socket socket = null;
            string error = null;
            try
            {
                if (string.IsNullOrEmpty(ipOrUrl))
                {
                    error = "no server address";
                }
                else
                {
                    IPAddress address = PickAddress(Dns.GetHostAddresses(ipOrUrl));
                    socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.NoDelay = true;
                    lock (_lock)
                    {
                        if (!IsCurrent(id))
                        {
                            CloseSocket(socket);
                            return;
                        }
                        _socket = socket;
                    }
                    error = ConnectWithTimeOut(socket, new IPEndPoint(address, port), Math.Max(1, timeOutTimes), id);
                }
            }
            catch (Exception e)
            {
                error = "connect failed: " + e.Message;
            }

            SenderThread sender = null;
            Thread receiveThread = null;
            lock (_lock)
            {
                if (!IsCurrent(id))
                {
                    CloseSocket(socket);
                    return;
                }
                if (error != null)
                {
                    _socket = null;
                }
                else
                {
                    socket.ReceiveTimeout = _receiveTimeOut;
                    _connected = true;
                    sender = new SenderThread(this, socket, listener, id);
                    Sender_Thread = sender;
                    receiveThread = new Thread(() => ReceiveThread(listener, socket, id));
                    receiveThread.IsBackground = true;
                    receiveThread.Name = "SocketReceive" + id;
                    _receiveThread = receiveThread;
                }
            }
            if (error != null)
            {
                CloseSocket(socket);
                Notify(listener, l => l.onError(this, error, id));
                return;
            }
            Notify(listener, l => l.onConnected(this, "connected to " + ipOrUrl + ":" + port, id));
            sender.Start();
            receiveThread.Start();
            Notify(listener, l => l.onReady(this, "ready", id));
        }

        static IPAddress PickAddress(IPAddress[] addresses)
        {
            foreach (IPAddress address in addresses)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                    return address;
            }
            return addresses[0];
        }

        /// <summary>
        /// A non-blocking connect checked once a second, up to timeOutTimes seconds; null when
        /// connected, else what went wrong.
        /// </summary>
        string ConnectWithTimeOut(Socket socket, IPEndPoint endPoint, int timeOutTimes, int id)
        {
            socket.Blocking = false;
            try
            {
                socket.Connect(endPoint);
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode != SocketError.WouldBlock && e.SocketErrorCode != SocketError.InProgress)
                    return "connect failed: " + e.Message;
            }
            for (int waited = 0; waited < timeOutTimes && IsCurrent(id); waited++)
            {
                if (socket.Poll(1000000, SelectMode.SelectWrite) || socket.Poll(0, SelectMode.SelectError))
                {
                    int code = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error);
                    if (code != 0)
                        return "connect failed: " + new SocketException(code).Message;
                    socket.Blocking = true;
                    return null;
                }
            }
            return "connect time out after " + timeOutTimes + " s";
        }

        void ReceiveThread(ISocketStateListener listener, Socket socket, int id)
        {
            Notify(listener, l => l.onStartReceiveThread(this, "receive thread start", id));
            byte[] buffer = _receiveBuffer;
            string lost = null;
            bool error = false;
            try
            {
                while (true)
                {
                    int size = socket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    if (size <= 0)
                    {
                        lost = "server closed the connection";
                        break;
                    }
                    Notify(listener, l => l.onReceive(buffer, 0, size, id));
                }
            }
            catch (SocketException e)
            {
                error = true;
                lost = e.SocketErrorCode == SocketError.TimedOut ? "receive time out" : "receive failed: " + e.Message;
            }
            catch (ObjectDisposedException)
            {
            }
            if (lost != null)
                OnConnectionLost(id, lost, error);
            Notify(listener, l => l.onCloseReceiveThread(this, "receive thread end", id));
        }

        /// <summary>
        /// The peer closed (onClose) or a receive or send failed (onError): the connection ends.
        /// Does nothing when the connection was closed or replaced already.
        /// </summary>
        internal void OnConnectionLost(int id, string des, bool error)
        {
            Socket socket;
            SenderThread sender;
            ISocketStateListener listener;
            lock (_lock)
            {
                if (!IsCurrent(id) || _socket == null)
                    return;
                _connected = false;
                socket = _socket;
                _socket = null;
                sender = Sender_Thread;
                Sender_Thread = null;
                listener = _listener;
            }
            CloseSocket(socket);
            if (sender != null)
                sender.Stop();
            if (error)
                Notify(listener, l => l.onError(this, des, id));
            else
                Notify(listener, l => l.onClose(this, des, id));
        }

        /// <summary>
        /// Calls the listener, logging what it throws so that a thread is not ended by it.
        /// </summary>
        internal static void Notify(ISocketStateListener listener, Action<ISocketStateListener> call)
        {
            if (listener == null)
                return;
            try
            {
                call(listener);
            }
            catch (Exception e)
            {
                Diagnostic.Error("SocketConnection listener error:" + e);
            }
        }

        static void CloseSocket(Socket socket)
        {
            if (socket == null)
                return;
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        static void Join(Thread thread)
        {
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(JoinTimeOutMs);
        }
    }
}
