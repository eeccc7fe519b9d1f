/*
 * Maps a RectTransform.Axis to a Vector2 component index: Horizontal gives x (0) as primary, and
 * any other axis gives y (1), with the orthogonal index being the opposite.
 */
using UnityEngine;

namespace Valvalix.Unity.UI {
	public static class RectTransformAxisExtensions {
		public static int GetPrimaryComponentIndex(this RectTransform.Axis axis) {
			return axis == RectTransform.Axis.Horizontal ? 0 : 1;
		}

		public static int GetOrthogonalComponentIndex(this RectTransform.Axis axis) {
			return axis == RectTransform.Axis.Horizontal ? 1 : 0;
		}
	}
}
