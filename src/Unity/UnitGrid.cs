/*
 * Drives a grid shader through this object's shared material: it writes the grid size, converted
 * via its LengthUnit, into a float property, then pushes derived sizes to any listed sub-grids.
 * Setters, SetProperties, Awake and inspector edits only mark the grid dirty; the next Update does
 * the write. A unit change made in the inspector keeps the physical length when the size itself
 * was not edited.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Valvalix.Models.Physical;

using LengthUnit = Valvalix.Models.Physical.LengthUnit;

namespace Valvalix.Unity
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class UnitGrid : MonoBehaviour
    {
        [Serializable]
        public class SubGrid
        {
            public UnitGrid grid;

            /// <summary>
            /// The sub-grid's size is the parent size divided by this, e.g. 1 / 4 = 0.25 in the
            /// parent's unit.
            /// </summary>
            [Range(1, 10)]
            public int denominator = 1;
        }

        [SerializeField]
        private Renderer m_Renderer;
        [SerializeField]
        private string m_PropertyName = "Grid_Size";

        [SerializeField]
        private float m_Size = 1;
        public float size { get => m_Size; set { if (value != m_Size) { m_Size = value; SetDirty(); } } }

        [SerializeField]
        private LengthUnit m_Unit = LengthUnit.Meters;
        public LengthUnit unit { get => m_Unit; set { if (value != m_Unit) { m_Unit = value; SetDirty(); } } }

        [SerializeField]
        private List<SubGrid> m_SubGrids;

        /// <summary>
        /// The last validated size and unit, serialized so OnValidate can tell which of the two was
        /// just changed.
        /// </summary>
        [SerializeField, HideInInspector]
        private float m_ActiveSize;
        [SerializeField, HideInInspector]
        private LengthUnit m_ActiveUnit;

        bool m_IsDirty = true;

        public void SetProperties(double size, LengthUnit unit)
        {
            m_Size = (float)size;
            m_Unit = unit;

            SetDirty();
        }

        public void SetProperties(float size, LengthUnit unit)
        {
            m_Size = size;
            m_Unit = unit;

            SetDirty();
        }

        private void OnValidate()
        {
            // cache the renderer (requires RequireComponent attribute)
            m_Renderer = GetComponent<Renderer>();

            // Only a unit change with an unchanged size is converted, e.g. a size of 1 moving from
            // a unit of 1 m to one of 0.01 m becomes 100; if both changed, the entered size is
            // kept.
            if (m_ActiveUnit != m_Unit)
            {
                if (m_ActiveSize == m_Size)
                {
                    // convert size to the new unit

                    m_Size *= (float)m_ActiveUnit.GetLengthInMeters();
                    m_Size /= (float)m_Unit.GetLengthInMeters();
                }
            }

            m_ActiveSize = m_Size;
            m_ActiveUnit = m_Unit;

            SetDirty();
        }

        private void Awake()
        {
            // cache the renderer (requires RequireComponent attribute)
            m_Renderer = GetComponent<Renderer>();

            SetDirty();
        }

        public void SetDirty()
        {
            m_IsDirty = true;
        }

        private void UpdateSubGrids()
        {
            foreach(var subGrid in m_SubGrids)
            {
                var grid = subGrid.grid; // this makes for easier readability

                var denominator = subGrid.denominator;

                // Fields are written directly and the sub-grid is updated at once, so it bypasses
                // its own dirty flag and recurses into its own sub-grids.
                grid.m_Size = m_Size / denominator;
                grid.m_Unit = m_Unit;

                grid.UpdateGrid();
            }
        }

        private void UpdateGrid()
        {
            // The flag is cleared before the material check, so a renderer without a material is
            // not retried each frame until something marks it dirty again.
            m_IsDirty = false;

            if (m_Renderer.sharedMaterial == null) return;

            var length = (float)m_Unit.GetLengthInMeters(denominator: 1, units: m_Size);

            m_Renderer.sharedMaterial.SetFloat(m_PropertyName, length);

            UpdateSubGrids();
        }

        private void Update()
        {
            if (m_IsDirty) UpdateGrid();
        }
    }
}
