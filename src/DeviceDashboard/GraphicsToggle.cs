/*
 * Shows or hides every enabled-able Renderer on this object and its children, applying
 * visibleOnStart once in Start.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    public class GraphicsToggle : MonoBehaviour
    {
        public bool visibleOnStart;

        void Start()
        {
            SetVisible(visibleOnStart);
        }

        public void SetVisible(bool visible)
        {
            // Searched again on each call, so renderers added after Start are included; inactive
            // child objects are skipped by this search.
            var renderers = GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
                r.enabled = visible;
        }

        public void Show()
        {
            SetVisible(true);
        }

        public void Hide()
        {
            SetVisible(false);
        }
    }
}
