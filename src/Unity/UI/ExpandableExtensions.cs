/*
 * Adds a toggle that collapses an expanded IExpandable and expands a collapsed one.
 */
namespace Valvalix.Unity.UI
{
    public static class ExpandableExtensions
    {
        public static void ToggleExpanded(this IExpandable expandable)
        {
            if (expandable.isExpanded) expandable.Collapse();
            else expandable.Expand();
        }
    }
}
