using UnityEngine;
using UnityEngine.UI;



namespace Valvalix.Unity.UI
{
    /// <summary>
    /// Allows panels to be moved/attached/detached to other elements
    /// </summary>
    public interface IDockable
    {
        /// <summary>
        /// True while the panel is attached through one of the Dock overloads.
        /// </summary>
        bool isDocked { get; }

        void Dock(LayoutGroup group, int order);
        void Dock(RectTransform container, RectTransformPlacement placement);
        /// <summary>
        /// Detaches the panel from its docked parent.
        /// </summary>
        void Float();
    }

}
