using UnityEngine;



namespace Valvalix.Unity.UI
{
    /// <summary>
    /// Allows panels to be expanded at a nominated width
    /// and collapsed down to a configurable width.
    /// </summary>
    public interface IExpandable
    {
        /// <summary>
        /// True between Expand and the next Collapse.
        /// </summary>
        bool isExpanded { get; }

        void Expand();
        void Collapse();
    }

}
