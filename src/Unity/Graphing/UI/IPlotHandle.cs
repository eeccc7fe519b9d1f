namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    /// A handle to a plot of a managed graph.
    /// </summary>
    public interface IPlotHandle
    {
    }
}
