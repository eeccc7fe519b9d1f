/*
 * Draws a cylinder as a segment that starts at a parent transform's origin and runs along a local
 * axis for a given length. Each late update reparents the cylinder under the current parent, or
 * hides it when there is none, and then rotates, places and scales it.
 */
using UnityEngine;

namespace Valvalix.Unity.NodeModel
{
    public class LinkLine : MonoBehaviour
    {
        #region Members

        #region Serialized State
        [SerializeField] private Transform m_Cylinder;
        [SerializeField] private Renderer m_CylinderRenderer;

        [SerializeField] private float m_Diameter = 0.002f;

        [Header("Attachment")]
        public Transform parent;
        public float length;
        public Vector3 axis;

        #endregion

        #region Properties

        public bool visible { get => m_CylinderRenderer.enabled; set => m_CylinderRenderer.enabled = value; }
        #endregion

        #region Methods

        private void OnValidate()
        {
            // Hidden whenever inspector values change; LateUpdate shows it again once a parent is
            // set.
            m_Cylinder?.gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (parent == null)
            {
                m_Cylinder.gameObject.SetActive(false);
            }
            else
            {
                m_Cylinder.gameObject.SetActive(true);
                m_Cylinder.transform.SetParent(parent, false);
            }

            // Turns the cylinder's own up axis onto the axis vector.
            m_Cylinder.transform.localRotation = Quaternion.FromToRotation(Vector3.up, axis);
            // Centres the cylinder halfway along the axis: with a unit axis and a length of 1, the
            // centre sits at 0.5 along it.
            m_Cylinder.transform.localPosition = axis * (length / 2f);
            // The y scale is half the length, matching the half-length offset, so a mesh two units
            // tall spans from the parent origin to the full length.
            m_Cylinder.transform.localScale = new Vector3(m_Diameter, length / 2, m_Diameter);
        }
        #endregion

        #endregion
    }
}
