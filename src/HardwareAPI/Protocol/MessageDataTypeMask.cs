namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides the data type masks, that may help in parsing of custom data types.
    /// </summary>
    public static class MessageDataTypeMask
    {
        /// <summary>
        /// Bitmask describing all type flags, including the format.
        /// </summary>
        public const uint FORMAT = (MessageDataTypeMask.FORMAT_CLASS | MessageDataTypeMask.FORMAT_SIGN | MessageDataTypeMask.FORMAT_SIZE);
        /// <summary>
        /// Bitmask describing the size in bits of the data type.
        /// </summary>
        public const uint FORMAT_SIZE = 0x000000FF;
        /// <summary>
        /// Bitmask describing signedness of the data type.
        /// </summary>
        public const uint FORMAT_SIGN = 0x00000F00;
        /// <summary>
        /// Bitmask describing the data category of the data type, e.g. if its a number or a boolean.
        /// </summary>
        public const uint FORMAT_CLASS = 0x0000F000;
        /// <summary>
        /// Bitmask describing the flags of the data type, these may change the interpretation of the data beyond simply defining a type.
        /// </summary>
        public const uint FLAGS = 0xFFFF0000;
    }
}
