/*
 * Runs on the main thread and turns queued graph handles into on-screen windows, then keeps those
 * windows in step with the handles every frame. Any thread may call Add, which only enqueues.
 * Update first drains the queue, building a window, graph, line, axes and grid for each new
 * handle. It then walks every harness: it toggles the harness on expiry, snapshots the handle's
 * settings under its lock, refills the plots from the time series, and sets the axis bounds and
 * graduations. Window placements are read from PlayerPrefs in Start and written back as JSON in
 * OnDestroy, keyed by each handle's info string.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Valvalix.Unity.UI;
using TimeSeries = Valvalix.Unity.Graphing.Data.TimeSeries<float>;

namespace Valvalix.Unity.Graphing.UI
{
    [AddComponentMenu("")] // Hide from user interface.
    public class GraphHandleManager : MonoBehaviour
    {
        /// <summary>
        /// Serializable so JsonUtility can write it as a value of the saved map; it carries only
        /// the window placement.
        /// </summary>
        [Serializable]
        private struct ManagedGraphUserPrefs {
            public RectTransformPlacement windowPlacement;
        }

        /// <summary>
        /// All UI objects and last-seen state for one handle. windowed and expired hold the state
        /// from the previous frame, so the graph is re-parented or shown and hidden only when that
        /// state changes.
        /// </summary>
        private class ManagedGraphUIHarness {
            public Window window;
            public Graph graph;

            public bool windowed;
            public bool expired;
            
            public ManagedGraphUserPrefs userPrefs;

            /// <summary>
            /// Maps each handle drawn in this graph to its plot. The handle's own line is added
            /// when the harness is built, and other group members get a line the first time they
            /// are seen.
            /// </summary>
            public Dictionary<ManagedGraphHandle, Plot> plots = new Dictionary<ManagedGraphHandle, Plot>();

            /// <summary>
            /// Index 0 is the minimum and index 1 the maximum. Both arrays are reset to +infinity
            /// and -infinity each frame and widened by each plot's span.
            /// </summary>
            public float[] horizontalMinMax = new float[2];
            public float[] verticalMinMax = new float[2];
        }

        /// <summary>
        /// Gives the string-to-prefs dictionary one concrete serializable type, which JsonUtility
        /// reads and writes under PERSISTENT_DATA_KEY.
        /// </summary>
        [Serializable] private class PersistentData : Valvalix.Unity.Collections.SerializableDictionary<string, ManagedGraphUserPrefs>{}
        
        private const string PERSISTENT_DATA_KEY = "Valvalix.Unity.GraphHandleManager.persistentData";
        
        /// <summary>
        /// The lock and instance are assigned in Initialize, which runs from Start; the queue
        /// exists from the first use, so handles added before a manager starts wait in it.
        /// </summary>
        private static object s_Lock;
        private static GraphHandleManager s_Instance;
        /// <summary>
        /// Static and concurrent, so producer threads can enqueue while a manager's Update
        /// dequeues. Whichever manager drains a handle first builds its harness.
        /// </summary>
        private static ConcurrentQueue<ManagedGraphHandle> s_Handles = new ConcurrentQueue<ManagedGraphHandle>();

        /// <summary>
        /// One harness per handle, keyed by the handle object. A handle that is enqueued again
        /// after its harness exists is skipped.
        /// </summary>
        private Dictionary<ManagedGraphHandle, ManagedGraphUIHarness> m_Graphs = new Dictionary<ManagedGraphHandle, ManagedGraphUIHarness>();
        /// <summary>
        /// Starts empty, so lookups miss when nothing was saved; LoadUserPrefs replaces it when
        /// saved data exists.
        /// </summary>
        private PersistentData m_PersistedData = new PersistentData();

        /// <summary>
        /// Each Start overwrites both statics, so the manager that started last is s_Instance.
        /// </summary>
        private static void Initialize(GraphHandleManager instance)
        {
            s_Lock = new object();
            s_Instance = instance;
        }

        /// <summary>
        /// Nothing is built here; the harness appears during the next Update of a manager.
        /// </summary>
        public static void Add(ManagedGraphHandle handle)
        {
            s_Handles.Enqueue(handle);
        }

        [SerializeField] private GameObject m_CanvasPrefab;
        [SerializeField] private GameObject m_WindowPrefab;
        [SerializeField] private GameObject m_GraphPrefab;

        /// <summary>
        /// The canvas created in Start becomes the parent of every window. Unity runs Start before
        /// the first Update, so the transform exists before any window is built.
        /// </summary>
        [SerializeField, HideInInspector] private RectTransform m_CanvasRectTransform;
        [SerializeField] private bool m_Persist;

        private void Start() {
            GameObject canvas = GameObject.Instantiate(m_CanvasPrefab, null, true);
            m_CanvasRectTransform = canvas.GetComponent<RectTransform>();
            canvas.hideFlags = HideFlags.NotEditable;
            canvas.name = name + " Canvas";
            if (m_Persist) {
                // Windows are children of this canvas, so when m_Persist is set they survive scene
                // loads along with it.
                DontDestroyOnLoad(canvas);
            }
            Initialize(this);
            // Loads the saved placements before the first Update builds windows, so new windows
            // can be restored to their saved positions.
            LoadUserPrefs();
        }

        private void DequeueNewHandlesAndInitializeHarnesses() {
            ManagedGraphHandle handle;
            // Loops until the queue is empty, so every handle added before or during this frame's
            // drain is handled now.
            while (s_Handles.TryDequeue(out handle)) {
                if (!m_Graphs.ContainsKey(handle)) {
                    Debug.Log("New managed graph UI harness.");
                    var window = GameObject.Instantiate(m_WindowPrefab, m_CanvasRectTransform, true).GetComponent<Window>();
                    window.gameObject.hideFlags = HideFlags.NotEditable;
                    window.gameObject.name = "Window " + handle.info;
                    var graph = GameObject.Instantiate(m_GraphPrefab, window.contentRect, true).GetComponent<Graph>();
                    graph.gameObject.hideFlags = HideFlags.NotEditable;
                    graph.gameObject.name = "Graph " + handle.info;
                    // This first line, created before the axes and grid, becomes the plot for the
                    // handle itself.
                    var line = graph.AddLine();
                    graph.AddAxis(RectTransform.Axis.Horizontal);
                    graph.AddAxis(RectTransform.Axis.Vertical);
                    graph.AddGrid();
                    var harness = new ManagedGraphUIHarness{
                        window = window,
                        graph = graph,
                        windowed = true
                    };
                    // The handle's own line is its plot when it owns a group.
                    harness.plots.Add(handle, line);
                    // Saved preferences put the window back where it was left.
                    if (m_PersistedData.TryGetValue(handle.info, out harness.userPrefs)) {
                        window.GetComponent<RectTransform>().SetPlacement(harness.userPrefs.windowPlacement);
                    }
                    m_Graphs.Add(handle, harness);
                    window.BringToTop();
                    // Marks the layout dirty and runs every self-controlling layout component at
                    // once, so the new window is sized this frame rather than at the next canvas
                    // rebuild.
                    LayoutRebuilder.MarkLayoutForRebuild(window.GetComponent<RectTransform>());
                    var layoutHandlers = window.GetComponentsInChildren<ILayoutSelfController>();
                    foreach (var layoutHandler in layoutHandlers) {
                        layoutHandler.SetLayoutHorizontal();
                        layoutHandler.SetLayoutVertical();
                    }
                }
            }
        }

        /// <summary>
        /// A null colour keeps current, and a null alpha keeps the alpha of whichever colour was
        /// chosen. For example, value null, alpha 0.5 and current (1,0,0,1) give red with alpha
        /// 0.5; value (0,1,0,1) with alpha null gives (0,1,0,1).
        /// </summary>
        private static Color ResolveColor(Color? value, float? alpha, Color current) {
            current = value ?? current;
            return current.SetA(alpha ?? current.a);
        }

        private void ApplyHandleSettingsToGraphAndUpdateHarness(ManagedGraphUIHarness harness, Window window, Graph graph, ManagedGraphSettings settings) {
            // plotWeight becomes the width of a line plot or the point size of a scatter plot; any
            // other plot type gets only the three colours.
            void ApplyPlotSettings(ManagedGraphSettings bw, Plot plot) {
                switch (plot) {
                    case LinePlot linePlot:
                        linePlot.width = bw.plotWeight ?? linePlot.width;
                        break;

                    case ScatterPlot scatterPlot:
                        scatterPlot.size = bw.plotWeight ?? scatterPlot.size;
                        break;
                }
                plot.color = ResolveColor(bw.plotColor, bw.plotAlpha, plot.color);
                plot.startColor = ResolveColor(bw.plotStartColor, bw.plotStartAlpha, plot.startColor);
                plot.endColor = ResolveColor(bw.plotEndColor, bw.plotEndAlpha, plot.endColor);
            }

            bool fullscreen = settings.fullscreen ?? false;
            // Only expands the window. A later frame with fullscreen off does not collapse it.
            if (fullscreen && !window.isExpanded) {
                window.Expand();
            }
            // Fullscreen forces the window even when a container is set. For example, container
            // set and fullscreen null gives windowed false: the window is hidden and the graph
            // moves into the container.
            bool windowed = fullscreen || settings.container == null;
            if (windowed != harness.windowed) {
                window.gameObject.SetActive(windowed);
                var graphTransform = graph.GetComponent<RectTransform>();
                graphTransform.SetParent(windowed ? window.contentRect : settings.container);
                // Resets the scale after re-parenting, because SetParent keeps the world scale and
                // the graph would otherwise take on the old parent's scaling.
                graphTransform.localScale = Vector3.one;
                if (!windowed && settings.containerPlacement != null) {
                    graphTransform.SetPlacement(settings.containerPlacement.Value);
                    // Puts the graph on the container's layer, so it draws on the same layer as
                    // its container.
                    graphTransform.gameObject.SetLayerRecursively(settings.container.gameObject.layer);
                } else {
                    // bringToFront is checked only on this transition back into the window or to a
                    // container without a placement; there the graph stretches to fill its new
                    // parent.
                    if (settings.bringToFront ?? false) {
                        window.BringToTop();
                    }
                    graphTransform.anchorMin = Vector2.zero;
                    graphTransform.anchorMax = Vector2.one;
                    graphTransform.offsetMin = Vector2.zero;
                    graphTransform.offsetMax = Vector2.zero;
                }
                harness.windowed = windowed;
            }
            
            // The background is optional on the graph prefab, so the colour applies only when one
            // exists.
            if (graph.background != null) {
                graph.background.color = ResolveColor(settings.backgroundColor, settings.backgroundAlpha, graph.background.color);
            }
            graph.showHorizontalAxes = settings.showHorizontalAxisLabels ?? graph.showHorizontalAxes;
            graph.showVerticalAxes = settings.showVerticalAxisLabels ?? graph.showVerticalAxes;
            graph.title = settings.title ?? graph.title;
            
            // Without a group, every plot takes this handle's settings. With a group, each
            // member's line is styled from that member's own settings.
            if (settings.group == null)
            {
                foreach (var plot in graph.plots)
                {
                    ApplyPlotSettings(settings, plot);
                }
            }
            else
            {
                foreach (var member in settings.group.members) {
                    if (!harness.plots.TryGetValue(member, out var plot)) {
                        // A member first seen here gets a new line in the owner's graph, which
                        // later frames reuse through harness.plots.
                        plot = graph.AddLine();
                        harness.plots.Add(member, plot);
                    }
                    ApplyPlotSettings(member.settings, plot);
                }
            }
        }

        /// <summary>
        /// Called after the plots are refilled, so the min and max arrays already hold this frame's
        /// data span.
        /// </summary>
        private void ApplyGraduationsToGraph(ManagedGraphUIHarness harness, Graph graph, ManagedGraphSettings settings) {
            void ResolveGraduations(GraphAxis axis, IEnumerable<float> graduations) {
                axis.ClearGraduations();
                if (graduations != null) {
                    axis.AddGraduations(graduations);
                }
            }

            foreach (var axis in graph.axes) {
                axis.color = settings.axisColor ?? axis.color;
                axis.lineWidth = settings.axisLineWeight ?? axis.lineWidth;
                // The axes span what the plots show, so graduations and labels sit over the data.
                axis.min = new Vector2(harness.horizontalMinMax[0], harness.verticalMinMax[0]);
                axis.max = new Vector2(harness.horizontalMinMax[1], harness.verticalMinMax[1]);
                switch (axis.direction) {
                    case RectTransform.Axis.Horizontal:
                        // With the min-max flag on, ticks sit at the two ends of the data span (a
                        // span of 0 to 10 gives ticks at 0 and 10). Otherwise the explicit list is
                        // used, and there are no ticks when it is null.
                        if (settings.horizontalMinMaxGraduations) {
                            ResolveGraduations(axis, harness.horizontalMinMax);
                        } else {
                            ResolveGraduations(axis, settings.horizontalGraduations);
                        }
                        break;

                    case RectTransform.Axis.Vertical:
                        if (settings.verticalMinMaxGraduations) {
                            ResolveGraduations(axis, harness.verticalMinMax);
                        } else {
                            ResolveGraduations(axis, settings.verticalGraduations);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs once per frame for every harness, including expired ones, which are only hidden.
        /// </summary>
        private void TrackHandlesAndUpdateHarnesses() {
            foreach (var pair in m_Graphs)
            {
                var handle = pair.Key;
                var harness = pair.Value;
                var window = harness.window;
                var graph = harness.graph;

                bool expired = handle.HasExpired();
                bool active = !expired;
                // Acts only when expiry changes, so the objects are toggled once and not every
                // frame.
                if (expired != harness.expired) {
                    graph.gameObject.SetActive(active);
                    if (harness.windowed) {
                        window.gameObject.SetActive(active);
                    }
                    harness.expired = expired;
                }
                if (active) {
                    ManagedGraphSettings settings;
                    // Copies the settings struct under the lock, so this frame works on one
                    // snapshot; the group and graduation lists inside the copy are still shared
                    // references.
                    lock (handle.settingsMutex) {
                        settings = handle.settings;
                    }

                    // Re-shows objects that an earlier frame hid, for example after the handle
                    // leaves a group it did not own.
                    if (!graph.gameObject.activeSelf) {
                        graph.gameObject.SetActive(true);
                    }
                    if (harness.windowed && !window.gameObject.activeSelf) {
                        window.gameObject.SetActive(true);
                    }
                    // A grouped handle that is not the owner hides its own view, because the
                    // owner's graph draws its line. The continue also skips the Use call at the
                    // end of the loop.
                    if (settings.group != null && settings.group.owner != handle) {
                        if (harness.windowed) {
                            window.gameObject.SetActive(false);
                        } else {
                            graph.gameObject.SetActive(false);
                        }
                        continue;
                    }

                    ApplyHandleSettingsToGraphAndUpdateHarness(harness, window, graph, settings);

                    // Starts from empty bounds so the first span sets them. For example, spans x
                    // 0..5 and 2..8 give 0..8; if no plot is filled, the bounds stay at the
                    // infinities.
                    harness.horizontalMinMax[0] = float.PositiveInfinity;
                    harness.horizontalMinMax[1] = float.NegativeInfinity;
                    harness.verticalMinMax[0] = float.PositiveInfinity;
                    harness.verticalMinMax[1] = float.NegativeInfinity;

                    void ApplyTimeSeriesSettings(Plot plot, TimeSeries timeSeries, ManagedGraphSettings bw) {
                        plot.SetPointsFromTimeSeries(timeSeries, out var span, null, bw.length, bw.domain, bw.range, bw.type, bw.direction);
                        harness.horizontalMinMax[0] = Mathf.Min(span.xMin, harness.horizontalMinMax[0]);
                        harness.horizontalMinMax[1] = Mathf.Max(span.xMax, harness.horizontalMinMax[1]);
                        harness.verticalMinMax[0] = Mathf.Min(span.yMin, harness.verticalMinMax[0]);
                        harness.verticalMinMax[1] = Mathf.Max(span.yMax, harness.verticalMinMax[1]);
                    }

                    if (settings.group == null) {
                        // Every ungrouped plot reads the same series, so one lock covers all of
                        // them.
                        lock (handle.timeSeriesMutex) {
                            foreach (var plot in graph.plots) {
                                ApplyTimeSeriesSettings(plot, handle.timeSeries, settings);
                            }
                        }
                    } else {
                        foreach (var member in settings.group.members) {
                            if (harness.plots.TryGetValue(member, out var plot)) {
                                // The owner reuses the snapshot it already took. Another member's
                                // settings are copied under that member's lock first, and only
                                // then is its series read under its series lock, so the two locks
                                // are never held together.
                                if (member == handle) {
                                    lock (handle.timeSeriesMutex) {
                                        ApplyTimeSeriesSettings(plot, handle.timeSeries, settings);
                                    }
                                } else {
                                    ManagedGraphSettings memberSettings;
                                    lock (member.settingsMutex) {
                                        memberSettings = member.settings;
                                    }
                                    lock (member.timeSeriesMutex) {
                                        ApplyTimeSeriesSettings(plot, member.timeSeries, memberSettings);
                                    }
                                }
                            }
                        }
                    }
                    ApplyGraduationsToGraph(harness, graph, settings);
                }
                // Stamps the time of use if the handle was refreshed, which lets HasExpired
                // measure the timeout from here.
                handle.Use();
            }
        }

        private void Update() {
            // New handles are built before tracking, so a graph added this frame is drawn in the
            // same Update.
            DequeueNewHandlesAndInitializeHarnesses();
            TrackHandlesAndUpdateHarnesses();
        }

        /// <summary>
        /// Builds a new map from the live harnesses only, so saved entries for handles not shown
        /// this session are not carried over when the string is overwritten.
        /// </summary>
        private void PersistUserPrefs() {
            var userPrefsMap = new PersistentData();
            foreach (var pair in m_Graphs) {
                // Unity reports a destroyed window as null, which can happen during teardown; a
                // destroyed window keeps the placement recorded earlier.
                if (pair.Value.window != null) {
                    pair.Value.userPrefs.windowPlacement = pair.Value.window.GetComponent<RectTransform>().GetPlacement();
                }
                userPrefsMap.Add(pair.Key.info, pair.Value.userPrefs);
            }
            PlayerPrefs.SetString(PERSISTENT_DATA_KEY, JsonUtility.ToJson(userPrefsMap));
        }

        private void LoadUserPrefs() {
            // A missing key returns null, and an empty or blank string leaves the empty map in
            // place.
            string rawDataString = PlayerPrefs.GetString(PERSISTENT_DATA_KEY, null);

            if (string.IsNullOrWhiteSpace(rawDataString)) {
                return;
            }

            m_PersistedData = JsonUtility.FromJson<PersistentData>(rawDataString);
        }

        private void OnDestroy() {
            PersistUserPrefs();
        }
    }
}
