namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides the data type flags, useful for defining custom data types.
    /// </summary>
    public static class MessageDataTypeFlags
    {
        /// <summary>
        /// Specifies that the data starts with a byte that specifies the length of the data.
        /// </summary>
        public const uint DATA_LENGTH_SPECIFIER = 0x1 << 28;
        /// <summary>
        /// Specifies that the value of this data type is an enumerated constant that belongs the HAL_TYPE.
        /// </summary>
        public const uint ENUM = 0x1 << 29;
    }
}
