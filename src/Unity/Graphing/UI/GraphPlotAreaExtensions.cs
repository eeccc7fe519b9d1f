/*
 * Turns an area's min and max corners into a Rect; for example, min (10,20) and max (110,70) give
 * position (10,20) and size (100,50).
 */
using UnityEngine;

namespace Valvalix.Unity.Graphing.UI
{
    public static class GraphPlotAreaExtensions
    {
        public static Rect GetGraphPlotAreaRect(this IArea graphPlotArea) =>
            new Rect(
                position: graphPlotArea.min,
                size: graphPlotArea.max - graphPlotArea.min);
    }
}
