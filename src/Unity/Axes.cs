namespace Valvalix.Unity
{
    /// <summary>
    /// Axes
    /// </summary>
    public enum Axes : byte
    {
        /// <summary>
        /// Encompasses both axes (default)
        /// </summary>
        Both = 0,

        /// <summary>
        /// Horizontal (X) axis
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Vertical (Y) axis
        /// </summary>
        Vertical = 2
    }
}
