using System.IO;

namespace Valvalix.HardwareAPI.Runtime
{
    /// <summary>
    /// A synchronous bus: a request is built with the Write methods and sent with
    /// <see cref="Send"/>, then its reply is received, checked and read before the next request.
    /// </summary>
    public abstract class MessageBus : IMessageBus
    {
        private readonly Stream m_Stream;
        private readonly byte[] m_ReceiveBuffer;
        private readonly MemoryStream m_SendBuffer;
        private readonly BinaryWriter m_Writer;
        private int m_DataOffset;

        protected MessageBus(Stream stream, int bufferSize)
        {
            m_Stream = stream;
            m_ReceiveBuffer = new byte[bufferSize];
            m_SendBuffer = new MemoryStream(bufferSize);
            m_Writer = new BinaryWriter(m_SendBuffer);
        }

        protected void WriteHeaderByte(ref byte headerCode) => m_Writer.Write(headerCode);

        /// <summary>
        /// Writes <paramref name="count"/> bytes of <paramref name="fill"/>.
        /// </summary>
        protected void Write(int count, byte fill)
        {
            for (int i = 0; i < count; ++i)
            {
                m_Writer.Write(fill);
            }
        }

        protected void Write<TWriter, TData>(ref TWriter writer, ref TData data) where TWriter : IMessageWriter<TData>
            => writer.Write(m_Writer, data);

        /// <summary>
        /// Sends what was written since the last send, and flushes the stream.
        /// </summary>
        protected void Send()
        {
            m_Writer.Flush();
            var length = (int)m_SendBuffer.Length;
            m_SendBuffer.SetLength(0);
            m_Stream.Write(m_SendBuffer.GetBuffer(), 0, length);
            m_Stream.Flush();
        }

        /// <summary>
        /// Receives one header byte into the receive buffer at <paramref name="index"/>.
        /// </summary>
        protected byte ReceiveHeaderByte(ref int index)
        {
            int value = m_Stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException("The device closed the connection.");
            }
            return m_ReceiveBuffer[index] = (byte)value;
        }

        protected void CheckHeaderCode(ref byte receivedCode, ref byte expectedCode)
        {
            if (receivedCode != expectedCode)
            {
                throw new InvalidDataException($"Expected header code 0x{expectedCode:X2}, received 0x{receivedCode:X2}.");
            }
        }

        /// <summary>
        /// Receives the data of the reply into the receive buffer from <paramref name="index"/>, and
        /// returns how many bytes came. The wire has no framing: the data is what the device sent
        /// with its reply.
        /// </summary>
        protected int ReceiveDataBytes(ref int index)
        {
            m_DataOffset = index;
            int length = m_Stream.Read(m_ReceiveBuffer, index, m_ReceiveBuffer.Length - index);
            if (length <= 0)
            {
                throw new EndOfStreamException("The device closed the connection.");
            }
            return length;
        }

        protected void CheckMessageLengthFixed(int dataLength, int expectedLength)
        {
            if (dataLength != expectedLength)
            {
                throw new InvalidDataException($"Expected {expectedLength} data bytes, received {dataLength}.");
            }
        }

        /// <summary>
        /// Reads the data last received with <paramref name="reader"/>.
        /// </summary>
        protected TData Read<TData, TReader>(ref int dataLength, ref TReader reader) where TReader : IMessageReader<TData>
        {
            using (var binaryReader = new BinaryReader(new MemoryStream(m_ReceiveBuffer, m_DataOffset, dataLength)))
            {
                reader.Read(binaryReader, out var data);
                return data;
            }
        }

        public virtual void Dispose() { }
    }
}
