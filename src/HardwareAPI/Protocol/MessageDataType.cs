namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides definitions of data formats supported by the Valvalix protocol.
    /// </summary>
    public enum MessageDataType : uint
    {
        /// <summary>
        /// True/false data, packed in an octet.
        /// </summary>
        BOOLEAN = MessageDataTypeGroup.BOOLEAN | MessageDataTypeGroup.SIZE_8,

        /// <summary>
        /// 8-bit unsigned integer.
        /// </summary>
        UINT_8 = MessageDataTypeGroup.INTEGER | MessageDataTypeGroup.UNSIGNED | MessageDataTypeGroup.SIZE_8,

        /// <summary>
        /// 16-bit unsigned integer.
        /// </summary>
        UINT_16 = MessageDataTypeGroup.INTEGER | MessageDataTypeGroup.UNSIGNED | MessageDataTypeGroup.SIZE_16,

        /// <summary>
        /// 32-bit floating point number.
        /// </summary>
        FLOAT_32 = MessageDataTypeGroup.FLOATING_POINT | MessageDataTypeGroup.SIGNED | MessageDataTypeGroup.SIZE_32,

        /// <summary>
        /// Variable length data, with a single octet length specifier at the beginning of the data.
        /// </summary>
        UINT_8_DATA_LENGTH_SPECIFIER = MessageDataTypeGroup.INTEGER | MessageDataTypeGroup.UNSIGNED | MessageDataTypeFlags.DATA_LENGTH_SPECIFIER | MessageDataTypeGroup.SIZE_8,

        /// <summary>
        /// Variable length data, without any length specifier.
        /// </summary>
        VARIABLE_LENGTH_DATA = MessageDataTypeGroup.DATA | MessageDataTypeGroup.VARIABLE_LENGTH,

        /// <summary>
        /// Right/left handedness, from MAL_Handedness.
        /// </summary>
        HANDEDNESS = MessageDataTypeGroup.INTEGER | MessageDataTypeGroup.UNSIGNED | MessageDataTypeGroup.SIZE_8 | MessageDataTypeFlags.ENUM,

        /// <summary>
        /// 128-bit unique ID, like an RFC 4122 UUID or a COMP4 NUID.
        /// </summary>
        UUID_128 = MessageDataTypeGroup.UUID | MessageDataTypeGroup.SIZE_128,
    }
}
