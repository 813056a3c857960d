/*
 * Callers of send and the worker share one queue guarded by _lock: send enqueues and pulses, the
 * worker waits on the same lock, takes one array, and writes it outside the lock so callers never
 * wait on a socket write. Stop sets _stop and clears the queue under that lock, so the worker
 * leaves at its next check. Nothing is written until Start runs the thread, and the listener hears
 * of the thread's start and end from the thread itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace CalvaLor
{
    /// <summary>
    /// The sender thread of one SocketConnection: send queues the bytes as they are, the thread
    /// writes them in order and reports each with onSend. A failed write ends the connection.
    /// </summary>
    public class SenderThread
    {
        private readonly SocketConnection _connection;
        private readonly Socket _socket;
        private readonly ISocketStateListener _listener;
        private readonly int _socketID;
        private readonly object _lock = new object();
        private readonly Queue<byte[]> _queue = new Queue<byte[]>();
        private readonly Thread _thread;
        /// <summary>
        /// Read and written only while holding _lock, so every thread sees the current value.
        /// </summary>
        private bool _stop;

        internal SenderThread(SocketConnection connection, Socket socket, ISocketStateListener listener, int socketID)
        {
            _connection = connection;
            _socket = socket;
            _listener = listener;
            _socketID = socketID;
            _thread = new Thread(Run);
            _thread.IsBackground = true;
            _thread.Name = "SocketSend" + socketID;
        }

        internal void Start()
        {
            _thread.Start();
        }

        /// <summary>
        /// Queues data for sending; after Stop it is dropped.
        /// </summary>
        public void send(byte[] data)
        {
            if (data == null)
                return;
            lock (_lock)
            {
                if (_stop)
                    return;
                _queue.Enqueue(data);
                // Wakes the worker if it is waiting for an empty queue to fill.
                Monitor.Pulse(_lock);
            }
        }

        /// <summary>
        /// Ends the thread, dropping what is still queued, and waits for it.
        /// </summary>
        internal void Stop()
        {
            lock (_lock)
            {
                _stop = true;
                _queue.Clear();
                Monitor.PulseAll(_lock);
            }
            // Stop can run on the sender thread itself, through OnConnectionLost after a failed
            // write; joining there would make the thread wait on itself.
            if (_thread.IsAlive && _thread != Thread.CurrentThread)
                _thread.Join(2000);
        }

        void Run()
        {
            SocketConnection.Notify(_listener, l => l.onStartSenderThread(_connection, "sender thread start", _socketID));
            try
            {
                while (true)
                {
                    byte[] data;
                    lock (_lock)
                    {
                        // A loop rather than a single wait, so a wake-up with nothing queued and
                        // no stop just waits again.
                        while (!_stop && _queue.Count == 0)
                            Monitor.Wait(_lock);
                        if (_stop)
                            break;
                        data = _queue.Dequeue();
                    }
                    int sent = 0;
                    // Send may write fewer bytes than asked: with 10 bytes, a first call writing 6
                    // leaves 4 sent from offset 6.
                    while (sent < data.Length)
                        sent += _socket.Send(data, sent, data.Length - sent, SocketFlags.None);
                    SocketConnection.Notify(_listener, l => l.onSend(data, 0, data.Length, _socketID));
                }
            }
            catch (Exception e)
            {
                bool stopped;
                lock (_lock)
                {
                    stopped = _stop;
                }
                // A failure caused by Stop closing the socket is not reported as a lost
                // connection.
                if (!stopped)
                    _connection.OnConnectionLost(_socketID, "send failed: " + e.Message, true);
            }
            SocketConnection.Notify(_listener, l => l.onCloseSenderThread(_connection, "sender thread end", _socketID));
        }
    }
}
