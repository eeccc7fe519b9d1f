/*
 * Two layout choices for arranging several axes: Superimposed or Stacked.
 */
namespace Valvalix.Unity.Graphing
{
    public enum AxisLayout
    {
        Superimposed,
        Stacked
    }
}
