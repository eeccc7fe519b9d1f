#nullable disable

using System.Collections.Generic;
using Valvalix.Unity.UI;
using UnityEngine;

namespace Valvalix.Unity.Graphing.UI
{
	/// <summary>
	/// Low-burden specification of a Graph's visual appearance.
	/// </summary>
	/// <remarks>
	/// Defaults of <c>null</c> indicate to use default creation values for
	/// the data type.<br/>
	/// Values of <c>default</c> indicate to absolutely set that value to
	/// whatever the empty C# default value would be.<br/>
	/// </remarks>
	public struct ManagedGraphSettings
	{
		public string title;
		public ManagedGraphGroup group;
		public RectTransform container;
		public RectTransformPlacement? containerPlacement;
		/// <summary>
		/// Plain bools are always applied, even when left at false.
		/// </summary>
		public bool bestFit;

		public float? length;
		/// <summary>
		/// Domain and range are (min, max) pairs; null leaves the default extent in place.
		/// </summary>
		public (float min, float max)? domain;
		public (float min, float max)? range;

		public TimeSeriesPlotMovement type;
		public TimeSeriesPlotDirection direction;
		public bool horizontalMinMaxGraduations;
		public bool verticalMinMaxGraduations;
		public List<float> horizontalGraduations;
		public List<float> verticalGraduations;
		public bool? showHorizontalAxisLabels;
		public bool? showVerticalAxisLabels;

		public float? axisLineWeight;
		public Color? axisColor;

		public float? plotWeight;
		public Color? plotColor;
		/// <summary>
		/// Alpha values are kept apart from their colours, so an alpha can be overridden without
		/// restating the colour.
		/// </summary>
		public float? plotAlpha;
		public Color? plotStartColor;
		public Color? plotEndColor;
		public float? plotStartAlpha;
		public float? plotEndAlpha;

		public Color? backgroundColor;
		public float? backgroundAlpha;

		public bool? fullscreen;
		public bool? bringToFront;
		public float? timeout;
	}

	/// <summary>
	/// Contains constants so that your library knows what priority level graph visuals are drawn at.
	/// </summary>
	public static class PriorityGroups
	{
		/// <summary>
		/// Levels are spaced by 100 so other visuals can take values in between; a higher value
		/// presumably draws above a lower one, putting labels over user content, plots and
		/// gridlines.
		/// </summary>
		public const int DELINEATION = 100;
		public const int PLOTS = 200;
		public const int USER = 300;
		public const int LABELS = 400;
	}
}
