/*
 * Builds and drives a scene of GameObjects from a node tree. Visualize stores the tree and marks
 * the context dirty. On the next Update, PopulateContext destroys the previous objects, clears the
 * shared context, and runs two ordered processor passes over every node: the first creates objects
 * and components, and the second post-processes them. Display settings live in serialized fields.
 * The setters push them to cached frame components at once, and ApplyComponentModifications pushes
 * all of them in bulk after each rebuild. A data provider's modification event pushes values into
 * binding components and re-orients device root components.
 */
using System.Collections.Generic;
using Valvalix.Models;
using Valvalix.Models.NodeModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Valvalix.Unity.NodeModel
{
    [AddComponentMenu("Valvalix/Node Model/Node Tree Visualizer")]
    public class NodeTreeVisualizer : MonoBehaviour
    {
        #region Members

        #region Serialized State

        /// <summary>
        /// Display settings; these fields are the source of truth re-applied to every cached frame
        /// component after each rebuild, so each setter below writes here first.
        /// </summary>
        [SerializeField] private bool m_ApplyBaseOffset = true;
        [SerializeField] private bool m_ShowLinks = true;
        [SerializeField] private bool m_ShowFrames = true;
        [SerializeField] private bool m_ShowFrameAxes = true;
        [SerializeField] private bool m_ShowFramePlanes = true;
        [SerializeField] private float m_UnifromFrameGraphicsScale = 0.1f;
        [SerializeField] private Matrix4x4 m_GraphicsMatrix = Matrix4x4.identity;

        [SerializeField] private Camera m_Camera;

        [SerializeField] private RectTransform m_FrameUIContainer;
        [SerializeField] private Graphic m_DeviceInfoText;

        [SerializeField] private GameObject m_FramePrefab;
        [SerializeField] private GameObject m_FrameUIPrefab;

        [SerializeField] private UnityEvent m_OnRepopulateContext = new UnityEvent();
        [SerializeField] private UnityEvent m_OnApplyComponentModifications = new UnityEvent();

        /// <summary>
        /// Rotation given to device root components when the base offset is on, and identity
        /// otherwise; serialized but hidden from the inspector.
        /// </summary>
        [SerializeField, HideInInspector] private Quaternion m_Orientation;
        #endregion

        #region Fields

        /// <summary>
        /// Changed only through SetDataProvider, which moves the modification listener along with
        /// it.
        /// </summary>
        private IDataProvider m_DataProvider;

        /// <summary>
        /// Camera pose captured in Awake and restored by RecenterView.
        /// </summary>
        private Vector3 m_InitialViewPosition;
        private Quaternion m_InitialViewRotation;

        private INodeTree m_NodeTree;
        private NodeTreeVisualizerContext m_Context;
        /// <summary>
        /// Dirty flags read in Update, so several requests within one frame collapse into a single
        /// rebuild or a single re-apply.
        /// </summary>
        private bool m_ShouldPopulateContext;
        private bool m_ShouldApplyComponentModifications;

        private NodePrefabProvider m_NodePrefabProvider;
        private NodeComponentTypeProvider m_NodeComponentTypeProvider;
        /// <summary>
        /// Outer list order is pass order; each pass finishes over the whole tree before the next
        /// one starts.
        /// </summary>
        private List<List<NodeProcessor>> m_NodeProcessorPasses;
        #endregion

        #region Properties

        public IDataProvider dataProvider => m_DataProvider;

        public GameObject framePrefab { get => m_FramePrefab; set => m_FramePrefab = value; }

        public GameObject frameUIPrefab { get => m_FrameUIPrefab; set => m_FrameUIPrefab = value; }

        public INodeTree tree => m_NodeTree;

        public INodeTreeVisualizerContext context => m_Context;

        public UnityEvent onRepopulateContext => m_OnRepopulateContext;

        public UnityEvent onUpdateContext => m_OnApplyComponentModifications;

        public Transform root => transform;

        public Quaternion orientation { get => m_Orientation; set => m_Orientation = value; }

        #endregion

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Deferred: nothing is rebuilt until the next Update.
        /// </summary>
        public void SetContextDirty()
        {
            m_ShouldPopulateContext = true;
        }

        public void SetComponentsDirty()
        {
            m_ShouldApplyComponentModifications = true;
        }

        /// <summary>
        /// Objects from a previous tree stay in place until the next Update, when PopulateContext
        /// destroys them and rebuilds from this tree.
        /// </summary>
        public void Visualize(INodeTree tree)
        {
            m_NodeTree = tree;

            Debug.Log(string.Format("{0} nodes in tree.", tree.count));

            SetContextDirty();
        }        

        #endregion

        #region Private

        #region Unity Methods

        /// <summary>
        /// Called once from InitializeContext, so the prefab registered is whatever m_FramePrefab
        /// held at Awake time.
        /// </summary>
        private void DefineNodePrefabs()
        {
            m_NodePrefabProvider.AddPrefab<FrameNode>(m_FramePrefab);
        }

        /// <summary>
        /// Maps each node type to the component type attached to its GameObject: frame, binding and
        /// pantograph nodes each get their own.
        /// </summary>
        private void DefineNodeComponentTypes()
        {
            m_NodeComponentTypeProvider.AddNodeComponentType<FrameNode, FrameComponent>();
            m_NodeComponentTypeProvider.AddNodeComponentType<BindingNode, BindingComponent>();
            m_NodeComponentTypeProvider.AddNodeComponentType<PantographNode, PantographComponent>();
        }

        /// <summary>
        /// Order matters. Pass 1 creates each node's GameObject under root, links children,
        /// attaches components, then handles defines and variables. Pass 2 only runs after pass 1
        /// has visited every node of the tree, so its post-processors can depend on any node's
        /// pass-1 results, not just those of nodes visited earlier.
        /// </summary>
        private void DefineNodeProcessorPasses()
        {
            var pass1 = new List<NodeProcessor>();
            pass1.Add(new InitializeGameObjectProcessor(m_NodePrefabProvider, root));
            pass1.Add(new ChildNodeProcessor());
            pass1.Add(new InitializeNodeComponentProcessor(m_NodeComponentTypeProvider));
            pass1.Add(new DefineNodeProcessor());
            pass1.Add(new VariableNodeProcessor());

            m_NodeProcessorPasses.Add(pass1);

            var pass2 = new List<NodeProcessor>();
            pass2.Add(new SymbolNodePostProcessor());
            pass2.Add(new NameNodeParentGameObjectPostProcessor());
            pass2.Add(new VersionNodeParentGameObjectPostProcessor());
            pass2.Add(new FrameNodePostProcessor());

            m_NodeProcessorPasses.Add(pass2);
        }

        /// <summary>
        /// All processors share the single context created in InitializeContext; replacing
        /// m_Context later would require binding again.
        /// </summary>
        private void BindNodeProcessorPassesToContext()
        {
            foreach (var pass in m_NodeProcessorPasses)
            {
                foreach (var processor in pass)
                {
                    processor.context = m_Context;
                }
            }
        }

        /// <summary>
        /// Runs in Awake. Until then m_Context is null, so PopulateContext and
        /// ApplyComponentModifications return early and the setters only store their values.
        /// </summary>
        private void InitializeContext()
        {
            m_Context = new NodeTreeVisualizerContext();

            m_NodePrefabProvider = new NodePrefabProvider();
            DefineNodePrefabs();

            m_NodeComponentTypeProvider = new NodeComponentTypeProvider();
            DefineNodeComponentTypes();

            m_NodeProcessorPasses = new List<List<NodeProcessor>>(2);
            DefineNodeProcessorPasses();
            BindNodeProcessorPassesToContext();
        }

        /// <summary>
        /// Needs m_Camera assigned before Awake; the pose is read only this once.
        /// </summary>
        private void CacheInitialViewState()
        {
            var cameraTransform = m_Camera.transform;

            m_InitialViewPosition = cameraTransform.position;
            m_InitialViewRotation = cameraTransform.rotation;
        }

        /// <summary>
        /// Bindings receive the new data first. Then each device root is turned to orientation, or
        /// to identity when the base offset is off.
        /// </summary>
        private void OnDataProviderModified()
        {
            foreach (var bindingComponent in m_Context.GetCachedComponents<BindingComponent>())
            {
                bindingComponent.Push(dataProvider);
            }

            // With no tree yet there are no device roots to turn.
            if (tree == null)
            {
                return;
            }

            foreach (var node in tree.GetRootNodes())
            {
                // Roots that are not devices, and devices without a registered component, are
                // skipped.
                if (node is DeviceNode deviceNode && context.TryGetComponent(deviceNode, out var component))
                {
                    component.transform.localRotation = m_ApplyBaseOffset ? orientation : Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Any inspector change rebuilds the scene. In play mode it also requests a re-apply
        /// directly, though the rebuild requests one as well.
        /// </summary>
        private void OnValidate()
        {
            SetContextDirty();

            if (Application.isPlaying)
            {
                SetComponentsDirty();
            }
        }

        private void Awake()
        {
            InitializeContext();
            CacheInitialViewState();
        }

        private void Start()
        {
            // Requires m_DeviceInfoText to be assigned.
            m_DeviceInfoText.SetText("");
        }

        private void Update()
        {
            // Populate runs first: it sets the components flag, which the check below then sees,
            // so new components get their settings in the same frame.
            if (m_ShouldPopulateContext)
            {
                PopulateContext();
            }

            if (m_ShouldApplyComponentModifications)
            {
                ApplyComponentModifications();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Detaches from the previous provider before attaching to the new one, so a replaced
        /// provider no longer triggers updates; passing null just clears the subscription.
        /// </summary>
        public void SetDataProvider(IDataProvider dataProvider)
        {
            m_DataProvider?.onModified.RemoveListener(OnDataProviderModified);
            m_DataProvider = dataProvider;
            m_DataProvider?.onModified.AddListener(OnDataProviderModified);
        }

        public void RecenterView()
        {
            var cameraTransform = m_Camera.transform;

            // Restores the pose cached in Awake.
            cameraTransform.SetPositionAndRotation(m_InitialViewPosition, m_InitialViewRotation);

            // for some reason, only runs when enabled through a certain editor method based on the editor type
            cameraTransform.gameObject.SendMessage("OnEnable");
        }

        /// <summary>
        /// Only root frame components take applyTransform. Before Awake the value is only stored
        /// and reaches the components at the next re-apply.
        /// </summary>
        public void ToggleBaseOffset(bool active)
        {
            m_ApplyBaseOffset = active;

            if (m_Context != null)
            {
                ModifyComponents<FrameComponent>(m_Context.rootFrameComponents, f => f.applyTransform = active);
            }
        }

        /// <summary>
        /// Each visibility and size setter follows one pattern: store the value so later rebuilds
        /// keep it, then push it to the frame components already cached.
        /// </summary>
        public void SetLinkVisibility(bool visible)
        {
            m_ShowLinks = visible;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.linksVisible = visible);
            }
        }
        public void SetFrameVisibility(bool visible)
        {
            m_ShowFrames = visible;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.visible = visible);
            }
        }

        public void SetFrameAxisVisibility(bool visible)
        {
            m_ShowFrameAxes = visible;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.axesVisible = visible);
            }
        }

        public void SetFramePlaneVisibility(bool visible)
        {
            m_ShowFramePlanes = visible;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.planesVisible = visible);
            }
        }

        public void SetFrameSize(float size)
        {
            m_UnifromFrameGraphicsScale = size;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.uniformGraphicsScale = size);
            }
        }

        public void SetFrameMatrix(Matrix4x4 matrix)
        {
            m_GraphicsMatrix = matrix;

            if (m_Context != null)
            {
                ModifyCachedComponents<FrameComponent>(f => f.graphicsMatrix = matrix);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The flag is cleared only after the null check, so a request made before the context
        /// exists stays pending until Awake has run.
        /// </summary>
        private void PopulateContext()
        {
            if (m_Context == null)
            {
                return;
            }

            m_ShouldPopulateContext = false;

            // Unity defers Destroy until the end of the frame, so the old objects disappear after
            // this Update while the context forgets them immediately.
            foreach (var gameObject in m_Context.gameObjects)
            {
                Destroy(gameObject);
            }

            // Objects are destroyed before Clear because Clear drops the only references the
            // visualizer holds to them.
            m_Context.Clear();

            if (m_NodeTree != null)
            {
                // Set after Clear and before any pass, so processors resolve expressions against
                // this tree's parse context.
                m_Context.expressionResolutionContext.valueParseContext = m_NodeTree.valueParseContext;

                // Each pass walks the whole tree; at each node, the processors of that pass run in
                // list order.
                foreach (var pass in m_NodeProcessorPasses)
                {
                    m_NodeTree.TraverseNodes(node =>
                    {
                        foreach (var processor in pass)
                        {
                            processor.TryProcessNode(node);
                        }
                    });
                }
            }

            // New components then receive the stored display settings; because Update checks this
            // flag after repopulating, that happens in the same frame.
            SetComponentsDirty();

            // Listeners are invoked even when there is no tree and the rebuild left the context
            // empty.
            m_OnRepopulateContext.Invoke();
        }

        /// <summary>
        /// Applies modify to each component in turn.
        /// </summary>
        private void ModifyComponents<TComponent>(IEnumerable<TComponent> components, UnityAction<TComponent> modify)
            where TComponent : Component
        {
            foreach (var component in components)
            {
                modify(component);
            }
        }

        /// <summary>
        /// Requires m_Context to be non-null; every caller checks first.
        /// </summary>
        private void ModifyCachedComponents<TComponent>(UnityAction<TComponent> modify)
            where TComponent : Component
        {
            ModifyComponents(m_Context.GetCachedComponents<TComponent>(), modify);
        }

        /// <summary>
        /// Re-applies every stored setting, so components match the serialized fields even if some
        /// setters ran before the components existed.
        /// </summary>
        private void ApplyComponentModifications()
        {
            if (m_Context == null)
            {
                return;
            }

            m_ShouldApplyComponentModifications = false;

            // One sweep over the cache per setting; the base offset goes only to the root frames.
            ModifyCachedComponents<FrameComponent>(f => f.linksVisible = m_ShowLinks);
            ModifyCachedComponents<FrameComponent>(f => f.visible = m_ShowFrames);
            ModifyCachedComponents<FrameComponent>(f => f.axesVisible = m_ShowFrameAxes);
            ModifyCachedComponents<FrameComponent>(f => f.planesVisible = m_ShowFramePlanes);
            ModifyCachedComponents<FrameComponent>(f => f.uniformGraphicsScale = m_UnifromFrameGraphicsScale);
            ModifyCachedComponents<FrameComponent>(f => f.graphicsMatrix = m_GraphicsMatrix);
            ModifyComponents(m_Context.rootFrameComponents, f => f.applyTransform = m_ApplyBaseOffset);

            m_OnApplyComponentModifications.Invoke();
        }

        #endregion

        #endregion

        #endregion
    }
}
