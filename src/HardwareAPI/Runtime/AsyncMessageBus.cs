using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// A bus whose device may send at any time: a background thread reads each header byte and
    /// hands the message to <see cref="ReadMessage"/>, whose handlers fill the slots that the
    /// requesting threads wait on.
    /// </summary>
    public abstract class AsyncMessageBus : IMessageBus
    {
        private readonly Stream m_Stream;
        private readonly BinaryReader m_Reader;
        private readonly MemoryStream m_WriteBuffer;
        private readonly BinaryWriter m_Writer;
        private readonly object m_WriteMutex = new object();
        private readonly object m_ReceiveSignal = new object();
        private readonly Thread m_ReceiveThread;
        private volatile bool m_Disposed;
        private volatile Exception m_ReceiveException;

        /// <summary>
        /// How long a request waits for its reply before it throws a <see cref="TimeoutException"/>.
        /// </summary>
        public int millisecondsTimeoutPerReceive { get; } = 5000;

        protected AsyncMessageBus(Stream stream, int bufferSize, int millisecondsTimeoutPerWrite)
        {
            m_Stream = stream;
            if (stream.CanTimeout)
            {
                stream.WriteTimeout = millisecondsTimeoutPerWrite;
            }
            m_Reader = new BinaryReader(new BufferedStream(stream, bufferSize));
            m_WriteBuffer = new MemoryStream(bufferSize);
            m_Writer = new BinaryWriter(m_WriteBuffer);

            InitializeMessageWriters();
            InitializeMessageReaders();
            InitializePayloadMutexes();
            InitializeResponseFields();

            m_ReceiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = GetType().Name };
            m_ReceiveThread.Start();
        }

        protected virtual void InitializeMessageWriters() { }
        protected virtual void InitializeMessageReaders() { }
        protected virtual void InitializePayloadMutexes() { }
        protected virtual void InitializeResponseFields() { }

        /// <summary>
        /// Reads the payload of the message with the given header code, which has just been read.
        /// </summary>
        protected abstract void ReadMessage(byte headerCode, BinaryReader binaryReader);

        void ReceiveLoop()
        {
            try
            {
                while (!m_Disposed)
                {
                    ReadMessage(m_Reader.ReadByte(), m_Reader);
                    lock (m_ReceiveSignal)
                    {
                        Monitor.PulseAll(m_ReceiveSignal);
                    }
                }
            }
            catch (Exception e)
            {
                m_ReceiveException = e;
                lock (m_ReceiveSignal)
                {
                    Monitor.PulseAll(m_ReceiveSignal);
                }
            }
        }

        protected void Write(byte headerCode) => Write<object>(headerCode, null, null);

        protected void Write<T>(byte headerCode, IMessageWriter<T> writer, T data)
        {
            ThrowIfDisposed();
            lock (m_WriteMutex)
            {
                m_WriteBuffer.SetLength(0);
                m_Writer.Write(headerCode);
                writer?.Write(m_Writer, data);
                m_Writer.Flush();
                m_Stream.Write(m_WriteBuffer.GetBuffer(), 0, (int)m_WriteBuffer.Length);
                m_Stream.Flush();
            }
        }

        /// <summary>
        /// Waits until a handler has filled <paramref name="payload"/> under <paramref name="mutex"/>.
        /// </summary>
        protected T WaitForReceive<T>(ref T? payload, object mutex, CancellationToken token) where T : struct
        {
            var stopwatch = Stopwatch.StartNew();
            lock (m_ReceiveSignal)
            {
                while (true)
                {
                    lock (mutex)
                    {
                        if (payload.HasValue)
                        {
                            return payload.Value;
                        }
                    }
                    WaitForSignal(stopwatch, token);
                }
            }
        }

        /// <summary>
        /// Waits until a handler has marked <paramref name="response"/> received.
        /// </summary>
        protected void WaitForReceive<TResponse>(ref TResponse response, CancellationToken token) where TResponse : VariegatedResponse
        {
            var stopwatch = Stopwatch.StartNew();
            lock (m_ReceiveSignal)
            {
                while (true)
                {
                    lock (response.mutex)
                    {
                        if (response.received)
                        {
                            return;
                        }
                    }
                    WaitForSignal(stopwatch, token);
                }
            }
        }

        void WaitForSignal(Stopwatch stopwatch, CancellationToken token)
        {
            ThrowIfDisposed();
            var exception = m_ReceiveException;
            if (exception != null)
            {
                throw new IOException("The message bus stopped receiving: " + exception.Message, exception);
            }
            token.ThrowIfCancellationRequested();
            var remaining = millisecondsTimeoutPerReceive - stopwatch.ElapsedMilliseconds;
            if (remaining <= 0)
            {
                throw new TimeoutException($"No reply within {millisecondsTimeoutPerReceive} ms.");
            }
            // Short waits, so a cancelled token is seen soon.
            Monitor.Wait(m_ReceiveSignal, (int)Math.Min(remaining, 20));
        }

        void ThrowIfDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Ends the receive loop and releases every waiting request. The stream stays open: its
        /// owner closes it, which also ends a read still blocked on it.
        /// </summary>
        public virtual void Dispose()
        {
            m_Disposed = true;
            lock (m_ReceiveSignal)
            {
                Monitor.PulseAll(m_ReceiveSignal);
            }
        }
    }
}
