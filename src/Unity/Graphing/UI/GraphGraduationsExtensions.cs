/*
 * Lets graduations be fetched by vector component index instead of RectTransform.Axis: 0 means
 * horizontal and 1 means vertical. Any other index throws ArgumentOutOfRangeException before
 * graduations are queried.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing.UI
{
    public static class GraphGraduationsExtensions
    {
        public static IReadOnlyList<float> GetGraduations(this IGraduations graduations, int axis)
        {
            switch (axis)
            {
                case 0:
                    return graduations.GetGraduationsAlongAxis(RectTransform.Axis.Horizontal);
                case 1:
                    return graduations.GetGraduationsAlongAxis(RectTransform.Axis.Vertical);
                default:
                    throw new ArgumentOutOfRangeException(nameof(axis));
            }
        }
    }
}
