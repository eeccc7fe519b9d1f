/*
 * Declares ManagedPlotHandle, an IPlotHandle with an empty constructor.
 */
namespace Valvalix.Unity.Graphing.UI
{
    public class ManagedPlotHandle : IPlotHandle
    {
        public ManagedPlotHandle()
        {
            
        }
    }
}
