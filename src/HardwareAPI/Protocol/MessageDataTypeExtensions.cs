/*
 * Byte width is the enum value's low byte divided by eight: low byte 32 gives 4.
 */
namespace Valvalix.HardwareAPI.Protocol
{
    public static class MessageDataTypeExtensions
    {
        public static uint ByteLength(this MessageDataType messageArgType)
        {
            return ((uint) messageArgType & 255u) / 8u;
        }
    }
}
