using System.Collections.Generic;
using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// Shows the renderers of its object while its render layer is visible, and hides them while it
    /// is hidden.
    /// </summary>
    public class RenderLayerToggle : MonoBehaviour
    {
        [SerializeField] private RenderLayer m_Layer;

        private bool m_IsDirty = true;

        public RenderLayer layer
        {
            get => m_Layer;
            set
            {
                if (m_Layer != null) m_Layer.onToggle -= OnToggle;
                m_Layer = value;
                if (m_Layer != null && isActiveAndEnabled) m_Layer.onToggle += OnToggle;
                SetDirty();
            }
        }

        protected virtual IEnumerable<Renderer> renderers => GetComponents<Renderer>();

        public void SetDirty() => m_IsDirty = true;

        void OnToggle(bool visible) => SetDirty();

        void OnEnable()
        {
            if (m_Layer != null) m_Layer.onToggle += OnToggle;
            SetDirty();
        }

        void OnDisable()
        {
            if (m_Layer != null) m_Layer.onToggle -= OnToggle;
        }

        void LateUpdate()
        {
            if (!m_IsDirty || m_Layer == null) return;
            m_IsDirty = false;
            foreach (var r in renderers)
            {
                r.enabled = m_Layer.visible;
            }
        }
    }

    /// <summary>
    /// A RenderLayerToggle for every renderer below its object too.
    /// </summary>
    public class RenderLayerToggleGroup : RenderLayerToggle
    {
        protected override IEnumerable<Renderer> renderers => GetComponentsInChildren<Renderer>(true);
    }
}
