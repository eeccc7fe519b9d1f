using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valvalix.DeviceDashboard;
using Valvalix.DeviceDashboard.UI;
using Valvalix.HardwareAPI.Unity;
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
        public GameObject root;
        public SerialPortProvider serialPortProvider;
        public ControllerManager controllerManager;
        public WirelessToolManager wirelessToolManager;
        public ControllerListUI controllerList;
        public WirelessToolListUI wirelessToolList;
        public DeviceInspectorUI inspector;
        public HapticOverlay hapticOverlay;
        public FullScreenToggle fullScreenToggle;
        public SerialPortSelector portSelector;
        public NodeTreeVisualizer visualizer;
        public HapticThreadDataProvider dataProvider;
        public AngleMapper mapper;
        public TooltipView tooltipView;

        public static DashboardScene Build()
        {
            var scene = new DashboardScene();
            scene.root = Object("Device Dashboard", null, false);
            var root = scene.root.transform;

            scene.serialPortProvider = Object("SerialPortProvider", root).AddComponent<SerialPortProvider>();

            // The managers clone their device templates, which sit beside them.
            var controllers = Object("Controllers", root);
            var controllerTemplate = Object("Controller", controllers.transform);
            controllerTemplate.AddComponent<HapticThread>();
            scene.controllerManager = controllers.AddComponent<ControllerManager>();
            scene.controllerManager.devicePrefab = controllerTemplate;
            scene.controllerManager.serialPortProvider = scene.serialPortProvider;
            scene.controllerManager.autoRun = true;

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

            BuildCanvas(scene, root);

            scene.root.SetActive(true);
            return scene;
        }

        static void BuildVisualizer(DashboardScene scene, Transform root)
        {
            var camera = Object("Main Camera", root).AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 0.2f, -0.6f);
            var deviceRig = Object("DeviceRig", root).transform;
            var visualizerObject = Object("Visualizer", deviceRig);
            scene.visualizer = visualizerObject.AddComponent<NodeTreeVisualizer>();
            Set(scene.visualizer, "m_Camera", camera);
            scene.dataProvider = Object("HapticThreadDataProvider", root).AddComponent<HapticThreadDataProvider>();
            Set(scene.dataProvider, "m_Visualizer", scene.visualizer);
            scene.dataProvider.deviceRig = deviceRig;

            // The arm model: base, upper arm, forearm and the two passive links, turned by the
            // device's joint angles and the pantograph's passive angles.
            scene.mapper = Object("ArmModel", deviceRig).AddComponent<AngleMapper>();
            var mappings = new List<AngleMapper.AngleMapping>();
            foreach (var (name, axis) in new[] { ("Base", AngleMapper.Axis.Y), ("UpperArm", AngleMapper.Axis.Z), ("Forearm", AngleMapper.Axis.Z), ("PassiveLink1", AngleMapper.Axis.Z), ("PassiveLink2", AngleMapper.Axis.Z) })
                mappings.Add(new AngleMapper.AngleMapping { transform = Object(name, scene.mapper.transform).transform, axis = axis });
            scene.mapper.mappings = mappings.ToArray();
            var animator = scene.mapper.gameObject.AddComponent<DeviceAnimator3DOF>();
            (animator.dataProvider, animator.visualizer, animator.mapper) = (scene.dataProvider, scene.visualizer, scene.mapper);
            (animator.passiveJoint1Index, animator.passiveJoint2Index) = (3, 4);

            // Templates are active objects under an inactive holder, as prefab assets are.
            var templates = Object("Templates", root, false);
            scene.visualizer.framePrefab = BuildFrameTemplate(templates.transform);

            var document = Object("DeviceDocument", root).AddComponent<DeviceXmlNodeTreeProvider>();
            Set(document, "m_XmlAsset", new TextAsset(System.IO.File.ReadAllText(deviceDocumentPath)));
            document.onNodeTreeAvailable.AddListener(scene.visualizer.Visualize);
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
            GameObject Part(string name, Transform under)
            {
                var part = Object(name, under);
                part.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                part.AddComponent<MeshRenderer>();
                return part;
            }
            LinkLine Link(string name)
            {
                var link = Object(name, frame.transform).AddComponent<LinkLine>();
                var cylinder = Part("Cylinder", link.transform);
                Set(link, "m_Cylinder", cylinder.transform);
                Set(link, "m_CylinderRenderer", cylinder.GetComponent<MeshRenderer>());
                return link;
            }
            var component = frame.AddComponent<FrameComponent>();
            Set(component, "m_GraphicsRoot", graphics.transform);
            Set(component, "m_PrimaryJointGameObject", Part("Joint", graphics.transform));
            Set(component, "m_Axes", new List<GameObject> { Part("X", graphics.transform), Part("Y", graphics.transform), Part("Z", graphics.transform) });
            Set(component, "m_Planes", new List<GameObject> { Part("Plane", graphics.transform) });
            Set(component, "m_IntermediaryJointGameObject", Part("IntermediaryJoint", frame.transform));
            Set(component, "m_DLinkLine", Link("DLink"));
            Set(component, "m_RLinkLine", Link("RLink"));
            return frame;
        }

        static void BuildCanvas(DashboardScene scene, Transform root)
        {
            var canvasRect = Rect("Canvas", root);
            canvasRect.anchorMin = canvasRect.anchorMax = new Vector2(0.5f, 0.5f);
            canvasRect.sizeDelta = new Vector2(1920, 1080);
            canvasRect.gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            canvasRect.gameObject.AddComponent<CanvasScaler>();
            canvasRect.gameObject.AddComponent<GraphicRaycaster>();
            var canvas = canvasRect.transform;

            Text("Title", canvas, "Valvalix Device Dashboard");
            Set(scene.visualizer, "m_DeviceInfoText", Text("DeviceInfo", canvas, ""));

            BuildToolbar(scene, canvas);

            // The haptic overlay fades the device panels in and out.
            var overlay = Rect("Overlay", canvas);
            overlay.gameObject.AddComponent<CanvasGroup>();
            scene.hapticOverlay = overlay.gameObject.AddComponent<HapticOverlay>();
            Set(scene.hapticOverlay, "m_CanvasGroup", overlay.GetComponent<CanvasGroup>());
            Set(scene.hapticOverlay, "m_SceneGraphics", scene.visualizer.gameObject);
            Set(scene.hapticOverlay, "m_Visible", true);

            scene.inspector = BuildInspector(scene, overlay);
            scene.controllerList = BuildList<ControllerListUI, ControllerInspectorUIModel>(scene, overlay, "Controllers", "No controllers.", model =>
            {
                model.deviceManager = scene.controllerManager;
                model.dataProvider = scene.dataProvider;
            });
            scene.controllerList.controllerManager = scene.controllerManager;
            scene.controllerList.deviceInspector = scene.inspector;
            scene.wirelessToolList = BuildList<WirelessToolListUI, HandleInspectorUIModel>(scene, overlay, "Wireless Tools", "No wireless tools.", model =>
            {
                model.deviceManager = scene.wirelessToolManager;
            });
            scene.wirelessToolList.wirelessToolManager = scene.wirelessToolManager;
            scene.wirelessToolList.deviceInspector = scene.inspector;
            // The inspector's rows follow the lists in the hierarchy.
            scene.inspector.transform.SetAsLastSibling();

            var factory = Object("DeviceListUIFactory", overlay).AddComponent<DeviceListUIFactory>();
            Set(factory, "m_Lists", new List<DeviceListUI> { scene.controllerList, scene.wirelessToolList });
            factory.provider = scene.serialPortProvider;

            var tooltip = Rect("TooltipView", canvas);
            tooltip.gameObject.AddComponent<CanvasGroup>();
            scene.tooltipView = tooltip.gameObject.AddComponent<TooltipView>();
            scene.tooltipView.textView = Text("Text", tooltip, "");
            scene.tooltipView.textViewLayoutElement = scene.tooltipView.textView.gameObject.AddComponent<LayoutElement>();
            scene.tooltipView.iconView = Rect("Icon", tooltip).gameObject.AddComponent<Image>();
        }

        static void BuildToolbar(DashboardScene scene, Transform canvas)
        {
            var toolbar = Rect("Toolbar", canvas);

            var portRect = Rect("Port", toolbar);
            portRect.gameObject.AddComponent<Image>();
            var dropdown = portRect.gameObject.AddComponent<Dropdown>();
            dropdown.captionText = Text("Label", portRect, "");
            scene.portSelector = portRect.gameObject.AddComponent<SerialPortSelector>();
            Set(scene.portSelector, "m_PortNameDropdown", dropdown);
            // The scene keeps the selector's preference key, so the chosen port is kept across runs.
            Set(scene.portSelector, "m_PlayerPrefsInstanceKey", "DeviceDashboard");
            Set(scene.portSelector, "m_Initialized", true);

            var fullScreen = Button("FullScreen", toolbar, "Full Screen");
            scene.fullScreenToggle = fullScreen.gameObject.AddComponent<FullScreenToggle>();
            scene.fullScreenToggle.image = fullScreen.GetComponent<Image>();
            scene.fullScreenToggle.maximizeSprite = new Sprite { name = "Maximize" };
            scene.fullScreenToggle.minimizeSprite = new Sprite { name = "Minimize" };
            fullScreen.onClick.AddListener(scene.fullScreenToggle.Toggle);

            var quit = Button("Quit", toolbar, "Quit");
            quit.onClick.AddListener(quit.gameObject.AddComponent<ApplicationQuit>().Quit);
        }

        static TList BuildList<TList, TModel>(DashboardScene scene, Transform overlay, string title, string placeholder, System.Action<TModel> bindModel)
            where TList : DeviceListUI
            where TModel : DeviceInspectorUIModel
        {
            var panel = Rect(title, overlay);
            Text("Header", panel, title);
            var list = panel.gameObject.AddComponent<TList>();
            list.serialPortProvider = scene.serialPortProvider;
            list.placeholder = Text("Placeholder", panel, placeholder).gameObject;
            list.busyRect = Rect("Busy", panel);
            list.containerRect = Rect("Container", panel);

            // The row template: a button labelled with the device, greyed through its canvas group.
            var row = Button(title + " Row", list.containerRect, "");
            row.gameObject.AddComponent<CanvasGroup>();
            var model = row.gameObject.AddComponent<TModel>();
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
            inspector.hzValue = new TextComponent(Text("Hz", toolbar, ""));
            inspector.hzTarget = new TextComponent(Text("HzTarget", toolbar, ""));
            inspector.toolbars.Add(toolbar.gameObject);

            inspector.info = BuildValueList("Info", panel);
            inspector.data = BuildValueList("Data", panel);

            var controls = Rect("Controls", panel);
            inspector.controlButtonPrefab = Button("Control", controls, "").gameObject;
            inspector.labeledValuePrefab = Rect("Value", panel).gameObject;
            return inspector;
        }

        static LabeledValueListUI BuildValueList(string name, Transform panel)
        {
            var rect = Rect(name, panel);
            var list = rect.gameObject.AddComponent<LabeledValueListUI>();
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
