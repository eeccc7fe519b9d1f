/*
 * Moves a UI panel between a floating position and a docked one, and can put it back where it
 * floated. A panel docks in one of two ways. It can be reparented into a LayoutGroup at a sibling
 * index, so the group positions it. Or it can be pinned to a container through the RectConstraint
 * at a placement, with ignoreLayout set so its own parent's layout leaves it alone. The m_Has*
 * flags record which docked and undocked values are valid, and they decide whether a Dock call
 * counts as a repeat and what Float restores. Awake reads the starting state from the serialized
 * m_IsDocked and the current parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(LayoutElement))]
    [RequireComponent(typeof(RectConstraint))]
    public class Dockable : UIBehaviour, IDockable
    {
        /// <summary>
        /// Record of a constraint linking two panels at an EdgeCorner through a RectConstraint; its
        /// fields are public and it holds no logic.
        /// </summary>
        public class Constraint
        {
            public Dockable a;
            public Dockable b;

            public EdgeCorner edgeCorner;
            public RectConstraint component;
        }

        private static System.Collections.Generic.List<System.Collections.Generic.List<Dockable>> s_Groups;

        private System.Collections.Generic.List<Dockable> m_Group;

        /// <summary>
        /// Serialized so a panel placed inside its container in the editor starts docked;
        /// GetInitialState reads it at Awake to decide which saved state to fill.
        /// </summary>
        [SerializeField, DisableInPlayMode]
        bool m_IsDocked;

        [SerializeField, HideInInspector]
        RectTransform m_RectTransform;

        [SerializeField, HideInInspector]
        LayoutElement m_LayoutElement;

        [SerializeField, HideInInspector]
        RectConstraint m_RectConstraint;

        [SerializeField, HideInInspector]
        RectTransform m_DockedParent;

        [SerializeField, DisableInPlayMode]
        int m_DockedSiblingIndex;

        [SerializeField, Inline]
        RectTransformPlacement m_DockedPlacement;

        [SerializeField, DisableInPlayMode]
        bool m_HasUndockedParent;

        [SerializeField, DisableInPlayMode]
        RectTransform m_UndockedParent;

        [SerializeField, HideInInspector]
        RectTransformPlacement m_UndockedPlacement;

        [SerializeField, HideInInspector]
        bool m_HasDockedParent;

        [SerializeField, HideInInspector]
        bool m_HasDockedPlacement;

        [SerializeField, HideInInspector]
        bool m_HasDockedSiblingIndex;

        [SerializeField, HideInInspector]
        bool m_HasUndockedPlacement;

        [SerializeField, HideInInspector]
        Foldable m_Foldable;

        public bool isDocked
        {
            get { return m_IsDocked; }
        }

        public bool isInLayoutGroup
        {
            // True when the direct parent has any LayoutGroup, which means a docked panel is
            // positioned by sibling index rather than by placement.
            get { return m_RectTransform.parent?.GetComponent<LayoutGroup>() != null; }
        }

        private void GetDependencies()
        {
            m_RectTransform = GetComponent<RectTransform>();
            m_LayoutElement = GetComponent<LayoutElement>();
            m_RectConstraint = GetComponent<RectConstraint>();
            m_Foldable = GetComponent<Foldable>();
        }

        private void SetDependencyAccessLevels()
        {
            // Required, but shouldn't be visible to the user.
            m_LayoutElement.hideFlags = HideFlags.HideInInspector;
            m_RectConstraint.hideFlags = HideFlags.HideInInspector;
        }

        /// <summary>
        /// Fills only one side of the saved state. A docked start keeps its parent and either its
        /// sibling index (under a LayoutGroup) or its placement, and leaves the undocked flags
        /// false, so a later Float has no undocked parent or placement to restore. An "as" cast
        /// gives null when the parent is not a RectTransform.
        /// </summary>
        private void GetInitialState()
        {
            if (m_IsDocked)
            {
                m_DockedParent = m_RectTransform.parent as RectTransform;
                m_HasDockedParent = true;

                if (isInLayoutGroup)
                {
                    m_DockedSiblingIndex = m_RectTransform.GetSiblingIndex();
                    m_HasDockedSiblingIndex = true;
                }
                else
                {
                    m_DockedPlacement = m_RectTransform.GetPlacement();
                    m_HasDockedPlacement = true;
                }
            }
            else
            {
                m_UndockedParent = m_RectTransform.parent as RectTransform;
                m_HasUndockedParent = true;
                
                m_UndockedPlacement = m_RectTransform.GetPlacement();
                m_HasUndockedPlacement = true;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Dependencies must be fetched first, because the next two steps use m_LayoutElement,
            // m_RectConstraint and m_RectTransform.
            GetDependencies();
            SetDependencyAccessLevels();
            GetInitialState();
        }

        private void SaveUndockedState()
        {
            m_UndockedParent = m_RectTransform.parent as RectTransform;
            m_HasUndockedParent = true;

            m_UndockedPlacement = m_RectTransform.GetPlacement();
            m_HasUndockedPlacement = true;
        }

        public void Dock(LayoutGroup group)
        {
            DockableExtensions.Dock(this, group);
        }

        /// <summary>
        /// An order of -1 docks the panel last; any other order is clamped to 0..childCount.
        /// </summary>
        public void Dock(LayoutGroup container, int order)
        {
            // For example, with 3 children, an order of 7 becomes 3 and an order of -4 becomes -1,
            // which docks the panel last.
            order = Mathf.Clamp(order, -1, container.transform.childCount);

            // The call is refused only when the panel is already docked in this container at the
            // recorded index. Because the recorded index is read back after the move, a request
            // for -1 never matches it, so docking last again always proceeds.
            if (!m_IsDocked || container.transform != m_DockedParent || !m_HasDockedSiblingIndex || m_DockedSiblingIndex != order)
            {
                // Undocked state is saved only on the first dock, so moving between docked spots
                // does not overwrite the floating position that Float returns to.
                if (!m_IsDocked)
                {
                    SaveUndockedState();
                }

                m_DockedParent = container.transform as RectTransform;
                m_RectTransform.SetParent(m_DockedParent);
                m_HasDockedParent = true;

                if (order == -1)
                {
                    m_RectTransform.SetAsLastSibling();
                }
                else
                {
                    m_RectTransform.SetSiblingIndex(order);
                }

                // The index is read back from the transform rather than taken from order, so the
                // stored value is the real resulting index.
                m_DockedSiblingIndex = m_RectTransform.GetSiblingIndex();
                m_HasDockedSiblingIndex = true;

                // Clearing the placement flag lets Float know that no constraint needs releasing.
                m_HasDockedPlacement = false;

                m_LayoutElement.ignoreLayout = false;
                m_IsDocked = true;
            }
            else
            {
                Debug.LogError("Already docked.", this);
            }
        }

        /// <summary>
        /// Unlike the LayoutGroup overload, this does not reparent. The RectConstraint makes the
        /// panel follow the container at the given placement, and the call is refused only when the
        /// container and placement both match the current placement dock.
        /// </summary>
        public void Dock(RectTransform container, RectTransformPlacement placement)
        {
            if (!m_IsDocked || container != m_DockedParent || !m_HasDockedPlacement || m_DockedPlacement != placement)
            {
                if (!m_IsDocked)
                {
                    SaveUndockedState();
                }

                m_DockedPlacement = placement;
                m_RectConstraint.SetSourceWithPlacement(container, placement);
                
                m_HasDockedPlacement = true;

                // Keeps the current parent's LayoutGroup, if any, from moving a panel that the
                // constraint now positions.
                m_LayoutElement.ignoreLayout = true;

                // Clears the sibling-index state so a later LayoutGroup dock into the same
                // container is not treated as a repeat.
                m_HasDockedParent = false;
                m_HasDockedSiblingIndex = false;

                m_IsDocked = true;
            }
            else
            {
                Debug.LogError("Already docked.", this);
            }
        }

        /// <summary>
        /// Restores only the undocked values whose flags are set. A panel that started docked has
        /// none of them, so it is marked undocked without moving.
        /// </summary>
        public void Float()
        {
            if (m_IsDocked)
            {
                // A panel docked by placement is let go by its constraint and takes part in
                // layout again.
                if (m_HasDockedPlacement)
                {
                    m_RectConstraint.SetSource(null);
                    m_LayoutElement.ignoreLayout = false;
                }

                if (m_HasUndockedParent)
                {
                    // Passing false keeps the saved local values, which SetPlacement then
                    // overwrites with the stored floating placement.
                    m_RectTransform.SetParent(m_UndockedParent, false);
                }

                if (m_HasUndockedPlacement)
                {
                    m_RectTransform.SetPlacement(m_UndockedPlacement);
                }

                m_IsDocked = false;
            }
            else
            {
                Debug.LogError("Already undocked.", this);
            }
        }
    }
}
