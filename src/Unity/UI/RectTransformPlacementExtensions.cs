/*
 * Copies the five values that fix a RectTransform's layout into a RectTransformPlacement and back,
 * so a placement can be saved and later restored.
 */
using UnityEngine;

namespace Valvalix.Unity.UI
{
    public static class RectTransformPlacementExtensions
    {
        public static RectTransformPlacement GetPlacement(this RectTransform rectTransform)
        {
            // Every field is assigned before return, which the compiler requires before an
            // unassigned struct local can be used.
            RectTransformPlacement placement;

            placement.anchoredPosition3D = rectTransform.anchoredPosition3D;
            placement.sizeDelta = rectTransform.sizeDelta;
            placement.anchorMin = rectTransform.anchorMin;
            placement.anchorMax = rectTransform.anchorMax;
            placement.pivot = rectTransform.pivot;

            return placement;
        }

        public static void SetPlacement(this RectTransform rectTransform, RectTransformPlacement placement)
        {
            rectTransform.anchoredPosition = placement.anchoredPosition3D;
            rectTransform.sizeDelta = placement.sizeDelta;
            rectTransform.anchorMin = placement.anchorMin;
            rectTransform.anchorMax = placement.anchorMax;
            rectTransform.pivot = placement.pivot;
        }
    }
}
