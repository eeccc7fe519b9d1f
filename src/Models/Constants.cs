namespace Valvalix.Models
{
    /// <summary>
    /// A central location for centralizing common constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The golden ratio (1 + sqrt(5))/2
        /// </summary>
        public const double GOLDEN_RATIO = 1.6180339887498948482045868343656381177203091798057628621;
    }
}
