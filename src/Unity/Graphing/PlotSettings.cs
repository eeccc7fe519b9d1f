/*
 * Serializable per-plot settings; DEFAULT gives unit scale and a white color.
 */
using UnityEngine;

namespace Valvalix.Unity.Graphing
{
    [System.Serializable]
    public struct PlotSettings
    {
        public float scale;
        public string name;
        public Color color;

        public static readonly PlotSettings DEFAULT = new PlotSettings
        {
            scale = 1.0f,
            name = "",
            color = Color.white
        };
    }
}
