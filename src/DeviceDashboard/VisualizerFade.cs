/*
 * Fades a node tree visualizer and a grid in and out, scaling both together between zero and the
 * sizes they had at Start. Show and Hide only set the direction. Update moves a fade value in the
 * 0 to 1 range toward that end, at a rate set by inDuration or outDuration. It then multiplies the
 * stored grid size and local scale by the fade value.
 */
using Valvalix.Unity;
using Valvalix.Unity.NodeModel;

using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class VisualizerFade : MonoBehaviour
    {
        public NodeTreeVisualizer visualizer;
        public UnitGrid grid;

        public bool show;
        [Range(0f, 1f)] public float initialState;
        public float inDuration = 0.25f;
        public float outDuration = 0.1f;

        float m_Fade;
        float m_GridSize;
        Vector3 m_VisualizerLocalScale;

        public void Show()
        {
            show = true;
        }

        public void Hide()
        {
            show = false;
        }

        void Start()
        {
            // Captured once, so later changes to the grid size or visualizer scale made elsewhere
            // are overwritten by Update; without a grid the base size is 0.1.
            m_GridSize = grid?.size ?? 0.1f;
            m_VisualizerLocalScale = visualizer?.transform.localScale ?? Vector3.one;
            m_Fade = Mathf.Clamp01(initialState);
        }

        void Update()
        {
            var direction = show ? 1f : -1f;
            // E.g. with inDuration 0.25 and a 1/60 s frame, the fade rises by about 0.067 per
            // frame and goes from 0 to 1 in 0.25 s; a zero duration makes the step infinite, so
            // the clamp jumps straight to the end.
            var step = direction * Time.deltaTime / (show ? inDuration : outDuration);
            m_Fade = Mathf.Clamp01(m_Fade + step);

            if (grid != null)
                grid.size = m_Fade * m_GridSize;

            if (visualizer != null)
                visualizer.transform.localScale = m_Fade * m_VisualizerLocalScale;
        }
    }
}
