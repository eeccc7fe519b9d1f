/*
 * Displays one tooltip panel that appears at the pointer after a delay and fades with configurable
 * curves. Show overloads cancel pending coroutines and start a delayed show; Hide cancels a
 * pending show and starts a delayed hide. A completed show anchors the panel at the pointer within
 * its parent rect. Update sets the CanvasGroup alpha each frame from the time since the last show
 * or hide. Stopping goes through this class's own StopAllCoroutines so the waiting flags stay in
 * step with the coroutines.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Valvalix.HardwareAPI.Unity
{
    [RequireComponent(
        typeof(RectTransform),
        typeof(CanvasGroup))]
    public class TooltipView : MonoBehaviour
    {
        private RectTransform m_Rect;
        private CanvasGroup m_CanvasGroup;

        public Text textView;
        public LayoutElement textViewLayoutElement;
        public Image iconView;

        [Header("Behaviour")]
        [SerializeField] private AnimationCurve m_FadeInCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField] private float m_FadeInDelay = 0.25f;
        [SerializeField] private float m_FadeInDuration = 0.1f;

        [Space]
        [SerializeField] private AnimationCurve m_FadeOutCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        [SerializeField] private float m_FadeOutDuration = 0.2f;
        [SerializeField] private float m_FadeOutDelay = 0.5f;

        [SerializeField] private UnityEvent<bool> m_OnHasIcon;
        [SerializeField] private UnityEvent<bool> m_OnHasText;
        public UnityEvent<bool> onHasIcon => m_OnHasIcon;
        public UnityEvent<bool> onHasText => m_OnHasText;

        public bool isVisible { get; private set; }
        private bool m_IsWaitingToShow;
        private bool m_IsWaitingToHide;

        [Space]
        [SerializeField] private bool m_Debug;

        private DateTime m_LastShowHideTime;

        private void OnEnable()
        {
            m_Rect = GetComponent<RectTransform>();
            m_CanvasGroup = GetComponent<CanvasGroup>();

            HideInternal();
            m_CanvasGroup.alpha = 0f;
        }

        private void ShowInternal(Sprite icon, string text)
        {
            Canvas canvas = GetComponentInParent<Canvas>();

            Vector2 mousePosition = Mouse.current.position.ReadValue();
            // On an overlay canvas the screen pixels are used directly as the position; otherwise
            // the main camera's pointer ray is intersected with the parent's plane.
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                ShowInternal(mousePosition, icon, text);
                return;
            }

            RectTransform parentRect = m_Rect.parent as RectTransform;
            Plane plane = new Plane(parentRect.forward, parentRect.position);
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);

            bool didHit = plane.Raycast(ray, out float distance);
            Vector3 worldPosition = ray.GetPoint(distance);
            // With m_Debug, the ray is drawn in the scene view and the editor is paused.
            if (m_Debug)
            {
                Debug.DrawLine(
                    ray.origin,
                    worldPosition,
                    didHit ? Color.green : Color.red);
                Debug.Break();
            }

            ShowInternal(worldPosition, icon, text);
        }

        private void ShowInternal(Vector3 worldPosition, Sprite icon, string text)
        {
            // Null becomes empty and whitespace is trimmed; a final character from 'A' to 'z' gets
            // a period, so "Connect" becomes "Connect." while "Ready!" and "Port 3" stay
            // unchanged.
            text = (text ?? string.Empty).Trim();
            if (text.Length > 0)
            {
                char lastChar = text[^1];
                if (lastChar >= 'A' && lastChar <= 'z')
                {
                    text += ".";
                }
            }

            iconView.sprite = icon;
            textView.text = text;

            // On every show, listeners are told whether an icon and any non-blank text are
            // present.
            m_OnHasIcon.Invoke(icon != null);
            m_OnHasText.Invoke(!string.IsNullOrWhiteSpace(text));

            RectTransform parentRect = m_Rect.parent as RectTransform;
            Vector3[] corners = new Vector3[4];
            parentRect.GetWorldCorners(corners);
            Rect layoutRect = parentRect.rect;            

            // Runs for axis 0 and then axis 1, normalizing the pointer between the parent's world
            // corners and using the result as both anchors. Example: corners spanning x −2 to 2
            // and a pointer at x 1 give 0.75, so the pivot's x becomes 1 and the panel extends
            // left of the pointer, toward the parent's centre.
            for (int i = 0; i < 2; i++)
            {
                float minAxisCoordinate = corners.Select(c => c[i]).Min();
                float maxAxisCoordinate = corners.Select(c => c[i]).Max();
                float normalizedCoordinate = (worldPosition[i] - minAxisCoordinate) / (maxAxisCoordinate - minAxisCoordinate);
                Vector2 anchorsMin = m_Rect.anchorMin;
                Vector2 anchorsMax = m_Rect.anchorMax;
                anchorsMin[i] = normalizedCoordinate;
                anchorsMax[i] = normalizedCoordinate;
                m_Rect.anchorMin = anchorsMin;
                m_Rect.anchorMax = anchorsMax;

                Vector2 pivot = m_Rect.pivot;
                pivot[i] = normalizedCoordinate > 0.5f ? 1f : 0f;
                m_Rect.pivot = pivot;

                m_Rect.anchoredPosition = Vector2.zero;

            }

            isVisible = true;
            // Update measures fades from this time; hiding sets it too.
            m_LastShowHideTime = DateTime.Now;
        }

        private void HideInternal()
        {
            isVisible = false;
            m_LastShowHideTime = DateTime.Now;
        }

        private void Update()
        {
            float fadeDuration = isVisible ? m_FadeInDuration : m_FadeOutDuration;
            AnimationCurve curve = isVisible ? m_FadeInCurve : m_FadeOutCurve;

            // Example: 0.05 s into a 0.1 s fade-in, the fade-in curve is evaluated at 0.5. 0.05 s
            // into a 0.2 s fade-out gives 0.25, reversed to 0.75, so the fade-out curve runs from
            // 1 toward 0. Clamping holds the end value once a fade is over.
            float normalizedTime = Mathf.Clamp01((float)((DateTime.Now - m_LastShowHideTime).TotalSeconds / fadeDuration));
            if (!isVisible)
            {
                normalizedTime = 1f - normalizedTime;
            }

            m_CanvasGroup.alpha = curve.Evaluate(normalizedTime);
        }

        public void Hide()
        {
            // A hide during the show delay cancels the pending show, so brief hovers never appear;
            // a tooltip still shown from before fades out.
            if (m_IsWaitingToShow)
            {
                StopAllCoroutines();
            }
            // A hide that is already pending is not restarted, so repeated calls don't extend the
            // delay.
            if (isVisible && !m_IsWaitingToHide)
            {
                StartCoroutine(HideCoroutine());
            }
        }

        private IEnumerator ShowCoroutine(Vector3 worldPosition, Sprite icon, string text)
        {
            m_IsWaitingToShow = true;
            yield return new WaitForSecondsRealtime(m_FadeInDelay);
            m_IsWaitingToShow = false;
            ShowInternal(worldPosition, icon, text);
        }

        private IEnumerator ShowCoroutine(Sprite icon, string text)
        {
            m_IsWaitingToShow = true;;
            yield return new WaitForSecondsRealtime(m_FadeInDelay);
            m_IsWaitingToShow = false;
            ShowInternal(icon, text);
        }

        private IEnumerator HideCoroutine()
        {
            m_IsWaitingToHide = true;
            yield return new WaitForSecondsRealtime(m_FadeOutDelay);
            m_IsWaitingToHide = false;
            HideInternal();
        }

        /// <summary>
        /// Hides the MonoBehaviour method so every stop made here also clears both flags, since a
        /// stopped coroutine never reaches its own reset line.
        /// </summary>
        private new void StopAllCoroutines()
        {
            base.StopAllCoroutines();
            m_IsWaitingToHide = false;
            m_IsWaitingToShow = false;
        }

        public void Show(Vector3 worldPosition, Sprite icon, string text)
        {
            // Stopping first also cancels any pending hide, so moving to a new element keeps a
            // visible panel up and only restarts the show delay.
            StopAllCoroutines();
            StartCoroutine(ShowCoroutine(worldPosition, icon, text));
        }

        /// <summary>
        /// Without a position, the pointer is sampled when the delay ends, not when Show is called.
        /// </summary>
        public void Show(Sprite icon, string text)
        {
            StopAllCoroutines();
            StartCoroutine(ShowCoroutine(icon, text));
        }

        public void Show(Vector3 worldPosition, Tooltip tooltip)
        {
            Show(worldPosition, tooltip.icon, tooltip.text);
        }

        public void Show(Vector3 worldPosition, string text)
        {
            Show(worldPosition, null, text);
        }

        public void Show(Vector3 worldPosition, Sprite icon)
        {
            Show(worldPosition, icon, null);
        }

        public void Show(Tooltip tooltip)
        {
            Show(tooltip.icon, tooltip.text);
        }

        public void Show(string text)
        {
            Show(null, text);
        }

        public void Show(Sprite icon)
        {
            Show(icon, null);
        }
    }
}
