namespace Valvalix.Unity.Graphing.UI
{
    /// <summary>
    ///   Graphs can plot points to show graphical information.
    /// </summary>
    public static class GraphHandleExtensions
    {
        /// <summary>
        ///   Gets a composite <see cref="Valvalix.Unity.Graphing.UI.IGraphHandle"/>, consisting of the current handle combined with multiple composite handles.
        /// </summary>
        /// <param name="handle">The base handle.</param>
        /// <param name="others">One or more handles to combine with the base handle.</param>
        /// <returns>
        ///   <para>A combination of the <paramref name="handle"/> current handle combined with the <paramref name="others"/> handles.</para>
        /// </returns>
        public static IGraphHandle With(this IGraphHandle handle, params IGraphHandle[] others) => handle.With(others);

        /// <summary>
        ///   Starts from the minimum plotting position of the <paramref name="handle"/>, points of the compound handle are presented
        ///   in decreasing X position. This is opposed to <see cref="LeftToRight"/>.
        /// </summary>
        /// <param name="handle">The plotter.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>X=100 will map to <see cref="IGraphHandle.plotStart"/>.</para>
        ///   <para>X=0 will map to <see cref="IGraphHandle.plotEnd"/>.</para>
        ///   <para>When out of bounds, points of the compound handle are clipped.</para>
        /// </remarks>
        public static IGraphHandle RightToLeft(this IGraphHandle handle) => handle.PlotDirection(TimeSeriesPlotDirection.RightToLeft);

        /// <summary>
        ///   Starts from the minimum plotting position of the <paramref name="handle"/>, points of the compound handle are presented
        ///   in increasing X position. This is opposed to <see cref="RightToLeft"/>.
        /// </summary>
        /// <param name="handle">The plotter.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>X=0 will map to <see cref="IGraphHandle.plotStart"/>.</para>
        ///   <para>X=100 will map to <see cref="IGraphHandle.plotEnd"/>.</para>
        ///   <para>When out of bounds, points are clipped.</para>
        /// </remarks>
        public static IGraphHandle LeftToRight(this IGraphHandle handle) => handle.PlotDirection(TimeSeriesPlotDirection.LeftToRight);

        /// <summary>
        ///   Points in the composite graph handle are presented starting with the most recent point, on the
        ///   right side of the graph view; presenting each new point by scrolling the tail end of the graph to the left,
        ///   gradually hiding old points from the left side of the graph view. This is opposed to <see cref="Scanning"/>.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>Suitable for graphs that plot the most recent history on the right side of the graph.</para>
        /// </remarks>
        public static IGraphHandle Trailing(this IGraphHandle handle) => handle.PlotMovement(TimeSeriesPlotMovement.Trailing);

        /// <summary>
        ///   Points in the composite graph handle are presented starting with the most recent point, on a continuous timeline;
        ///   presenting each new point by moving the previous ones to the left side of the graph view. This is opposed to <see cref="Trailing"/>.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>Points are evenly spaced along the graph view. Suitable for static sampling values per graph.</para>
        /// </remarks>
        public static IGraphHandle Scanning(this IGraphHandle handle) => handle.PlotMovement(TimeSeriesPlotMovement.Scanning);

        /// <summary>
        ///   Hides both axes of the handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        public static IGraphHandle HideAxes(this IGraphHandle handle) => handle.ShowAxes(false);
        /// <summary>
        /// Turns the horizontal axis display off.
        /// </summary>
        public static IGraphHandle HideHorizontalAxis(this IGraphHandle handle) => handle.ShowHorizontalAxis(false);
        /// <summary>
        /// Turns the vertical axis display off.
        /// </summary>
        public static IGraphHandle HideVerticalAxis(this IGraphHandle handle) => handle.ShowVerticalAxis(false);
        /// <summary>
        /// Turns both axes on. This is the counterpart of HideAxes.
        /// </summary>
        public static IGraphHandle ShowAxes(this IGraphHandle handle) => handle.ShowAxes(true);
        /// <summary>
        /// Turns the horizontal axis display on.
        /// </summary>
        public static IGraphHandle ShowHorizontalAxis(this IGraphHandle handle) => handle.ShowHorizontalAxis(true);
        /// <summary>
        /// Turns the vertical axis display on.
        /// </summary>
        public static IGraphHandle ShowVerticalAxis(this IGraphHandle handle) => handle.ShowVerticalAxis(true);

        /// <summary>
        ///   Makes the graduations on the horizontal axis dynamic at the extremities, clipping serialized graduation values with the actual minimum/maximum plotter values.
        /// </summary>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>Moving graduation extremities can be hidden with <see cref="GraphGraduator.m_TruncateZero"/>.</para>
        /// </remarks>
        public static IGraphHandle HorizontalMinMaxGraduations(this IGraphHandle handle) => handle.HorizontalMinMaxGraduations(true);
        /// <summary>
        ///   Makes the graduations on the vertical axis dynamic at the extremities, clipping serialized graduation values with the actual minimum/maximum plotter values.
        /// </summary>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        /// <remarks>
        ///   <para>Moving graduation extremities can be hidden with <see cref="GraphGraduator.m_TruncateZero"/>.</para>
        /// </remarks>
        public static IGraphHandle VerticalMinMaxGraduations(this IGraphHandle handle) => handle.VerticalMinMaxGraduations(true);

        /// <summary>
        ///   Sets the <paramref name="graduations"/> to use for plotting have precedence when
        ///   the graph presents positions on the horizontal axis to the user.
        /// </summary>
        /// <param name="handle">The handle object.</param>
        /// <param name="graduations">The positions along the horizontal axis at which ticks appear and the grids are presented.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        public static IGraphHandle HorizontalGraduations(this IGraphHandle handle, params float[] graduations) => handle.HorizontalGraduations(graduations);

        /// <summary>
        ///   Sets the <paramref name="graduations"/> to use for plotting have precedence when
        ///   the graph presents positions on the vertical axis to the user.
        /// </summary>
        /// <param name="handle">The handle object.</param>
        /// <param name="graduations">The positions along the vertical axis at which ticks appear and the grids are presented.</param>
        /// <returns>
        ///   <para>The updated <paramref name="handle"/>.</para>
        /// </returns>
        public static IGraphHandle VerticalGraduations(this IGraphHandle handle, params float[] graduations) => handle.VerticalGraduations(graduations);
    }
}
