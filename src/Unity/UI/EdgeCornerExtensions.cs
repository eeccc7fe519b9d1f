/*
 * Helpers for EdgeCorner values: flag testing and conversion to normalized RectTransform pivots.
 */
using System;

using UnityEngine;

namespace Valvalix.Unity.UI
{
    public static class EdgeCornerExtensions
    {
        public static bool Is(this EdgeCorner value, EdgeCorner edgeCorner)
        {
            // True only when every bit of edgeCorner is also set in value.
            return (value & edgeCorner) == edgeCorner;
        }

        public static Vector2 GetOppositePivot(this EdgeCorner value)
        {
            // Returns the pivot on the opposite side, e.g. Upper gives bottom centre (0.5, 0); any
            // value not listed throws.
            return value switch
            {
                EdgeCorner.Upper => new Vector2(0.5f, 0.0f),
                EdgeCorner.Lower => new Vector2(0.5f, 1.0f),
                EdgeCorner.Left => new Vector2(1.0f, 0.5f),
                EdgeCorner.Right => new Vector2(0.0f, 0.5f),
                EdgeCorner.UpperLeft => new Vector2(1.0f, 0.0f),
                EdgeCorner.UpperRight => new Vector2(0.0f, 0.0f),
                EdgeCorner.LowerLeft => new Vector2(1.0f, 1.0f),
                EdgeCorner.LowerRight => new Vector2(0.0f, 1.0f),
                _ => throw new ArgumentException(),
            };
        }

        public static Vector2 GetPivot(this EdgeCorner value)
        {
            // Mirrors the opposite pivot, so Upper gives top centre (0.5, 1) and LowerLeft gives
            // (0, 0).
            return Vector2.one - GetOppositePivot(value);
        }
    }
}
