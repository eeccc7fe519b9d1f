using System.Collections.Generic;
using Valvalix.Models.NodeModel;
using Valvalix.Models.Physical;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// A mono behavior used to communicate and populate a <see cref="ValvalixScene"/>'s
    /// hierarchy of <see cref="FrameComponent"/>s; which are also responsible for persisting
    /// the corresponding frame's DH parameters.
    /// </summary>
    public class FrameComponent : ResolvedNodeComponent<FrameNode>
    {
        private ResolvedExpression<Length> m_D;
        private ResolvedExpression<Length> m_R;
        private ResolvedExpression<Angle> m_Theta;
        private ResolvedExpression<Angle> m_Alpha;

        [SerializeField] private List<GameObject> m_Axes;
        [SerializeField] private List<GameObject> m_Planes;
        [SerializeField] private bool m_LinksVisible = true;
        [SerializeField] private bool m_Visible = true;
        [SerializeField] private bool m_AxesVisible = true;
        [SerializeField] private bool m_PlanesVisible = true;
        [SerializeField] private bool m_ApplyTransform = true;
        [SerializeField]
        [FormerlySerializedAs("m_GraphicsScaleRoot")]
        private Transform m_GraphicsRoot;
        [SerializeField] private float m_UniformGraphicsScale = 1.0f;
        [SerializeField] private Matrix4x4 m_GraphicsMatrix = Matrix4x4.identity;
        [SerializeField] private GameObject m_PrimaryJointGameObject;
        [SerializeField] private GameObject m_IntermediaryJointGameObject;
        [SerializeField] private LinkLine m_DLinkLine;
        [SerializeField] private LinkLine m_RLinkLine;
        private bool m_HasLinkLine;

        [SerializeField] private bool m_Hidden = false;

        [SerializeField] private UnityEvent m_OnUpdateGizmos = new UnityEvent();

        private bool m_GizmosAreDirty;

        /// <summary>
        /// This frame's translation along the Z axis; measured from origin of the
        /// parent frame to the intersection of the perpendicular between both the Z
        /// and X axis, of this frame and its parent respectively.
        /// </summary>
        public Length d => m_D.value;

        /// <summary>
        /// This frame's translation along the X axis; measured from the perpendicular
        /// intersection of the Z axis and X axis, of this frame and its parent respectively,
        /// to this frame's origin; the intersection of the Z and X axis.
        /// </summary>
        public Length r => m_R.value;

        /// <summary>
        /// This frame's rotation about the Z axis of its parent's frame; measured counterclockwise
        /// from the parent's X to this frame's X according to the right-hand rule.
        /// </summary>
        public Angle theta => m_Theta.value;

        /// <summary>
        /// This frame's rotation about its own X axis translation by ⍺ the angle between
        /// the Z axis of its parent's frame to the Z axis of this frame.
        /// </summary>
        public Angle alpha => m_Alpha.value;

        /// <summary>
        /// The Unity game objects representing the frame's XYZ axes.
        /// </summary>
        public IEnumerable<GameObject> axes => m_Axes;

        /// <summary>
        /// The Unity game objects representing the frame's planes.
        /// </summary>
        public IEnumerable<GameObject> planes => m_Planes;

        /// <summary>
        /// Indicates whether the visual aids help to visualizing this
        /// frame's DH parameters - excluding the axes and planes - should
        /// be visible.
        /// </summary>
        [SerializeField]
        public bool linksVisible
        {
            get => m_LinksVisible;
            set
            {
                m_LinksVisible = value;
                UpdateLinkVisibility();
            }
        }

        /// <summary>
        /// Indicates whether this entire frame should be visible.
        /// </summary>
        public bool visible
        {
            get => m_Visible;
            set
            {
                if (value != m_Visible)
                {
                    m_Visible = value;
                    UpdateAxisAndPlaneVisibility();
                }
            }
        }

        /// <summary>
        /// Indicates whether the axes visible should be visible.
        /// </summary>
        public bool axesVisible
        {
            get => m_AxesVisible;
            set
            {
                if (value != m_AxesVisible)
                {
                    m_AxesVisible = value;
                    // Axes show only when the whole frame, the axes flag and the not-hidden state
                    // all agree; hidden overrides both other flags.
                    UpdateVisibility(m_Axes, m_Visible && m_AxesVisible && !m_Hidden);
                }
            }
        }

        /// <summary>
        /// Indicates whether the planes should be visible.
        /// </summary>
        public bool planesVisible
        {
            get => m_PlanesVisible;
            set
            {
                if (value != m_PlanesVisible)
                {
                    m_PlanesVisible = value;
                    UpdateVisibility(m_Planes, m_Visible && m_PlanesVisible && !m_Hidden);
                }
            }
        }

        /// <summary>
        /// Indicates whether this frame is hidden. Currently used
        /// to track whether this frame is the root frame of a
        /// pantograph.
        /// </summary>
        public bool hidden
        {
            get => m_Hidden;
            set
            {
                if (value != m_Hidden)
                {
                    m_Hidden = value;
                    UpdateAxisAndPlaneVisibility();
                }
            }
        }

        /// <summary>
        /// Indicates whether the frame's DH parameters should be applied; translating
        /// and rotating the frame and its descendents, as defined by the DH parameters.
        ///
        /// When set to <c>false</c> the frame will be reset to its initial position
        /// and orientation; which is typically at the origin pointing towards the X axis.
        /// </summary>
        public bool applyTransform
        {
            get => m_ApplyTransform;
            set
            {
                if (value != m_ApplyTransform)
                {
                    m_ApplyTransform = value;
                    UpdateTransform();
                }
            }
        }

        /// <summary>
        /// A value that is used to scale this frame's graphics; applied after
        /// the frame's graphics matrix.
        /// </summary>
        public float uniformGraphicsScale
        {
            get => m_UniformGraphicsScale;
            set
            {
                if (value != m_UniformGraphicsScale)
                {
                    m_UniformGraphicsScale = value;
                    UpdateGraphicsRoot();
                }
            }
        }

        /// <summary>
        /// A transform is used to correct and scale the graphical representation of
        /// this frame's planes and axes; to best visually communicate the frame's
        /// contextual metadata - which coordinate system maps this frame's local axes,
        /// which part of the device's kinematics it represents, etc.
        /// </summary>
        public Matrix4x4 graphicsMatrix
        {
            get => m_GraphicsMatrix;
            set
            {
                if (value != m_GraphicsMatrix)
                {
                    m_GraphicsMatrix = value;
                    UpdateGraphicsRoot();
                }
            }
        }

        /// <summary>
        /// An event that will be invoked when this frame needs to
        /// update its appearance within a scene.
        /// </summary>
        public UnityEvent onUpdateGizmos => m_OnUpdateGizmos;

        private void SetGizmosDirty()
        {
            m_GizmosAreDirty = true;
        }

        private void UpdateGraphicsRoot()
        {
            var scaleMatrix = Matrix4x4.Scale(new Vector3(
                m_UniformGraphicsScale,
                m_UniformGraphicsScale,
                m_UniformGraphicsScale));
            // The uniform scale is applied after the graphics matrix; only rotation and lossy
            // scale are copied, so any translation in the matrix is ignored.
            var graphicsMatrix = m_GraphicsMatrix * scaleMatrix;
            m_GraphicsRoot.localRotation = graphicsMatrix.rotation;
            m_GraphicsRoot.localScale = graphicsMatrix.lossyScale;
        }

        private void ResetTransform()
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// DH parameters mapped into Unity axes: d lies along local Y, r along local Z, theta turns
        /// about Y and alpha about Z; the angles are negated to match the right-hand convention
        /// described on the properties.
        /// </summary>
        private void ApplyDHParameters()
        {
            var dOffset = new Vector3(0f, (float)m_D.value.meters, 0f);
            var thetaRotation = Quaternion.Euler(0f, -(float)m_Theta.value.degrees, 0f);
            // ReSharper disable once Unity.UnknownTag
            var rOffset = new Vector3(0f, 0f, +(float)m_R.value.meters);
            var alphaRotation = Quaternion.Euler(0f, 0f, -(float)m_Alpha.value.degrees);

            // Both offsets are applied in the parent space before rotation, so r is not turned by
            // theta here; the link line and intermediary joint below undo theta to match.
            transform.localPosition = dOffset + rOffset;
            transform.localRotation = thetaRotation * alphaRotation;

            m_DLinkLine.length = (float)m_D.value.meters;
            m_DLinkLine.axis = new Vector3(0f, 1f, 0f);

            // The R link line and the intermediary joint are children of this transform, which is
            // already rotated by theta, so the inverse rotation places them back along the
            // unrotated r direction.
            var invThetaRotation = Quaternion.Inverse(thetaRotation);

            m_RLinkLine.length = (float)m_R.value.meters;
            m_RLinkLine.axis = invThetaRotation * new Vector3(0f, 0f, -1f);

            // Sits at the foot of the r offset, between the d and r link lines.
            m_IntermediaryJointGameObject.transform.localPosition = invThetaRotation * new Vector3(0f, 0f, -(float)m_R.value.meters);
        }

        /// <summary>
        /// Resetting first means disabling applyTransform leaves the frame at its parent's origin
        /// with no rotation, and re-applying never stacks on an older pose.
        /// </summary>
        private void UpdateTransform()
        {
            // Inactive frames keep their last pose until enabled and redrawn.
            if (isActiveAndEnabled)
            {
                ResetTransform();

                if (m_ApplyTransform)
                {
                    ApplyDHParameters();
                }
            }
        }

        private void UpdateLinkLineTarget()
        {
            // This check helps to avoid a null reference error when loading components
            // from a serialized data (json)
            if (node != null)
            {
                // Only a frame whose parent node is also a frame gets link lines; the D line hangs
                // from the parent transform and the R line from this one.
                m_HasLinkLine = node.parent is FrameNode;
                if (m_HasLinkLine)
                {
                    m_DLinkLine.parent = transform.parent;
                    m_RLinkLine.parent = transform;
                }
                else
                {
                    m_DLinkLine.parent = null;
                    m_RLinkLine.parent = null;
                }
            }
        }

        private void UpdateLinkVisibility()
        {
        }

        private static void UpdateVisibility(List<GameObject> gameObjects, bool visible)
        {
            foreach (var gameObject in gameObjects)
            {
                gameObject.SetActive(visible);
            }
        }

        private void UpdateAxisAndPlaneVisibility()
        {
            UpdateVisibility(m_Axes, m_Visible && m_AxesVisible && !m_Hidden);
            UpdateVisibility(m_Planes, m_Visible && m_PlanesVisible && !m_Hidden);
        }

        protected override void UpdateGraphics()
        {
            base.UpdateGraphics();
            UpdateTransform();
        }

        private void UpdateGizmos()
        {
            UpdateLinkLineTarget();
            UpdateLinkVisibility();
            UpdateAxisAndPlaneVisibility();
            UpdateGraphicsRoot();
        }

        /// <summary>
        /// In edit mode nothing is marked dirty; changes to the serialized fields take effect only
        /// while playing.
        /// </summary>
        protected void OnValidate()
        {
            if (Application.isPlaying)
            {
                SetAllDirty();
            }
        }

        protected override void SetAllDirty()
        {
            base.SetAllDirty();
            SetGizmosDirty();
        }

        /// <summary>
        /// Gizmos are rebuilt at most once per frame, after the base update, and listeners hear
        /// about it only after the rebuild.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (m_GizmosAreDirty)
            {
                UpdateGizmos();
                m_GizmosAreDirty = false;
                m_OnUpdateGizmos.Invoke();
            }
        }

        /// <summary>
        /// Any change to one of the four parameters marks graphics dirty, which reapplies the
        /// transform through UpdateGraphics; a parameter that fails to resolve falls back to zero.
        /// </summary>
        protected override void ResolveAll()
        {
            Resolve(out m_D, node.d, SetGraphicsDirty, Length.Zero());
            Resolve(out m_R, node.r, SetGraphicsDirty, Length.Zero());
            Resolve(out m_Theta, node.theta, SetGraphicsDirty, Angle.Zero());
            Resolve(out m_Alpha, node.alpha, SetGraphicsDirty, Angle.Zero());
        }
    }
}
