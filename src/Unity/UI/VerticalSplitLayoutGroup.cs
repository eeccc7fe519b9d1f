/*
 * Specializes SplitLayoutGroup so that the vertical axis is primary and the horizontal axis
 * secondary; everything else is inherited.
 */
namespace Valvalix.Unity.UI
{
	using UnityEngine;

	[AddComponentMenu("Valvalix/UI/Split Layout Group (Vertical)")]
	public class VerticalSplitLayoutGroup : SplitLayoutGroup
	{

		/// <inheritdoc />
		protected override int primaryAxis => (int)RectTransform.Axis.Vertical;

		/// <inheritdoc />
		protected override int secondaryAxis => (int)RectTransform.Axis.Horizontal;
	}
}
