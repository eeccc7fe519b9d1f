/*
 * Holds the five values that place a RectTransform and compares them field by field, so a
 * placement can be checked for change before it is applied.
 */
using System;
using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// Where a RectTransform sits: its anchored position, size, anchors and pivot.
    /// </summary>
    [Serializable]
    public struct RectTransformPlacement : IEquatable<RectTransformPlacement>
    {
        public Vector3 anchoredPosition3D;
        public Vector2 sizeDelta;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;

        /// <summary>
        /// Each field uses Unity's vector ==, which counts vectors within about 1e-5 of each other
        /// as equal, so tiny float drift is not a difference.
        /// </summary>
        public bool Equals(RectTransformPlacement other) =>
            anchoredPosition3D == other.anchoredPosition3D && sizeDelta == other.sizeDelta &&
            anchorMin == other.anchorMin && anchorMax == other.anchorMax && pivot == other.pivot;

        /// <summary>
        /// A boxed value of another type, or null, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is RectTransformPlacement other && Equals(other);

        public override int GetHashCode() => anchoredPosition3D.GetHashCode() ^ sizeDelta.GetHashCode() ^ anchorMin.GetHashCode() ^ anchorMax.GetHashCode() ^ pivot.GetHashCode();

        public static bool operator ==(RectTransformPlacement a, RectTransformPlacement b) => a.Equals(b);

        public static bool operator !=(RectTransformPlacement a, RectTransformPlacement b) => !a.Equals(b);
    }
}
