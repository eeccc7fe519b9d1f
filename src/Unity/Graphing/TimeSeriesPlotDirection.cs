/*
 * Plot direction flags in the low bits, so they combine with movement flags.
 */
namespace Valvalix.Unity.Graphing
{
    public enum TimeSeriesPlotDirection : byte
    {
        RightToLeft = 0b0001,
        LeftToRight = 0b0010,
    }
}
