/*
 * Unity UI component that builds a graph from prefab instances. Axes, grids, crosshairs, line
 * plots and labels are instantiated into their assigned containers and kept in lists. As a layout
 * controller, it drives each axis RectTransform so the axis stretches along its own direction. The
 * two visibility flags turn matching axes on or off, and most additions mark the optional padding
 * controller dirty. A static Value entry point records a float into a concurrent time series and
 * returns one shared handle per series, registering each new handle with GraphHandleManager.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Valvalix.Unity.UI;

namespace Valvalix.Unity.Graphing.UI
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [AddComponentMenu("UI/Graphing/Graph")]
    [RequireComponent(typeof(RectTransform))]
    public class Graph : UIBehaviour, ILayoutController
    {
        /// <summary>
        /// Filled in Awake, and hidden from the inspector even though it is serialized.
        /// </summary>
        [SerializeField, HideInInspector]
        private RectTransform m_RectTransform;

        [SerializeField]
        private GraphAxisPaddingController m_PaddingController;

        [SerializeField]
        private Graphic m_Background;
        public Graphic background => m_Background;

        [SerializeField]
        private Text m_TitleText;

        [SerializeField]
        private GameObject m_PlotLabelPrefab;

        [SerializeField]
        private RectTransform m_PlotLabelContainer;

        [SerializeField]
        private GameObject m_PlotLinePrefab;

        [SerializeField]
        private RectTransform m_PlotContainer;
        public RectTransform plotContainer => m_PlotContainer;

        /// <summary>
        /// Fully qualified because, inside Graph, the bare name Plot resolves to the nested struct
        /// declared below.
        /// </summary>
        [SerializeField]
        private List<Valvalix.Unity.Graphing.UI.Plot> m_Plots = new List<Valvalix.Unity.Graphing.UI.Plot>();
        public IEnumerable<Valvalix.Unity.Graphing.UI.Plot> plots => m_Plots;

        [SerializeField]
        private List<Label> m_Labels = new List<Label>();
        public IEnumerable<Label> labels => m_Labels;

        [SerializeField]
        private GameObject m_AxisPrefab;

        [SerializeField]
        private RectTransform m_AxisContainer;

        [SerializeField]
        private GameObject m_GridPrefab;

        [SerializeField]
        private RectTransform m_GridContainer;

        [SerializeField]
        private GameObject m_CrosshairsPrefab;

        [SerializeField]
        private RectTransform m_CrosshairsContainer;

        [SerializeField]
        private List<GraphGrid> m_Grids = new List<GraphGrid>();
        public IEnumerable<GraphGrid> grids => m_Grids;

        [SerializeField]
        private List<GraphCrosshairs> m_Crosshairs = new List<GraphCrosshairs>();
        public IEnumerable<GraphCrosshairs> crosshairs => m_Crosshairs;

        [SerializeField]
        private List<GraphAxis> m_Axes = new List<GraphAxis>();
        public IEnumerable<GraphAxis> axes => m_Axes;

        public string title
        {
            // Returns null when no title Text is assigned.
            get => m_TitleText?.text;
            set
            {
                // With no Text assigned the value is dropped silently; a null or empty title hides
                // the title object.
                if (m_TitleText != null)
                {
                    m_TitleText.text = value;
                    m_TitleText.gameObject.SetActive(!string.IsNullOrEmpty(value));
                }
            }
        }

        [SerializeField]
        private bool m_ShowHorizontalAxes;
        public bool showHorizontalAxes
        {
            get => m_ShowHorizontalAxes;
            set
            {
                // Axis visibility is reapplied only when SetStruct reports that the flag actually
                // changed.
                if (SetPropertyUtility.SetStruct(ref m_ShowHorizontalAxes, value))
                    ToggleAxesVisibility();
            }
        }
        
        [SerializeField]
        private bool m_ShowVerticalAxes;
        public bool showVerticalAxes
        {
            get => m_ShowVerticalAxes;
            set
            {
                if (SetPropertyUtility.SetStruct(ref m_ShowVerticalAxes, value))
                    ToggleAxesVisibility();
            }
        }

        /// <summary>
        /// Records which RectTransform properties this component drives, so the editor locks them;
        /// it is cleared and rebuilt on every SetLayout.
        /// </summary>
        private DrivenRectTransformTracker m_Tracker;

        protected override void Awake()
        {
            base.Awake();
            m_RectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// For each axis, p indexes the component along its direction and s the orthogonal one. The
        /// anchors run from 0 to 1 along p and sit at 0 on s, and the size along p and both
        /// positions are set to zero. The axis therefore stretches across the parent's full extent
        /// along the low edge of the orthogonal direction.
        /// </summary>
        private void SetLayout()
        {
            m_Tracker.Clear();

            foreach (GraphAxis axis in m_Axes)
            {
                int p = axis.direction.GetPrimaryComponentIndex(),
                    s = axis.direction.GetOrthogonalComponentIndex();

                RectTransform rect = axis.rectTransform;
                Vector2 size = rect.sizeDelta;
                Vector2 pos = rect.anchoredPosition;
                Vector2 amin = rect.anchorMin;
                // Starts from anchorMin, but both components are overwritten below.
                Vector2 amax = rect.anchorMin;

                float anchor = 0.0f;

                size[p] = 0.0f;
                pos[p] = 0.0f;
                pos[s] = 0.0f;
                amin[p] = 0.0f;
                amin[s] = anchor;
                amax[p] = 1.0f;
                amax[s] = anchor;

                rect.anchorMin = amin;
                rect.anchorMax = amax;
                rect.anchoredPosition = pos;
                rect.sizeDelta = size;

                // A horizontal axis drives Y position, anchors and X size; a vertical axis drives
                // the mirrored components.
                DrivenTransformProperties drivenProperties = axis.direction == RectTransform.Axis.Horizontal ?
                    DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDeltaX :
                    DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.Anchors | DrivenTransformProperties.SizeDeltaY;
                m_Tracker.Add(this, axis.rectTransform, drivenProperties);
            }
        }

        /// <summary>
        /// All axis layout runs in the horizontal pass, because SetLayout sets both components at
        /// once; the vertical pass has nothing left to do.
        /// </summary>
        public void SetLayoutHorizontal() => SetLayout();
        public void SetLayoutVertical() { }

        /// <summary>
        /// Linear scan that returns the first axis with a matching direction, or null if there is
        /// none.
        /// </summary>
        public GraphAxis GetAxis(RectTransform.Axis direction)
        {
            foreach(GraphAxis axis in m_Axes)
            {
                if (axis.direction == direction)
                    return axis;
            }
            return null;
        }

        /// <summary>
        /// Assigns the out parameter and tests it for null in the same expression.
        /// </summary>
        public bool TryGetAxis(RectTransform.Axis direction, out GraphAxis axis) =>
            (axis = GetAxis(direction)) != null;
        
        public GraphAxis GetHorizontalAxis() => GetAxis(RectTransform.Axis.Horizontal);
        public GraphAxis GetVerticalAxis() => GetAxis(RectTransform.Axis.Vertical);
        
        public bool TryGetHorizontalAxis(out GraphAxis axis) =>
            TryGetAxis(RectTransform.Axis.Horizontal, out axis);
        
        public bool TryGetVerticalAxis(out GraphAxis axis) =>
            TryGetAxis(RectTransform.Axis.Vertical, out axis);

        /// <summary>
        /// Pairs a line with its label; inside Graph this name hides the UI Plot component type.
        /// </summary>
        public struct Plot
        {
            public LinePlot line;
            public Label label;
        }

        /// <summary>
        /// Unlike the other Add methods, adding a line does not mark the padding dirty.
        /// </summary>
        public LinePlot AddLine()
        {
            GameObject instance = Instantiate(m_PlotLinePrefab, m_PlotContainer);
            LinePlot line = instance.GetComponent<LinePlot>();
            m_Plots.Add(line);
            return line;
        }

        public Label AddLabel()
        {
            GameObject instance = Instantiate(m_PlotLabelPrefab, m_PlotLabelContainer);
            Label label = instance.GetComponent<Label>();
            m_Labels.Add(label);
            m_PaddingController?.SetPaddingDirty();
            return label;
        }

        /// <summary>
        /// Applies both flags to every axis, then marks the padding dirty once.
        /// </summary>
        private void ToggleAxesVisibility()
        {
            foreach(GraphAxis axis in m_Axes)
            {
                ToggleAxisVisibility(axis);
            }
            m_PaddingController?.SetPaddingDirty();
        }

        /// <summary>
        /// Each axis follows the flag for its own direction.
        /// </summary>
        private void ToggleAxisVisibility(GraphAxis axis)
        {
            switch (axis.direction)
            {
                case RectTransform.Axis.Horizontal:
                    axis.gameObject.SetActive(m_ShowHorizontalAxes);
                    break;
                case RectTransform.Axis.Vertical:
                    axis.gameObject.SetActive(m_ShowVerticalAxes);
                    break;
            }
        }

        /// <summary>
        /// The direction must be set before ToggleAxisVisibility so the right flag is applied.
        /// </summary>
        public GraphAxis AddAxis(RectTransform.Axis direction)
        {
            GameObject instance = Instantiate(m_AxisPrefab, m_AxisContainer);
            GraphAxis axis = instance.GetComponent<GraphAxis>();
            axis.direction = direction;
            m_Axes.Add(axis);
            ToggleAxisVisibility(axis);
            m_PaddingController?.SetPaddingDirty();
            return axis;
        }

        /// <summary>
        /// Anchors 0 to 1 with zero offsets make the grid fill its container exactly.
        /// </summary>
        public GraphGrid AddGrid()
        {
            GameObject instance = Instantiate(m_GridPrefab, m_GridContainer);
            GraphGrid grid = instance.GetComponent<GraphGrid>();
            grid.rectTransform.anchorMin = Vector2.zero;
            grid.rectTransform.anchorMax = Vector2.one;
            grid.rectTransform.offsetMin = Vector2.zero;
            grid.rectTransform.offsetMax = Vector2.zero;
            m_Grids.Add(grid);
            
            m_PaddingController?.SetPaddingDirty();
            return grid;
        }

        /// <summary>
        /// Stretches the crosshairs over their container in the same way AddGrid stretches a grid.
        /// </summary>
        public GraphCrosshairs AddCrosshiars()
        {
            GameObject instance = Instantiate(m_CrosshairsPrefab, m_CrosshairsContainer);
            GraphCrosshairs crosshairs = instance.GetComponent<GraphCrosshairs>();
            crosshairs.rectTransform.anchorMin = Vector2.zero;
            crosshairs.rectTransform.anchorMax = Vector2.one;
            crosshairs.rectTransform.offsetMin = Vector2.zero;
            crosshairs.rectTransform.offsetMax = Vector2.zero;
            m_Crosshairs.Add(crosshairs);

            m_PaddingController?.SetPaddingDirty();
            return crosshairs;
        }

        /// <summary>
        /// Default number of samples kept for a series recorded through Value.
        /// </summary>
        public const int DEFAULT_SAMPLE_COUNT = 256;

        /// <summary>
        /// Static map shared by every Graph, keyed by the series object, so repeated Value calls
        /// for the same series reuse one handle.
        /// </summary>
        private static ConcurrentDictionary<Data.TimeSeries<float>, ManagedGraphHandle> s_Handles
            = new ConcurrentDictionary<Data.TimeSeries<float>, ManagedGraphHandle>();
        
        /// <summary>
        /// The caller's id, the call site and the thread determine which series ConcurrentData
        /// returns; id is optional.
        /// </summary>
        public static IGraphHandle Value(float value, 
            int samples = DEFAULT_SAMPLE_COUNT,
            object id = null)
        {
            // Unity objects are replaced by their instance ID, so the key holds an int instead of
            // the object reference.
            if(id is UnityEngine.Object o)
            {
                id = o.GetInstanceID();
            }

            (Data.TimeSeries<float> timeSeries, object syncObject) =
                Data.Record.ConcurrentData(value, samples, out Data.Record.Key key, id);

            // Locking the series' sync object serializes creating and reusing the handle for that
            // series.
            lock (syncObject)
            {
                ManagedGraphHandle managedGraphHandle;
                // If a handle already exists, it is cleared, refreshed and returned. Otherwise a
                // new one is built, and if TryAdd loses a race the loop runs again and returns the
                // winner's handle.
                do
                {
                    if(s_Handles.TryGetValue(timeSeries, out managedGraphHandle))
                    {
                        managedGraphHandle.Clear();
                        managedGraphHandle.Refresh();
                        return managedGraphHandle;
                    }

                    // Name format: the key's type name in parentheses, the thread id, a colon, the
                    // stack trace hash, and then "#id" when an id was given.
                    var name = $"({key.type.Name}) {key.thread.ManagedThreadId}:{key.stackTrace.GetHashCode()}{(key.id == null ? "" : $"#{key.id}")}";
                    managedGraphHandle = new ManagedGraphHandle(timeSeries, syncObject, name);
                }
                while (!s_Handles.TryAdd(timeSeries, managedGraphHandle));

                // Only newly created handles are logged and registered with GraphHandleManager.
                Debug.Log("New managed graph handle.");
                GraphHandleManager.Add(managedGraphHandle);

                return managedGraphHandle;
            }
        }
    }
}
