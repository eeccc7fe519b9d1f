/*
 * Plot movement flags in the bits above direction, so the two can be ORed.
 */
namespace Valvalix.Unity.Graphing
{
    public enum TimeSeriesPlotMovement : byte
    {
        Trailing = 0b0100,
        Scanning = 0b1000,
    }
}
