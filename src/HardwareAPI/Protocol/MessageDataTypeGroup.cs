namespace Valvalix.HardwareAPI.Protocol
{
    /// <summary>
    /// Provides the data type group definitions, useful for defining custom data types.
    /// </summary>
    public static class MessageDataTypeGroup
    {
        #region Unsigned or Signed
        /// <summary>
        /// Indication that the data type describes an unsigned integer.
        /// </summary>
        public const uint UNSIGNED = 0x1 << 8;
        /// <summary>
        /// Indication that the data type describes a signed integer.
        /// </summary>
        public const uint SIGNED = 0x2 << 8;
        #endregion
        #region Size
        /// <summary>
        /// Indication that the type has a variable length that must be specified by some form of length specifier.
        /// </summary>
        public const uint VARIABLE_LENGTH = 0x0;
        /// <summary>
        /// Indication that the type occupies 8 bit in memory.
        /// </summary>
        public const uint SIZE_8 = 0x8;
        /// <summary>
        /// Indication that the type occupies 16 bit in memory.
        /// </summary>
        public const uint SIZE_16 = 0x10;
        /// <summary>
        /// Indication that the type occupies 32 bit in memory.
        /// </summary>
        public const uint SIZE_32 = 0x20;
        /// <summary>
        /// Indication that the type occupies 64 bit in memory.
        /// </summary>
        public const uint SIZE_64 = 0x40;
        /// <summary>
        /// Indication that the type occupies 128 bit in memory.
        /// </summary>
        public const uint SIZE_128 = 0x80;
        #endregion
        #region Type
        /// <summary>
        /// Indication that the type describes a boolean.
        /// </summary>
        public const uint BOOLEAN = 0x0 << 12;
        /// <summary>
        /// Indication that the type describes a signed or unsigned integer.
        /// </summary>
        public const uint INTEGER = 0x1 << 12;
        /// <summary>
        /// Indication that the type describes a floating point number.
        /// </summary>
        public const uint FLOATING_POINT = 0x2 << 12;
        /// <summary>
        /// Indication that the type describes raw data.
        /// </summary>
        public const uint DATA = 0x3 << 12;
        /// <summary>
        /// Indication that the type describes an UUID.
        /// </summary>
        public const uint UUID = 0x4 << 12;
        #endregion
    }
}
