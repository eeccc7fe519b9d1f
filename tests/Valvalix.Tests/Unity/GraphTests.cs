/*
 * Exercises the live-graph path. Graph.Value is called from a worker thread or a script's Update
 * and records values under a handle. A GraphHandleManager, built from canvas, window and graph
 * templates, turns each handle into a window whose graph shows the values with the chained
 * settings. The tests cover values that arrive before any manager, windows hiding after their
 * timeout and coming back, grouping with With, restoring a moved window's position, and, on a bare
 * graph, axis and grid meshes, axis padding and crosshairs following the pointer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Valvalix.Unity.Graphing.UI;
using Valvalix.Unity.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Valvalix.Tests.Unity
{
    public class GraphTests : SceneTest
    {
        /// <summary>
        /// The inactive root keeps templates placed under it out of the running scene; only copies
        /// of them take part.
        /// </summary>
        static GameObject CreateTemplates()
        {
            var templates = new GameObject("Templates");
            templates.SetActive(false);
            return templates;
        }

        /// <summary>
        /// A graph template as a program's prefab holds it: a title, a plot area holding the
        /// lines, axes (labelled from a label template) and grid, on a layout group whose padding
        /// the padding controller sets.
        /// </summary>
        static Graph CreateGraphTemplate(Transform templates)
        {
            // The label template's Label gets its Text, and the axis template builds its
            // graduation labels from it.
            var labelTemplate = CreateRect("Label", templates, 10, 10).gameObject;
            Inspector.Set(labelTemplate.AddComponent<Label>(), "m_Text", labelTemplate.AddComponent<Text>());
            var axisTemplate = CreateRect("Axis", templates, 10, 10).gameObject;
            Inspector.Set(axisTemplate.AddComponent<GraphAxis>(), "m_GraduationLabelPrefab", labelTemplate);
            var lineTemplate = CreateRect("Line", templates, 10, 10).gameObject;
            lineTemplate.AddComponent<LinePlot>();
            var gridTemplate = CreateRect("Grid", templates, 10, 10).gameObject;
            gridTemplate.AddComponent<GraphGrid>();

            var rect = CreateRect("Graph", templates, 400, 300);
            rect.gameObject.AddComponent<VerticalSplitLayoutGroup>();
            var title = CreateRect("Title", rect, 400, 20).gameObject.AddComponent<Text>();
            // The title ignores layout, so the split layout group sizes only the plot area.
            title.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
            var area = CreateRect("Plot Area", rect, 400, 300);
            area.gameObject.AddComponent<LayoutElement>().preferredHeight = 300;
            var graph = rect.gameObject.AddComponent<Graph>();
            Inspector.Set(graph, "m_TitleText", title);
            Inspector.Set(graph, "m_PlotLinePrefab", lineTemplate);
            Inspector.Set(graph, "m_AxisPrefab", axisTemplate);
            Inspector.Set(graph, "m_GridPrefab", gridTemplate);
            // Lines, axes and grid are all created inside the plot area.
            foreach (var container in new[] { "m_PlotContainer", "m_AxisContainer", "m_GridContainer" }) Inspector.Set(graph, container, area);
            Inspector.Set(graph, "m_ShowHorizontalAxes", true);
            Inspector.Set(graph, "m_ShowVerticalAxes", true);
            // The padding controller sits on the object that holds the layout group, whose padding
            // the axis test reads back.
            Inspector.Set(graph, "m_PaddingController", rect.gameObject.AddComponent<GraphAxisPaddingController>());
            return graph;
        }

        /// <summary>
        /// A graph handle manager as a program places it, with canvas, window and graph templates.
        /// </summary>
        static GraphHandleManager CreateManager(string name)
        {
            var templates = CreateTemplates().transform;
            var canvas = CreateRect("Canvas", templates, 1920, 1080).gameObject;
            canvas.AddComponent<Canvas>();
            var window = CreateRect("Window", templates, 400, 300).gameObject;
            window.AddComponent<Window>();
            var manager = new GameObject(name).AddComponent<GraphHandleManager>();
            Inspector.Set(manager, "m_CanvasPrefab", canvas);
            Inspector.Set(manager, "m_WindowPrefab", window);
            Inspector.Set(manager, "m_GraphPrefab", CreateGraphTemplate(templates).gameObject);
            return manager;
        }

        /// <summary>
        /// Finds the canvas by the manager's name plus " Canvas"; passing true includes inactive
        /// windows, so a hidden window still counts.
        /// </summary>
        static Window[] Windows(GraphHandleManager manager) =>
            GameObject.Find(manager.name + " Canvas").GetComponentsInChildren<Window>(true);

        /// <summary>A thread of its own that records each value it is given, always at one call site.</summary>
        sealed class Producer : IDisposable
        {
            /// <summary>
            /// Values waiting for the worker; CompleteAdding in Dispose ends its loop.
            /// </summary>
            readonly BlockingCollection<float> m_Values = new BlockingCollection<float>();
            /// <summary>
            /// Signalled once per value, after the handle or error is stored.
            /// </summary>
            readonly AutoResetEvent m_Recorded = new AutoResetEvent(false);
            readonly Thread m_Thread;
            IGraphHandle m_Handle;
            Exception m_Error;

            /// <summary>
            /// `record` runs on this one thread through this one lambda, so every Graph.Value call
            /// comes from the same thread and call site.
            /// </summary>
            public Producer(Func<float, IGraphHandle> record)
            {
                m_Thread = new Thread(() =>
                {
                    foreach (var value in m_Values.GetConsumingEnumerable())
                    {
                        // A success clears the previous error, so one failure does not spoil later
                        // values.
                        try { (m_Handle, m_Error) = (record(value), null); }
                        catch (Exception e) { m_Error = e; }
                        m_Recorded.Set();
                    }
                });
                m_Thread.Start();
            }

            /// <summary>
            /// Blocks until the worker has handled this value, so values are recorded one at a time
            /// and in order. The Set and WaitOne pair makes the stored handle or error visible on
            /// this thread.
            /// </summary>
            public IGraphHandle Record(float value)
            {
                m_Values.Add(value);
                m_Recorded.WaitOne();
                // A failure on the worker is rethrown here, wrapped, so the test sees it.
                return m_Error == null ? m_Handle : throw new InvalidOperationException("Recording failed.", m_Error);
            }

            public void Dispose()
            {
                // CompleteAdding lets the consuming loop end once queued values are done, and Join
                // waits for the thread.
                m_Values.CompleteAdding();
                m_Thread.Join();
            }
        }

        [Fact]
        public void LiveGraphShowsValuesFromAnotherThreadWithItsSettingsAndHidesOnceUnused()
        {
            // Recorded under id "force" with a title, a red line, axis weight 3, graduations at
            // the data's min and max, and a 0.5 second timeout.
            using var producer = new Producer(value => Graph.Value(value, id: "force")
                .Title("Force").PlotColor(Color.red).AxisWeight(3).VerticalMinMaxGraduations().Timeout(0.5f));
            // Values may come before any manager has started.
            producer.Record(3);
            producer.Record(7);
            var manager = CreateManager("Graphs");
            Frames(2);

            var window = Windows(manager).Single();
            var graph = window.GetComponentInChildren<Graph>();
            var line = (LinePlot)graph.plots.Single();
            Assert.Equal("Force", graph.title);
            Assert.Equal((2, Color.red), (line.pointCount, line.color));
            // The min and max of the values 3 and 7; the horizontal axis gets none.
            Assert.Equal(new[] { 3f, 7f }, graph.GetVerticalAxis().graduations);
            Assert.Empty(graph.GetHorizontalAxis().graduations);
            Assert.Equal(new[] { "3", "7" }, graph.GetVerticalAxis().labels.Select(l => l.text.text));
            Assert.Equal(3f, graph.GetVerticalAxis().lineWidth);

            Frames();
            Assert.True(window.gameObject.activeSelf);
            // 600 ms without a value passes the 0.5 s timeout, so the next frame hides the window;
            // a new value shows it again.
            Thread.Sleep(600);
            Frames();
            Assert.False(window.gameObject.activeSelf);
            producer.Record(5);
            Frames();
            Assert.True(window.gameObject.activeSelf);
            Assert.DoesNotContain(Debug.messages, m => m.type == LogType.Exception);
        }

        /// <summary>A script that graphs a value each frame from its Update.</summary>
        sealed class Plotter : MonoBehaviour
        {
            /// <summary>
            /// Every call comes from this one line on the main thread, with no id.
            /// </summary>
            void Update() => Graph.Value(Time.frameCount);
        }

        [Fact]
        public void ValueFromAScriptsUpdateKeepsOneWindow()
        {
            var manager = CreateManager("Graphs");
            new GameObject("Plotter").AddComponent<Plotter>();
            Frames(4);

            // Four frames leave one window with one line of three points: repeated calls from one
            // call site add to one graph instead of opening new ones.
            Assert.Equal(3, ((LinePlot)Windows(manager).Single().GetComponentInChildren<Graph>().plots.Single()).pointCount);
        }

        [Fact]
        public void GroupedValuesArePlottedTogetherOnTheOwnersGraph()
        {
            // Each value goes under "left" and its negation under "right", and With joins right to
            // left.
            using var producer = new Producer(value => Graph.Value(value, id: "left").With(Graph.Value(-value, id: "right")));
            var manager = CreateManager("Graphs");
            Frames();
            producer.Record(1);
            Frames();
            producer.Record(2);
            Frames();

            var windows = Windows(manager);
            // Both ids get a window, but only the owner's is active; it holds both lines, with two
            // points each.
            Assert.Equal(2, windows.Length);
            var owner = windows.Single(w => w.gameObject.activeSelf).GetComponentInChildren<Graph>();
            Assert.Equal(new[] { 2, 2 }, owner.plots.Select(p => ((LinePlot)p).pointCount));

            // Two threads joining the same pair in opposite directions both get through.
            IGraphHandle a = new ManagedGraphHandle(null, new object(), "a"), b = new ManagedGraphHandle(null, new object(), "b");
            // Each task joins the pair 100000 times in its own order. If the two block each other,
            // WaitAll returns false after 20 seconds and the test fails instead of hanging.
            var joins = new[] { (a, b), (b, a) }.Select(pair => System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 100000; i++) pair.Item1.With(pair.Item2);
            })).ToArray();
            Assert.True(System.Threading.Tasks.Task.WaitAll(joins, 20000));
        }

        [Fact]
        public void WindowIsPutBackWhereItWasLeft()
        {
            using var producer = new Producer(value => Graph.Value(value, id: "kept"));
            // The handle is kept so it can be given to a second manager later.
            var handle = (ManagedGraphHandle)producer.Record(1);
            var manager = CreateManager("Graphs");
            Frames();
            var window = (RectTransform)Windows(manager).Single().transform;
            window.anchoredPosition = new Vector2(50, -60);
            // The frame lets the deferred Destroy take effect before a new manager starts.
            Object.Destroy(manager.gameObject);
            Frames();

            PlayerPrefs.Reload();
            var next = CreateManager("Graphs again");
            // The second manager has another name, so it owns another canvas, yet the window must
            // come back at (50, -60).
            GraphHandleManager.Add(handle);
            Frames();
            Assert.Equal(new Vector2(50, -60), ((RectTransform)Windows(next).Single().transform).anchoredPosition);
        }

        [Fact]
        public void GridAndAxisDrawTheirGraduationsAndThePaddingMakesRoomForTheAxisUntilHidden()
        {
            var canvas = CreateRect("Canvas", null, 800, 600);
            canvas.gameObject.AddComponent<Canvas>();
            // A copy of the graph template is placed on the canvas, outside the inactive templates
            // root.
            var graph = Object.Instantiate(CreateGraphTemplate(CreateTemplates().transform).gameObject, canvas).GetComponent<Graph>();
            var grid = graph.AddGrid();
            grid.max = new Vector2(10, 5);
            grid.SetGraduations(RectTransform.Axis.Horizontal, 5);
            var axis = graph.AddAxis(RectTransform.Axis.Horizontal);
            axis.min = new Vector2(0, 0);
            axis.max = new Vector2(10, 5);
            axis.SetGraduations(0, 5, 10);
            Frames(3);

            // Each label is anchored at its value over the axis range: 5 of 0 to 10 sits at 0.5.
            Assert.Equal(new[] { ("0", 0f), ("5", 0.5f), ("10", 1f) }, axis.labels.Select(l => (l.text.text, l.text.rectTransform.anchorMin.x)));
            // The axis line and a hash mark per graduation.
            Assert.Equal(16, axis.canvasRenderer.GetMesh().vertices.Length);
            // The grid's line at 5 runs up the middle of the plot, whatever the pivot.
            Assert.Equal(new[] { 0f, 1f, 1f, 0f }, grid.canvasRenderer.GetMesh().vertices.Select(v => v.x));
            // After the pivot moves to bottom centre and the grid redraws, its lines must still
            // span the rect from bottom to top.
            grid.rectTransform.pivot = new Vector2(0.5f, 0);
            grid.SetAllDirty();
            Frames();
            var ys = grid.canvasRenderer.GetMesh().vertices.Select(v => v.y).ToArray();
            Assert.Equal((grid.rectTransform.rect.yMin, grid.rectTransform.rect.yMax), (ys.Min(), ys.Max()));
            // Below the plot: a label line, the axis line and a hash mark; at the sides: half
            // the end labels.
            var padding = graph.GetComponent<LayoutGroup>().padding;
            Assert.Equal((4, 7, 0, 20), (padding.left, padding.right, padding.top, padding.bottom));

            graph.showHorizontalAxes = false;
            Frames(2);
            Assert.False(axis.gameObject.activeSelf);
            Assert.Equal((0, 0, 0, 0), (padding.left, padding.right, padding.top, padding.bottom));
        }

        [Fact]
        public void CrosshairsFollowThePointerInDataCoordinates()
        {
            var canvas = CreateRect("Canvas", null, 400, 300);
            canvas.gameObject.AddComponent<Canvas>();
            // Centres the 400 by 300 canvas on the screen, so offsets from the screen centre map
            // straight onto the rect.
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            var crosshairs = CreateRect("Crosshairs", canvas, 400, 300).gameObject.AddComponent<GraphCrosshairs>();
            crosshairs.max = new Vector2(10, 10);

            ((IPointerEnterHandler)crosshairs).OnPointerEnter(new PointerEventData { position = new Vector2(Screen.width / 2f + 100, Screen.height / 2f + 75) });
            // 100 of the 200 half-width right of centre is three quarters across, and 0.75 × 10 =
            // 7.5; 75 of the 150 half-height up gives 7.5 as well.
            Assert.Equal(new Vector2(7.5f, 7.5f), crosshairs.cursor);

            // The stand-in's pointer rests at the middle of the screen.
            Frames();
            Assert.Equal(new Vector2(5, 5), crosshairs.cursor);
            var vertices = crosshairs.canvasRenderer.GetMesh().vertices;
            // Vertex 0's x and vertex 4's y are 0, the rect's local centre, where the pointer now
            // is.
            Assert.Equal((0f, 0f), (vertices[0].x, vertices[4].y));
            Assert.DoesNotContain(Debug.messages, m => m.type == LogType.Exception);

            // On a canvas seen through a camera, the pointer enters with no button pressed.
            new GameObject("Camera").AddComponent<Camera>();
            canvas.position = new Vector3(0, 0, 10);
            // The canvas now sits 10 units in front of the camera at scale 0.001, so the same
            // screen point must be converted through the camera to land at 7.5 again.
            canvas.localScale = new Vector3(0.001f, 0.001f, 1);
            ((IPointerEnterHandler)crosshairs).OnPointerEnter(new PointerEventData { position = new Vector2(Screen.width / 2f + 100, Screen.height / 2f + 75), enterEventCamera = Camera.main });
            Assert.Equal(new Vector2(7.5f, 7.5f), crosshairs.cursor);
        }
    }
}
