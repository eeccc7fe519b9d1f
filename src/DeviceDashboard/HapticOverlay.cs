using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/Haptic Overlay")]
    public class HapticOverlay : MonoBehaviour
    {
        /// <summary>
        /// Keyboard shortcut to toggle the Haptic Overlay.
        /// </summary>
        [SerializeField]
        KeyCode m_Shortcut = KeyCode.H;

        /// <summary>
        /// Rate per second at which the overlay fades in or out.
        /// </summary>
        [SerializeField]
        float m_FadeSpeed = 2.0f;

        /// <summary>
        /// Reference to the CanvasGroup that controls transparency.
        /// </summary>
        [SerializeField]
        CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Reference to the Scene Graphics object.
        /// </summary>
        [SerializeField]
        GameObject m_SceneGraphics;

        /// <summary>
        /// Determines whether the overlay should be visible.
        /// </summary>
        [SerializeField]
        private bool m_Visible;

        /// <summary>
        /// Current alpha multiplier
        /// </summary>
        float m_Alpha;

        [SerializeField]
        private bool m_Persist;

        /// <summary>
        /// Reference to the HapticOverlay instance, shared by every overlay.
        /// </summary>
        public static HapticOverlay instance { get; set; }

        /// <summary>
        /// An overlay made while another one lives is destroyed.
        /// </summary>
        void Awake()
        {
            // If there is not already a HapticOverlay instance, enforce persistence and singleton pattern.
            if (instance == null)
            {
                instance = this;

                if (m_Persist)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            // Else, destroy this instance.
            else
            {
                Destroy(gameObject);
            }

            // Starts fully shown or fully hidden with no fade on the first frame.
            m_Alpha = m_Visible ? 1 : 0;
        }

        // Show
        public void Show()
        {
            m_Visible = true;
        }

        // Hide
        public void Hide()
        {
            m_Visible = false;
        }

        // Update is called once per frame
        void Update()
        {
            // Input.GetKeyDown throws when only the Input System is active; the fallback then
            // reads the H key directly and ignores m_Shortcut.
            try
            {
                if (Input.GetKeyDown(m_Shortcut))
                {
                    m_Visible = !m_Visible;
                }
            }
            catch (System.Exception)
            {
                if (Keyboard.current.hKey.wasPressedThisFrame)
                {
                    m_Visible = !m_Visible;
                }
            }

            if (m_Visible)
            {
                // At m_FadeSpeed 2, a full fade takes 0.5 s.
                m_Alpha = Mathf.Clamp01(m_Alpha + Time.deltaTime * m_FadeSpeed);
                m_CanvasGroup.blocksRaycasts = true;
                m_CanvasGroup.interactable = true;
            }
            else
            {
                m_Alpha = Mathf.Clamp01(m_Alpha - Time.deltaTime * m_FadeSpeed);
                // Raycasts stop at once when hiding, but interactable stays on until the fade
                // reaches 0.
                m_CanvasGroup.blocksRaycasts = false;

                if (m_Alpha == 0)
                {
                    m_CanvasGroup.interactable = false;
                }
            }

            m_CanvasGroup.alpha = m_Alpha;
        }
    }
}
