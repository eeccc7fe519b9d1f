/*
 * Switches the main window between fullscreen and windowed mode, from a key press or a direct
 * Toggle call, and keeps a button image in step with the current mode. Update polls the keyboard
 * each frame: the toggle key flips the mode in either direction, while the exit key only leaves
 * fullscreen. Toggle reads Screen.fullScreen to choose the direction. It then fires either the
 * maximize or the minimize event, followed by onToggle with the new state, so listeners always see
 * them in that order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard
{
    public class FullScreenToggle : MonoBehaviour
    {
        public Vector2Int windowedOffset = new Vector2Int(100, 100);
        public Key toggleKey = Key.F11;
        public Key exitKey = Key.Escape;

        [SerializeField] UnityEvent m_OnMaximize = new UnityEvent();
        [SerializeField] UnityEvent m_OnMinimize = new UnityEvent();
        [SerializeField] UnityEvent<bool> m_OnToggle = new UnityEvent<bool>();

        public Image image;
        public Sprite minimizeSprite;
        public Sprite maximizeSprite;

        public UnityEvent onMaximize => m_OnMaximize;
        public UnityEvent onMinimize => m_OnMinimize;
        public UnityEvent<bool> onToggle => m_OnToggle;

        void Update()
        {
            var keyboard = Keyboard.current;
            // Key.None turns this shortcut off; otherwise a press in this frame flips the mode in
            // whichever direction is current.
            if (toggleKey != Key.None && keyboard[toggleKey].wasPressedThisFrame)
                Toggle();
            // The exit key only acts while fullscreen, so pressing it in windowed mode does
            // nothing.
            if (exitKey != Key.None && Screen.fullScreen && keyboard[exitKey].wasPressedThisFrame)
                Toggle();

            // Set every frame, so the icon follows the mode even when it changes outside Toggle;
            // the minimize sprite shows while fullscreen.
            image.sprite = Screen.fullScreen ? minimizeSprite : maximizeSprite;
        }

        public DisplayInfo GetCurrentDisplay(
            out System.Collections.Generic.List<DisplayInfo> displayLayout)
        {
            displayLayout = new System.Collections.Generic.List<DisplayInfo>();
            Screen.GetDisplayLayout(displayLayout);
            return Screen.mainWindowDisplayInfo;
        }

        /// <summary>
        /// Returns the main window's position in the display layout list, or -1 when IndexOf finds
        /// no matching entry.
        /// </summary>
        public int GetCurrentDisplayNumber(
            out System.Collections.Generic.List<DisplayInfo> displayLayout)
        {
            displayLayout = new System.Collections.Generic.List<DisplayInfo>();
            Screen.GetDisplayLayout(displayLayout);
            return displayLayout.IndexOf(Screen.mainWindowDisplayInfo);
        }

        public void Toggle()
        {
            var info = Screen.mainWindowDisplayInfo;
            if (Screen.fullScreen) {
                Screen.fullScreen = false;
                m_OnMinimize.Invoke();
                m_OnToggle.Invoke(false);
            }
            else {
                // Going fullscreen uses the current display's own width and height as the
                // resolution.
                Screen.SetResolution(info.width, info.height, true);
                m_OnMaximize.Invoke();
                m_OnToggle.Invoke(true);
            }
        }
    }
}
