/*
 * Fits time-series samples into a plot's rectangle and hands the points to the plot. The short
 * overload forwards to the full one with default scaling on both axes and no previous span,
 * translation or scale. The full overload turns the series into points, shrinks the target area by
 * the plot's stroke or marker size, and converts an optional length into a domain. It then fits
 * the points, stretches the plot over its parent and copies the points in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valvalix.Unity.Graphing.Data;

namespace Valvalix.Unity.Graphing.UI
{
    public static class PlotExtensions
    {
        /// <summary>
        /// The fitted span is returned both through the out parameter and in the result tuple.
        /// </summary>
        public static (Rect span, Vector2 scale) SetPointsFromTimeSeries(
            this Plot plot,
            TimeSeries<float> timeSeries,
            out Rect span,
            RectTransform plotRect = null,
            float? length = null,
            (float min, float max)? domain = null,
            (float min, float max)? range = null,
            TimeSeriesPlotMovement movement = TimeSeriesPlotMovement.Trailing,
            TimeSeriesPlotDirection direction = TimeSeriesPlotDirection.RightToLeft) =>
                plot.SetPointsFromTimeSeries(
                    timeSeries: timeSeries,
                    out span,
                    xAxisScaling: GraphAxisScaling.Default,
                    yAxisScaling: GraphAxisScaling.Default,
                    length: length,
                    domain: domain,
                    range: range,
                    plotRect: plotRect,
                    movement: movement,
                    direction: direction,
                    lastSpan: null,
                    lastTranslation: null,
                    lastScale: null);

        public static (Rect span, Vector2 scale) SetPointsFromTimeSeries(
            this Plot plot,
            TimeSeries<float> timeSeries,
            out Rect span,
            GraphAxisScaling xAxisScaling,
            GraphAxisScaling yAxisScaling,
            float? length,
            (float min, float max)? domain = null,
            (float min, float max)? range = null,
            RectTransform plotRect = null,
            TimeSeriesPlotMovement movement = TimeSeriesPlotMovement.Trailing,
            TimeSeriesPlotDirection direction = TimeSeriesPlotDirection.RightToLeft,
            Rect? lastSpan = null,
            Vector2? lastTranslation = null,
            Vector2? lastScale = null)
        {
            // A null series, or GetPlotPoints returning null, yields an empty sequence, and count
            // is then 0.
            IEnumerable<Vector2> points = (timeSeries != null
                ? TimeSeriesExtensions.GetPlotPoints(timeSeries, movement, direction)
                : null) ?? Enumerable.Empty<Vector2>();
            // Count is the length of the buffer's values array and is passed to
            // CopyPointsFromEnumerator along with the points.
            int count = timeSeries?.buffer.values.Length ?? 0;

            RectTransform rectTransform = plot.GetComponent<RectTransform>();
            // Without an explicit rect, the plot's parent must carry a RectTransform.
            if (plotRect == null)
                plotRect = plot.transform.parent.GetComponent<RectTransform>();

            Rect area = plotRect.rect;
            // Zeroing the position fits the points in local coordinates that start at the origin
            // and keep plotRect's size.
            area.position = Vector2.zero;

            // A line plot is padded vertically by twice its width, and a scatter plot on all sides
            // by half its marker size.
            if (plot is LinePlot linePlot)
                area = RectExtensions.PadVertical(area, linePlot.width * 2f);
            else if (plot is ScatterPlot scatterPlot)
                area = RectExtensions.Pad(area, scatterPlot.size / 2f);

            // A length replaces any given domain and logs a warning. For example, length 10 gives
            // the domain (-10, +infinity) when plotting right to left and (-infinity, 10) when
            // plotting left to right.
            if (length.HasValue)
            {
                if (domain.HasValue)
                    Debug.LogWarning("A length and a domain have been specified.", plot);

                switch (direction)
                {
                    case TimeSeriesPlotDirection.RightToLeft:
                        domain = (-length.Value, float.PositiveInfinity);
                        break;
                    case TimeSeriesPlotDirection.LeftToRight:
                        domain = (float.NegativeInfinity, length.Value);
                        break;
                }
            }

            points = TimeSeriesExtensions.Fit(points, area, domain, range, out span, out Vector2 translation, out Vector2 scale);

            // A zero pivot and zero anchors with zero offsets put the plot's local origin at the
            // parent's lower-left corner, which matches the area fitted from the origin above.
            rectTransform.pivot = Vector2.zero;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            plot.CopyPointsFromEnumerator(points, count);

            return (span, scale);
        }
    }
}
