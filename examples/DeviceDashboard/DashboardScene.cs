/*
 * Assembles the dashboard's whole object graph in code and returns a DashboardScene whose fields
 * point at its main components. Build makes the root, the serial port provider and the controller
 * manager, then calls BuildVisualizer, adds the wireless tool manager, and calls BuildCanvas,
 * which builds the toolbar, visualizer options, inspector and device lists. The helpers share
 * static state: BuildVisualizer fills s_Layers and s_MaterialKey, which Part and
 * BuildVisualizerOptions read, so it has to run before them. Private serialized fields are filled
 * by name through Set, and public fields are wired directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valvalix.DeviceDashboard;
using Valvalix.DeviceDashboard.UI;
using Valvalix.HardwareAPI.Unity;
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;
using Valvalix.Unity.UI;
using static Valvalix.Examples.DeviceDashboard.SceneBuilder;

namespace Valvalix.Examples.DeviceDashboard
{
    /// <summary>
    /// The Device Dashboard's scene, built in code as the scene file would hold it: the port
    /// provider, the device managers with their device templates, the visualizer, and a canvas with
    /// the toolbar, the device lists, the inspector and the tooltip view. Everything is set up
    /// under an inactive root, then activated, so each Awake finds its references in place.
    /// </summary>
    public class DashboardScene
    {
        /// <summary>
        /// Build and its helpers fill these in as each component is made. Later helpers read them,
        /// so a field has to be assigned before any helper that uses it runs.
        /// </summary>
        public SerialPortProvider serialPortProvider;
        public ControllerManager controllerManager;
        public WirelessToolManager wirelessToolManager;
        public SerialPortSelector portSelector;
        public NodeTreeVisualizer visualizer;
        public HapticThreadDataProvider dataProvider;
        public AngleMapper mapper;
        public MaterialMapper materialMapper;
        public UnitGrid grid;
        public PantographDebugger pantographDebugger;

        public static DashboardScene Build()
        {
            var scene = new DashboardScene();
            var dashboard = Object("Device Dashboard", null, false);
            var root = dashboard.transform;

            scene.serialPortProvider = Object("SerialPortProvider", root).AddComponent<SerialPortProvider>();

            // The managers clone their device templates, which sit beside them.
            var controllers = Object("Controllers", root);
            var controllerTemplate = Object("Controller", controllers.transform);
            controllerTemplate.AddComponent<HapticThread>();
            scene.controllerManager = controllers.AddComponent<ControllerManager>();
            scene.controllerManager.devicePrefab = controllerTemplate;
            scene.controllerManager.serialPortProvider = scene.serialPortProvider;
            // Only the controller manager gets autoRun here; the wireless tool manager keeps
            // whatever default its class has.
            scene.controllerManager.autoRun = true;

            // This call has to come before the wireless tool template. BuildVisualizer assigns
            // scene.dataProvider, which the WirelessTool copies below; without it the tool would
            // get null.
            BuildVisualizer(scene, root);

            var tools = Object("WirelessTools", root);
            var toolTemplate = Object("WirelessTool", tools.transform);
            var toolGraphics = Object("Graphics", toolTemplate.transform);
            toolGraphics.AddComponent<MeshRenderer>();
            var wirelessTool = toolTemplate.AddComponent<WirelessTool>();
            wirelessTool.graphics = toolGraphics.AddComponent<GraphicsToggle>();
            wirelessTool.dataProvider = scene.dataProvider;
            scene.wirelessToolManager = tools.AddComponent<WirelessToolManager>();
            scene.wirelessToolManager.devicePrefab = toolTemplate;
            scene.wirelessToolManager.serialPortProvider = scene.serialPortProvider;

            // This runs after both managers and the visualizer exist, because the lists, the
            // inspector and the options take references to them.
            BuildCanvas(scene, root);

            dashboard.SetActive(true);
            return scene;
        }

        // The visualizer's render layers and the key its parts' materials are looked up by.
        static readonly string[] s_LayerNames = { "Joints", "Links", "Axes", "Planes", "Arm" };
        /// <summary>
        /// Keyed by layer name. Part and BuildVisualizerOptions look layers up here, and a name not
        /// in s_LayerNames throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, RenderLayer> s_Layers = new Dictionary<string, RenderLayer>();
        /// <summary>
        /// One key is shared by every part's MaterialTag and by the single pair in each shading
        /// style's MaterialSet, so each style supplies one material for all parts.
        /// </summary>
        static MaterialSetKey s_MaterialKey;

        static void BuildVisualizer(DashboardScene scene, Transform root)
        {
            // Cleared so the dictionary holds only the layer objects made by this call. The parts
            // and option toggles built afterwards share these objects.
            s_Layers.Clear();
            foreach (var name in s_LayerNames)
            {
                var layer = ScriptableObject.CreateInstance<RenderLayer>();
                layer.name = name;
                layer.visible = true;
                s_Layers[name] = layer;
            }
            s_MaterialKey = ScriptableObject.CreateInstance<MaterialSetKey>();

            var camera = Object("Main Camera", root).AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0.2f, -0.6f);
            var deviceRig = Object("DeviceRig", root).transform;
            var visualizerObject = Object("Visualizer", deviceRig);
            scene.visualizer = visualizerObject.AddComponent<NodeTreeVisualizer>();
            // Set names the field by string, so renaming m_Camera on NodeTreeVisualizer would not
            // be caught at compile time; the same holds for every Set call in this file.
            Set(scene.visualizer, "m_Camera", camera);
            // Stored on the scene here so the animator below, and the wireless tool template in
            // Build, can read it.
            scene.dataProvider = Object("HapticThreadDataProvider", root).AddComponent<HapticThreadDataProvider>();
            Set(scene.dataProvider, "m_Visualizer", scene.visualizer);
            scene.dataProvider.deviceRig = deviceRig;

            // The arm model: base, upper arm, forearm and the two passive links, turned by the
            // device's joint angles and the pantograph's passive angles.
            scene.mapper = Object("ArmModel", deviceRig).AddComponent<AngleMapper>();
            var mappings = new List<AngleMapper.AngleMapping>();
            // Array order sets the mapping indices: Base 0, UpperArm 1, Forearm 2, PassiveLink1 3,
            // PassiveLink2 4. The animator's passive joint indices 3 and 4 point at the last two,
            // so reordering this list means changing those too. Every arm part goes in the Arm
            // layer.
            foreach (var (name, axis) in new[] { ("Base", AngleMapper.Axis.Y), ("UpperArm", AngleMapper.Axis.Z), ("Forearm", AngleMapper.Axis.Z), ("PassiveLink1", AngleMapper.Axis.Z), ("PassiveLink2", AngleMapper.Axis.Z) })
                mappings.Add(new AngleMapper.AngleMapping { transform = Part(name, scene.mapper.transform, "Arm").transform, axis = axis });
            scene.mapper.mappings = mappings.ToArray();
            var animator = scene.mapper.gameObject.AddComponent<DeviceAnimator3DOF>();
            (animator.dataProvider, animator.visualizer, animator.mapper) = (scene.dataProvider, scene.visualizer, scene.mapper);
            (animator.passiveJoint1Index, animator.passiveJoint2Index) = (3, 4);

            // Templates are active objects under an inactive holder, as prefab assets are.
            var templates = Object("Templates", root, false);
            // Made after the layers and key above exist, because every part of the frame is
            // created through Part.
            scene.visualizer.framePrefab = BuildFrameTemplate(templates.transform);

            var document = Object("DeviceDocument", root).AddComponent<DeviceXmlNodeTreeProvider>();
            // Reads the device document from disk during the build. File.ReadAllText throws if
            // Inverse3.xml is missing, and Build then fails before the root is activated.
            Set(document, "m_XmlAsset", new TextAsset(System.IO.File.ReadAllText(deviceDocumentPath)));
            // Each node tree the document reports is handed to the visualizer's Visualize.
            document.onNodeTreeAvailable.AddListener(scene.visualizer.Visualize);
            // Kept on the scene so BuildVisualizerOptions can hand it to DeviceVisualizerUI.
            scene.materialMapper = deviceRig.gameObject.AddComponent<MaterialMapper>();

            // The pantograph's joint markers, kept on the shoulder frame.
            var markers = Object("PantographDebugger", root);
            Set(markers.AddComponent<NodeTreePositionConstraint>(), "m_Visualizer", scene.visualizer);
            // The constraint added on the line above was not kept in a variable, so it is fetched
            // again by GetComponent to set its second field.
            Set(markers.GetComponent<NodeTreePositionConstraint>(), "m_Symbol", "shoulder");
            scene.pantographDebugger = markers.AddComponent<PantographDebugger>();
            Set(scene.pantographDebugger, "m_Visualizer", scene.visualizer);
            // Each pair fills one debugger field with an expression string. Both passive link
            // lengths use the same expression.
            foreach (var (field, expression) in new[] { ("m_ActiveJointDistance", "#activeJointDistance"), ("m_ActiveLink1Length", "#upperArm"), ("m_ActiveLink2Length", "#forearm"), ("m_PassiveLink1Length", "#passiveLink"), ("m_PassiveLink2Length", "#passiveLink"), ("m_ActiveJoint1Angle", "$joint1"), ("m_ActiveJoint2Angle", "$joint2"), ("m_PassiveJoint1Angle", "$passive1"), ("m_PassiveJoint2Angle", "$passive2"), ("m_EndEffectorPosition", "$endEffector") })
                Set(scene.pantographDebugger, field, expression);
            Transform Marker(string field, Transform parent)
            {
                // Substring(2) drops the two-character prefix, so m_ActiveJoint1 gives an object
                // named ActiveJoint1. The marker is stored in the field of that name and returned
                // so it can parent further markers.
                var marker = Object(field.Substring(2), parent).transform;
                Set(scene.pantographDebugger, field, marker);
                return marker;
            }
            var active1 = Marker("m_ActiveJoint1", markers.transform);
            var active2 = Marker("m_ActiveJoint2", markers.transform);
            // Nesting: EndEffector1 sits under PassiveJoint1, which sits under ActiveJoint1, and
            // the second chain mirrors it. The shared EndEffector hangs directly off the markers
            // root.
            Marker("m_EndEffector1", Marker("m_PassiveJoint1", active1));
            Marker("m_EndEffector2", Marker("m_PassiveJoint2", active2));
            Marker("m_EndEffector", markers.transform);

            // The unit grid under the device, which the fade grows with the visualizer while a
            // controller drives it, and shrinks when a device goes (another one that runs shows
            // them again).
            var grid = Object("UnitGrid", root);
            grid.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            scene.grid = grid.AddComponent<UnitGrid>();
            var fade = Object("VisualizerFade", root).AddComponent<VisualizerFade>();
            (fade.visualizer, fade.grid) = (scene.visualizer, scene.grid);
            // Every modification the data provider reports shows the fade again.
            scene.dataProvider.onModified.AddListener(fade.Show);
            // Any delisted port hides the fade, since the listener ignores which port it was.
            scene.serialPortProvider.onDelist.AddListener(_ => fade.Hide());
        }

        /// <summary>A part with a blank mesh, in a render layer and styled by the material mapper.</summary>
        static GameObject Part(string name, Transform under, string layer)
        {
            // Each part gets its own empty Mesh. Its layer is looked up in s_Layers, so Part only
            // works after BuildVisualizer has filled that dictionary with a matching name.
            var part = Object(name, under);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            part.AddComponent<MeshRenderer>();
            part.AddComponent<MaterialTag>().key = s_MaterialKey;
            part.AddComponent<RenderLayerToggle>().layer = s_Layers[layer];
            return part;
        }

        /// <summary>The Inverse3's device document, shipped beside the program.</summary>
        public static string deviceDocumentPath => System.IO.Path.Combine(System.AppContext.BaseDirectory, "Inverse3.xml");

        /// <summary>
        /// A frame: its graphics (joint, axes, plane) under a graphics root, the intermediary joint,
        /// and the link lines to its parent. Meshes are blank.
        /// </summary>
        static GameObject BuildFrameTemplate(Transform parent)
        {
            var frame = Object("Frame", parent);
            var graphics = Object("Graphics", frame.transform);
            LinkLine Link(string name)
            {
                // Each link line is a child of the frame, not of its graphics root. It carries a
                // cylinder part in the Links layer, and the cylinder's transform and renderer are
                // stored in the line's fields.
                var link = Object(name, frame.transform).AddComponent<LinkLine>();
                var cylinder = Part("Cylinder", link.transform, "Links");
                Set(link, "m_Cylinder", cylinder.transform);
                Set(link, "m_CylinderRenderer", cylinder.GetComponent<MeshRenderer>());
                return link;
            }
            var component = frame.AddComponent<FrameComponent>();
            Set(component, "m_GraphicsRoot", graphics.transform);
            // The joint, axes and plane sit under the graphics root; the intermediary joint and
            // the two link lines are direct children of the frame.
            Set(component, "m_PrimaryJointGameObject", Part("Joint", graphics.transform, "Joints"));
            Set(component, "m_Axes", new List<GameObject> { Part("X", graphics.transform, "Axes"), Part("Y", graphics.transform, "Axes"), Part("Z", graphics.transform, "Axes") });
            Set(component, "m_Planes", new List<GameObject> { Part("Plane", graphics.transform, "Planes") });
            Set(component, "m_IntermediaryJointGameObject", Part("IntermediaryJoint", frame.transform, "Joints"));
            Set(component, "m_DLinkLine", Link("DLink"));
            Set(component, "m_RLinkLine", Link("RLink"));
            return frame;
        }

        static void BuildCanvas(DashboardScene scene, Transform root)
        {
            var canvasRect = Rect("Canvas", root);
            // Unlike Rect's default stretch anchors, the canvas is centred at a fixed 1920 by 1080
            // size.
            canvasRect.anchorMin = canvasRect.anchorMax = new Vector2(0.5f, 0.5f);
            canvasRect.sizeDelta = new Vector2(1920, 1080);
            canvasRect.gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            canvasRect.gameObject.AddComponent<CanvasScaler>();
            canvasRect.gameObject.AddComponent<GraphicRaycaster>();
            var canvas = canvasRect.transform;

            Text("Title", canvas, "Valvalix Device Dashboard");
            // The device info text starts empty and is handed to the visualizer to fill.
            Set(scene.visualizer, "m_DeviceInfoText", Text("DeviceInfo", canvas, ""));

            // Sibling order is creation order: title, device info, toolbar, options, overlay, then
            // tooltip view. Later siblings draw over earlier ones, so the tooltip view ends up on
            // top.
            BuildToolbar(scene, canvas);
            BuildVisualizerOptions(scene, canvas);

            // The haptic overlay fades the device panels in and out.
            var overlay = Rect("Overlay", canvas);
            overlay.gameObject.AddComponent<CanvasGroup>();
            var hapticOverlay = overlay.gameObject.AddComponent<HapticOverlay>();
            Set(hapticOverlay, "m_CanvasGroup", overlay.GetComponent<CanvasGroup>());
            Set(hapticOverlay, "m_SceneGraphics", scene.visualizer.gameObject);
            Set(hapticOverlay, "m_Visible", true);

            // Built before the lists because both take it as their deviceInspector.
            var inspector = BuildInspector(scene, overlay);
            // The lambda fills the row model's manager-specific fields. Controller rows also get
            // the data provider; wireless tool rows do not.
            var controllerList = BuildList<ControllerListUI, ControllerInspectorUIModel>(scene, overlay, "Controllers", "No controllers.", model =>
            {
                model.deviceManager = scene.controllerManager;
                model.dataProvider = scene.dataProvider;
            });
            controllerList.controllerManager = scene.controllerManager;
            controllerList.deviceInspector = inspector;
            var wirelessToolList = BuildList<WirelessToolListUI, HandleInspectorUIModel>(scene, overlay, "Wireless Tools", "No wireless tools.", model =>
            {
                model.deviceManager = scene.wirelessToolManager;
            });
            wirelessToolList.wirelessToolManager = scene.wirelessToolManager;
            wirelessToolList.deviceInspector = inspector;
            // The inspector's rows follow the lists in the hierarchy.
            inspector.transform.SetAsLastSibling();

            // The factory is given both lists and the serial port provider.
            var factory = Object("DeviceListUIFactory", overlay).AddComponent<DeviceListUIFactory>();
            Set(factory, "m_Lists", new List<DeviceListUI> { controllerList, wirelessToolList });
            factory.provider = scene.serialPortProvider;

            var tooltip = Rect("TooltipView", canvas);
            tooltip.gameObject.AddComponent<CanvasGroup>();
            var tooltipView = tooltip.gameObject.AddComponent<TooltipView>();
            tooltipView.textView = Text("Text", tooltip, "");
            tooltipView.textViewLayoutElement = tooltipView.textView.gameObject.AddComponent<LayoutElement>();
            tooltipView.iconView = Rect("Icon", tooltip).gameObject.AddComponent<Image>();
        }

        /// <summary>
        /// The visualizer's options: a toggle per render layer, and one choice among the shading
        /// styles and among the frame matrices.
        /// </summary>
        static void BuildVisualizerOptions(DashboardScene scene, Transform canvas)
        {
            var panel = Rect("VisualizerOptions", canvas);
            var ui = panel.gameObject.AddComponent<DeviceVisualizerUI>();
            (ui.visualizer, ui.dataProvider, ui.mapper) = (scene.visualizer, scene.dataProvider, scene.materialMapper);
            // Makes a toggle on its own rect, named and labelled with the given text.
            Toggle Option(string label)
            {
                var rect = Rect(label, panel);
                Text("Label", rect, label);
                return rect.gameObject.AddComponent<Toggle>();
            }
            // Toggles of one choice act as a toggle group: turning one on turns the others off.
            void Choice(List<Toggle> toggles, Toggle toggle, System.Action activate)
            {
                // Registers the toggle in its group. A click that would turn it off turns it back
                // on silently, and a click that turns it on clears the others silently, then calls
                // activate. Example: with Flat on, clicking Shaded turns Flat off without firing
                // its listener and activates the Shaded set; clicking Shaded again changes nothing
                // and activates nothing.
                toggles.Add(toggle);
                toggle.onValueChanged.AddListener(on =>
                {
                    if (!on) { toggle.SetIsOnWithoutNotify(true); return; }
                    foreach (var other in toggles) if (other != toggle) other.SetIsOnWithoutNotify(false);
                    activate();
                });
            }

            var layers = new List<DeviceVisualizerUI.RenderLayerUI>();
            foreach (var name in s_LayerNames)
            {
                var layer = s_Layers[name];
                var toggle = Option("Show " + name);
                // Layer toggles are independent of each other; each writes its own layer's visible
                // flag directly.
                toggle.onValueChanged.AddListener(on => layer.visible = on);
                layers.Add(new DeviceVisualizerUI.RenderLayerUI { layer = layer, toggle = toggle });
            }
            Set(ui, "m_RenderLayers", layers.ToArray());

            var styles = new List<DeviceVisualizerUI.RenderStyleUI>();
            var styleToggles = new List<Toggle>();
            foreach (var name in new[] { "Shaded", "Flat", "Wireframe" })
            {
                // Each style gets its own MaterialSet with one pair, mapping the shared key to a
                // new material named after the style.
                var set = ScriptableObject.CreateInstance<MaterialSet>();
                set.name = name;
                set.pairs.Add(new MaterialMapping { key = s_MaterialKey, material = new Material { name = name } });
                var toggle = Option(name + " Shading");
                // The foreach variable is fresh on each iteration, so each toggle's lambda
                // activates its own style's set.
                Choice(styleToggles, toggle, () => ui.ActivateRenderStyle(set));
                styles.Add(new DeviceVisualizerUI.RenderStyleUI { name = name, materialSet = set, toggle = toggle });
            }
            Set(ui, "m_RenderStyles", styles.ToArray());

            // Each convention's axes as rotations of the engineering frame (Z up, right-handed).
            var matrices = new List<DeviceVisualizerUI.MatrixTypeUI>();
            var matrixToggles = new List<Toggle>();
            foreach (var (type, rotation) in new[] {
                (DeviceVisualizerUI.MatrixType.Engineering, Quaternion.identity),
                (DeviceVisualizerUI.MatrixType.Unity, Quaternion.Euler(-90, 0, 0)),
                (DeviceVisualizerUI.MatrixType.Unreal, Quaternion.Euler(-90, 0, 90)),
                (DeviceVisualizerUI.MatrixType.Omniverse, Quaternion.Euler(0, 0, 90)) })
            {
                // The label comes from the enum name, giving for example "Unity Matrix". Each
                // lambda captures its own iteration's type.
                var toggle = Option(type + " Matrix");
                Choice(matrixToggles, toggle, () => ui.ActivateMatrix(type));
                // The rotation is stored as a 4 by 4 matrix; the engineering entry is the
                // identity.
                matrices.Add(new DeviceVisualizerUI.MatrixTypeUI { type = type, toggle = toggle, matrix = Matrix4x4.Rotate(rotation) });
            }
            Set(ui, "m_MatrixTypes", matrices.ToArray());
        }

        static void BuildToolbar(DashboardScene scene, Transform canvas)
        {
            var toolbar = Rect("Toolbar", canvas);

            var portRect = Rect("Port", toolbar);
            portRect.gameObject.AddComponent<Image>();
            var dropdown = portRect.gameObject.AddComponent<Dropdown>();
            dropdown.captionText = Text("Label", portRect, "");
            scene.portSelector = portRect.gameObject.AddComponent<SerialPortSelector>();
            // The selector is given the dropdown by field name. The dropdown's caption starts as
            // an empty label.
            Set(scene.portSelector, "m_PortNameDropdown", dropdown);

            var fullScreen = Button("FullScreen", toolbar, "Full Screen");
            var fullScreenToggle = fullScreen.gameObject.AddComponent<FullScreenToggle>();
            // The toggle's image is the Image that Button added to the same object. The two
            // sprites are blank and differ only by name.
            fullScreenToggle.image = fullScreen.GetComponent<Image>();
            fullScreenToggle.maximizeSprite = new Sprite { name = "Maximize" };
            fullScreenToggle.minimizeSprite = new Sprite { name = "Minimize" };
            fullScreen.onClick.AddListener(fullScreenToggle.Toggle);

            var quit = Button("Quit", toolbar, "Quit");
            // ApplicationQuit is added to the button's own object, and its Quit becomes the click
            // handler.
            quit.onClick.AddListener(quit.gameObject.AddComponent<ApplicationQuit>().Quit);
        }

        /// <summary>
        /// Generic over the list and row model types, so one builder serves both device kinds.
        /// </summary>
        static TList BuildList<TList, TModel>(DashboardScene scene, Transform overlay, string title, string placeholder, System.Action<TModel> bindModel)
            where TList : DeviceListUI
            where TModel : DeviceInspectorUIModel
        {
            var panel = Rect(title, overlay);
            Text("Header", panel, title);
            var list = panel.gameObject.AddComponent<TList>();
            list.serialPortProvider = scene.serialPortProvider;
            list.placeholder = Text("Placeholder", panel, placeholder).gameObject;
            // The busy and container rects are children of the panel, next to the header and
            // placeholder.
            list.busyRect = Rect("Busy", panel);
            list.containerRect = Rect("Container", panel);

            // The row template: a button labelled with the device, greyed through its canvas group.
            var row = Button(title + " Row", list.containerRect, "");
            row.gameObject.AddComponent<CanvasGroup>();
            var model = row.gameObject.AddComponent<TModel>();
            // The provider is assigned before bindModel runs, so bindModel sees it and could
            // replace it.
            model.serialPortProvider = scene.serialPortProvider;
            bindModel(model);
            list.prefabRect = (RectTransform)row.transform;
            return list;
        }

        static DeviceInspectorUI BuildInspector(DashboardScene scene, Transform overlay)
        {
            var panel = Rect("Inspector", overlay);
            var inspector = panel.gameObject.AddComponent<DeviceInspectorUI>();
            inspector.serialPortProvider = scene.serialPortProvider;
            inspector.canvasGroup = panel.gameObject.AddComponent<CanvasGroup>();
            inspector.layoutGroup = panel.gameObject.AddComponent<VerticalSplitLayoutGroup>();
            inspector.placeholder = Text("Placeholder", panel, "Select a device to inspect it.").gameObject;

            var toolbar = Rect("Rate", panel);
            // The Rate toolbar's two texts are wrapped in TextComponent, and the toolbar is
            // registered in the inspector's toolbars list.
            inspector.hzValue = new TextComponent(Text("Hz", toolbar, ""));
            inspector.hzTarget = new TextComponent(Text("HzTarget", toolbar, ""));
            inspector.toolbars.Add(toolbar.gameObject);

            // Info and Data each get their own value list with its own row template.
            inspector.info = BuildValueList("Info", panel);
            inspector.data = BuildValueList("Data", panel);

            var controls = Rect("Controls", panel);
            inspector.controlButtonPrefab = Button("Control", controls, "").gameObject;
            // The labelled value template is a bare rect on the panel; nothing else is added to it
            // here.
            inspector.labeledValuePrefab = Rect("Value", panel).gameObject;
            return inspector;
        }

        static LabeledValueListUI BuildValueList(string name, Transform panel)
        {
            var rect = Rect(name, panel);
            var list = rect.gameObject.AddComponent<LabeledValueListUI>();
            // The placeholder is an empty rect. The row template's label and value texts start as
            // "Label" and "Value".
            list.placeholder = Rect("Placeholder", rect).gameObject;
            var row = Rect("Row", rect);
            var ui = row.gameObject.AddComponent<LabeledValueUI>();
            ui.labelText = new TextComponent(Text("Label", row, "Label"));
            ui.valueText = new TextComponent(Text("Value", row, "Value"));
            list.prefab = row.gameObject;
            return list;
        }
    }
}
