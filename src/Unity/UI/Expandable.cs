/*
 * Stretches a RectTransform to fill its parent and returns it to its earlier placement. The
 * expanded state is not stored; it is read from the transform itself, so a rect that is stretched
 * and has zero offsets by any other means also counts as expanded. Expand saves the current
 * placement before stretching, and Collapse restores it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class Expandable : UIBehaviour, IExpandable
    {
        [SerializeField, HideInInspector]
        private RectTransform m_RectTransform;
        
        /// <summary>
        /// FormerlySerializedAs makes data saved under those names load into these fields.
        /// </summary>
        [SerializeField, HideInInspector, FormerlySerializedAs("m_DockedPlacement")]
        private RectTransformPlacement m_CollapsedPlacement;
        
        [SerializeField, HideInInspector, FormerlySerializedAs("m_HasDockedPlacement")]
        private bool m_HasCollapsedPlacement;

        public bool isExpanded
        {
            // Expanded means anchors at the parent's corners with zero offsets, so the rect covers
            // the parent exactly.
            get { return m_RectTransform.anchorMin == Vector2.zero && m_RectTransform.anchorMax == Vector2.one && m_RectTransform.offsetMin == Vector2.zero && m_RectTransform.offsetMax == Vector2.zero; }
        }

        protected override void Awake()
        {
            base.Awake();

            m_RectTransform = GetComponent<RectTransform>();
        }

        public void Expand()
        {
            if (!isExpanded)
            {
                // The placement is saved before the anchors change, while it still describes the
                // collapsed rect.
                m_CollapsedPlacement = m_RectTransform.GetPlacement();
                m_HasCollapsedPlacement = true;

                m_RectTransform.anchorMin = Vector2.zero;
                m_RectTransform.anchorMax = Vector2.one;

                m_RectTransform.offsetMin = Vector2.zero;
                m_RectTransform.offsetMax = Vector2.zero;

                m_RectTransform.offsetMin = Vector2.zero;
                m_RectTransform.offsetMax = Vector2.zero;
            }
            else
            {
                Debug.LogError("Already expanded.", this);
            }
        }

        public void Collapse()
        {
            if (isExpanded)
            {
                // Without a saved placement, such as Collapse on a rect that started expanded, a
                // fallback size is built from the layout minimum size.
                if (m_HasCollapsedPlacement)
                {
                    m_RectTransform.SetPlacement(m_CollapsedPlacement);
                }
                else
                {
                    // if values unavailable, assume a centered placement
                    Vector2 size = new Vector2();
                    // Index 0 is width and index 1 is height, the axis numbering LayoutUtility
                    // uses.
                    for (int i = 0; i < 2; i++)
                    {
                        size[i] = LayoutUtility.GetMinSize(m_RectTransform, i);
                    }

                    // Setting both anchors to the centre with sizeDelta equal to the minimum size
                    // gives a rect of that size. With anchoredPosition left as it is, an expanded
                    // rect's zero position centres it on its parent.
                    Vector2 anchor = new Vector2(0.5f, 0.5f);

                    m_RectTransform.anchorMin = anchor;
                    m_RectTransform.anchorMax = anchor;

                    m_RectTransform.sizeDelta = size;
                }
            }
            else
            {
                Debug.LogError("Already collapsed.", this);
            }
        }

        public void ToggleExpanded()
        {
            ExpandableExtensions.ToggleExpanded(this);
        }
    }
}
