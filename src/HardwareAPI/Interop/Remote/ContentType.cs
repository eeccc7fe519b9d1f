/*
 * Holds the standard JSON media type as a constant for remote code.
 */
namespace Valvalix.HardwareAPI.Interop.Remote
{
    static class ContentType
    {
        public const string APPLICATION_JSON = "application/json";
    }
}
