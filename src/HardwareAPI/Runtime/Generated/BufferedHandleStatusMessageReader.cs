/*
 * Decodes a handle status message and puts its user data into a preallocated byte array instead of
 * a new one. The fixed fields take 20 bytes, followed by a length byte and then the user data. The
 * one-argument Read uses this reader's own buffer fields. The four-argument Read swaps in a
 * caller's buffer for a single call.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class BufferedHandleStatusMessageReader : BufferedReaderBase, IMessageReader<BufferedHandleStatusMessage>, IMessageReader
    {
        BufferedHandleStatusMessage m_Data;
        public BufferedHandleStatusMessage data { get => m_Data; }
        public byte[] userDataBuffer;
        public int userDataOffset;

        public void Read(in BinaryReader reader, out BufferedHandleStatusMessage data)
        {
            data.deviceId = reader.ReadUInt16();
            data.errorFlag = reader.ReadByte();
            data.hallEffectSensorLevel = reader.ReadByte();
            data.orientationX = reader.ReadSingle();
            data.orientationY = reader.ReadSingle();
            data.orientationZ = reader.ReadSingle();
            data.orientationW = reader.ReadSingle();
            // The message keeps a reference to this array, so a later read into the same buffer
            // overwrites its contents.
            data.userDataBuffer = userDataBuffer;
            data.userDataOffset = userDataOffset;
            // The length byte is read from the stream before ReadIntoBuffer runs, because
            // arguments are evaluated first; the count that ReadIntoBuffer returns becomes
            // userDataLength.
            data.userDataLength = (byte)ReadIntoBuffer(reader, userDataBuffer, userDataOffset, reader.ReadByte());
        }

        public void Read(in BinaryReader reader, in byte[] userDataBuffer, in int userDataOffset, out BufferedHandleStatusMessage data)
        {
            byte[] _userDataBuffer = this.userDataBuffer;
            int _userDataOffset = this.userDataOffset;
            // Only the reader's fields are restored afterwards, so the returned message still
            // points at the caller's array.
            this.userDataBuffer = userDataBuffer;
            this.userDataOffset = userDataOffset;
            // Restored even when the read throws.
            try
            {
                Read(reader, out data);
            }
            finally
            {
                this.userDataBuffer = _userDataBuffer;
                this.userDataOffset = _userDataOffset;
            }
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
