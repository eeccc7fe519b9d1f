using UnityEngine;



namespace Valvalix.Unity.UI
{
    /// <summary>
    /// Allows panels to be folded (or bundled) onto the side of a sidebar
    /// to be expanded again on demand.
    /// </summary>
    public interface IFoldable
    {
        bool isFolded { get; }

        /// <summary>
        /// Folds the panel onto the side of a sidebar.
        /// </summary>
        void Fold();
        void Unfold();
    }

}
