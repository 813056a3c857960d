using System;
using System.Collections.Generic;

namespace CalvaLor
{
    /// <summary>
    /// Cuts the received byte stream into messages and queues them for the main thread.
    /// A frame is a 4-byte big-endian length N, then N bytes: a 4-byte big-endian message id and
    /// N - 4 bytes of payload; the queued msg is the payload as a byte[]. A frame may arrive in
    /// pieces or several in one receive. The queue is thread safe: the receiver thread adds, the
    /// main thread fetches.
    /// </summary>
    public class Decoder
    {
        const int HeadSize = 4;
        const int IdSize = 4;
        /// <summary>A length above this is taken as a broken stream.</summary>
        const int MaxFrameSize = 16 * 1024 * 1024;

        private readonly object _lock = new object();
        private List<DecoderData> _msgQueue = new List<DecoderData>();
        private byte[] _buffer = new byte[4096];
        private int _bufferLength = 0;
        private long _lastMsgTime;

        /// <summary>
        /// DateTime ticks of the last queued message; TKNetwork treats a long silence as a lost
        /// server.
        /// </summary>
        public long LastMsgTime
        {
            get { return System.Threading.Interlocked.Read(ref _lastMsgTime); }
            set { System.Threading.Interlocked.Exchange(ref _lastMsgTime, value); }
        }

        public void AddToMsgQueue(DecoderData data)
        {
            if (data == null)
                return;
            lock (_lock)
            {
                _msgQueue.Add(data);
            }
            LastMsgTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Drops the queued messages and any part of a frame received so far.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _msgQueue.Clear();
                _bufferLength = 0;
            }
        }

        /// <summary>
        /// Moves every queued message, in arrival order, to the end of list.
        /// </summary>
        public void FetchAllMsgQueue(List<DecoderData> list)
        {
            lock (_lock)
            {
                if (_msgQueue.Count == 0)
                    return;
                list.AddRange(_msgQueue);
                _msgQueue.Clear();
            }
        }

        /// <summary>
        /// Appends size bytes from buffer at offset and queues every frame completed by them. A
        /// length below the id size or above MaxFrameSize drops what is buffered.
        /// </summary>
        public void DecoderFromByteArray(byte[] buffer, int offset, int size)
        {
            if (buffer == null || size <= 0)
                return;
            lock (_lock)
            {
                if (_bufferLength + size > _buffer.Length)
                {
                    byte[] grown = new byte[Math.Max(_buffer.Length * 2, _bufferLength + size)];
                    Buffer.BlockCopy(_buffer, 0, grown, 0, _bufferLength);
                    _buffer = grown;
                }
                Buffer.BlockCopy(buffer, offset, _buffer, _bufferLength, size);
                _bufferLength += size;

                int pos = 0;
                while (_bufferLength - pos >= HeadSize)
                {
                    int length = ReadInt(_buffer, pos);
                    if (length < IdSize || length > MaxFrameSize)
                    {
                        Diagnostic.Error("Decoder bad frame length " + length + ", dropping " + (_bufferLength - pos) + " bytes");
                        pos = _bufferLength;
                        break;
                    }
                    if (_bufferLength - pos < HeadSize + length)
                        break;
                    DecoderData data = new DecoderData();
                    data.msgID = ReadInt(_buffer, pos + HeadSize);
                    byte[] body = new byte[length - IdSize];
                    Buffer.BlockCopy(_buffer, pos + HeadSize + IdSize, body, 0, body.Length);
                    data.msg = body;
                    data.executed = false;
                    AddToMsgQueue(data);
                    pos += HeadSize + length;
                }
                if (pos > 0)
                {
                    Buffer.BlockCopy(_buffer, pos, _buffer, 0, _bufferLength - pos);
                    _bufferLength -= pos;
                }
            }
        }

        static int ReadInt(byte[] b, int pos)
        {
            return (b[pos] << 24) | (b[pos + 1] << 16) | (b[pos + 2] << 8) | b[pos + 3];
        }
    }
}
