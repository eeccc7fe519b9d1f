/*
 * Builds preference keys from a slash-joined scope followed by a colon and a name.
 */
using System.Linq;

namespace Valvalix.HardwareAPI.Unity
{
    internal static class PlayerPrefsUtility
    {
        public static string Scope(params string[] paths)
        {
            // Example: ("/a/", "b ") gives "a/b".
            return string.Join('/', paths.Select(p => p.Trim('/').Trim()));
        }

        public static string Key(string scope, string name)
        {
            return scope + ":" + name;
        }
    }
}
