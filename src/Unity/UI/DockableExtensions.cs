/*
 * Docks into a layout group by calling the two-argument Dock with -1.
 */
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    public static class DockableExtensions
    {
        public static void Dock(this IDockable dockable, LayoutGroup group)
        {
            dockable.Dock(group, -1);
        }
    }
}
