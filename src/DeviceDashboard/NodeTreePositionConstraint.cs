/*
 * Makes this object follow the world position of the FrameComponent for the frame node whose
 * symbol equals m_Symbol. Each time the visualizer repopulates its context, the listener drops the
 * old binding and searches the new tree and context for the node. It then hooks UpdatePosition to
 * that component's graphics updates, and LateUpdate also copies the position every frame while a
 * binding exists. A blank symbol registers nothing, so the object stays where it is.
 */
using Valvalix.Models.NodeModel;
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class NodeTreePositionConstraint : MonoBehaviour
    {
        [SerializeField]
        NodeTreeVisualizer m_Visualizer;

        [SerializeField]
        string m_Symbol;

        [SerializeField, ReadOnly()]
        FrameComponent m_Binding;

        /// <summary>
        /// Stored so OnDestroy can remove this exact delegate; a new lambda would not match it.
        /// </summary>
        UnityEngine.Events.UnityAction m_Rebind;

        void Awake()
        {
            if (!string.IsNullOrWhiteSpace(m_Symbol))
            {
                m_Visualizer.onRepopulateContext.AddListener(m_Rebind = () =>
                {
                    // The old frame is unhooked first, so a stale component cannot keep moving
                    // this object after the tree changes.
                    if (m_Binding != null)
                    {
                        m_Binding.onUpdateGraphics.RemoveListener(UpdatePosition);
                        m_Binding = null;
                    }
                    if (m_Visualizer.tree != null)
                    {
                        // If no node or component matches, m_Binding stays null and LateUpdate
                        // does nothing.
                        if (m_Visualizer.tree.TryGetNode((FrameNode n) => n.symbol == m_Symbol, out var frameNode))
                        {
                            if (m_Visualizer.context.TryGetComponent(frameNode, out FrameComponent frameComponent))
                            {
                                m_Binding = frameComponent;
                                m_Binding.onUpdateGraphics.AddListener(UpdatePosition);
                            }
                        }
                    }
                });
            }
        }

        void UpdatePosition()
        {
            // Only the position is copied; this object's rotation and scale stay as they are.
            transform.position = m_Binding.transform.position;
        }

        void LateUpdate()
        {
            if (m_Binding != null)
            {
                // Runs every frame as well as on graphics updates, so the position holds even in
                // frames when the frame's graphics are not updated.
                UpdatePosition();
            }
        }

        /// <summary>
        /// Lets go of the visualizer and the frame, so neither calls back into a destroyed object.
        /// </summary>
        void OnDestroy()
        {
            if (m_Rebind != null)
            {
                m_Visualizer.onRepopulateContext.RemoveListener(m_Rebind);
            }
            if (m_Binding != null)
            {
                m_Binding.onUpdateGraphics.RemoveListener(UpdatePosition);
            }
        }
    }
}
