namespace Valvalix.Models
{
    /// <summary>
    /// How severe a logged message is.
    /// </summary>
    public enum LogLevel
    {
        Log,
        Warning,
        Error,
    }
}
