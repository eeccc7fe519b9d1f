/*
 * Tints this renderer's material: each listed colour property receives the base colour multiplied
 * by that property's own colour. A base colour change or an inspector edit marks the material
 * dirty, and the next Update writes the properties.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Valvalix.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class Recolor : MonoBehaviour
    {
        [Serializable]
        private class ColorProperty
        {
            [SerializeField]
            private string m_PropertyName;
            public string name => m_PropertyName;

            [SerializeField]
            private Color m_MultiplyColor = Color.white;
            public Color multiply => m_MultiplyColor;
        }

        [SerializeField, HideInInspector]
        private MeshRenderer m_MeshRenderer;

        [SerializeField]
        private Color m_BaseColor = Color.white;
        /// <summary>
        /// The setter marks the material dirty only when the value actually changes.
        /// </summary>
        public Color color { get => m_BaseColor; set { if (value != m_BaseColor) { m_BaseColor = value; SetMaterialDirty(); } } }

        [SerializeField]
        private List<ColorProperty> m_ColorProperties;

        private Material m_SharedMaterial;

        private bool m_MaterialIsDirty = true;

        private void OnValidate()
        {
            SetMaterialDirty();
        }

        private void Awake()
        {
            m_MeshRenderer = GetComponent<MeshRenderer>();

            m_SharedMaterial = m_MeshRenderer.sharedMaterial;

            SetMaterialDirty();
        }

        private void SetMaterialDirty()
        {
            m_MaterialIsDirty = true;
        }

        private void UpdateMaterial()
        {
            // Renderer.material returns a per-renderer instance, so other renderers sharing the
            // original material keep their colours.
            var material = m_MeshRenderer.material;

            if (material == null) return;

            foreach (var colorProperty in m_ColorProperties)
            {
                if (string.IsNullOrWhiteSpace(colorProperty.name)) continue;

                if (!material.HasColor(colorProperty.name)) continue;

                // Colour multiplication is per channel: base (1, 0.5, 0, 1) times (0.5, 0.5, 0.5,
                // 1) gives (0.5, 0.25, 0, 1).
                material.SetColor(colorProperty.name, m_BaseColor * colorProperty.multiply);
            }

            // Reached only when a material existed, so a null material leaves the flag set and is
            // retried next frame.
            m_MaterialIsDirty = false;
        }

        private void Update()
        {
            if (m_MaterialIsDirty) UpdateMaterial();
        }
    }
}
