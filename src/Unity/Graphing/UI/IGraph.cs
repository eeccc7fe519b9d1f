/*
 * Contracts for graph markup and a fluent graph handle. IMarkup carries a dirty event and a
 * priority, IArea adds min and max corners, and IGraduations adds per-axis queries for graduation
 * values. GraphAxisScaling lists the axis scaling modes. Every IGraphHandle setter returns an
 * IGraphHandle, so settings chain in one expression, with plot direction and movement given as the
 * TimeSeriesPlotDirection and TimeSeriesPlotMovement flags.
 */
using UnityEngine;
using UnityEngine.Events;

using Valvalix.Unity.UI;

namespace Valvalix.Unity.Graphing.UI
{
    public interface IArea : IMarkup
    {
        Vector2 min { get; }
        Vector2 max { get; }

    }

    public enum GraphAxisScaling
    {
        Grow,
        Auto,
        Fixed,
        /// <summary>
        /// Default shares Auto's underlying value, so the two compare equal and can be used
        /// interchangeably.
        /// </summary>
        Default = Auto,
    }

    public interface IGraduations : IArea, IMarkup
    {
        bool IsDefinedAlongAxis(RectTransform.Axis axis);
        bool IsFullSpanAlongAxis(RectTransform.Axis axis);
        System.Collections.Generic.IReadOnlyList<float> GetGraduationsAlongAxis(RectTransform.Axis axis);
    }

    public interface IMarkup
    {
        event UnityAction onSetDirty;
        int priority { get; }

    }

    public interface IGraphHandle
    {
        string info { get; }
        IGraphHandle Title(string title);
        IGraphHandle With(IGraphHandle other);
        IGraphHandle With(System.Collections.Generic.IEnumerable<IGraphHandle> others);
        IGraphHandle In(RectTransform container);
        IGraphHandle In(RectTransform container, RectTransformPlacement placement);
        IGraphHandle BestFit();
        IGraphHandle PlotDirection(TimeSeriesPlotDirection direction);
        IGraphHandle PlotMovement(TimeSeriesPlotMovement type);
        IGraphHandle ShowAxes(bool visible);
        IGraphHandle ShowHorizontalAxis(bool visible);
        IGraphHandle ShowVerticalAxis(bool visible);
        IGraphHandle HorizontalMinMaxGraduations(bool visible);
        IGraphHandle VerticalMinMaxGraduations(bool visible);
        IGraphHandle HorizontalGraduations(System.Collections.Generic.IEnumerable<float> graduations);
        IGraphHandle VerticalGraduations(System.Collections.Generic.IEnumerable<float> graduations);
        IGraphHandle Length(float seconds);
        IGraphHandle Domain(float min, float max);
        IGraphHandle Range(float min, float max);
        IGraphHandle AxisColor(Color color);
        IGraphHandle AxisWeight(float weight);
        IGraphHandle PlotWeight(float weight);
        IGraphHandle PlotColor(Color color);
        IGraphHandle PlotStartColor(Color color);
        IGraphHandle PlotEndColor(Color color);
        IGraphHandle PlotStartOpacity(float alpha);
        IGraphHandle PlotEndOpacity(float alpha);
        IGraphHandle PlotOpacity(float alpha);
        IGraphHandle BackgroundColor(Color color);
        IGraphHandle BackgroundOpacity(float alpha);
        IGraphHandle Fullscreen();
        IGraphHandle BringToFront();
        IGraphHandle Timeout(float seconds);
    }
}
