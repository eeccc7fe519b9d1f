using System;

namespace Valvalix.Unity
{
    /// <summary>
    /// Style control for <see cref="Enum"/> values
    /// </summary>
    public enum EnumFieldStyle
    {
        /// <summary>
        /// Popup field
        /// </summary>
        Popup = 0,

        /// <summary>
        /// Flags field
        /// </summary>
        Flags = 1,

        /// <summary>
        /// Toggle buttons
        /// </summary>
        Toggle = 2,
    }
}
