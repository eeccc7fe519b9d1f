/*
 * Serializable data model for a graph: a GraphObject holds a primary axis and a list of spans,
 * each span holds a list of axes, and each axis holds a list of plots. The settings accessors
 * return by ref, so callers edit the stored field itself rather than a copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.Graphing
{
    [Serializable]
    public class PlotObject
    {
        [SerializeField]
        private PlotSettings m_Settings;
        /// <summary>
        /// Because PlotSettings is a struct, this ref return lets callers change scale, name or
        /// color on the stored value directly.
        /// </summary>
        public ref PlotSettings settings => ref m_Settings; 
    }

    [Serializable]
    public class AxisObject
    {
        [SerializeField]
        private RectTransform.Axis m_Direction;
        
        [SerializeField]
        private AxisSettings m_Settings;
        public ref AxisSettings settings => ref m_Settings;

        [SerializeField]
        private List<PlotObject> m_Plots = new List<PlotObject>(1);
        public List<PlotObject> plots => m_Plots;
    }

    [Serializable]
    public class SpanObject
    {
        [SerializeField]
        private SpanSettigns m_Settings;
        /// <summary>
        /// SpanSettigns is a class, so the ref return also allows the stored instance to be
        /// replaced outright.
        /// </summary>
        public ref SpanSettigns settings => ref m_Settings;

        public List<AxisObject> axes = new List<AxisObject>(8);
    }

    [Serializable]
    public class GraphObject
    {
        [SerializeField]
        public AxisObject primaryAxis;

        [SerializeField]
        private List<SpanObject> m_Spans = new List<SpanObject>(8);
        public List<SpanObject> spans => m_Spans;
    }
}
