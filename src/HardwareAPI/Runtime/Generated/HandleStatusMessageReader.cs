/*
 * Decodes a handle status message into a freshly allocated user data array. The message holds 20
 * bytes of fixed fields, then a length byte, then the user data.
 */
using System.IO;
using Valvalix.HardwareAPI.Runtime;
using Valvalix.HardwareAPI.Protocol;

namespace Valvalix.HardwareAPI.Runtime.Generated
{
    public class HandleStatusMessageReader : IMessageReader<HandleStatusMessage>, IMessageReader
    {
        HandleStatusMessage m_Data;
        public HandleStatusMessage data { get => m_Data; }

        public void Read(in BinaryReader reader, out HandleStatusMessage data)
        {
            data.deviceId = reader.ReadUInt16();
            data.errorFlag = reader.ReadByte();
            data.hallEffectSensorLevel = reader.ReadByte();
            data.orientationX = reader.ReadSingle();
            data.orientationY = reader.ReadSingle();
            data.orientationZ = reader.ReadSingle();
            data.orientationW = reader.ReadSingle();
            // If the stream ends first, ReadBytes returns fewer bytes than the length byte states.
            // For example, userData.Length can be 2 when the length byte says 5.
            data.userData = reader.ReadBytes(reader.ReadByte());
        }

        public void Read(in BinaryReader reader)
        {
            Read(reader, out m_Data);
        }
    }
}
