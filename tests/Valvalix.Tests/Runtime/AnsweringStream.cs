/*
 * Lets a test stand in for a device on the other end of a stream. Writes and reads meet through a
 * blocking queue of byte chunks. Write records the request and queues the answer, and Send queues
 * bytes directly. Read empties the current chunk before taking the next and blocks while the queue
 * is empty. Disposing completes the queue, so a blocked Read returns 0, meaning end of stream.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Valvalix.Tests.Runtime
{
    /// <summary>
    /// A duplex stream standing for a device: each write is handed to the answer function, whose
    /// bytes (or none) become readable; <see cref="Send"/> makes bytes readable unasked.
    /// </summary>
    sealed class AnsweringStream : Stream
    {
        /// <summary>
        /// Chunk boundaries are kept, so one Read returns bytes from at most one chunk.
        /// </summary>
        readonly BlockingCollection<byte[]> m_Incoming = new BlockingCollection<byte[]>();
        readonly Func<byte[], byte[]> m_Answer;
        /// <summary>
        /// The buffer starts empty so that the first Read takes a chunk from the queue.
        /// </summary>
        byte[] m_Current = new byte[0];
        int m_Position;

        public MemoryStream written { get; } = new MemoryStream();

        public AnsweringStream(Func<byte[], byte[]> answer) => m_Answer = answer;

        public void Send(byte[] bytes) => m_Incoming.Add(bytes);

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The request is copied so the answer function gets only the written range, and so a
            // caller reusing its buffer cannot change it.
            var request = new byte[count];
            Array.Copy(buffer, offset, request, 0, count);
            // Every request is appended here in order, so tests can inspect what was sent.
            written.Write(request, 0, count);
            var answer = m_Answer(request);
            // Null or empty answers are not queued, because an empty chunk would make Read return
            // 0, which signals end of stream.
            if (answer != null && answer.Length > 0)
            {
                m_Incoming.Add(answer);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_Position == m_Current.Length)
            {
                // A timeout of -1 waits indefinitely. TryTake returns false only after
                // CompleteAdding once the queue is empty, and 0 is then returned as end of stream.
                if (!m_Incoming.TryTake(out m_Current, -1))
                {
                    return 0;
                }
                m_Position = 0;
            }
            // For example, with a 5-byte chunk and count 3, the first Read returns 3 bytes and the
            // next returns the remaining 2.
            int n = Math.Min(count, m_Current.Length - m_Position);
            Array.Copy(m_Current, m_Position, buffer, offset, n);
            m_Position += n;
            return n;
        }

        protected override void Dispose(bool disposing)
        {
            // Completing the queue wakes any Read blocked in TryTake.
            m_Incoming.CompleteAdding();
            base.Dispose(disposing);
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
