/*
 * Turns float time series into 2D points and maps them into a target rectangle. Time becomes x in
 * seconds from a chosen zero instant: forward from the first sample, or backward from the last in
 * the Reversed variants. The value becomes y. GetPlotPoints picks one of four point generators
 * from a movement flag and a direction flag. GetSpan measures the points, and Fit scales and
 * shifts them so that span lands on a given rect, optionally after narrowing it to x and y
 * windows. Point sequences are lazy and are read again on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Valvalix.Unity.Graphing.Data;

using static Valvalix.Unity.Graphing.TimeSeriesPlotDirection;
using static Valvalix.Unity.Graphing.TimeSeriesPlotMovement;

namespace Valvalix.Unity.Graphing.Data
{

    public static class TimeSeriesExtensions
    {
        /// <summary>
        /// Reads the buffer's values storage by index from 0 to count-1 and raises any time that is
        /// earlier than the previous one up to it, so times never decrease. For times 5, 6, 2, 3 s
        /// it yields 5, 6, 6, 6. Each sample is a struct copy, so the series is left unchanged. The
        /// body runs lazily, so the buffer is only read when the result is enumerated.
        /// </summary>
        static IEnumerable<Sample<T>> StackSamples<T>(TimeSeries<T> timeSeries)
        {
            var samples = timeSeries.buffer.values;
            var count = timeSeries.count;
            var lastTime = samples[0].time;
            for (int i = 0; i < count; i++)
            {
                var sample = samples[i];
                if (sample.time < lastTime)
                {
                    sample.time += (lastTime - sample.time);
                }
                yield return sample;
                lastTime = sample.time;
            }
        }

        /// <summary>
        /// Scans every sample once. An empty series returns (+infinity, -infinity).
        /// </summary>
        public static (float min, float max) GetRange(this TimeSeries<float> timeSeries)
        {
            var min = float.PositiveInfinity;
            var max = float.NegativeInfinity;

            foreach (var sample in timeSeries.samples)
            {
                if (sample.value < min) min = sample.value;
                if (sample.value > max) max = sample.value;
            }

            return (min, max);
        }

        public static (float, float) GetDomain(this TimeSeries<float> timeSeries)
        {
            return GetDomain(timeSeries, timeSeries.First().time);
        }

        public static (float, float) GetDomainReversed(this TimeSeries<float> timeSeries)
        {
            return GetDomainReversed(timeSeries, timeSeries.Last().time);
        }

        /// <summary>
        /// Both ends are seconds after zero. With samples at 2 s and 7 s and zero at the first
        /// sample, the result is (0, 5).
        /// </summary>
        public static (float, float) GetDomain(this TimeSeries<float> timeSeries, DateTime zero)
        {
            var min = (float)(timeSeries.First().time - zero).TotalSeconds;
            var max = (float)(timeSeries.Last().time - zero).TotalSeconds;
            return (min, max);
        }

        /// <summary>
        /// Both ends are seconds before zero. With zero at the last sample, the same samples give
        /// (5, 0), so min is larger than max.
        /// </summary>
        public static (float, float) GetDomainReversed(this TimeSeries<float> timeSeries, DateTime zero)
        {
            var min = (float)(zero - timeSeries.First().time).TotalSeconds;
            var max = (float)(zero - timeSeries.Last().time).TotalSeconds;
            return (min, max);
        }

        public static Rect GetBounds(this TimeSeries<float> timeSeries)
        {
            return GetBounds(timeSeries, timeSeries.First().time);
        }

        /// <summary>
        /// Passes the last time to the forward domain, so x runs from minus the duration up to 0.
        /// The samples above give x from -5 to 0.
        /// </summary>
        public static Rect GetBoundsNegative(this TimeSeries<float> timeSeries)
        {
            return GetBounds(timeSeries, timeSeries.Last().time);
        }

        public static Rect GetBounds(this TimeSeries<float> timeSeries, DateTime zero)
        {
            var (minX, maxX) = GetDomain(timeSeries, zero);
            var (minY, maxY) = GetRange(timeSeries);

            var min = new Vector2(minX, minY);
            var max = new Vector2(maxX, maxY);

            return new Rect(min, max - min);
        }

        public static IEnumerable<Vector2> GetPlotPoints(this TimeSeries<float> timeSeries)
        {
            return GetPlotPoints(timeSeries, TimeSeriesPlotMovement.Trailing, TimeSeriesPlotDirection.RightToLeft);
        }

        public static IEnumerable<Vector2> GetPlotPoints(this TimeSeries<float> timeSeries, TimeSeriesPlotMovement movement)
        {
            return GetPlotPoints(timeSeries, movement, TimeSeriesPlotDirection.RightToLeft);
        }

        public static IEnumerable<Vector2> GetPlotPoints(this TimeSeries<float> timeSeries, TimeSeriesPlotDirection direction)
        {
            return GetPlotPoints(timeSeries, TimeSeriesPlotMovement.Trailing, direction);
        }

        public static IEnumerable<Vector2> GetPlotPoints(this TimeSeries<float> timeSeries, TimeSeriesPlotMovement movement, TimeSeriesPlotDirection direction)
        {
            // Direction uses bits 0b0001 and 0b0010, and movement uses 0b0100 and 0b1000, so each
            // pair ORs to a distinct byte, for example Scanning | LeftToRight = 0b1010. A value
            // outside the declared members, such as a zero default, matches no arm and throws
            // ArgumentException.
            return ((byte)direction | (byte)movement) switch
            {
                (byte)Trailing | (byte)RightToLeft => timeSeries.GetPoints(),
                (byte)Trailing | (byte)LeftToRight => timeSeries.GetPointsReversed(),
                (byte)Scanning | (byte)RightToLeft => timeSeries.GetPointsRaw(),
                (byte)Scanning | (byte)LeftToRight => timeSeries.GetPointsRawReversed(),
                _ => throw new ArgumentException()
            };
        }

        /// <summary>
        /// x starts at 0 for the first sample and grows in seconds, in buffer enumeration order.
        /// </summary>
        public static IEnumerable<Vector2> GetPoints(this TimeSeries<float> timeSeries)
        {
            return timeSeries.samples.AsPoints(timeSeries.First().time);
        }

        /// <summary>
        /// Newest sample first, at x = 0. Each older sample sits at its age in seconds before the
        /// last one.
        /// </summary>
        public static IEnumerable<Vector2> GetPointsReversed(this TimeSeries<float> timeSeries)
        {
            return timeSeries.samples.AsPointsReversed(timeSeries.Last().time);
        }

        /// <summary>
        /// Storage order with clamped times. The zero is the first yielded sample's time.
        /// </summary>
        public static IEnumerable<Vector2> GetPointsRaw(this TimeSeries<float> timeSeries)
        {
            return StackSamples(timeSeries).AsPoints();
        }

        public static IEnumerable<Vector2> GetPointsRawReversed(this TimeSeries<float> timeSeries)
        {
            return StackSamples(timeSeries).AsPointsReversed();
        }

        public static IEnumerable<Vector2> GetPoints(this TimeSeries<float> timeSeries, Vector2 offset, Vector2 scale)
        {
            return timeSeries.samples.AsPoints(timeSeries.First().time, offset, scale);
        }

        public static IEnumerable<Vector2> GetPointsReversed(this TimeSeries<float> timeSeries, Vector2 offset, Vector2 scale)
        {
            return timeSeries.samples.AsPointsReversed(timeSeries.Last().time, offset, scale);
        }

        public static IEnumerable<Vector2> GetPointsRaw(this TimeSeries<float> timeSeries, Vector2 offset, Vector2 scale)
        {
            return StackSamples(timeSeries).AsPoints(offset, scale);
        }

        public static IEnumerable<Vector2> GetPointsRawReversed(this TimeSeries<float> timeSeries, Vector2 offset, Vector2 scale)
        {
            return StackSamples(timeSeries).AsPointsReversed(offset, scale);
        }

        /// <summary>
        /// This is not an iterator, so samples.First() runs at call time: it enumerates the source
        /// once extra, and LINQ's First throws on an empty sequence.
        /// </summary>
        public static IEnumerable<Vector2> AsPoints(this IEnumerable<Sample<float>> samples)
        {
            return AsPoints(samples, samples.First().time, Vector2.zero, Vector2.one);
        }

        /// <summary>
        /// samples.Last() also runs at call time. It walks the whole source and throws if the
        /// source is empty.
        /// </summary>
        public static IEnumerable<Vector2> AsPointsReversed(this IEnumerable<Sample<float>> samples)
        {
            return AsPointsReversed(samples, samples.Last().time, Vector2.zero, Vector2.one);
        }

        public static IEnumerable<Vector2> AsPoints(this IEnumerable<Sample<float>> samples, DateTime zero)
        {
            return AsPoints(samples, zero, Vector2.zero, Vector2.one);
        }

        public static IEnumerable<Vector2> AsPointsReversed(this IEnumerable<Sample<float>> samples, DateTime zero)
        {
            return AsPointsReversed(samples, zero, Vector2.zero, Vector2.one);
        }

        public static IEnumerable<Vector2> AsPoints(this IEnumerable<Sample<float>> samples, Vector2 offset, Vector2 scale)
        {
            return AsPoints(samples, samples.First().time, offset, scale);
        }

        public static IEnumerable<Vector2> AsPointsReversed(this IEnumerable<Sample<float>> samples, Vector2 offset, Vector2 scale)
        {
            return AsPointsReversed(samples, samples.Last().time, offset, scale);
        }

        /// <summary>
        /// Each point is x = seconds after zero times scale.x plus offset.x, and y = value times
        /// scale.y plus offset.y. A sample 2.5 s after zero with value 4, scale (2, 0.5) and offset
        /// (1, 1) becomes (6, 3).
        /// </summary>
        public static IEnumerable<Vector2> AsPoints(this IEnumerable<Sample<float>> samples, DateTime zero, Vector2 offset, Vector2 scale)
        {
            foreach (var sample in samples)
            {
                var x = (float)(sample.time - zero).TotalSeconds;
                var y = sample.value;
                x *= scale.x;
                y *= scale.y;
                x += offset.x;
                y += offset.y;
                yield return new Vector2(x, y);
            }
        }

        public static IEnumerable<Vector2> AsPointsReversed(this IEnumerable<Sample<float>> samples, DateTime zero, Vector2 offset, Vector2 scale)
        {
            // LINQ Reverse reads the whole source before yielding anything. When zero is the last
            // time, the newest sample comes out first at x = 0 and older samples get larger x.
            foreach (var sample in samples.Reverse())
            {
                var x = (float)(zero - sample.time).TotalSeconds;
                var y = sample.value;
                x *= scale.x;
                y *= scale.y;
                x += offset.x;
                y += offset.y;
                yield return new Vector2(x, y);
            }
        }

        /// <summary>
        /// Gives the component-wise bounds of all points. With no points, the rect keeps an
        /// infinite position and a negative infinite size.
        /// </summary>
        public static Rect GetSpan(this IEnumerable<Vector2> points)
        {
            var min = Vector2.positiveInfinity;
            var max = Vector2.negativeInfinity;
            foreach (var point in points)
            {
                min = Vector2.Min(min, point);
                max = Vector2.Max(max, point);
            }
            return new Rect(min, max - min);
        }

        /// <summary>
        /// Enumerates points twice: once here for GetSpan, and again when the fitted result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect rect)
        {
            var span = points.GetSpan();
            return Fit(points, span, rect);
        }

        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect rect, out Rect span)
        {
            span = points.GetSpan();
            return Fit(points, span, rect, out var translation, out var scale);
        }

        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect rect, out Rect span, out Vector2 translation, out Vector2 scale)
        {
            span = points.GetSpan();
            return Fit(points, span, rect, out translation, out scale);
        }

        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect rect, (float min, float max)? xWindow, (float min, float max)? yWindow, out Rect span, out Vector2 translation, out Vector2 scale)
        {
            span = points.GetSpan();
            return Fit(points, ref span, rect, xWindow, yWindow, out translation, out scale);
        }

        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect span, Rect rect)
        {
            return Fit(points, span, rect, out var translation, out var scale);
        }

        /// <summary>
        /// The span is narrowed to the windows, so the caller's span is the one the points are
        /// fitted to.
        /// </summary>
        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, ref Rect span, Rect rect, (float min, float max)? xWindow, (float min, float max)? yWindow, out Vector2 translation, out Vector2 scale)
        {
            if (xWindow.HasValue)
            {
                // An infinite max makes min an offset back from the span's right edge, so span x
                // 0..20 with window (-5, +inf) becomes 15..20. An infinite min makes max a length
                // from the left edge, so (-inf, 5) becomes 0..5. yWindow is handled the same way
                // vertically.
                if (xWindow.Value.max == float.PositiveInfinity) xWindow = (span.xMax + xWindow.Value.min, span.xMax);
                if (xWindow.Value.min == float.NegativeInfinity) xWindow = (span.xMin, span.xMin + xWindow.Value.max);
                span.x = xWindow.Value.min;
                span.width = xWindow.Value.max - xWindow.Value.min;
            }
            if (yWindow.HasValue)
            {
                if (yWindow.Value.max == float.PositiveInfinity) yWindow = (span.yMax + yWindow.Value.min, span.yMax);
                if (yWindow.Value.min == float.NegativeInfinity) yWindow = (span.yMin, span.yMin + yWindow.Value.max);
                span.y = yWindow.Value.min;
                span.height = yWindow.Value.max - yWindow.Value.min;
            }
            return Fit(points, span, rect, out translation, out scale);
        }

        /// <summary>
        /// Scale is rect size over span size on each axis. A span of zero width or height, such as
        /// a single point or equal values, makes that float division give infinity or NaN instead
        /// of throwing.
        /// </summary>
        public static IEnumerable<Vector2> Fit(this IEnumerable<Vector2> points, Rect span, Rect rect, out Vector2 translation, out Vector2 scale)
        {
            translation = rect.position - span.position;
            scale = new Vector2 { x = rect.size.x / span.size.x, y = rect.size.y / span.size.y };
            return Transform(points, span, translation, scale);
        }

        public static IEnumerable<Vector2> Transform(this IEnumerable<Vector2> points, Rect span, Vector2 translation, Vector2 scale)
        {

            // Adding span.position back turns the translation from Fit into rect.position. With
            // span at (2, 1) size (10, 5) and rect at (100, 50) size (200, 100), the translation
            // is (98, 49) and the scale is (20, 20), and point (7, 3.5) maps to (5·20+100,
            // 2.5·20+50) = (200, 100), center to center.
            translation += span.position;
            foreach (var point in points)
            {
                var x = point.x;
                var y = point.y;
                x -= span.position.x;
                y -= span.position.y;
                x *= scale.x;
                y *= scale.y;
                x += translation.x;
                y += translation.y;
                yield return new Vector2(x, y);
            }
        }
    }
}
