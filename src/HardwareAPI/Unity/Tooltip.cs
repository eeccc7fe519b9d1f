/*
 * Shows an icon and text through a TooltipView on pointer enter and hides it on exit. An
 * inspector-assigned view takes precedence; otherwise the first TooltipView found in the scene is
 * looked up once and cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Valvalix.HardwareAPI.Unity
{
    public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Sprite icon;
        public string text;

        [Space]
        [SerializeField] private TooltipView m_View;

        private TooltipView m_DefaultView;
        public TooltipView defaultView =>
            m_DefaultView ?? (m_DefaultView = FindObjectOfType<TooltipView>());

        public TooltipView view
        {
            get => m_View ?? defaultView;
            set => m_View = value;
        }

        private TooltipView m_ActiveView;

        public TooltipView activeView => m_ActiveView;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The chosen view is remembered so that exit hides that same view even if view changes
            // in between.
            TooltipView view = m_ActiveView = this.view;
            if (view is null)
            {
                return;
            }

            view.Show(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_ActiveView?.Hide();
        }
    }
}
