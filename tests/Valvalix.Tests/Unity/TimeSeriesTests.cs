/*
 * Checks TimeSeries<float> as a fixed-capacity buffer of timed samples: its range, domain,
 * duration and trimming, and its plot points in each movement and direction. It also checks that
 * LinePlot fits those points into its parent rect. CreateSeries records five values into room for
 * four, so the kept data starts at the second sample, at 1 s.
 */
using System;
using System.Linq;
using UnityEngine;
using Valvalix.Unity.Graphing;
using Valvalix.Unity.Graphing.Data;
using Valvalix.Unity.Graphing.UI;
using Xunit;

namespace Valvalix.Tests.Unity
{
    public class TimeSeriesTests : SceneTest
    {
        /// <summary>
        /// Only offsets from this start matter, because the series reports times relative to its
        /// samples.
        /// </summary>
        static readonly DateTime s_Start = new DateTime(2026, 1, 1);

        /// <summary>Values 5, 1, 3, 7, 2 a second apart in a series of four: the first is overwritten.</summary>
        static TimeSeries<float> CreateSeries()
        {
            var series = new TimeSeries<float>(4);
            var values = new[] { 5f, 1, 3, 7, 2 };
            for (int i = 0; i < values.Length; i++) series.Record(values[i], s_Start.AddSeconds(i));
            return series;
        }

        [Fact]
        public void SeriesKeepsTheNewestSamplesAndTrimsTheOldest()
        {
            var series = CreateSeries();

            Assert.Equal(4, series.count);
            Assert.Equal((1f, 7f), series.GetRange());
            // Samples at 1 to 4 s give a domain of 0 to 3, measured from the oldest kept sample.
            Assert.Equal((0f, 3f), series.GetDomain());
            Assert.Equal(TimeSpan.FromSeconds(3), series.duration);
            Assert.Equal(new[] { new Vector2(0, 1), new Vector2(1, 3), new Vector2(2, 7), new Vector2(3, 2) },
                series.GetPlotPoints(TimeSeriesPlotMovement.Trailing, TimeSeriesPlotDirection.RightToLeft));
            // LeftToRight puts the newest sample at x 0 and counts back, while RightToLeft starts
            // from the oldest.
            Assert.Equal(new[] { new Vector2(0, 2), new Vector2(1, 7), new Vector2(2, 3), new Vector2(3, 1) },
                series.GetPlotPoints(TimeSeriesPlotMovement.Trailing, TimeSeriesPlotDirection.LeftToRight));

            // Trimming drops the sample at 1 s; the one at exactly 2 s stays.
            series.TrimTo(s_Start.AddSeconds(2));

            Assert.Equal(3, series.count);
            Assert.Equal(3f, series.First().value);
            Assert.Equal(2f, series.Last().value);
        }

        [Fact]
        public void ScanningPointsFollowTheStorageOrder()
        {
            var series = new TimeSeries<float>(4);
            series.Record(4, s_Start);
            series.Record(6, s_Start.AddSeconds(2));

            // Scanning lists the samples in storage order with x in seconds from the first sample,
            // so the 2 s gap shows.
            Assert.Equal(new[] { new Vector2(0, 4), new Vector2(2, 6) },
                series.GetPlotPoints(TimeSeriesPlotMovement.Scanning, TimeSeriesPlotDirection.RightToLeft));
        }

        [Fact]
        public void PlotPointsAreFittedIntoTheParentRect()
        {
            var area = CreateRect("Area", null, 100, 50);
            var plot = CreateRect("Plot", area, 0, 0).gameObject.AddComponent<LinePlot>();

            var (span, scale) = plot.SetPointsFromTimeSeries(CreateSeries(), out _);

            // The span covers the domain 0 to 3 and the range 1 to 7. Across 100 units, the point
            // at 2 s lands at x 200 / 3.
            Assert.Equal(new Rect(0, 1, 3, 6), span);
            Assert.Equal(new Vector2(0, 2), plot.GetPoint(0));
            Assert.Equal(new Vector2(200 / 3f, 48), plot.GetPoint(2));
            // The plot's rect takes the parent's 100 by 50 size.
            Assert.Equal(new Vector2(100, 50), plot.rectTransform.rect.size);

            // A length of 2 s shows the last two seconds, and the span says so.
            (span, _) = plot.SetPointsFromTimeSeries(CreateSeries(), out _, length: 2);
            // With a length of 2, the span starts at 1 s and is 2 wide, while the range stays 1 to
            // 7.
            Assert.Equal(new Rect(1, 1, 2, 6), span);

            // No series plots no points.
            plot.SetPointsFromTimeSeries(null, out _);
            Assert.Equal(0, plot.pointCount);
        }
    }
}
