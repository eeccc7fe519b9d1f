/*
 * Serializable settings for one axis: its direction, value limits, color and name.
 */
using System;
using UnityEngine;

namespace Valvalix.Unity.Graphing
{
    [Serializable]
    public struct AxisSettings
    {
        public RectTransform.Axis direction;
        public float min, max;
        public Color color;
        public string name;
    }
}
