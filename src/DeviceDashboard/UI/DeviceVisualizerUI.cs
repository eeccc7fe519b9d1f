/*
 * Connects toggles for visibility layers, shading style and coordinate-frame matrix to a node tree
 * visualizer and a material mapper, and keeps each choice in PlayerPrefs. Start restores the saved
 * layer visibility, style and matrix, sets the toggles without firing their events, and applies
 * the style and matrix. Later choices are saved as they are made: layer changes through each
 * layer's onToggle handler, and style and matrix whenever ActivateRenderStyle or ActivateMatrix
 * runs. Each time the visualizer repopulates its context, the style whose toggle is on is applied
 * again.
 */
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;
using Valvalix.Unity.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard.UI
{
    public class DeviceVisualizerUI : VisualizerUI
    {
        public enum MatrixType { Engineering, Unity, Unreal, Omniverse }

        [Serializable]
        public class RenderLayerUI
        {
            public RenderLayer layer;
            public Toggle toggle;
        }

        [Serializable]
        public class RenderStyleUI
        {
            public string name;
            public MaterialSet materialSet;
            public Toggle toggle;
        }

        [Serializable]
        public class MatrixTypeUI
        {
            public MatrixType type;
            public Toggle toggle;
            public Matrix4x4 matrix = Matrix4x4.identity;
        }

        public NodeTreeVisualizer visualizer;

        public HapticThreadDataProvider dataProvider;

        public MaterialMapper mapper;

        [SerializeField]
        RenderLayerUI[] m_RenderLayers;

        [SerializeField]
        RenderStyleUI[] m_RenderStyles;

        [SerializeField]
        MatrixTypeUI[] m_MatrixTypes;

        const string MATRIX_TYPE_PLAYER_PREFS_KEY = "Valvalix/DeviceDashboard/Visualizer/FrameMatrix";
        /// <summary>
        /// Each layer gets its own key, formed from this root, a slash and the layer name.
        /// </summary>
        const string RENDER_LAYER_PLAYER_PREFS_ROOT = "Valvalix/DeviceDashboard/Visualizer/VisibilityLayers";
        const string RENDER_STYLE_PLAYER_PREFS_KEY = "Valvalix/DeviceDashboard/Visualizer/Shading";

        void LoadAndInitializeRenderLayerUI ()
        {
            foreach (var ui in m_RenderLayers)
            {
                // For example, a layer named Mesh is stored under this root followed by /Mesh.
                var key = $"{RENDER_LAYER_PLAYER_PREFS_ROOT}/{ui.layer.name}";

                if (PlayerPrefs.HasKey (key))
                {
                    // Visibility is stored as 1 for visible, so any other stored int reads as
                    // hidden; without a key, the layer keeps its current visibility.
                    ui.layer.visible = PlayerPrefs.GetInt (key) == 1;
                }

                // The state is set silently, so no toggle listener fires while loading;
                // ExtendedToggle visuals are refreshed explicitly just below.
                ui.toggle.SetIsOnWithoutNotify (ui.layer.visible);

                if (ui.toggle is ExtendedToggle xt)
                {
                    xt.UpdateVisuals ();
                }

                // Each handler captures this layer's own key, so every later visibility change is
                // written back as 1 or 0.
                ui.layer.onToggle += v => {
                    PlayerPrefs.SetInt (key, v ? 1 : 0);
                };
            }
        }

        void LoadAndInitializeRenderStyleUI ()
        {
            // The first style is the default, and First throws if m_RenderStyles is empty; a saved
            // name that matches no style keeps this default.
            var materialSet = m_RenderStyles.First ().materialSet;

            if (PlayerPrefs.HasKey (RENDER_STYLE_PLAYER_PREFS_KEY))
            {
                var materialSetName = PlayerPrefs.GetString (RENDER_STYLE_PLAYER_PREFS_KEY);
                var candidates = m_RenderStyles.Where (x => x.name == materialSetName);

                if (candidates.Any ())
                {
                    materialSet = candidates.First ().materialSet;
                }
            }

            foreach (var ui in m_RenderStyles)
            {
                // Every style whose material set equals the chosen one is turned on, and all
                // others are turned off.
                ui.toggle.SetIsOnWithoutNotify (ui.materialSet == materialSet);
            }

            // Visuals are refreshed only after every toggle's state has been set.
            foreach (var ui in m_RenderStyles)
            {
                if (ui.toggle is ExtendedToggle xt)
                {
                    xt.UpdateVisuals ();
                }
            }

            // Applying the style also rewrites the saved name, so a missing or stale saved name is
            // replaced by the default style's name.
            ActivateRenderStyle (materialSet);
        }

        void LoadAndInitializeMatrixTypeUI ()
        {
            // Matrix types are saved and compared by their enum name, with Engineering as the
            // default.
            var matrixType = $"{MatrixType.Engineering}";

            if (PlayerPrefs.HasKey (MATRIX_TYPE_PLAYER_PREFS_KEY))
            {
                matrixType = PlayerPrefs.GetString (MATRIX_TYPE_PLAYER_PREFS_KEY);
            }

            foreach (var ui in m_MatrixTypes)
            {
                // A saved string that names no MatrixType leaves every toggle off, and
                // ActivateMatrix then only logs a parse error.
                ui.toggle.SetIsOnWithoutNotify ($"{ui.type}" == matrixType);
            }

            foreach (var ui in m_MatrixTypes)
            {
                if (ui.toggle is ExtendedToggle xt)
                {
                    xt.UpdateVisuals ();
                }
            }

            ActivateMatrix (matrixType);
        }

        /// <summary>
        /// The repopulate listener reads the style toggles' isOn each time it fires; if no style
        /// toggle is on at that moment, First throws.
        /// </summary>
        void Start ()
        {
            LoadAndInitializeRenderLayerUI ();
            LoadAndInitializeRenderStyleUI ();
            LoadAndInitializeMatrixTypeUI ();

            // Frames the visualizer builds later take the chosen style too.
            visualizer.onRepopulateContext.AddListener (() => mapper.Apply (m_RenderStyles.First (x => x.toggle.isOn).materialSet));
        }

        /// <summary>
        /// Saves the name of the first style entry using this material set and applies that set; a
        /// set no entry uses only logs an error and changes nothing.
        /// </summary>
        public void ActivateRenderStyle (MaterialSet materialSet)
        {
            var candidates = m_RenderStyles.Where (x => x.materialSet == materialSet);

            if (candidates.Any ())
            {
                var renderStyle = candidates.First ();

                PlayerPrefs.SetString (RENDER_STYLE_PLAYER_PREFS_KEY, renderStyle.name);

                mapper.Apply (materialSet);
            }
            else
            {
                Debug.LogError ("Style not supported.", this);
            }
        }

        void Update ()
        { }

        /// <summary>
        /// Saves the type's enum name and then hands the matrix to the visualizer.
        /// </summary>
        void ActivateMatrixInternal (MatrixType type, Matrix4x4 matrix)
        {
            PlayerPrefs.SetString (MATRIX_TYPE_PLAYER_PREFS_KEY, $"{type}");

            visualizer.SetFrameMatrix (matrix);
        }

        /// <summary>
        /// Returns the matrix of the first entry of this type; with no such entry it returns
        /// identity and false.
        /// </summary>
        public bool TryGetMatrix (MatrixType type, out Matrix4x4 matrix)
        {
            var candidates = m_MatrixTypes.Where (x => x.type == type);

            if (candidates.Any ())
            {
                matrix = candidates.First ().matrix;
                return true;
            }
            else
            {
                matrix = Matrix4x4.identity;
                return false;
            }
        }

        /// <summary>
        /// The lookup result is ignored, so a type with no configured entry still activates with
        /// the identity matrix and is saved.
        /// </summary>
        public void ActivateMatrix (MatrixType type)
        {
            TryGetMatrix (type, out var matrix);
            ActivateMatrixInternal (type, matrix);
        }

        public void ActivateMatrix (string typeName)
        {
            // Enum.TryParse is case-sensitive and also accepts numeric strings: "2" parses to
            // Unreal, and an out-of-range number such as "9" still parses and falls back to the
            // identity matrix.
            if (Enum.TryParse<MatrixType> (typeName, out var type))
            {
                ActivateMatrix (type);
            }
            else
            {
                Debug.LogError ($"Failed to parse matrix type name: \"{typeName}\"");
            }
        }
    }
}
