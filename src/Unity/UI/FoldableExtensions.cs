/*
 * Adds a toggle that unfolds a folded IFoldable and folds an unfolded one.
 */
namespace Valvalix.Unity.UI
{
    public static class FoldableExtensions
    {
        public static void ToggleFolded(this IFoldable foldable)
        {
            if (foldable.isFolded) foldable.Unfold();
            else foldable.Fold();
        }
    }
}
